/*
 * Adds shorthand methods that wrap a message or exception in a LogEntry with a fixed severity.
 */
using System;

namespace ChunkQueueLib
{
    public static class LoggerExtensions
    {
        public static void Info(this ILogger logger, string message)
        {
            logger.Log(new LogEntry(LoggingEventType.Information, message));
        }
        public static void Exception(this ILogger logger, Exception exception)
        {
            // The exception's Message becomes the entry text; with the default logger these
            // entries produce no output.
            logger.Log(new LogEntry(LoggingEventType.Error, exception.Message, exception));
        }
        public static void Error(this ILogger logger, string message)
        {
            logger.Log(new LogEntry(LoggingEventType.Error, message));
        }
    }
}
