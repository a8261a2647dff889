/*
 * Holds the current code-to-category dictionary and swaps it whole on each reload, so lookups
 * always read one complete dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VelsaRo.Plugin.RunPosXMLInteractor.Category {
    public class CategoryResolver
    {
        private volatile Dictionary<string, string> _dict;
        public CategoryResolver()
        {
            _dict = new Dictionary<string, string>();
        }
        public void OnDataReloaded(Dictionary<string, string> dict)
        {
            // Example: with 1000 current entries, a reload of 699 is rejected and a reload of 700
            // is accepted. The first load, from empty, is always accepted.
            if(_dict.Count > 0 && dict.Count < _dict.Count * 0.7) throw new EndOfStreamException("new assortment.xml has fewer than 70% items, than current, skip");
            _dict = dict;
        }
        public string Resolve(string key)
        {
            string ret;
            // Unknown codes resolve to an empty string, not null.
            if(_dict.TryGetValue(key, out ret)) return ret;
            return "";
        }
    }
}
