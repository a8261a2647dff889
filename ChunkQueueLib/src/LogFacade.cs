/*
 * Exposes a replaceable factory that maps any object to a logger, by default a DefaultLogger.
 */
using System;

namespace ChunkQueueLib
{
    public static class LogFacade
    {
        public static Func<object, ILogger> GetLogger { get; set; }

        static LogFacade()
        {
            GetLogger = o =>
                {
                    // A null source becomes the tag "null"; a string is used as the tag; any other
                    // object is tagged with its type name.
                    o = o ?? "null";
                    var tag = o as string ?? o.GetType().Name;
                    return new DefaultLogger(tag);
                };

        }
    }
}
