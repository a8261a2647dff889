/*
 * Immutable record of one log message, holding its severity, its source object and an optional
 * exception.
 */
using System;

namespace VelsaRo.SDK.Mi.Context
{
    public class LogEntry
    {
        public readonly object Clazz;
        public readonly LoggingEventType Severity;
        public readonly string Message;
        public readonly Exception Exception;

        /// <summary>
        /// Message must be non-null and non-empty or the constructor throws; clazz and exception
        /// may be null.
        /// </summary>
        public LogEntry(LoggingEventType severity, object clazz, string message, Exception exception=null)
        {
            Clazz = clazz;
            if (message == null)
                throw new ArgumentNullException("message");
            if (message == String.Empty)
                throw new ArgumentException("empty", "message");
            Severity = severity;
            Message = message;
            Exception = exception;
        }
    }
}
