/*
 * Maps one position element's attributes onto fields. An absent numeric attribute leaves its field
 * at 0, and an absent string leaves it null. The reader builds each cheque position from amount,
 * costWithDiscount, count, goodsCode, barCode and departNumber.
 */
using System.Xml.Serialization;
namespace VelsaRo.Plugin.Centrum10ChequeReader.Models
{
    public class PositionsModel
    {
        [XmlAttribute("amount")]
        public double Amount;
        [XmlAttribute("costWithDiscount")]
        public double CostWithDiscount;
        [XmlAttribute("discountValue")]
        public double DiscountValue;
        [XmlAttribute("ndsSum")]
        public double NDSSum;
        [XmlAttribute("nds")]
        public double nds;
        [XmlAttribute("cost")]
        public double Cost;
        [XmlAttribute("count")]
        public double Count;
        [XmlAttribute("barCode")]
        public string BarCode;
        [XmlAttribute("goodsCode")]
        public string GoodsCode;
        [XmlAttribute("departNumber")]
        public string DepartNumber;
    }
}
