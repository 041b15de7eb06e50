/*
 * ILogger implementation that forwards each level to one shared log4net logger. Each level has a
 * message-only overload and an overload that builds a single string from the message, two spaces,
 * the exception's message, its stack trace and its inner exception.
 */
using log4net;
using SettlementRules.Core.Logger.Contracts;
using System;
using System.Reflection;

namespace SettlementRules.Core.Logger
{
    public class Log4netLogger : ILogger
    {
        /// <summary>
        /// Static, so every instance writes through the same logger, which is named after this
        /// class's namespace.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(Assembly.GetCallingAssembly(), typeof(Log4netLogger).Namespace);

        public void Debug(string message)
        {
            log.Debug(message);
        }

        public void Debug(string message, Exception exception)
        {
            // Concatenation turns the inner exception into its ToString text, type and stack trace
            // included, or into nothing when it is null.
            log.Debug(message + "  " + exception.Message + exception.StackTrace + exception.InnerException);
        }

        public void Error(string message)
        {
            log.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            log.Error(message + "  " + exception.Message + exception.StackTrace + exception.InnerException);
        }

        public void Fatal(string message)
        {
            log.Fatal(message);
        }

        public void Fatal(string message, Exception exception)
        {
            log.Fatal(message + "  " + exception.Message + exception.StackTrace + exception.InnerException);
        }

        public void Info(string message, Exception exception)
        {
            log.Info(message + "  " + exception.Message + exception.StackTrace + exception.InnerException);
        }

        public void Info(string message)
        {
            log.Info(message);
        }

        public void Warn(string message)
        {
            log.Warn(message);
        }

        public void Warn(string message, Exception exception)
        {
            log.Warn(message + "  " + exception.Message + exception.StackTrace + exception.InnerException);
        }

   
    }
}
