/*
 * Routes log calls through the replaceable Log delegate, which by default writes both to the
 * debugger output and to NLog through LogN.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace COMExchangeProducer
{
    public delegate void LogDelegate(object owner, string message);

    public static class Logger
    {
        /// <summary>
        /// NLog is configured once, before the first message is logged.
        /// </summary>
        static Logger()
        {
            LogN.Init();
        }

        static public void DefaultLoger(object owner, string message)
        {
            Debug.WriteLine(DateTime.Now.ToString("G") + ":" + Thread.CurrentThread.ManagedThreadId + ":" +
                owner.GetType().Name + ":" + message);
            LogN.Debug(owner, message);
        }

        /// <summary>
        /// Public and writable, so the handler can be replaced; a replacement is called in place of
        /// DefaultLoger.
        /// </summary>
        static public LogDelegate Log = DefaultLoger;
    }
}
