/*
 * Host-facing interactor that polls the database on a timer and captures cheques. Init reads the
 * config and builds the stores that persist across polls: the start-time file, the revise files
 * and the in-memory filter of recent ids. On each timer tick it opens a fresh connection, builds a
 * ChequeBuilder on it and fetches new cheques. It then revises every revise file from an earlier
 * day and deletes it. A static flag keeps ticks from overlapping, so only one poll uses the shared
 * stores at a time.
 */
using System;
using System.Threading;
using System.Timers;
using VelsaRo.SDK;
using VelsaRo.SDK.Interactor;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    class DrugStoreSQLInteractor : IBaseKkmInteractor
    {
        public const string InteractorName = "DrugStoreSQLInteractor";
        public const string SdtFileName = "start_data_time.txt";
        /// <summary>
        /// Number of recent cheque ids kept so that rows re-read at the start time can be dropped.
        /// </summary>
        public const int LastIdsFilterSize = 10;

        /// <summary>
        /// Set to 1 while a poll runs; because it is static, every instance of the interactor
        /// shares it.
        /// </summary>
        private static int _pollRunning = 0;

        private PluginConfig _config;
        private StartDateTimeStore _startDateTimeStore;
        private ReviseDataStore _reviseDataStore;
        private LastIdsFilter _lastIdsFilter;

        private System.Timers.Timer _pollTimer;

        public void IsStartPossible()
        {
        }

        public bool Init()
        {
            DrugStroeSQLPlugin.Ctx.Log.Info(this, "DrugStoreSQLInteractor plugin Init, read config..");

            _config = (PluginConfig) DrugStroeSQLPlugin.Ctx.RegistrationService.GetConfig<PluginConfig>();

            DrugStroeSQLPlugin.Ctx.Log.Info(this, "Poll interval is " + _config.PollInterval + " msec");

            _startDateTimeStore = new StartDateTimeStore(SdtFileName);
            _reviseDataStore = new ReviseDataStore(DrugStroeSQLPlugin.Ctx.AppConfig.DataDir);
            _lastIdsFilter = new LastIdsFilter(LastIdsFilterSize);

            // PollInterval is in milliseconds; with AutoReset on, the timer fires repeatedly on
            // thread-pool threads until it is stopped.
            _pollTimer = new System.Timers.Timer(_config.PollInterval);
            _pollTimer.Elapsed += Poll;
            _pollTimer.AutoReset = true;
            _pollTimer.Enabled = true;


            return true;
        }

        public bool Shutdown()
        {
            DrugStroeSQLPlugin.Ctx.Log.Info(this, "DKSQLInteractor plugin shutdown...");
            _pollTimer.Stop();
            _pollTimer.Dispose();
            return true;
        }

        public bool IsWorking()
        {
            // Stop in Shutdown sets Enabled to false, so this returns false afterwards.
            return _pollTimer.Enabled;
        }

        public string GetInteractorName()
        {
            return InteractorName;
        }

        private void Poll(object source, ElapsedEventArgs e)
        {

            // Exchange sets the flag and returns its old value, so only a tick that finds 0 goes
            // ahead. A tick that arrives while a poll is still running is logged and dropped.
            if (Interlocked.Exchange(ref _pollRunning, 1) == 0)
            {
                try
                {
                    using (var connection = new MSSQLConnection(_config))
                    {
                        var cb = new ChequeBuilder(new CheuqeSource(connection, _config), _startDateTimeStore, _reviseDataStore, _lastIdsFilter);
                        cb.Fetch();
                        var files = _reviseDataStore.GetFilesToRevise();
                        foreach (var file in files)
                        {
                            cb.Revise(file);
                            // The file is deleted only after Revise returns; if Revise throws, the
                            // file stays and is revised again on the next poll.
                            _reviseDataStore.RecycleFile(file);
                        }
                    }

                }
                catch (Exception exc)
                {
                    DrugStroeSQLPlugin.Ctx.Log.Error(this, "Exception during poll:" + exc + " " + exc.Message);
                    DrugStroeSQLPlugin.Ctx.Log.Error(this, exc.StackTrace);
                }
                finally
                {
                    // The flag is cleared in finally so that an exception does not block every
                    // later poll.
                    Interlocked.Exchange(ref _pollRunning, 0);
                }

            }
            else
            {
                DrugStroeSQLPlugin.Ctx.Log.Warn(this, "Poll called during another task is running, skip poll");
            }
        }

        public PluginContext Context { get; set; }
    }
}
