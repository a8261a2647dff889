/*
 * Maps the sales report XML onto nested classes for XmlSerializer, with one class for each element
 * level. Repeated child elements become arrays and XML attributes become fields. Receipt dates
 * pass through string proxy properties because the report writes them day-first with a dotted
 * date, a layout that the default XML date handling does not read.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace VelsaRo.Plugin.QuareDor.Models
{
    /// <summary>
    /// Root of a sales report: REPORT → DAY → SHOP → CASH → GANG → HEAD (receipt) → POSITION →
    /// DISCOUNT.
    /// </summary>
    [XmlRoot("REPORT", Namespace = "")]
    public class ReportHeadModel
    {
        /// <summary>
        /// XmlElement on an array makes each DAY a repeated direct child with no wrapper element;
        /// the same pattern holds at every level below.
        /// </summary>
        [XmlElement("DAY")]
        public DayModel[] Day;
    }

    public class DayModel
    {
        [XmlElement("SHOP")]
        public ShopModel[] Shop;
    }

    public class ShopModel
    {
        /// <summary>
        /// INDEX is kept as text, so any leading zeros survive.
        /// </summary>
        [XmlAttribute("INDEX")]
        public string Index;
        [XmlElement("CASH")]
        public CashModel[] Cash;
    }

    public class CashModel
    {
        [XmlAttribute("NUMBER")]
        public int Number;
        [XmlElement("GANG")]
        public GangModel[] Gang;
    }

    public class GangModel
    {
        [XmlElement("HEAD")]
        public HeadModel[] Head;
    }

    public class HeadModel
    {
        /// <summary>
        /// The layout is two-digit day, month, four-digit year, then 24-hour time with seconds, and
        /// it is shared by both proxies.
        /// </summary>
        private static readonly string DateFormat = "dd.MM.yyyy HH:mm:ss";

        [XmlAttribute("ID")]
        public int Id;
        [XmlAttribute("CASHIER")]
        public string Cashier;
        /// <summary>
        /// true (or 1) for a sale, false (or 0) for a return.
        /// </summary>
        [XmlAttribute("ISSALE")]
        public bool IsSale;
        /// <summary>
        /// XmlSerializer reads numeric attributes in XML number form, so a decimal point must be a
        /// dot and not a comma.
        /// </summary>
        [XmlAttribute("SUM")]
        public double Sum;
        [XmlAttribute("DISCOUNTSUM")]
        public double DiscountSum;
        [XmlElement("POSITION")]
        public PositionModel[] Position;

        /// <summary>
        /// Not serialized; DATEOPEN and DATECLOSE reach them through the proxies.
        /// </summary>
        [XmlIgnore]
        public DateTime DateOpen { get; set; }
        [XmlIgnore]
        public DateTime DateClose { get; set; }

        [XmlAttribute("DATEOPEN")]
        public string ProxyDateOpen
        {
            get { return DateOpen.ToString(DateFormat); }
            // ParseExact throws on any other layout, and that exception stops deserialization of
            // the whole report.
            set { DateOpen = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture); }
        }

        [XmlAttribute("DATECLOSE")]
        public string ProxyDateClose
        {
            get { return DateClose.ToString(DateFormat); }
            set { DateClose = DateTime.ParseExact(value, DateFormat, CultureInfo.InvariantCulture); }
        }
    }

    public class PositionModel
    {
        [XmlAttribute("ID")]
        public int Id;
        [XmlAttribute("CODE")]
        public string Code;
        [XmlAttribute("GOODSNAME")]
        public string GoodsName;
        [XmlAttribute("BARCODE")]
        public string Barcode;
        [XmlAttribute("QUANTITY")]
        public double Quantity;
        [XmlAttribute("SUM")]
        public double Sum;
        [XmlAttribute("DISCOUNTSUM")]
        public double DiscountSum;
        /// <summary>
        /// Kept as a string, so the department number is never parsed as a number.
        /// </summary>
        [XmlAttribute("DEPARTAMENTNUMBER")]
        public string DepartamentNumber;
        [XmlAttribute("SALESMAN")]
        public string SalesMan;
        /// <summary>
        /// Each position can carry any number of DISCOUNT children, each with its own type and sum.
        /// </summary>
        [XmlElement("DISCOUNT")]
        public DiscountModel[] Discounts;
    }

    public class DiscountModel
    {
        [XmlAttribute("TYPE")]
        public int Type;
        [XmlAttribute("SUM")]
        public double Sum;
    }
}
