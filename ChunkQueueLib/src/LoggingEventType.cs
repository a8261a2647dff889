/*
 * Enumerates log severities, numbered 0 for Debug up to 4 for Fatal.
 */
namespace ChunkQueueLib
{
    public enum LoggingEventType
    {
        Debug,
        Information,
        Warning,
        Error,
        Fatal
    }
}
