/*
 * One discount on a receipt line. PositionId is matched against a position's order attribute; the
 * type decides counting and the external code decides the promo suffix.
 */
using System.Xml.Serialization;

namespace Mi.Centrum10.Models
{
    public class DiscountModel
    {
        [XmlAttribute("amount")]
        public double Amount;
        [XmlAttribute("positionId")]
        public int PositionId;
        [XmlAttribute("quantity")]
        public double Quantity;
        [XmlAttribute("goodsCode")]
        public string GoodsCode;
        [XmlAttribute("AdvertActDiscountType")]
        public string AdvertActDiscountType;
        [XmlAttribute("AdvertActExternalCode")]
        public string AdvertActExternalCode;
    }
}
