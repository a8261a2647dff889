/*
 * Test logger that sends every entry to the replaceable LogAction, which writes to the debug
 * output by default.
 */
using System;
using System.Diagnostics;

namespace VelsaRo.SDK.Mi.Context.Mok
{
    public class MokLogger : ILogger
    {
        public Action<LogEntry> LogAction;

        public MokLogger()
        {
            LogAction = DefaultLog;
        }

        public void Log(LogEntry entry)
        {
            LogAction(entry);
        }

        public void DefaultLog(LogEntry entry)
        {
            Debug.WriteLine(GetClassName(entry.Clazz) + ":" + entry.Message + (entry.Exception != null ? ":" + entry.Exception.Message : ""));
        }

        private string GetClassName(Object clazz)
        {
            // A string clazz is printed as given; any other object is printed as the name of its
            // runtime type.
            return clazz as String ?? clazz.GetType().Name;
        }
    }
}
