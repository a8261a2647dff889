using System;
using System.Diagnostics;
using System.Threading;

namespace COMExchangeProducer
{
    public static class Logger
    {
        /// <summary>
        /// owner must not be null, because its type name is read.
        /// </summary>
        static public void DefaultLoger(object owner, string message)
        {
            Debug.WriteLine(DateTime.Now.ToString("G") + ":" + Thread.CurrentThread.ManagedThreadId + ":" +
                owner.GetType().Name + ":" + message);
            LogN.Debug(owner, message);
        }

        /// <summary>
        /// Every Log call goes through this replaceable delegate. The default writes to debug
        /// output and to NLog.
        /// </summary>
        static public LogDelegate Log = DefaultLoger;
    }
}
