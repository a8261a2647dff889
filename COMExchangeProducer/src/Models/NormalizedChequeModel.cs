/*
 * Holds the closed cheque in the shape DataContractSerializer writes it. Every property has a
 * private setter and is set once by the constructor. The positions and attributes lists are stored
 * as the caller's own instances, not copies, so changes the caller makes to them later still
 * appear here.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace COMExchangeProducer.Models
{
    /// <summary>
    /// The closed cheque as written to the exchange file, root element ChequeModel with
    /// unqualified children in this order. Timestamp is in seconds since the Unix epoch.
    /// </summary>
    [DataContract(Namespace = "", Name = "ChequeModel")]
    public class NormalizedChequeModel
    {
        /// <summary>
        /// The Order values fix the element sequence in the file, and a reader of the file expects
        /// this sequence, so renumbering them changes the layout.
        /// </summary>
        [DataMember(Name = "Token", Order = 1)]
        public string Token { get; private set; }
        [DataMember(Name = "Amount", Order = 2)]
        public double Amount { get; private set; }
        [DataMember(Name = "Timestamp", Order = 3)]
        public long Timestamp { get; private set; }
        [DataMember(Name = "Currency", Order = 4)]
        public int Currency { get; private set; }
        [DataMember(Name = "Discount", Order = 5)]
        public double Discount { get; private set; }
        [DataMember(Name = "Cashier", Order = 6)]
        public string Cashier { get; private set; }
        [DataMember(Name = "Payment", Order = 7)]
        public int Payment { get; private set; }
        [DataMember(Name = "Positions", Order = 8)]
        public List<ChequePositionsModel> Positions { get; private set; }
        [DataMember(Name = "Attributes", Order = 9)]
        public List<ChequeAttributesModel> Attributes { get; private set; }
        [DataMember(Name = "ExtId", Order = 10)]
        public string ExtId { get; private set; }
        [DataMember(Name = "Number", Order = 11)]
        public string Number { get; private set; }
        /// <summary>
        /// LocalTs comes last in the file, after Number.
        /// </summary>
        [DataMember(Name = "LocalTs", Order = 12)]
        public bool LocalTs { get; private set; }

        /// <summary>
        /// The parameters follow the same sequence as the Order values, and
        /// ImChequeModel.ToNormalizedChequeModel passes its values in that positional order.
        /// </summary>
        public NormalizedChequeModel(string token, double amount, long timestamp, int currency, double discount,
            string cashier, int payment, List<ChequePositionsModel> positions, List<ChequeAttributesModel> attributes,
            string extId, string number, bool localTs)
        {
            Token = token;
            Amount = amount;
            Timestamp = timestamp;
            Currency = currency;
            Discount = discount;
            Cashier = cashier;
            Payment = payment;
            // Stores the list reference that was passed in.
            Positions = positions;
            Attributes = attributes;
            ExtId = extId;
            Number = number;
            LocalTs = localTs;
        }
    }
}
