/*
 * Describes one purchase element: its attributes, nested positions and optional card. Times arrive
 * as strings through the Proxy properties, whose setters fill SaleTime and BeginTime. The reader
 * uses only those DateTime properties.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
namespace VelsaRo.Plugin.Centrum10ChequeReader.Models
{
    public class PurchaseModel
    { 
        [XmlAttribute("discountAmount")]
        public double DiscountAmount;
        [XmlAttribute("amount")]
        public double Amount;
        [XmlAttribute("number")]
        public int Number;
        [XmlAttribute("operationType")]
        public bool OperationType;
        [XmlAttribute("cash")]
        public string Cash;
        [XmlAttribute("shop")]
        public string Shop;
        [XmlAttribute("userName")]
        public string UserName;
        [XmlArray("positions")]
        [XmlArrayItem("position")]
        public PositionsModel[] Positions;
        /// <summary>
        /// A missing card element leaves Card null, so the reader adds no "with_card" attribute.
        /// </summary>
        [XmlElement("card", IsNullable = true)]
        public CardModel Card;
        private static readonly string DateFormat = "yyyy-MM-dd HH:mm:ss";
        [XmlIgnore]
        public DateTime SaleTime { get; set; }
        public DateTime BeginTime { get; set; }

        [XmlAttribute("saletime")]
        public string ProxySaleTime
        {
            get { return SaleTime.ToString(DateFormat); }
            // Parsing is not tied to DateFormat, which only shapes the getters. A value that
            // DateTime.Parse rejects throws during deserialization, and ParseReport logs the file
            // as failed.
            set { SaleTime = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.None); }
        }

        [XmlAttribute("begintime")]
        public string ProxyBeginTime
        {
            get { return BeginTime.ToString(DateFormat); }
            set { BeginTime = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.None); }
        }
    }

}
