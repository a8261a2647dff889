/*
 * Turns XML report files into cheque models. ProcessFiles parses each file through ParseReport and
 * XmlDeserializeFromString, then walks days, shops, cash registers, gangs and heads, building one
 * ChequeModel per head with its positions and attributes and registering it. Cashier filtering,
 * seller names, promo suffixes and discount counting go through
 * InternalInteractorContext.Instance. Logging and file completion go through the static
 * MeldeRoPlugin.Ctx, so that context must be set before any file is processed. A file is completed
 * only after all its heads are handled without an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using VelsaRo.Plugin.QuareDor.Models;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Interactor.Files;

namespace VelsaRo.Plugin.QuareDor
{
    public class QuareDor : BaseFileInteractor
    {
        /// <summary>
        /// Built once and shared by every call to XmlDeserializeFromString.
        /// </summary>
        private static readonly XmlSerializer Deserializer = new XmlSerializer(typeof (ReportHeadModel));

        public override void ProcessFiles(List<BaseChequeFileInfo> filesList)
        {
            foreach (var file in filesList)
            {
                var report = ParseReport(file.Path);
                // Null covers both unreadable and empty files; empty ones were already completed
                // inside ParseReport, yet they still log this parse warning.
                if (report == null)
                {
                    MeldeRoPlugin.Ctx.Log.WarnFormat(this, "Failed to parse report: {0}", file.Path);
                    continue;
                }
                MeldeRoPlugin.Ctx.Log.InfoFormat(this, "Report detected: {0}", Path.GetFileName(file.Path));

                // An exception while building cheques skips the rest of this file, including
                // CompleteChequeProcessing, but cheques registered before the failure stay
                // registered.
                try
                {
                    foreach (var day in report.Day)
                    {
                        foreach (var shop in day.Shop)
                        {
                            foreach (var cash in shop.Cash)
                            {
                                foreach (var gang in cash.Gang)
                                {
                                    foreach (var head in gang.Head)
                                    {
                                        // A head without positions yields no cheque at all.
                                        if (head.Position == null) continue;
                                        var posModels = new List<ChequePositionsModel>();
                                        // The discard marker is decided once per cheque from the
                                        // cashier and the sale flag, then appended to every
                                        // position's department string below.
                                        var discardSuffix = InternalInteractorContext.Instance.GetCassirFilter().ShouldDiscardCheque(head.Cashier, head.IsSale)
                                                                ? "&&ignore"
                                                                : "";
                                        foreach (var pos in head.Position)
                                        {
                                            var resolvedSeller = InternalInteractorContext.Instance.ResolveBarcodeToFIO(pos.Barcode, shop.Index);
                                            var promoSuffix = "";
                                            // When several discounts give a suffix, the last
                                            // non-empty one wins: suffixes "a", "", "b" give "b".
                                            // A position without discounts keeps "".
                                            if (pos.Discounts != null)
                                            {
                                                foreach (var discount in pos.Discounts)
                                                {
                                                    var suffix = InternalInteractorContext.Instance.GetPromoSuffix(discount.Type.ToString());
                                                    promoSuffix = suffix != "" ? suffix : promoSuffix;
                                                    // Every discount is counted by position id and type,
                                                    // whether or not it produced a suffix.
                                                    InternalInteractorContext.Instance.GetPromoCounter().AddDiscount(pos.Id.ToString(), discount.Type.ToString(), discount.Sum);
                                                }
                                            }
                                            // The department string is the department number, then
                                            // the promo suffix, then the discard marker; number 3
                                            // with suffix "a" on a discarded cheque gives
                                            // "3a&&ignore". The seller falls back to the report's
                                            // SalesMan when the barcode lookup returns "".
                                            posModels.Add(new ChequePositionsModel(
                                                pos.GoodsName,
                                                pos.Quantity,
                                                pos.Sum,
                                                pos.DiscountSum,
                                                pos.DepartamentNumber + promoSuffix + discardSuffix
                                                ) { Seller = resolvedSeller == "" ? pos.SalesMan : resolvedSeller, ExtId = pos.Code, Barcode = pos.Barcode });
                                        }
                                        // The cheque time is the close timestamp, and procspd
                                        // stores close minus open converted to a string.
                                        var ts = MeldeRoPlugin.Ctx.Helper.ConvertTimestamp(head.DateClose);
                                        var delta = ts - MeldeRoPlugin.Ctx.Helper.ConvertTimestamp(head.DateOpen);
                                        var attributes = new List<ChequeAttributesModel>
                                                             {
                                                                 new ChequeAttributesModel("procspd", Convert.ToString(delta))
                                                             };

                                        // Each entry of the promo counter's result becomes a
                                        // "dsc/" plus key attribute, with its value formatted in
                                        // invariant culture so the text does not depend on the
                                        // machine's culture settings.
                                        attributes.AddRange(InternalInteractorContext.Instance.GetPromoCounter().GetResult().Select(kv => new ChequeAttributesModel(
                                            "dsc/" + kv.Key, kv.Value.ToString(CultureInfo.InvariantCulture))));


                                        var cashierName = InternalInteractorContext.Instance.ResolveCashierName(shop.Index, head.Cashier);
                                        // The sign of the total comes from IsSale, not from the
                                        // report: a Sum of 150 or -150 gives 150 for a sale and
                                        // -150 otherwise.
                                        var cheque = new ChequeModel(null, head.IsSale ? Math.Abs(head.Sum) : -Math.Abs(head.Sum), ts, 1, head.DiscountSum, cashierName, 1, Convert.ToString(head.Id), posModels, attributes)
                                                         {
                                                             PosExtId = Convert.ToString(cash.Number),
                                                             SynthPosExtId = SynthPosExtIdBuilder.Get().SetShopId(shop.Index).SetCashId(Convert.ToString(cash.Number)).Build()
                                                         };
                                        RegisterChequeWithLocalTs(cheque);
                                    }
                                }
                            }
                        }
                    }
                // Reached only when every head of the file was handled without an exception.
                MeldeRoPlugin.Ctx.Helper.CompleteChequeProcessing(file.Path);
                }
                catch (Exception e)
                {
                    MeldeRoPlugin.Ctx.Log.WarnFormat(this, "Report decoding to cheque models failed:{1} \n {0}", e.StackTrace, e.Message);
                }
            }
        }

        private ReportHeadModel ParseReport(string fullPath)
        {
            var fileName = Path.GetFileName(fullPath);
            try
            {
                // Read as Windows-1251 text. Line breaks are then stripped, so a file holding only
                // newlines counts as empty.
                var data = File.ReadAllText(fullPath, Encoding.GetEncoding("Windows-1251"));
                data = data.Replace(Environment.NewLine, "");
                if (string.IsNullOrEmpty(data))
                {
                    MeldeRoPlugin.Ctx.Log.WarnFormat(this, "Empty report found: {0}", fileName);
                    // Only empty files are completed here; files that fail to read or deserialize
                    // are just logged and left uncompleted.
                    MeldeRoPlugin.Ctx.Helper.CompleteChequeProcessing(fullPath);
                    return null;
                }
                return XmlDeserializeFromString(data);
            }
            catch (IOException e)
            {
                MeldeRoPlugin.Ctx.Log.WarnFormat(this, "(IOException) Failed to deserialize report from file: {0}, reason: {1}", fileName, e.Message);
            }
            catch (Exception e)
            {
                MeldeRoPlugin.Ctx.Log.WarnFormat(this, "(Exception) Failed to deserialize report from file: {0}, reason: {1}", fileName, e.Message);
            }
            return null;
        }

        private ReportHeadModel XmlDeserializeFromString(string objectData)
        {
            using (TextReader reader = new StringReader(objectData))
            {
                // "as" yields null if the root object is not a ReportHeadModel; malformed XML
                // still throws and is caught in ParseReport.
                return Deserializer.Deserialize(reader) as ReportHeadModel;
            }
        }

        public override string GetInteractorName()
        {
            return "QuareDor";
        }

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
