/*
 * Reads price tables from dBASE files matched by the watch filter and sends each row to the web
 * API as a price update. ProcessFiles passes each file path to ParsePriceData. That method resets
 * price categories, then reads the records together with their memo file. For each row it builds a
 * name, category and external id and checks them with CheckCorrectDataset. Rows that fail the
 * checks are logged and skipped while reading continues, and afterwards the table and memo are
 * renamed with an ".err" suffix. Only a file that reads without exceptions and has no invalid row
 * is marked complete, for both table and memo.
 */
using DotNetDBF;
using VelsaRo.SDK.Interactor.Files;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;

namespace VelsaRo.Plugin.PriceUpdaterDBF
{
    public class PriceUpdaterDbf : BaseFileInteractor
    {
        public override string GetInteractorName()
        {
            return "PriceUpdaterDBF";
        }

        public override void ProcessFiles(List<BaseChequeFileInfo> filesList)
        {
            foreach (var file in filesList)
            {
                // The result reflects only row validation, so a file that could not be read is
                // logged inside ParsePriceData and still returns true here.
                var parseRes = ParsePriceData(file.Path);

                if (!parseRes)
                {
                    Plugin.Ctx.Log.WarnFormat(this, "Parse failed for file: {0}", file.Path);
                }
            }
        }

        private bool ParsePriceData(string fullPath)
        {
            // Runs once per file before any row is read, even when the file then fails to open.
            Plugin.Ctx.WebApi.PriceCategoryReset();

            var fileName = Path.GetFileName(fullPath);

            var deserializeSuccess = true;
            var validationSuccess = true;

            // Swaps the last three characters for the memo extension in the table's letter case, e.g.
            // "C:\in\p.dbf" becomes "C:\in\p.fpt" and "P.DBF" "P.FPT". This relies on a three-letter
            // extension, which the "*.dbf" watch filter gives.
            var dataMemo = fullPath.Substring(0, fullPath.Length - 3) + (fullPath.EndsWith("DBF") ? "FPT" : "fpt");

            try
            {
                using (DBFReader reader = new DBFReader(fullPath))
                {
                    reader.CharEncoding = Encoding.GetEncoding("Windows-1251");
                    reader.DataMemoLoc = dataMemo;

                    int line = 0;
                    while (true)
                    {
                        ++line;
                        
                        object[] rowData = reader.NextRecord();

                        // NextRecord returns null past the last record, which ends the loop.
                        if (rowData == null) break;

                        // Keyed by column name. A repeated name makes Add throw ArgumentException,
                        // which the outer catch treats as a read failure that ends the file.
                        var returnDict = new Dictionary<String, object>();

                        for (var i = 0; i < rowData.Length; ++i)
                            returnDict.Add(reader.Fields[i].Name, rowData[i]);

                        // A missing MARKA, PROFIL, NAME or NNUM column throws, and the general
                        // handler ends the file, though rows already sent stay sent. For example,
                        // MARKA "A" and PROFIL "B" give category "A&&B", and if only one is set,
                        // that one is used. If both are empty, the PROFIL value is kept and
                        // validation then turns it into "*".
                        string category,
                               marka = (String)returnDict["MARKA"],
                               profil = (String)returnDict["PROFIL"];

                        // категория = марка + "&&" + профиль
                        if (String.IsNullOrEmpty(marka))
                            category = profil;
                        else if (String.IsNullOrEmpty(profil))
                            category = marka;
                        else
                            category = marka + "&&" + profil;

                        // Price is never taken from the record, so CheckCorrectDataset always adds
                        // it as "0".
                        Dictionary<FieldNames, String> oneRowDict = new Dictionary<FieldNames,string>()
                        {
                            { FieldNames.Name, (String)returnDict["NAME"] },
                            { FieldNames.ExtId, (String)returnDict["NNUM"] },
                            { FieldNames.Category, category }
                        };

                        try
                        {
                            // Validation can add Category "*" and Price "0" to this dictionary,
                            // and those values are what gets sent.
                            CheckCorrectDataset(oneRowDict);
                        }
                        catch (ValidationException e)
                        {
                            Plugin.Ctx.Log.WarnFormat(this, "(ValidationException) Failed to validate dataset: {0}, reason: {1}, line:{2}", fileName, e.Message, line);
                            validationSuccess = false;
                            // Nulling the row skips sending it. Reading continues so every invalid
                            // row in the file is logged.
                            oneRowDict = null;
                        }

                        if (oneRowDict != null)
                        {
                            // Name goes to PriceUpdate as its own argument. The other keys become
                            // the enum names "Category", "Price" and "ExtId".
                            var dict = oneRowDict.Where(d => d.Key != FieldNames.Name)
                                .ToDictionary(d => d.Key.ToString(), d => d.Value);

                            Plugin.Ctx.WebApi.PriceUpdate(oneRowDict[FieldNames.Name], dict);
                        }
                    }
                }
            }
            catch (IOException e)
            {
                // IOException is caught before the general handler so it is logged with its own
                // prefix. In both cases the file is not marked complete.
                Plugin.Ctx.Log.WarnFormat(this, "(IOException) Failed to deserialize price from file: {0}, reason: {1}", fileName, e.Message);
                deserializeSuccess = false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                Plugin.Ctx.Log.WarnFormat(this, "(Exception) Failed to deserialize price from file: {0}, reason: {1}", fileName, e.Message);
                deserializeSuccess = false;
            }

            if (!validationSuccess)
            {
                try
                {
                    // The table is moved before the memo, so if the second move fails only the
                    // table carries the suffix.
                    File.Move(fullPath, fullPath + ".err");
                    File.Move(dataMemo, dataMemo + ".err");
                }
                catch (Exception e)
                {
                    Plugin.Ctx.Log.WarnFormat(this, "And failed to rename him because of {0}", e.Message);
                }
                
                // Ensures a file with an invalid row is never marked complete, even though its
                // valid rows were already sent.
                deserializeSuccess = false;
            }
            
            if (deserializeSuccess)
            {
                // Reached only when the whole file was read without exceptions and every row
                // passed validation.
                Plugin.Ctx.Helper.CompleteChequeProcessing(fullPath);
                Plugin.Ctx.Helper.CompleteChequeProcessing(dataMemo);
            }

            return validationSuccess;
        }

