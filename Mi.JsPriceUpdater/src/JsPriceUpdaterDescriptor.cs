/*
 * Describes the JS price-list updater plugin: the constructor sets the base description, an
 * interactor holding a file interactor, version 1 and script name example.js.
 */
using VelsaRo.SDK.Mi.Descriptor;

namespace Mi.JsPriceUpdater
{
    public class JsPriceUpdaterDescriptor : BaseDescriptor
    {
        private int priceUpdaterVer;
        private string jsFileName;
        /// <summary>
        /// Both properties just wrap their backing fields, so the constructor defaults stay until a
        /// caller overwrites them.
        /// </summary>
        public int PriceUpdaterVer { get => this.priceUpdaterVer; set => this.priceUpdaterVer = value; }

        public string JsFileName { get => this.jsFileName; set => this.jsFileName = value; }

        public JsPriceUpdaterDescriptor()
        {
            base.Interactor = new GenericInteractorExt
            {
                FileInteractor = new FileInteractorExt{}                
            };
            base.Description = "Uploads price lists using js";
            PriceUpdaterVer = 1;
            JsFileName = "example.js";
            
        }
    }
}
