#region References

using System;
using System.Globalization;

#endregion

namespace VelsaRo.Plugin.ShtrihMiniposInteractor.Models {
    /// <summary>
    /// Receipt item removed from the check. It reads the same field positions as an added item.
    /// </summary>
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

        public TransactionDeletePosition(TransactionModel tm) : base(tm)
        {
            Code = this.SplitedString[7].Trim();
            // Records of 13 fields or fewer have no name or barcode, so both are left as empty
            // strings.
            Name = this.SplitedString.Length > 13 ? this.SplitedString[17].Trim() : "";
            Barcode = this.SplitedString.Length > 13 ? this.SplitedString[18].Trim() : "";
            Amount = Double.Parse(this.SplitedString[10], CultureInfo.InvariantCulture);
            RawSum = Double.Parse(this.SplitedString[11], CultureInfo.InvariantCulture);
            // Without the longer record format no discount is known, so the sum after discounts
            // equals the raw sum.
            CleanSum = this.SplitedString.Length > 13 ? Double.Parse(this.SplitedString[15], CultureInfo.InvariantCulture) : RawSum;
        }
    }
}
