/*
 * Drives periodic cheque capture: Init reads the config, loads the persisted start time, creates a
 * 100-entry repeat filter and starts an auto-resetting timer. Each tick opens fresh connections,
 * runs one ChequeBuilder pass and then disposes them, while the start-time store and the filter
 * persist across ticks. Shutdown stops and disposes the timer, which also makes IsWorking return
 * false.
 */
using System;
using System.Threading;
using System.Timers;
using timer = System.Timers;
using VelsaRo.SDK;
using VelsaRo.SDK.Interactor;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    internal class DKSQLInteractor : IBaseKkmInteractor
    {
        public const string INTERACTOR_NAME = "DKSQLInteractor";
        public const string SDT_FILE_NAME = "start_data_time.txt";

        /// <summary>
        /// Static, so all instances share it; it is 1 while a poll runs and 0 otherwise.
        /// </summary>
        private static int _pollRunning;

        private PluginConfig _config;
        private StartDateTimeStore _startDateTimeStore;
        private LastIdsFilter _lastIdsFilter;
        private timer.Timer _pollTimer;

        public void IsStartPossible()
        {          
        }

        public bool Init()
        {
            DKSQLPlugin.Ctx.Log.Info(this, "DKSQLInteractor plugin Init, read config..");
            _config = (PluginConfig)DKSQLPlugin.Ctx.RegistrationService.GetConfig<PluginConfig>();            

            DKSQLPlugin.Ctx.Log.Info(this, "Poll interval is " + _config.PollInterval + " msec");

            _startDateTimeStore = new StartDateTimeStore(SDT_FILE_NAME, _config);
            _lastIdsFilter = new LastIdsFilter(100);
            
            // The interval is in milliseconds; the default 600000 is ten minutes.
            _pollTimer = new timer.Timer(_config.PollInterval);
            _pollTimer.Elapsed += Poll;
            _pollTimer.AutoReset = true;
            _pollTimer.Enabled = true;

            return true;
        }

        public bool Shutdown()
        {
            DKSQLPlugin.Ctx.Log.Info(this, "DKSQLInteractor plugin shutdown...");
            _pollTimer.Stop();
            _pollTimer.Dispose();
            return true;
        }

        public bool IsWorking()
        {
            return _pollTimer.Enabled;
        }

        public string GetInteractorName()
        {
            return INTERACTOR_NAME;
        }


        public PluginContext Context { get; set; }


        private void Poll(object source, ElapsedEventArgs e)
        {
            // Timer ticks arrive on pool threads and can overlap a slow poll; the exchange lets
            // one run and skips the others rather than queueing them.
            if (Interlocked.Exchange(ref _pollRunning, 1) == 0)
            {
                try
                {
                    using (var connection = new MSSQLConnection(_config))
                    {
                        var chequeSource = new CheuqeSource(connection, _config);
                        new ChequeBuilder(chequeSource,_startDateTimeStore, _lastIdsFilter).Build();
                    }
                }
                catch (Exception ex)
                {
                    // A failure ends this pass only; progress already stored stays, so the next
                    // tick resumes from the last emitted cheque.
                    DKSQLPlugin.Ctx.Log.Error(this, "Exception during poll:" + ex.Message);
                }
                finally
                {
                    Interlocked.Exchange(ref _pollRunning, 0);
                }
            }
            else
            {
                DKSQLPlugin.Ctx.Log.Warn(this, "Poll called during another task is running, skip poll");
            }
        }
    }
}
