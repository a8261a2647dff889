/*
 * Turns an already parsed TransactionModel into an added-position record by reading fixed indexes
 * of its SplitString fields. Code and quantity always come from the same places; name, barcode and
 * discounted sum are read only when there are more than 13 fields.
 */
#region References

using System;
using System.Globalization;

#endregion

namespace VelsaRo.Plugin.ShtrihMiniposInteractor.Models {
    public class TransactionAddPosition : TransactionModel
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
        /// Indexes 7, 10 and 11 are read unconditionally, so SplitString needs at least 12 fields.
        /// </summary>
        public TransactionAddPosition(TransactionModel tm) : base(tm)
        {
            Code = this.SplitString[7].Trim();
            Name = this.SplitString.Length > 13 ? this.SplitString[17].Trim() : "";
            Barcode = this.SplitString.Length > 13 ? this.SplitString[18].Trim() : "";
            // Invariant culture parses "2.5" as 2.5 on any system locale; text that is not a
            // number throws.
            Amount = Double.Parse(this.SplitString[10], CultureInfo.InvariantCulture);
            RawSum = Double.Parse(this.SplitString[11], CultureInfo.InvariantCulture);
            // With 13 or fewer fields there is no discount value, so CleanSum copies RawSum; for
            // example, RawSum 100 gives CleanSum 100.
            CleanSum = this.SplitString.Length > 13 ? Double.Parse(this.SplitString[15], CultureInfo.InvariantCulture) : RawSum;
        }
    }
}
