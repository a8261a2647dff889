/*
 * One line of a cheque, serialized as eight elements in the fixed order Name, Count, Total,
 * Discount, Category, Seller, ExtId, Barcode, with no XML namespace.
 */
using System.Runtime.Serialization;

namespace COMExchangeProducer.Models
{    
    [DataContract(Namespace="")]
    public class ChequePositionsModel
    {
        [DataMember(Name = "Name", Order = 1)]
        public string Name { get; private set; }
        /// <summary>
        /// Negative for refund lines; rounded to two decimals when the cheque closes, like Total
        /// and Discount.
        /// </summary>
        [DataMember(Name = "Count", Order = 2)]
        public double Count { get; set; }
        [DataMember(Name = "Total", Order = 3)]
        public double Total { get; set; }
        [DataMember(Name = "Discount", Order = 4)]
        public double Discount { get; set; }
        [DataMember(Name = "Category", Order = 5)]
        public string Category { get; private set; }
        [DataMember(Name = "Seller", Order = 6)]
        public string Seller { get; set; }
        /// <summary>
        /// Not set by the constructor; ChequeApiImpl assigns ExtId and an empty Barcode in an
        /// object initializer.
        /// </summary>
        [DataMember(Name = "ExtId", Order = 7)]
        public string ExtId { get; set;}
        [DataMember(Name = "Barcode", Order = 8)]
        public string Barcode { get; set; }

        public ChequePositionsModel(string name, double count, double total, double discount, 
            string category, string seller)
        {
            Name = name;
            Count = count;
            Total = total;
            Discount = discount;
            Category = category;
            Seller = seller;
        }

        /// <summary>
        /// Leaves out ExtId and Barcode, so log lines do not show them.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name: {0}, Count: {1}, Total: {2}, Discount: {3}, Category: {4} Seller:{5}",
                                    Name, Count, Total, Discount, Category, Seller);
        }
    }
}
