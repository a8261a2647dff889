/*
 * Parses one split row into a cheque position. Numbers are read with the invariant culture, so a
 * dot is the decimal separator. The seller and cashier codes are mapped to names through the
 * supplied resolver.
 */
namespace Mi.SuperMag.Models
{
    using System;
    using System.Globalization;

    public class SuperMagPositionModel : BaseSuperMagModel
    {
        public string Name { get; private set; }

        public double Quantity { get; private set; }

        public double TotalRub { get; private set; }

        public string Seller { get; private set; }

        public int PosNo { get; private set; }

        public string Cashier { get; private set; }

        public SuperMagPositionModel(string[] item, Func<string, string> sellerResolveFunc)
        {
            this.Name = item[8 - BaseSuperMagModel.DocOffset];
            this.Quantity = Double.Parse(item[11 - BaseSuperMagModel.DocOffset], CultureInfo.InvariantCulture);
            this.TotalRub = Double.Parse(item[14 - BaseSuperMagModel.DocOffset], CultureInfo.InvariantCulture);

            this.Seller = item[16 - BaseSuperMagModel.DocOffset];
            this.Cashier = item[17 - BaseSuperMagModel.DocOffset];

            // The cheque uses this value to drop duplicate rows.
            this.PosNo = int.Parse(item[5 - BaseSuperMagModel.DocOffset]);
            
            var resolvedsellername = sellerResolveFunc.Invoke(this.Seller);

            // A resolver result equal to the trimmed raw code counts as no match and is replaced
            // by a fixed placeholder.
            this.Seller =
                resolvedsellername.Equals(this.Seller.Trim()) ?
                "Неизвестный продавец" :
                resolvedsellername;

            var resolvedcashiername = sellerResolveFunc.Invoke(this.Cashier);

            this.Cashier =
                resolvedcashiername.Equals(this.Cashier.Trim()) ?
                "Неизвестный кассир" :
                resolvedcashiername;
        }
    }
}
