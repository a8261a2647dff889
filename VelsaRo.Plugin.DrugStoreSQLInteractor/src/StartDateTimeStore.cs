/*
 * Holds the time from which Fetch reads rows and persists it as dd.MM.yyyy HH:mm:ss text in one
 * file in the data directory. The constructor loads it and falls back to the current time when the
 * file is missing or unreadable, so a first run only captures rows from startup onward.
 * ChequeBuilder sets the property and calls Store after each captured cheque.
 */
using System;
using System.Data.SqlTypes;
using System.IO;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    class StartDateTimeStore
    {
        private readonly string _fullname;
        
        public SqlDateTime StartDateTime { get; set; }

        public StartDateTimeStore(String fileName)
        {
            _fullname = Path.Combine(DrugStroeSQLPlugin.Ctx.AppConfig.DataDir, fileName);
            StartDateTime = new SqlDateTime(DateTime.Now);
            if (File.Exists(_fullname))
            {
                using (StreamReader sr = new StreamReader(_fullname))
                {
                    try
                    {
                        var dateString = sr.ReadLine();
                        DrugStroeSQLPlugin.Ctx.Log.Info(this, "Read string " + dateString);
                        // A null provider means the current culture is used, matching the ToString
                        // call in Store.
                        var dt = DateTime.ParseExact(dateString, "dd.MM.yyyy HH:mm:ss", null);
                        StartDateTime = new SqlDateTime(dt);
                    }
                    catch (Exception e)
                    {
                        DrugStroeSQLPlugin.Ctx.Log.Error(this,
                            "Can't read StartDateTime: " + e.Message+", use current");
                    }
                }
            }
            else
            {
                DrugStroeSQLPlugin.Ctx.Log.Warn(this, "StartDateTime file not found, use current");
            }
            DrugStroeSQLPlugin.Ctx.Log.Info(this, "StartDateTime is " + StartDateTime);
        }

        public void Store()
        {
            try
            {
                using (var sw = new StreamWriter(_fullname))
                {
                    // Overwrites the file; only whole seconds are written, so any fraction of a
                    // second is lost on reload.
                    sw.WriteLine(StartDateTime.Value.ToString("dd.MM.yyyy HH:mm:ss"));
                }
            }
            catch (Exception e)
            {
                DrugStroeSQLPlugin.Ctx.Log.Error(this, "Can't store StartDateTime",e);
            }
        }
    }
}
