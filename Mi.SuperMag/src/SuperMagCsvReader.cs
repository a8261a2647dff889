/*
 * Turns SuperMag cheque files, given as a list of paths, into cheque models and registers them
 * with the context. For each path, ParseChequeFile checks that the file can be opened exclusively,
 * reads it as comma-delimited cp866 text into rows, and builds a SuperMagChequeModel from those
 * rows, passing along the seller-name resolver. The same method then either hands the path to the
 * finish action or renames it to ".err". ProcessFiles maps each parsed cheque and its positions
 * into ChequeModel and ChequePositionsModel objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Mi.Context;
using Microsoft.VisualBasic.FileIO;
using Mi.SuperMag.Models;

namespace Mi.SuperMag
{
    /// <summary>
    /// Процессор директории выгрузки
    /// </summary>
    public class SuperMagCsvReader
    {
        private readonly IContext _ctx;
        /// <summary>
        /// Called while a SuperMagChequeModel is built, to turn a cashier or seller identifier into
        /// a display name.
        /// </summary>
        private readonly Func<String, String> _sellerResolveFunc;
        /// <summary>
        /// One builder instance serves every file, so the shop and cash ids are set again for each
        /// cheque before Build.
        /// </summary>
        private readonly SynthPosExtIdBuilder _posExtIdBuilder;
        /// <summary>
        /// Receives the full path of each successfully parsed file, while its lock is not held.
        /// </summary>
        private readonly Action<String> _finishAction;
        /// <summary>
        /// When true, each position's Seller field takes the position's Cashier value.
        /// </summary>
        private readonly Boolean _fallBackToCashier;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="ctx">Контекст для логирования и прочих плюшек.</param>
        /// <param name="sellerResolveFunc">Метод определения имени кассира по его идентификатору.</param>
        /// <param name="posExtIdBuilder">Построитель синтетического идентификатора кассы.</param>
        /// <param name="finishAction">Действие по завершении обработки файла.</param>
        /// <param name="fallbackToCashier">Указывает, указывать ли в позициях кассира вместо продавца.</param>
        public SuperMagCsvReader(IContext ctx, Func<String, String> sellerResolveFunc, SynthPosExtIdBuilder posExtIdBuilder,
            Action<String> finishAction, Boolean fallbackToCashier)
        {
            _ctx = ctx;
            _sellerResolveFunc = sellerResolveFunc;
            _posExtIdBuilder = posExtIdBuilder;
            _finishAction = finishAction;
            _fallBackToCashier = fallbackToCashier;
        }

        /// <summary>
        /// Обработать файлы в директории
        /// </summary>
        public void ProcessFiles(List<String> filesList)
        {
            foreach (var path in filesList)
            {
                // Returns null for a locked, unreadable or unparsable file; the finish-or-rename
                // decision has already been made inside the call.
                var cheque = ParseChequeFile(path);

                if (cheque == null)
                {
                    _ctx.Log.Warn(this, $"Failed to parse cheque: {path}");
                    continue;
                }
                _ctx.Log.Info(this, $"Cheque detected: {Path.GetFileName(path)}");
                // Each position's own name doubles as its ExtId.
                var positions = cheque.ChequePositions
                    .Select( position => new ChequePositionsModel(position.Name, position.Quantity, position.TotalRub, 0, "") {
                            ExtId = position.Name,
                            Seller = _fallBackToCashier ? position.Cashier : position.Seller
                        }
                    ).ToList();
                var timestamp = Utils.ConvertTimestamp(cheque.Time);
                // Only the shop index is separated by an underscore. Cash number, original date,
                // original time and cheque number are joined with no separator, so shop 12, cash 3
                // and the parts "A", "B", "7" give "12_3AB7".
                var extId = $"{cheque.ShopIndex}_{cheque.CashNumber}{cheque.OrigDate}{cheque.OrigTime}{cheque.Number}";

                // A return cheque is registered with its sum negated, so a return of 100 is stored
                // as -100.
                var chequeModel = new ChequeModel(null, cheque.IsReturn ? -cheque.Sum : cheque.Sum, timestamp, 1, 0, cheque.Cashier,
                    1, extId, positions, new List<ChequeAttributesModel>())
                {
                    SynthPosExtId = _posExtIdBuilder
                        .SetShopId(Convert.ToString(cheque.ShopIndex))
                        .SetCashId(Convert.ToString(cheque.CashNumber))
                        .Build()
                };
                
                // The POS external id is the same value as the synthetic one built from shop and
                // cash.
                chequeModel.PosExtId = chequeModel.SynthPosExtId;
                _ctx.Register.Cheque(chequeModel, true, 0);
            }
        }

        private SuperMagChequeModel ParseChequeFile(String fullPath)
        {
            SuperMagChequeModel result = null;
            var fileName = Path.GetFileName(fullPath);

            var success = true;
            // Marks a file that was locked, so that it is left untouched for a later pass instead
            // of being finished or renamed.
            var dirty = false;
            try   
            {
                if (IsFileLocked(new FileInfo(fullPath)))
                {
                    dirty = true;
                    // The lock case is routed through the IOException handler so that it is logged
                    // and gives a null result. Dirty still skips the rename.
                    throw new IOException("File locked");
                }
                using (var csvReader = new TextFieldParser(fullPath, Encoding.GetEncoding("cp866")))
                {
                    csvReader.TextFieldType = FieldType.Delimited;
                    // Quoted fields may contain commas; only unquoted commas split a row into
                    // fields.
                    csvReader.HasFieldsEnclosedInQuotes = true;
                    csvReader.SetDelimiters(",");
                    var chequeItems = new List<String[]>();
                    while (!csvReader.EndOfData)
                    {
                        chequeItems.Add(csvReader.ReadFields());
                    }

                    // All rows are read before the model is built. If the model constructor
                    // throws, result stays null and the file is treated as failed.
                    result = new SuperMagChequeModel(chequeItems, _sellerResolveFunc, _ctx.Log);
                }
            } catch (IOException ioe)
            {
                _ctx.Log.Warn(this,
                    $"(IOException) Failed to deserialize cheque from file: {fileName}, reason: " + ioe.Message);
                success = false;
            }
            catch (Exception e)
            {
                _ctx.Log.Warn(this, $"(Exception) Failed to deserialize cheque from file: {fileName}, reason: " + e.Message);
                success = false;
            }

            // Only files that were opened are finished or renamed; a locked file keeps its name
            // and is seen again.
            if(!dirty)
            {
                if (success)
                    _finishAction(fullPath);
                else
                {
                    //Переименовываем файл, чтобы не происходило попыток его открыть, если все же происходит ошибка, логируем ее
                    try
                    {
                        // The ".err" suffix takes the file out of later processing. If the move
                        // fails, the file stays in place and may be retried.
                        File.Move(fullPath, fullPath + ".err");
                    }
                    catch (Exception e)
                    {
                        _ctx.Log.Warn(this, "And failed to rename him because of " + e.Message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the file for reading with FileShare.None and closes it at once; the open succeeds
        /// only if no other handle is open.
        /// </summary>
        private Boolean IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                // FileNotFoundException derives from IOException, so a file that no longer exists
                // also counts as locked. Other exceptions, such as access denial, go up to the
                // general handler in ParseChequeFile, which leads to a rename.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
    }
}
