/*
 * Payment response XML parsed from a plugin property value: an XMLResponse root holding
 * PaymentResponse items, each with an error code and a bonus amount.
 */
using System.Xml.Serialization;

namespace Mi.Centrum10.Models
{
    [XmlRoot("XMLResponse", Namespace = "", IsNullable = false)]
    public class XmlResponseModel
    {
        [XmlArray("Payments")]
        [XmlArrayItem("PaymentResponse")]
        public PaymentResponseModel[] Payments;
    }

    public class PaymentResponseModel
    {
        [XmlAttribute("ErrorCode")]
        public int ErrorCode;

        [XmlAttribute("BonusAmount")]
        public double BonusAmount;
    }
}
