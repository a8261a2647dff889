/*
 * Extracts a three-digit VSS code from barcodes using comma-separated masks. The constructor turns
 * each mask into an anchored regex, and GetVSS tries them in order and returns the first capture.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VelsaRo.Plugin.QuareDor
{
    public class VSSBarCodeParser
    {
        /// <summary>
        /// Kept in mask order, so the first mask that matches in GetVSS wins.
        /// </summary>
        private readonly List<Regex> _regexes;

        public VSSBarCodeParser(string masks)
        {
            _regexes = new List<Regex>();
            // Empty entries between commas are dropped and each mask is trimmed. Masks without
            // "VSS" are logged and left out, so the list may end up empty.
            var masksAll = masks.Split(new[] {',' }, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (var mask in masksAll)
            {
                var m = mask.Trim();
                var re = MaskToRegexp(m);
                if (re != null)
                    _regexes.Add(re);
            }
        }

        private Regex MaskToRegexp(string mask)
        {
            if (!mask.Contains("VSS"))
            {
                MeldeRoPlugin.Ctx.Log.Error(this, "mask " + mask + " does not contain VSS, skip");
                return null;
            }
            var pattern = new StringBuilder();

            pattern.Append('^');
            // VSS becomes "___" first so its letters survive the letter-to-dot step, then turns
            // into a three-digit group: mask "20VSSAB" becomes ^20(\d{3})..$. Other characters
            // pass through unchanged.
            pattern.Append(new string(mask.Replace("VSS", "___").Select(c => char.IsLetter(c) ? '.' : c).ToArray()).Replace("___", "(\\d{3})"));
            pattern.Append("$");
            MeldeRoPlugin.Ctx.Log.Info(this, "translate mask " + mask + " to regexp " + pattern.ToString());
            
            return new Regex(pattern.ToString());
        }

        public string GetVSS(string barcode)
        {
            if (barcode != null)
            {
                foreach (var re in _regexes)
                {
                    // The barcode is trimmed before matching; a null barcode or no matching mask
                    // gives "".
                    var m = re.Match(barcode.Trim());
                    if (m.Success)
                        return m.Groups[1].Value;
                }
            }
            return "";
        }
    }
}
