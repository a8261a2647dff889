/*
 * XML shape of one purchase element, used both for receipts and for the discount records that pair
 * with them. Scalar values are attributes. Positions sit inside a positions wrapper, while
 * discount, plugin-property and discountCards elements appear directly under purchase. The two
 * times are read through string proxy attributes, parsed with the invariant culture and written
 * back in DateFormat.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using Mi.Centrum10.Models;

namespace Mi.Centrum10
{
    public class PurchaseModel
    {
        static readonly string DateFormat = "yyyy-MM-dd HH:mm:ss";

        [XmlAttribute("discountAmount")]
        public double DiscountAmount;
        [XmlAttribute("amount")]
        public double Amount;
        [XmlAttribute("number")]
        public int Number;
        /// <summary>
        /// true selects the purchase block list and a positive cheque amount; false selects the
        /// refund list and a negative amount.
        /// </summary>
        [XmlAttribute("operationType")]
        public bool OperationType;

        [XmlAttribute("cash")]
        public string Cash;
        [XmlAttribute("shop")]
        public string Shop;
        [XmlAttribute("userName")]
        public string UserName;
        [XmlIgnore]
        public DateTime SaleTime { get; set; }
        /// <summary>
        /// Left at default(DateTime) when begintime is absent; ChequeReader then skips procspd.
        /// </summary>
        [XmlIgnore]
        public DateTime BeginTime { get; set; }

        [XmlAttribute("saletime")]
        public string ProxySaleTime 
        {
            get
            {
                return SaleTime.ToString(DateFormat);
            }

            set
            {
                // Parse accepts any invariant-culture date form, not only DateFormat; unparseable
                // text throws and fails the whole file.
                SaleTime = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
        }

        [XmlAttribute("begintime")]
        public string ProxyBeginTime
        {
            get
            {
                return BeginTime.ToString(DateFormat);
            }

            set
            {
                BeginTime = DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
        }

        [XmlArray("positions")]
        [XmlArrayItem("position")]
        public PositionsModel[] Positions;

        /// <summary>
        /// There is no wrapper element: each repeated discount element becomes one entry, and the
        /// field is null when there are none.
        /// </summary>
        [XmlElement("discount")]
        public DiscountModel[] Discounts;

        [XmlElement("plugin-property")]
        public PluginProperty[] PluginProperties;

        [XmlElement(ElementName="discountCards")]
        public DiscountCards DiscountCards 
        { 
            get; 
            set; 
        }
    }

    public class PluginProperty
    {
        [XmlAttribute("key")]
        public string Key;

        [XmlAttribute("value")]
        public string Value;
    }

    [XmlRoot(ElementName="discountCards")]
    public class DiscountCards
    {
        [XmlElement(ElementName="discountCard")]
        public List<string> DiscountCard { get; set; }
    }
}
