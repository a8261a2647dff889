/*
 * Declares the one-method contract through which the library records a LogEntry.
 */
namespace ChunkQueueLib
{
    public interface ILogger
    {
        void Log(LogEntry entry);
    }
}
