/*
 * Collects the discounts of configured types for one cheque and totals them per type. Types come
 * from a comma-separated list with entries trimmed and blanks dropped, while incoming types are
 * compared untrimmed. Each discount is kept in a set as a (goods code, type, amount) triple, so an
 * identical triple counts only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mi.Centrum10
{
    public class PromoCounter
    {
        List<string> _discTypesList;

        HashSet<Tuple<string, string, double>> _discounts;

        public PromoCounter(string discTypes)
        {
            _discTypesList = new List<string>();
            foreach (var disctype in discTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (disctype.Trim() != "")
                    _discTypesList.Add(disctype.Trim());
            }

            _discounts = new HashSet<Tuple<string, string, double>>();
        }

        public void AddDiscount(string posId, string disctype, double discsum)
        {
            if (_discTypesList.Contains(disctype))
            {
                var discount = Tuple.Create(posId, disctype, discsum);
                _discounts.Add(discount);
            }
        }

        /// <summary>
        /// For example, (A,T1,5) and (B,T1,3) give {T1: 8}. It then clears the set, so each call
        /// covers only what was added since the previous call.
        /// </summary>
        public Dictionary<string, double> GetResult()
        {
            var result = new Dictionary<string, double>();
            foreach (var discount in _discounts)
            {
                result[discount.Item2] = discount.Item3 + (result.ContainsKey(discount.Item2)? result[discount.Item2] : 0.0);
            }

            _discounts.Clear();
            return result;
        }
    }
}
