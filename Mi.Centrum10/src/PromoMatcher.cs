/*
 * Tells whether a discount code is in a configured comma-separated list, trimming both the list
 * entries and the code. A match becomes the "_PROMO" suffix that ChequeReader adds to a line's
 * department string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mi.Centrum10
{
    public class PromoMatcher
    {
        List<string> _discTypesList;
        public PromoMatcher(string disctypes)
        {
            _discTypesList = new List<string>();
            foreach (var disctype in disctypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (disctype.Trim() != "")
                    _discTypesList.Add(disctype.Trim());
            }
        }

        public bool IsPromo(string disctype)
        {   
            return _discTypesList.Contains(disctype.Trim());
        }

        public string GetPromoSuffix(string disctype)
        { 
            return IsPromo(disctype) ? "_PROMO" : "";
        }
    }
}
