/*
 * Holds one immutable log record: severity, message and optional exception.
 */
using System;

namespace ChunkQueueLib
{
    public class LogEntry
    {
        public readonly LoggingEventType Severity;
        public readonly string Message;
        public readonly Exception Exception;

        public LogEntry(LoggingEventType severity, string message, Exception exception = null)
        {
            // Null or empty messages are rejected, so any exception whose Message is empty makes
            // the logging call itself throw.
            if (message == null) throw new ArgumentNullException("message");
            if (message == string.Empty) throw new ArgumentException("empty", "message");
            Severity = severity;
            Message = message;
            Exception = exception;
        }
    }
}
