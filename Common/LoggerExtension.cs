/*
 * Sends a message and its exception to the Castle ILogger method that matches the given level.
 */
using Castle.Core.Logging;
using System;

namespace Common
{
    public static class LoggerExtension
    {
        public static void Log(this ILogger Logger, LoggerLevel level, string message, Exception ex)
        {
            switch (level)
            {
                case LoggerLevel.Fatal: Logger.Fatal(message, ex); break;
                case LoggerLevel.Error: Logger.Error(message, ex); break;
                case LoggerLevel.Warn: Logger.Warn(message, ex); break;
                // Info, Debug and any other level fall through to Info.
                default: Logger.Info(message, ex); break;            
            }
        }        
    }     
}
