// Stand-in for Castle's log4net integration (Castle.Core-log4net), which no package registry serves
// for this Castle version: a logger factory that hands on to the log4net package and reads
// log4net.config beside the program.
namespace Castle.Services.Logging.Log4netIntegration
{
    using System;
    using Castle.Core.Logging;
    using log4net;
    using log4net.Config;

    public class Log4netFactory : AbstractLoggerFactory
    {
        public Log4netFactory()
            : this("log4net.config")
        {
        }

        public Log4netFactory(string configFile)
        {
            XmlConfigurator.ConfigureAndWatch(GetConfigFile(configFile));
        }

        public override ILogger Create(string name)
        {
            return new Log4netLogger(LogManager.GetLogger(name));
        }

        /// <summary>
        /// This stub applies the level to the returned logger. Castle's own factory throws
        /// NotSupportedException for this overload, because log4net takes levels from its
        /// configuration.
        /// </summary>
        public override ILogger Create(string name, LoggerLevel level)
        {
            return new Log4netLogger(LogManager.GetLogger(name)) { Level = level };
        }
    }

    public class Log4netLogger : LevelFilteredLogger
    {
        private readonly ILog log;

        public Log4netLogger(ILog log)
            : base(log.Logger.Name, LevelOf(log))
        {
            this.log = log;
        }

        public override ILogger CreateChildLogger(string loggerName)
        {
            return new Log4netLogger(LogManager.GetLogger(Name + "." + loggerName));
        }

        protected override void Log(LoggerLevel loggerLevel, string loggerName, string message, Exception exception)
        {
            switch (loggerLevel)
            {
                case LoggerLevel.Fatal: log.Fatal(message, exception); break;
                case LoggerLevel.Error: log.Error(message, exception); break;
                case LoggerLevel.Warn: log.Warn(message, exception); break;
                case LoggerLevel.Info: log.Info(message, exception); break;
                default: log.Debug(message, exception); break;
            }
        }

        private static LoggerLevel LevelOf(ILog log)
        {
            if (log.IsDebugEnabled) return LoggerLevel.Debug;
            if (log.IsInfoEnabled) return LoggerLevel.Info;
            if (log.IsWarnEnabled) return LoggerLevel.Warn;
            if (log.IsErrorEnabled) return LoggerLevel.Error;
            if (log.IsFatalEnabled) return LoggerLevel.Fatal;
            return LoggerLevel.Off;
        }
    }
}
