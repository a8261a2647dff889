/*
 * Root purchases element shared by purchase and discount files; each purchase child becomes one
 * PurchaseModel.
 */
using System.Xml.Serialization;

namespace Mi.Centrum10
{
    [XmlRoot("purchases", Namespace = "", IsNullable = false)]
    public class PurchasesModel
    {
        [XmlAttribute("count")]
        public int Count;

        [XmlElement("purchase", IsNullable = false)]
        public PurchaseModel[] Purchases;
    }
}
