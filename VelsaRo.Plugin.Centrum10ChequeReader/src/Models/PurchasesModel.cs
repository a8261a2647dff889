/*
 * Root of a report: a purchases element with no namespace, whose purchase children sit directly
 * under it and fill Purchases.
 */
using System.Xml.Serialization;
namespace VelsaRo.Plugin.Centrum10ChequeReader.Models
{
    [XmlRoot("purchases",Namespace = "",IsNullable = false)]
    public class PurchasesModel
    {
        [XmlElement("purchase", IsNullable = false)]
        public PurchaseModel[] Purchases;
        [XmlAttribute("count")]
        public int Count;
    }
}
