/*
 * Turns a dynamic tree of documents into ChequeModel objects and passes each one to the callback
 * given to the constructor. For each sale or refund doc, Read parses the header fields, then fills
 * positions (each mapped to a category by CategoryResolver), then payment attributes, then the
 * card attribute, and only then invokes the callback. Docs of any other type are skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using VelsaRo.SDK.Cheque;
using VelsaRo.Plugin.RunPosXMLInteractor.Category;

namespace VelsaRo.Plugin.RunPosXMLInteractor
{
    public class RunPosXMLReader
    {
        private readonly Action<ChequeModel> _chequeAction;
        private readonly CategoryResolver _categoryResolver;

        /// <summary>
        /// Converts to UTC and counts whole seconds since the Unix epoch, rounded to nearest. A
        /// DateTime of Unspecified kind, as ParseExact returns, is treated as local time.
        /// </summary>
        public static long GetTimeSeconds(DateTime dt)
        {
            return (long)Math.Round((dt.ToUniversalTime()-new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc)).TotalSeconds);
        }

        public RunPosXMLReader(
            Action<ChequeModel> chequeAction,
            CategoryResolver categoryResolver)
        {
            _chequeAction = chequeAction;
            _categoryResolver = categoryResolver;
        }

        public void Read(dynamic documents)
        {
            foreach (dynamic doc in documents.doc)
            {
                if (doc["type"] == "sale" || doc["type"] == "refund")
                {
                    // A refund makes the cheque total negative.
                    int sumSign = doc["type"] == "refund" ? -1 : 1;

                    string ts = doc["ts"];
                    // Drops everything from the last underscore on, so "yyMMdd_HHmmss_x" becomes
                    // "yyMMdd_HHmmss" to match ParseExact below. A ts with no underscore makes
                    // Substring throw.
                    ts = ts.Substring(0, ts.LastIndexOf("_", StringComparison.Ordinal));
                    Debug.WriteLine("Rts is"+ts);


                    // The total is parsed with a dot decimal and rounded to 2 places before the
                    // sign is applied, e.g. refund "10.456" gives -10.46.
                    var sum = (double)Math.Round(double.Parse(doc.totals["total"], CultureInfo.InvariantCulture), 2) * sumSign;
                    // The cashier name comes from the first user only.
                    var name = (string)doc.users.user[0]["name"];

                    long time = GetTimeSeconds(DateTime.ParseExact(ts, "yyMMdd_HHmmss", CultureInfo.InvariantCulture));

                    var cheque = new ChequeModel(null, sum, time, 100, 0, name, 1, null, new List<ChequePositionsModel>(), new List<ChequeAttributesModel>());

                    // обязательный список "Позиции"
                    ReadPositions(cheque.Positions, doc.items.item);

                    // необязательный список "Оплаты"
                    ReadPayments(cheque.Attributes, doc.payments);

                    // Атрибуты
                    if (doc.cards != null)
                        cheque.Attributes.Add(new ChequeAttributesModel("withcard", doc.cards.ci[0]["card"]));

                    // Fires once per sale or refund doc, after all of its lists are filled.
                    _chequeAction.Invoke(cheque);
                }
            }
        }

        /// <summary>
        /// Each item adds one position whose price is sum minus discount, e.g. sum "5.00" and
        /// discount "1.25" give price 3.75. A missing qty counts as 1.
        /// </summary>
        private void ReadPositions(List<ChequePositionsModel> positions, dynamic items) 
        {
            foreach (dynamic item in items)
            {
                string name = item["name"];

                var extId = (string)item["key"];
                double price = Math.Round(double.Parse(item["sum"], CultureInfo.InvariantCulture), 2);
                double discount = Math.Round(double.Parse(item["discount"], CultureInfo.InvariantCulture), 2);
                double amount = item["qty"] == null ? 1 : double.Parse(item["qty"], CultureInfo.InvariantCulture);
                // The item key serves both as ExtId and as the category lookup key.
                var category = _categoryResolver.Resolve(extId);
                var position = new ChequePositionsModel(name, amount, Math.Round(price-discount, 2), discount, category)
                { ExtId = extId };
                positions.Add(position);
            }
        }

        /// <summary>
        /// A null payments node adds nothing. Otherwise each payment adds a "paytype" attribute,
        /// and repeated names are kept.
        /// </summary>
        private void ReadPayments(List<ChequeAttributesModel> attrs, dynamic payments)
        {
            if (payments != null)
            {
                foreach (dynamic pay in payments.payment)
                {
                    string name = pay["name"];
                    attrs.Add(new ChequeAttributesModel("paytype", name));
                }
            }
        }
    }
}
