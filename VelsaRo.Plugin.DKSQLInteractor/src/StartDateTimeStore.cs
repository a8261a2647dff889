/*
 * Keeps the lower bound for the next head query and persists it as one line in the app data
 * directory, in dd.MM.yyyy HH:mm:ss format.
 */
using System;
using System.IO;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    internal class StartDateTimeStore
    {
        private readonly PluginConfig _config;
        private readonly string _fullname;

        private DateTime _startDateTime;

        public DateTime StartDateTime
        {
            get { return _startDateTime;  }
            // Every assignment stores the value minus StartTimeBackOffest milliseconds, so a value
            // written by Store already carries the offset.
            set { _startDateTime = value - new TimeSpan(0, 0, 0, 0, _config.StartTimeBackOffest);  }
        }

        public StartDateTimeStore(string fileName, PluginConfig config)
        {
            _config = config;
            _fullname = Path.Combine(DKSQLPlugin.Ctx.AppConfig.DataDir, fileName);

            // Fallback when the file is missing or unreadable: now minus the offset, five minutes
            // back by default.
            StartDateTime = DateTime.Now;

            if (File.Exists(_fullname))
            {
                using (var sr = new StreamReader(_fullname))
                {
                    try
                    {
                        var dtStr = sr.ReadLine();
                        DKSQLPlugin.Ctx.Log.Info(this, "Read string " + dtStr);
                        var dt = DateTime.ParseExact(dtStr, "dd.MM.yyyy HH:mm:ss", null);

                        // Assigned to the field, not the property, because the saved value already
                        // had the offset subtracted; going through the setter would push it back
                        // again on every restart.
                        _startDateTime = dt; 
                    }
                    catch (Exception ex)
                    {
                        DKSQLPlugin.Ctx.Log.Error(this, "Can't read StartDateTime: " + ex.Message + ", use current");
                    }
                }
            }
            else
            {
                DKSQLPlugin.Ctx.Log.Warn(this, "StartDateTime file not found, use current");
            }            
            DKSQLPlugin.Ctx.Log.Info(this, "StartDateTime is " + StartDateTime);
        }

        public void Store()
        {
            try
            {
                using (var sw = new StreamWriter(_fullname))
                {
                    // Seconds are kept and fractions dropped; since the head query uses >=, the
                    // truncation only widens the window.
                    sw.WriteLine(StartDateTime.ToString("dd.MM.yyyy HH:mm:ss"));
                }
            }
            catch (Exception ex)
            {
                DKSQLPlugin.Ctx.Log.Error(this, "Can't store StartDateTime", ex);
            }
        }
    }
}
