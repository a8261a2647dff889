/*
 * Shortcut methods that wrap a message in a LogEntry of the matching severity and pass it to
 * ILogger.Log.
 */
using System;

namespace VelsaRo.SDK.Mi.Context
{
    public static class LoggerExtensions
    {
        public static void Info(this ILogger logger, object clazz, string message) {
            logger.Log(new LogEntry(LoggingEventType.Information, clazz, message, null));
        }

        public static void Warn(this ILogger logger, object clazz, string message)
        {
            logger.Log(new LogEntry(LoggingEventType.Warning, clazz, message, null));
        }

        public static void Error(this ILogger logger, object clazz, string message)
        {
            logger.Log(new LogEntry(LoggingEventType.Error, clazz, message, null));
        }

        public static void Error(this ILogger logger, object clazz, Exception exception)
        {
            // The exception's own Message becomes the entry text, so exception must not be null
            // here.
            logger.Log(new LogEntry(LoggingEventType.Error, clazz, exception.Message, exception));
        }

        public static void Error(this ILogger logger, object clazz, string message, Exception exception)
        {
            // A null or empty message falls back to exception.Message, which keeps LogEntry from
            // throwing on empty text.
            logger.Log(new LogEntry(LoggingEventType.Error, clazz, String.IsNullOrEmpty(message) ? exception.Message : message, exception));
        }
    }
}
