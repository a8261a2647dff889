/*
 * Holds the card number taken from a purchase's card element attribute.
 */
using System.Xml.Serialization;
namespace VelsaRo.Plugin.Centrum10ChequeReader.Models
{
    public class CardModel
    {
        [XmlAttribute("number")]
        public string Number;
    }
}
