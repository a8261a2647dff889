/*
 * One receipt line, read from the attributes of a position element. ChequeReader takes amount
 * minus costWithDiscount as the line discount, matches discounts by order, and uses goodsCode as
 * both item code and ExtId.
 */
using System.Xml.Serialization;

namespace Mi.Centrum10
{
    public class PositionsModel
    {
        [XmlAttribute("amount")]
        public double Amount;
        [XmlAttribute("order")]
        public int Order;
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
