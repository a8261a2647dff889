using System.Xml.Serialization;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.QuareDor
{
    [XmlRoot("Config", Namespace = "")]
    public class PluginConfig : IPluginConfig
    {
        /// <summary>
        /// Comma-separated cashier lists; their cheques get "&amp;&amp;ignore" on every position.
        /// </summary>
        [XmlElement("DiscardPurchaseIfCassirIn")]
        public string DiscardPurchaseIfCassirIn { get; set; }
        [XmlElement("DiscardRefundIfCassirIn")]
        public string DiscardRefundIfCassirIn { get; set; }

        /// <summary>
        /// Comma-separated discount types: promo types add "_PROMO" to the category, counted types
        /// give "dsc/&lt;type&gt;" totals.
        /// </summary>
        [XmlElement("PromoDiscountTypes")]
        public string PromoDiscountTypes { get; set; }
        [XmlElement("CountDiscountTypes")]
        public string CountDiscountTypes { get; set; }

        /// <summary>
        /// Comma-separated barcode masks such as 21VSSXXXX, VSS marking the seller code.
        /// </summary>
        [XmlElement("BarcodeMasks")]
        public string BarcodeMasks { get; set; }

        /// <summary>
        /// "shop;fio;code" lines; empty means sellermap.csv in the host's data folder.
        /// </summary>
        [XmlElement("SellerMapPath")]
        public string SellerMapPath { get; set; }

        public PluginConfig()
        {
            DiscardPurchaseIfCassirIn = "";
            DiscardRefundIfCassirIn = "";
            PromoDiscountTypes = "";
            CountDiscountTypes = "";
            BarcodeMasks = "";
            SellerMapPath = "";
        }
    }
}
