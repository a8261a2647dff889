/*
 * Turns one split CSV row into a sales position by reading fixed columns, then replaces the seller
 * with a resolved cashier name.
 */
using System;
using System.Globalization;
using Mi.SuperMag.Models;

namespace VelsaRo.Plugin.SuperMagCsvReader.Models
{
    public class SuperMagPositionModel : BaseSuperMagModel
    {
        #region Properties
        
        public string Name {
            get; private set;
        }
        public double Quantity {
            get; private set;
        }
        public double TotalRub {
            get; private set;
        }
        public string Seller {
            get; private set;
        }
        public int PosNo
        {
            get; private set;
        }
        #endregion

        #region Public Methods

        public SuperMagPositionModel(string[] item) {
            Name = item[8 - DocOffset];
            // Invariant culture requires a dot as the decimal separator on any machine locale;
            // malformed text throws a FormatException.
            Quantity = double.Parse(item[11 - DocOffset], CultureInfo.InvariantCulture);
            TotalRub = double.Parse(item[14 - DocOffset], CultureInfo.InvariantCulture);
            Seller = item[16 - DocOffset];
            PosNo = Int32.Parse(item[5 - DocOffset]);

            var moduleSeller = InternalInteractorContext.Instance.ResolveCashierName(Seller);
            // If resolution returns the trimmed raw name unchanged, the seller counts as
            // unresolved and gets the "unknown seller" placeholder.
            Seller = moduleSeller.Equals(Seller.Trim()) ? "Неизвестный продавец" : moduleSeller;
        }
        #endregion
    }
}
