/*
 * Hands out Castle loggers named by a type's short name or by a given string. Until Instance is
 * assigned a factory, every call returns the no-op NullLogger.
 */
using Castle.Core.Logging;
using System;

namespace Common
{
    public static class LoggerFactory
    {
        public static ILoggerFactory Instance { private get; set; }

        public static ILogger Create<T>()
        {
            return Create(typeof (T));
        }

        public static ILogger Create(Type type)
        {
            return Create(type.Name);
        }

        public static ILogger Create(string name)
        {
            if (Instance == null)
                return NullLogger.Instance;
            else
                return Instance.Create(name);
        }
    }
}