        /// <summary>
        /// Проверяет словарь с информацией по имени, категории и цене. Выбрасывает ValidationException
        /// в случае, если где-то накосячено.
        /// </summary>
        /// <param name="oneRowDict">входной словарь</param>
        private void CheckCorrectDataset(Dictionary<FieldNames, string> oneRowDict)
        {
            // Name
            string nameValue;
            // Values are trimmed only for the checks. A value that passes is sent untrimmed, and
            // only a missing or blank category or price is replaced in the dictionary.
            oneRowDict.TryGetValue(FieldNames.Name, out nameValue);

            if (nameValue == null) throw new ValidationException("name not set");

            nameValue = nameValue.Trim();
            
            if (nameValue.Length == 0) throw new ValidationException("name empty");

            // The limit applies to the trimmed length: 200 characters pass, 201 throw.
            if (nameValue.Length > 200) throw new ValidationException("name too long");

            // Category
            string categoryValue;
            oneRowDict.TryGetValue(FieldNames.Category, out categoryValue);

            // A null or whitespace-only category becomes "*". A longer category is checked against
            // the 100-character limit after trimming.
            if (categoryValue == null) 
                oneRowDict[FieldNames.Category] = "*";
            else 
            {
                categoryValue = categoryValue.Trim();
                
                if (categoryValue.Length > 100) throw new ValidationException("category too long");

                if (categoryValue.Length == 0)
                    oneRowDict[FieldNames.Category] = "*";
            }

            // Price
            string priceValue;
            // Rows built by ParsePriceData have no price, so this always sets "0" for them.
            oneRowDict.TryGetValue(FieldNames.Price, out priceValue);
            
            if (priceValue == null) 
                oneRowDict[FieldNames.Price] = "0";
            else 
            {
                priceValue = priceValue.Trim();
                
                if (priceValue.Length == 0)
                    oneRowDict[FieldNames.Price] = "0";
            }

            // ExtId
            string extIdValue;
            oneRowDict.TryGetValue(FieldNames.ExtId, out extIdValue);

            // ExtId is optional, so null passes. A present value that is blank or longer than 40
            // characters after trimming throws.
            if (extIdValue != null) 
            {
                extIdValue = extIdValue.Trim();

                if (extIdValue.Length == 0) 
                    throw new ValidationException("extId empty");

                if (extIdValue.Length > 40) 
                    throw new ValidationException("extId too long");
            }
        }

        public override string GetWatchFilter()
        {
            return "*.dbf";
        }

        public override bool GetLocalTsConvert()
        {
            return true;
        }

        /// <summary>
        /// Private, so only CheckCorrectDataset throws it and only the per-row catch handles it.
        /// Other ArgumentExceptions reach the outer handler and end the file.
        /// </summary>
        private class ValidationException : ArgumentException 
        {
            public ValidationException(string message) :base(message)
            {
            }
        }
    }
}
