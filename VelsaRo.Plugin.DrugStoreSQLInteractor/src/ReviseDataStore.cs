/*
 * Keeps per-day files of captured cheque ids in the work directory, named revise_dd.MM.yyyy.txt
 * after the local date of capture. During capture each id is appended to today's file. On a later
 * day, GetFilesToRevise lists the older files, their date and ids drive a revision query, and
 * RecycleFile deletes each file afterwards. CalcChequeId defines the id format that both the
 * writer and the revision compare against.
 */
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    public class ReviseDataStore
    {
        private static readonly String FileFormatStr = "revise_{0}.txt";
        private static readonly String FileDateFormat = "dd.MM.yyyy";

        private readonly string _workDir;

        public ReviseDataStore(string workDir)
        {
            _workDir = workDir;
        }

        public string CalcChequeId(ChequeModel cm)
        {
            // This is plain string concatenation; for example, Timestamp 1000004, PosExtId "3" and
            // ExtId "1234" give "100000431234".
            return cm.Timestamp + cm.PosExtId + cm.ExtId; // возьмем время + пос ид + внешний ид
        }

        public void StoreIdFromCheque(ChequeModel cm)
        {
            StoreId(CalcChequeId(cm));
        }

        public void StoreId(String id)
        {
            // The file is chosen by the current date, not by the cheque's DT.
            var fileName = GetFileNameForDate(DateTime.Now); // имя ревиз файла
            var fullName = FullPath(fileName); // формируем полное имя
            try
            {
                // Opens in append mode and creates the file if it is missing.
                using (var sw = new StreamWriter(fullName, true))
                {
                    sw.WriteLine(id); // пишем время + пос ид + внешний ид вобщем id
                }
            }
            catch (Exception e)
            {
                DrugStroeSQLPlugin.Ctx.Log.Error(this, "Can't store StartDateTime", e);
            }
        }

        public List<String> GetFilesToRevise()
        {
            var files = Directory.GetFiles(_workDir, "revise*.txt");
            // Names are rebuilt from the parsed dates, and today's file is left out because it is
            // still being appended to. A name that matches revise*.txt but lacks a date at
            // positions 7 to 16 makes parsing throw, which fails the whole poll.
            return files.Select(Path.GetFileName).Select(GetDateFromFile).Where(x => x.Date != DateTime.Now.Date).Select(GetFileNameForDate).ToList();
        }

        public List<String> GetIdsFromFile(String fileName)
        {
            var fullName = FullPath(fileName);
            var list = new List<String>();
            if (File.Exists(fullName))
            {
                using (var sr = new StreamReader(fullName))
                {
                    try
                    {
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            // Lines of five characters or fewer are skipped.
                            if (line != null && line.Length > 5)
                                list.Add(line);
                        }
                    }
                    catch (Exception e)
                    {
                        DrugStroeSQLPlugin.Ctx.Log.Error(this, "Can't read Revise data " + e.Message);
                    }
                }
            }
            else
            {
                // With an empty list, every cheque of that day counts as missing and is captured
                // again.
                DrugStroeSQLPlugin.Ctx.Log.Warn(this, "Revise data file not found, return empty list");
            }

            DrugStroeSQLPlugin.Ctx.Log.Info(this, list.Count + " ids readed");

            return list;
        }

        public DateTime GetDateFromFile(String fileName)
        {
            // "revise_" is 7 characters long, so the next 10 are the dd.MM.yyyy date. The
            // invariant culture keeps this parsing in step with GetFileNameForDate.
            return DateTime.ParseExact(fileName.Substring(7, 10), FileDateFormat, CultureInfo.InvariantCulture);
        }

        public String GetFileNameForDate(DateTime dt)
        {
            return String.Format(FileFormatStr, dt.ToString(FileDateFormat, CultureInfo.InvariantCulture));
        }

        public void RecycleFile(string fileName)
        {
            DrugStroeSQLPlugin.Ctx.Log.Info(this, "Delete file:" + FullPath(fileName));
            File.Delete(FullPath(fileName));
        }

        private string FullPath(string fileName)
        {
            return Path.Combine(_workDir, fileName);
        }

    }
}
