/*
 * Reads delimited price files and registers their rows in the context's register. ProcessFiles
 * asks ParsePriceData for each file's rows, then resets price categories if configured and
 * registers every named row. ParsePriceData reads the file line by line and has ParseHelper split
 * each line with the descriptor's delimiter. A malformed line or a failed row validation rejects
 * the file and renames it with an .err suffix, while a read or other exception rejects it without
 * renaming. Only accepted files reach the finish callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using VelsaRo.SDK.Mi.Context;
using Microsoft.VisualBasic.FileIO;

namespace Mi.PriceUpdater
{
    public class PriceCsvReader
    {
        private readonly IContext _ctx;
        private readonly PriceUpdaterDescriptor _descr;
        /// <summary>
        /// Called with the full path of each accepted file, inside ParsePriceData, so before any of
        /// that file's rows are registered.
        /// </summary>
        private readonly Action<string> _finishFileProcessingAction;
        private readonly ILogger _log;

        public PriceCsvReader(IContext ctx, PriceUpdaterDescriptor descr, Action<string> finishFileProcessingAction)
        {
            _ctx = ctx;
            _descr = descr;
            _finishFileProcessingAction = finishFileProcessingAction;
            _log = ctx.Log;
        }

        public void ProcessFiles(List<string> filesList)
        {
            foreach (var file in filesList)
            {
                var pricesList = ParsePriceData(file);
                // A null list means the file was rejected; an empty one comes from a file whose
                // rows all had fewer than three fields, which was accepted and finished but is
                // still logged here as a parse failure.
                if(pricesList != null && pricesList.Count > 0)
                {
                    _log.Info(this, "Price detected: " + Path.GetFileName(file));
                    // Runs once per file that yielded rows, before any of its rows are registered.
                    if (_descr.PriceCategoryReset)
                        _ctx.Register.PriceCategoryReset();
                    foreach (var priceItem in pricesList)
                    {
                        // Rows whose first field is empty are skipped instead of being registered.
                        if (!string.IsNullOrEmpty(priceItem.Name))
                        {
                            _ctx.Register.PricePosition( priceItem.Name, priceItem.ToDictionary());
                        }
                    }
                }
                else
                {
                    _log.Warn(this, "Failed to parse prices: " + file);
                }
            }
        }

        private List<PricePosition> ParsePriceData(string fullPath)
        {
            List<PricePosition> positionsList = null;
            string file = Path.GetFileName(fullPath);
            // Stays true only when every row parsed and no exception escaped; only then is the
            // finish action called and the list returned.
            bool accepted = true;
            bool parsedAlright = true;
            try
            {
                using (var textFieldParser = new TextFieldParser(fullPath))
                {
                    positionsList = new List<PricePosition>();
                    var lineCounter = 0;
                    while (!textFieldParser.EndOfData)
                    {
                        string[] fields = null;
                        string line = null;
                        try
                        {
                            line = textFieldParser.ReadLine();
                            lineCounter ++;
                            // The outer parser only supplies raw lines; each line is split on its
                            // own by ParseHelper with the configured delimiter.
                            fields = ParseHelper(line);
                        }
                        catch (MalformedLineException ex)
                        {
                            _log.Warn(this, string.Format(" Failed to parse lineno: {0} line: {1}, reason: {2}", lineCounter, line, ex.Message));
                            parsedAlright = false;
                        }
                        // Also reached after a MalformedLineException, when fields is still null.
                        // Short rows such as Tea,Drinks, which have two fields, are skipped
                        // without rejecting the file.
                        if (fields == null || fields.Length < 3)
                        {
                            _log.Warn(this, "Too few fields:" + line);
                            continue;
                        }
                        try
                        {
                            var priceItem = new PricePosition {Name = fields[0], Category = fields[1], Price = fields[2] };
                            // A fourth field, as in Tea,Drinks,4.50,T1, becomes ExtId T1; any
                            // further fields are ignored.
                            if (fields.Length > 3)
                                priceItem.ExtId = fields[3];
                            positionsList.Add(priceItem);
                        }
                        catch (ValidationException ex)
                        {
                            _log.Warn(this, string.Format("(ValidationException) Failed to validate dataset: {0}, reason: {1}", file, ex.Message));
                            parsedAlright = false;
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                _log.Warn(this, string.Format("(IOException) Failed to deserialize price from file: {0}, reason: {1}", file, ex.Message));
                accepted = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                _log.Warn(this, string.Format("(Exception) Failed to deserialize price from file: {0}, reason: {1}", file, ex.Message));
                accepted = false;
            }

            // One bad row rejects the whole file: the list is discarded and prices.csv becomes
            // prices.csv.err, and a failed rename is only logged.
            if (!parsedAlright)
            {
                positionsList = null;

                try
                {
                    File.Move(fullPath, fullPath+ ".err");
                }
                catch (Exception ex)
                {
                    _log.Warn(this, "And failed to rename him because of " + ex.Message);
                }
                accepted = false;
            }

            if(accepted)
                _finishFileProcessingAction(fullPath);

            return accepted ? positionsList : null;
        }

        private string[] ParseHelper(string line)
        {
            // Each line gets its own parser so that quoting and trimming apply; with a comma
            // delimiter, "Tea, green",Drinks,4.50 yields three fields, and the comma stays inside
            // the first field.
            using(var stream = new MemoryStream(Encoding.UTF8.GetBytes(line)))
            using (var parser = new TextFieldParser(stream))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(_descr.Delimitter);
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = true;
                return parser.ReadFields();
            }
        }
    }
}
