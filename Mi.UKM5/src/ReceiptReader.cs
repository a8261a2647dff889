/*
 * Turns the text of one receipt XML document into a ChequeModel. Read parses it with DynamicXml,
 * builds header values and one position per item element, then adds a procspd attribute and a
 * synthetic POS id from the store and POS numbers. Numbers and dates use the invariant culture,
 * and dates must match DateFormat exactly.
 */
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Mi.Context;
using System;
using System.Collections.Generic;
using System.Globalization;
using VelsaRo.SDK;
using VelsaRo.Plugin.RunPosXMLInteractor;

namespace Mi.UKM5
{
    public class ReceiptReader
    {
        // ReSharper disable once InconsistentNaming
        private static readonly string DateFormat = "yyyy-MM-ddTHH:mm:ss";

        private readonly IContext _ctx;
        private readonly SynthPosExtIdBuilder _posExtIdBuilder;

        public ReceiptReader(IContext ctx, SynthPosExtIdBuilder posExtIdBuilder)
        {
            _ctx = ctx;
            _posExtIdBuilder = posExtIdBuilder;
        }

        public ChequeModel Read(string fileContent)
        {
            dynamic root = DynamicXml.Parse(fileContent);
            // Joins the four identifiers with underscores: storeId 12, posNum 3, shiftNum 7 and
            // receiptNum 45 give "12_3_7_45".
            var receiptNumber = string.Join("_", root["storeId"], root["posNum"], root["shiftNum"], root["receiptNum"]);
            var receiptAmount = double.Parse(root.amount, CultureInfo.InvariantCulture);
            var receiptDateTime = DateTime.ParseExact(root.receiptDateTime, DateFormat, CultureInfo.InvariantCulture);
            var receiptOpenTime = Utils.ConvertTimestamp(DateTime.ParseExact(root.receiptOpenDateTime, DateFormat, CultureInfo.InvariantCulture));
            // The subtotal time serves as the close time, and its difference from the open time
            // becomes the procspd attribute below.
            var receiptCloseTime = Utils.ConvertTimestamp(DateTime.ParseExact(root.receiptSubtotalDateTime, DateFormat, CultureInfo.InvariantCulture));

            var items = new List<ChequePositionsModel>();
            foreach (var item in root.item)
            {
                // A malformed quantity or total makes double.Parse throw, so the whole receipt
                // fails.
                items.Add(new ChequePositionsModel(item.article, double.Parse(item.quantity, CultureInfo.InvariantCulture), double.Parse(item.total, CultureInfo.InvariantCulture), 0, null)
                {ExtId = item.article, Seller = item.sellerName});
            }

            var receiptModel = new ChequeModel("", receiptAmount, Utils.ConvertTimestamp(receiptDateTime), 1, 0, root.cashierName, 1, receiptNumber, items, new List<ChequeAttributesModel>{new ChequeAttributesModel("procspd", Convert.ToString(receiptCloseTime - receiptOpenTime))});
            // The builder is shared by every Read call on this instance, so the shop and cash ids
            // are set again before each Build.
            receiptModel.SynthPosExtId = _posExtIdBuilder.SetShopId(root["storeId"]).SetCashId(root["posNum"]).Build();
            return receiptModel;
        }
    }
}
