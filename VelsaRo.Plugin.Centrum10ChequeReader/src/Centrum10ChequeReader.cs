/*
 * Turns XML purchase reports picked up by the file watcher into cheques. ProcessFiles hands each
 * file path to ParseReport, which reads the text, deserializes it through the shared serializer
 * and marks the file as processed. Each parsed purchase then becomes a ChequeModel with its
 * positions and attributes, and is registered. A file that fails to parse is logged and skipped,
 * so one bad file does not stop the others in the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using VelsaRo.Plugin.Centrum10ChequeReader.Models;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Interactor.Files;
namespace VelsaRo.Plugin.Centrum10ChequeReader
{
    public class Centrum10ChequeReader : BaseFileInteractor
    {
        /// <summary>
        /// Built once and shared by every reader instance, since ParseReport deserializes each file
        /// through it.
        /// </summary>
        private static readonly XmlSerializer Deserializer =new XmlSerializer(typeof(PurchasesModel));

        public override void ProcessFiles(List<BaseChequeFileInfo> filesList)
        {
            foreach (var file in filesList)
            {
                // Null means the file was empty or could not be read or parsed. ParseReport has
                // already logged the cause and, except after an IOException, completed the file.
                var report = ParseReport(file.Path);
                if (report != null)
                {
                    Centrum10Plugin.Ctx.Log.InfoFormat(this, "Report detected: {0}",Path.GetFileName(file.Path));
                    try
                    {
                        // An exception in any purchase leaves this loop, so the remaining
                        // purchases of the same report are skipped and only a warning is written.
                        foreach (var purchase in report.Purchases)
                        {
                            var positions = new List<ChequePositionsModel>();
                            // A purchase without a positions element gives a cheque without
                            // positions.
                            foreach (var position in purchase.Positions ?? new PositionsModel[0])
                            {
                                // The discount is derived rather than read: amount 100 with
                                // costWithDiscount 85 gives 15. The goods code serves as both the
                                // position code and ExtId.
                                positions.Add(new ChequePositionsModel(position.GoodsCode, position.Count,
                                    position.Amount,
                                    position.Amount - position.CostWithDiscount, position.DepartNumber)
                                {
                                    ExtId = position.GoodsCode,
                                    Barcode = position.BarCode
                                });
                            }
                            
                            var attributes = new List<ChequeAttributesModel>();
                            if (purchase.Card!=null)
                            {
                                attributes.Add(new ChequeAttributesModel("with_card", purchase.Card.Number));
                            }
                            long saleTimestamp = Centrum10Plugin.Ctx.Helper.ConvertTimestamp(purchase.SaleTime);
                            // BeginTime keeps its default when the begintime attribute is absent,
                            // and then no "procspd" attribute is added. Otherwise converted values
                            // 1090 and 1000 give "90".
                            if (purchase.BeginTime != default(DateTime))
                            {
                                long processingTime = saleTimestamp-Centrum10Plugin.Ctx.Helper.ConvertTimestamp(purchase.BeginTime);
                                attributes.Add(new ChequeAttributesModel("procspd",Convert.ToString(processingTime)));
                            }

                            // Shop 12, cash 3, converted time T and number 45 give "12-3-T-45", so
                            // the same purchase always yields the same id.
                            string nativeId = string.Join("-", purchase.Shop, purchase.Cash, saleTimestamp,purchase.Number);
                            int type = purchase.OperationType ? 1 : -1;
                            // The sign comes only from operationType: amount -250 with
                            // operationType true becomes 250, and amount 250 with operationType
                            // false becomes -250.
                            var cheq = new ChequeModel(null, Math.Abs(purchase.Amount) * type, saleTimestamp, 1,
                                purchase.DiscountAmount, purchase.UserName, 1, nativeId, positions, attributes);
                            // Shop 12 and cash 3 give "12_3".
                            cheq.PosExtId = purchase.Shop+"_"+purchase.Cash;
                            cheq.SynthPosExtId = SynthPosExtIdBuilder.Get()
                                .SetShopId(purchase.Shop).SetCashId(purchase.Cash).Build();
                            RegisterChequeWithLocalTs(cheq);
                        }
                    }
                    catch (Exception ex)
                    {
                        Centrum10Plugin.Ctx.Log.WarnFormat(this, "Report decoding to cheque models failed:{1} \n {0}", ex.StackTrace,ex.Message);
                    }
                }
                else
                {
                    Centrum10Plugin.Ctx.Log.WarnFormat(this, "Failed to parse report: {0}", file.Path);
                }
            }
        }

        private PurchasesModel ParseReport(string fullPath)
        {
            PurchasesModel report = null;
            var filename = Path.GetFileName(fullPath);
            var canCompleteRouting = true;
            try
            {
                var text = File.ReadAllText(fullPath, Encoding.UTF8);
                    // Line breaks are removed before the emptiness check, so a file holding only
                    // line breaks is treated as empty.
                    text = text.Replace(Environment.NewLine, "");
                if (string.IsNullOrEmpty(text))
                {
                    Centrum10Plugin.Ctx.Log.WarnFormat(this, "Empty report found: {0}", filename);
                    // Empty files are completed here and return early, which skips the completion
                    // call at the end.
                    Centrum10Plugin.Ctx.Helper.CompleteChequeProcessing(fullPath);
                    return null;
                }
                report = XmlDeserializeFromString(text);
            }
            catch (IOException ioe)
            {
                Centrum10Plugin.Ctx.Log.WarnFormat(this, "(IOException) Failed to deserialize report from file: {0}, reason: {1}", filename, ioe.Message);
                // Only an I/O failure keeps the file from being completed. Any other failure, such
                // as malformed XML, still completes it and returns null.
                canCompleteRouting = false;
            }
            catch (Exception e)
            {
                Centrum10Plugin.Ctx.Log.WarnFormat(this, "(Exception) Failed to deserialize report from file: {0}, reason: {1}", filename, e.Message);
            }
            if(canCompleteRouting) Centrum10Plugin.Ctx.Helper.CompleteChequeProcessing(fullPath);
            return report;
        }

        private PurchasesModel XmlDeserializeFromString(string objectData)
        {
            // A document carrying a DTD makes the reader throw, which ParseReport catches and logs
            // as a general failure.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var stringReader = new StringReader(objectData))
            using (var xmlReader = XmlReader.Create(stringReader, settings))
            {
                return Deserializer.Deserialize(xmlReader) as PurchasesModel;
            }
        }

        /// <summary>
        ///     Название интегратора
        /// </summary>
        public override string GetInteractorName()
        {
            return "Contoso XML Cheque Reader";
        }

        /// <summary>
        ///     Фильтр для мониторинга файлов
        /// </summary>
        public override string GetWatchFilter()
        {
            return "*.xml";
        }

        public override bool GetLocalTsConvert()
        {
            return true;
        }
    }
}
