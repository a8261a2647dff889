using System;
using System.IO;
using Mi.Centrum10;

namespace VelsaRo.Plugin.QuareDor
{
    /// <summary>
    /// Filters, promo rules and seller names of the plug-in, made from its config the first time
    /// they are used; the seller map is read then.
    /// </summary>
    public class InternalInteractorContext
    {
        private static readonly Lazy<InternalInteractorContext> LazyInstance = new Lazy<InternalInteractorContext>(() => new InternalInteractorContext());

        public static InternalInteractorContext Instance
        {
            get { return LazyInstance.Value; }
        }

        private readonly CassirFilter _cassirFilter;
        private readonly PromoMatcher _promoMatcher;
        private readonly PromoCounter _promoCounter;
        private readonly VSSBarCodeParser _barCodeParser;
        private readonly VSSSellerMapReader _sellerMapReader;

        private InternalInteractorContext()
        {
            var config = (PluginConfig)MeldeRoPlugin.Ctx.RegistrationService.GetConfig<PluginConfig>();
            _cassirFilter = new CassirFilter(config.DiscardPurchaseIfCassirIn, config.DiscardRefundIfCassirIn);
            _promoMatcher = new PromoMatcher(config.PromoDiscountTypes);
            _promoCounter = new PromoCounter(config.CountDiscountTypes);
            _barCodeParser = new VSSBarCodeParser(config.BarcodeMasks);
            _sellerMapReader = new VSSSellerMapReader(string.IsNullOrEmpty(config.SellerMapPath)
                ? Path.Combine(MeldeRoPlugin.Ctx.AppConfig.DataDir, "sellermap.csv")
                : config.SellerMapPath);
            _sellerMapReader.Read();
        }

        public CassirFilter GetCassirFilter()
        {
            return _cassirFilter;
        }

        public string GetPromoSuffix(string type)
        {
            return _promoMatcher.GetPromoSuffix(type);
        }

        public PromoCounter GetPromoCounter()
        {
            return _promoCounter;
        }

        /// <summary>
        /// "" when no mask matches the barcode, so the report's own seller is kept.
        /// </summary>
        public string ResolveBarcodeToFIO(string barcode, string shopIndex)
        {
            return _sellerMapReader.Resolve(_barCodeParser.GetVSS(barcode), shopIndex);
        }

        /// <summary>
        /// Looks the cashier up as shop + two-digit code, the map's key; a cashier with no entry
        /// keeps the name the report gives.
        /// </summary>
        public string ResolveCashierName(string shopIndex, string cashier)
        {
            if (string.IsNullOrEmpty(cashier)) return cashier;
            var code = cashier.Trim();
            var name = _sellerMapReader.Resolve(shopIndex + (code.Length == 1 ? "0" + code : code), shopIndex);
            return name == shopIndex + "_Неизвестный продавец" ? cashier : name;
        }
    }
}
