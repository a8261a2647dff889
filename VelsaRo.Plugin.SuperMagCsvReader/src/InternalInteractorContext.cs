using Mi.SuperMag.Sellermap;
using VelsaRo.SDK.Mi.Context;

namespace VelsaRo.Plugin.SuperMagCsvReader
{
    /// <summary>
    /// Seller names for the position rows, from a seller map file ("id;name" lines) read through
    /// the SuperMag extension's loader and resolver.
    /// </summary>
    public class InternalInteractorContext
    {
        public static InternalInteractorContext Instance { get; set; }

        private readonly SellerNameResolver _resolver;

        public InternalInteractorContext(string sellerMapPath, ILogger log)
        {
            var loader = new SellerNameLoader(sellerMapPath, log);
            _resolver = new SellerNameResolver(log);
            loader.LoadCurrentAction = _resolver.LoadCurrent;
            _resolver.ReloadAction = loader.Load;
        }

        /// <summary>
        /// The name mapped to the id, or the trimmed id itself when the map has none.
        /// </summary>
        public string ResolveCashierName(string id)
        {
            return _resolver.Resolve(id);
        }
    }
}
