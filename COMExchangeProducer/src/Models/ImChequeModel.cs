using System.Collections.Generic;
using System.Linq;

namespace COMExchangeProducer.Models
{
    /// <summary>
    /// The cheque being filled between open and close. Amount and Discount of 0 are derived from
    /// the positions on close; Total of a position is its cost after discount, Discount is per
    /// unit.
    /// </summary>
    public class ImChequeModel
    {
        public double Amount { get; set; }
        public int Currency { get; set; }
        public double Discount { get; set; }
        public string Cashier { get; set; }
        public int Payment { get; set; }
        public long Timestamp { get; set; }
        public string ExtId { get; set; }
        public string Token { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// True once the till set the time itself: Timestamp is then its local wall-clock time.
        /// </summary>
        public bool LocalTs { get; set; }
        public List<ChequePositionsModel> Positions { get; private set; }
        public List<ChequeAttributesModel> Attributes { get; private set; }

        public ImChequeModel()
        {
            Positions = new List<ChequePositionsModel>();
            Attributes = new List<ChequeAttributesModel>();
        }

        public void AddPosition(ChequePositionsModel position)
        {
            Positions.Add(position);
        }

        public void AddAttribute(ChequeAttributesModel attribute)
        {
            Attributes.Add(attribute);
        }

        public void SumFromPositions()
        {
            Amount = Positions.Sum(p => p.Total);
        }

        public void DiscountFromPositions()
        {
            Discount = Positions.Sum(p => p.Discount * p.Count);
        }

        public NormalizedChequeModel ToNormalizedChequeModel()
        {
            return new NormalizedChequeModel(Token, Amount, Timestamp, Currency, Discount, Cashier, Payment,
                Positions, Attributes, ExtId, Number, LocalTs);
        }

        public override string ToString()
        {
            return string.Format("Number: {0}, ExtId: {1}, Amount: {2}, Discount: {3}, Currency: {4}, Cashier: {5}, Payment: {6}, Token: {7}, Timestamp: {8}, LocalTs: {9}, Positions: {10}, Attributes: {11}",
                Number, ExtId, Amount, Discount, Currency, Cashier, Payment, Token, Timestamp, LocalTs,
                string.Join("; ", Positions), string.Join("; ", Attributes));
        }
    }
}
