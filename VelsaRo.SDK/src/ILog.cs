/*
 * Logging contract in which every call passes the calling object as cls ahead of the text. The
 * Format variants take a composite format string with one, two, three or any number of arguments.
 */
using System;

namespace VelsaRo.SDK
{
    public interface ILog
    {
        /// <summary>
        /// Poller stores this overload and Warn(object, string) as Action&lt;object, string&gt;
        /// callbacks, so both must keep these signatures.
        /// </summary>
        void Error(object cls, string message);
        void Error(object cls, string message, Exception exception);
        void ErrorFormat(object cls, string format, object arg);
        void ErrorFormat(object cls, string format, params object[] args);
        void ErrorFormat(object cls, string format, object arg0, object arg1);
        void ErrorFormat(object cls, string format, object arg0, object arg1, object arg2);
        void Info(object cls, string message);
        void InfoFormat(object cls, string format, object arg);
        void InfoFormat(object cls, string format, params object[] args);
        void InfoFormat(object cls, string format, object arg0, object arg1);
        void InfoFormat(object cls, string format, object arg0, object arg1, object arg2);
        void Warn(object cls, string message);
        void WarnFormat(object cls, string format, object arg);
        void WarnFormat(object cls, string format, params object[] args);
        void WarnFormat(object cls, string format, object arg0, object arg1);
        void WarnFormat(object cls, string format, object arg0, object arg1, object arg2);
    }
}
