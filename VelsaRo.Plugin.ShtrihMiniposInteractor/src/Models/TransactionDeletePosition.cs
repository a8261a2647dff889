/*
 * Turns a parsed TransactionModel into a deleted-position record, using the same field indexes as
 * an added position. Name, barcode and the discounted sum are taken only when there are more than
 * 13 fields; otherwise name and barcode stay empty strings.
 */
#region References

using System;
using System.Globalization;

#endregion

namespace VelsaRo.Plugin.ShtrihMiniposInteractor.Models {
    public class TransactionDeletePosition : TransactionModel
    {
        /// <summary>Артикул</summary>
        public string Code { get; private set; }

        /// <summary>Наименование</summary>
        public string Name { get; private set; }

        /// <summary>Штрихкод</summary>
        public string Barcode { get; private set; }

        /// <summary>Количество</summary>
        public double Amount { get; private set; }

        /// <summary>Сумма до скидок</summary>
        public double RawSum { get; private set; }

        /// <summary>Сумма после скидок</summary>
        public double CleanSum { get; private set; }

        /// <summary>
        /// Fields 7, 10 and 11 are always read, so fewer than 12 fields make this constructor
        /// throw.
        /// </summary>
        public TransactionDeletePosition(TransactionModel tm) : base(tm)
        {
            Code = this.SplitString[7].Trim();
            Name = this.SplitString.Length > 13 ? this.SplitString[17].Trim() : "";
            Barcode = this.SplitString.Length > 13 ? this.SplitString[18].Trim() : "";
            // The invariant culture expects a dot as the decimal separator, so "1.5" parses as 1.5
            // whatever the machine's locale.
            Amount = Double.Parse(this.SplitString[10], CultureInfo.InvariantCulture);
            RawSum = Double.Parse(this.SplitString[11], CultureInfo.InvariantCulture);
            // Short records fall back to RawSum, so both sums are equal when no discounted value
            // is present.
            CleanSum = this.SplitString.Length > 13 ? Double.Parse(this.SplitString[15], CultureInfo.InvariantCulture) : RawSum;
        }
    }
}
