using System;
using System.Globalization;

namespace VelsaRo.Plugin.CommonCSVInteractor.Models
{
    /// <summary>
    /// One position row of the cheque file. Columns, in this order:
    /// ChequeDateTime (yyyy-MM-dd HH:mm:ss); TradePoint; KassNo; ExtChequeId; Operation (1 sale,
    /// else refund); GoodId; GoodName; Category; Amount; Sum; Discount; Seller. Numbers use a dot.
    /// </summary>
    public class CSVRowModel
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private const int FieldCount = 12;

        public DateTime ChequeDateTime { get; private set; }
        public string TradePoint { get; private set; }
        public string KassNo { get; private set; }
        public string ExtChequeId { get; private set; }
        public int Operation { get; private set; }
        public string GoodId { get; private set; }
        public string GoodName { get; private set; }
        public string Category { get; private set; }
        public double Amount { get; private set; }
        public double Sum { get; private set; }
        public double Discount { get; private set; }
        public string Seller { get; private set; }

        /// <summary>
        /// Null when the row has too few fields or a date or number can't be read.
        /// </summary>
        public static CSVRowModel Parse(string[] fields)
        {
            if (fields == null || fields.Length < FieldCount) return null;
            DateTime dateTime;
            int operation;
            double amount, sum, discount;
            if (!DateTime.TryParseExact(fields[0].Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime)
                || !int.TryParse(fields[4].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out operation)
                || !double.TryParse(fields[8].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out amount)
                || !double.TryParse(fields[9].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out sum)
                || !double.TryParse(fields[10].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out discount))
                return null;
            return new CSVRowModel
            {
                ChequeDateTime = dateTime,
                TradePoint = fields[1].Trim(),
                KassNo = fields[2].Trim(),
                ExtChequeId = fields[3].Trim(),
                Operation = operation,
                GoodId = fields[5].Trim(),
                GoodName = fields[6].Trim(),
                Category = fields[7].Trim(),
                Amount = amount,
                Sum = sum,
                Discount = discount,
                Seller = fields[11].Trim()
            };
        }
    }
}
