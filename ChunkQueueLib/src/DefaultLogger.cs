/*
 * Writes each log message to the debug output prefixed with the tag given at construction.
 */
using System;
using System.Diagnostics;

namespace ChunkQueueLib
{
    public class DefaultLogger : ILogger
    {
        private readonly string _tag;

        public DefaultLogger(String tag)
        {
            _tag = tag;
        }

        #region ILogger Members

        public void Log(LogEntry entry)
        {
            // Only entries without an exception are written, and severity is never checked.
            if (entry.Exception == null)
            {
                Debug.WriteLine(_tag + ":" + entry.Message);
            }
        }

        #endregion
    }
}
