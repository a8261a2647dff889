using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.Context;

namespace Mi.PriceUpdater
{
    public class PriceUpdaterDescriptor : 
	BaseDescriptor
    {
        private bool priceCategoryReset;

        /// <summary>
        /// Reset price category dictionary every time we get new price data
        /// </summary>
        public bool PriceCategoryReset { get => priceCategoryReset; set => priceCategoryReset = value; }

        /// <summary>
        /// Passed to SetDelimiters as the only field separator.
        /// </summary>
        private string delimiter;
        /// <summary>
        /// Basic delimeter in csv
        /// </summary>
        public string Delimitter { get => delimiter; set => delimiter = value; }

        private int priceUpdaterVer;
        /// <summary>
        /// Version of PriceUpdater configuration
        /// </summary>
        public int PriceUpdaterVer { get => priceUpdaterVer; set => priceUpdaterVer = value; }

        public PriceUpdaterDescriptor()
        {
            Interactor = new GenericInteractorExt();
            Interactor.FileInteractor = new FileInteractorExt();
            // By default each non-empty file clears the price categories before its positions are
            // registered.
            PriceCategoryReset = true;
            Delimitter = ",";
            Description = "Uploads price lists from csv files";
            PriceUpdaterVer = 1;
        }
    }
}
