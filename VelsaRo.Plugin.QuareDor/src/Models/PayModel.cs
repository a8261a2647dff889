/*
 * Maps a payment document to XML attributes, with DOCDATE kept as fixed-pattern text that converts
 * to and from Date.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace VelsaRo.Plugin.QuareDor.Models
{
    public class PayModel
    {
        [XmlAttribute("ID")]
        public int Id;
        [XmlAttribute("DOCTYPE")]
        public string Type;
        [XmlAttribute("DOCNUMBER")]
        public string Number;
        [XmlAttribute("DOCSUMM")]
        public double Sum;
        [XmlAttribute("PAYTYPE")]
        public int PayType;
        /// <summary>
        /// Serialization and parsing both use this pattern: two-digit day and month, 24-hour clock,
        /// seconds required.
        /// </summary>
        private static readonly string DateFormat = "dd.MM.yyyy HH:mm:ss";
        /// <summary>
        /// Date itself is not serialized; the DOCDATE text reaches it through ProxyDate.
        /// </summary>
        [XmlIgnore]
        public DateTime Date { get; set; }
        [XmlAttribute("DOCDATE")]
        public string ProxyDate
        {
            get
            {
                return Date.ToString(DateFormat);
            }
            set
            {
                // Text that does not match the pattern exactly, such as a value without seconds,
                // makes ParseExact throw instead of leaving Date unset.
                Date = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture);
            }
        }
    }
}
