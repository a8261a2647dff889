/*
 * Decides whether a cheque's cassir is on a block list. It keeps one set for sales and one for
 * refunds, each built from a comma-separated setting with entries trimmed and blanks dropped.
 */
using System.Collections.Generic;
using System.Linq;

namespace Mi.Centrum10
{
    public class CassirFilter
    {
        HashSet<string> _purchaseBlokSet;
        HashSet<string> _refundBlokSet;
        public CassirFilter(string DiscardPurchaseIfCassirIn, string DiscardRefundIfCassirIn)
        {
            _purchaseBlokSet = 
                new HashSet<string>(
                    DiscardPurchaseIfCassirIn.Split(',').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToList());

            _refundBlokSet =
                new HashSet<string>(
                    DiscardRefundIfCassirIn.Split(',').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).ToList());
        }

        public bool ShouldDiscardCheque(string cassir, bool isSale)
        {
            // Matching is exact and case-sensitive: the list "a, b" blocks "b" but not " b" or
            // "B".
            return (isSale) ? _purchaseBlokSet.Contains(cassir) : _refundBlokSet.Contains(cassir);
        }
    }
}
