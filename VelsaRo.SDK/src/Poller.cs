/*
 * Runs an action on a repeating System.Timers.Timer without letting runs overlap. A tick that
 * fires while the previous run is still going is skipped with a warning. Exceptions from the
 * action are caught and sent to the optional error callback, so the timer keeps firing. Start and
 * Stop only switch the timer on and off.
 */
using System;
using System.Threading;
using System.Timers;
using VelsaRo.SDK.Mi.Context;
using Timer = System.Timers.Timer;

namespace VelsaRo.SDK
{
    public class Poller
    {
        private readonly Timer _pollTimer;
        private readonly Action _action;
        private Action<object, string> _error;
        private Action<object, string> _warning;
        /// <summary>
        /// Holds 0 when idle and 1 while the action runs. It is swapped atomically because Elapsed
        /// handlers run on pool threads and can overlap.
        /// </summary>
        private int _pollRunning;

        /// <summary>
        /// Requires a non-null log; the two-argument overload leaves the error and warning
        /// callbacks null, and then reports nothing.
        /// </summary>
        public Poller(int interval, Action action, ILog log) : this(interval, action)
        {
            _error = log.Error;
            _warning = log.Warn;
        }

        public Poller(int interval, Action action, ILogger log) : this(interval, action)
        {
            _error = log.Error;
            _warning = log.Warn;
        }

        /// <summary>
        /// The Timer constructor throws for an interval of zero or less. AutoReset keeps it firing
        /// until Stop.
        /// </summary>
        public Poller(int interval, Action action)
        {
            _pollTimer = new Timer(interval);
            _pollTimer.Elapsed += Poll;
            _pollTimer.AutoReset = true;
            _action = action;
        }

        public void Start()
        {
            _pollTimer.Enabled = true;
        }

        internal void Poll(object sender, ElapsedEventArgs e)
        {
            if (0 == Interlocked.Exchange(ref _pollRunning, 1))
            {
                try
                {
                    _action.Invoke();
                }
                catch (Exception ex)
                {
                    _error?.Invoke(this, "Exception during poll:" + ex + " " + ex.Message);
                    _error?.Invoke(this, ex.StackTrace);
                }
                finally
                {
                    Interlocked.Exchange(ref _pollRunning, 0);
                }
                return;
            }
            _warning?.Invoke(this, "Poll called during another task is running, skip poll");
        }

        public void Stop()
        {
            _pollTimer.Enabled = false;
        }

        /// <summary>
        /// Reports whether the timer is enabled, not whether a pass is running at this moment.
        /// </summary>
        public bool IsRunning()
        {
            return _pollTimer.Enabled;
        }
    }
}
