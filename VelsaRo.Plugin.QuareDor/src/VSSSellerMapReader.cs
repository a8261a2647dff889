/*
 * Loads a semicolon-separated seller map file into a dictionary and answers name lookups from it.
 * Read fills a fresh dictionary and assigns it to the volatile field only after the whole file is
 * parsed, so Resolve sees either the previous map or the complete new one. A missing file or a
 * read error leaves the previous map in place, and until the first successful Read the map is
 * empty.
 */
using System.Collections.Generic;
using System.IO;

namespace VelsaRo.Plugin.QuareDor
{
    public class VSSSellerMapReader
    {
        volatile Dictionary<string, string> _map;
        private readonly string _vssMapPath;

        public VSSSellerMapReader(string vssMapPath)
        {
            _map = new Dictionary<string, string>();
            _vssMapPath = vssMapPath;
        }


        public void Read()
        {
            if (File.Exists(_vssMapPath))
            {
                using (var sr = new StreamReader(_vssMapPath))
                {
                    try
                    {
                        var newMap = new Dictionary<string, string>();
                        while (!sr.EndOfStream)
                        {
                            var line = sr.ReadLine();
                            if (line != null)
                            {
                                // Empty fields are dropped, so a line like "12;;5" has only two
                                // fields and is rejected as bad.
                                var fields = line.Split(new[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);

                                if (fields.Length < 3)
                                {
                                    MeldeRoPlugin.Ctx.Log.Error(this, "Bad sellermap entry " + line);
                                    continue;
                                }
                                var shopId = fields[0].Trim();
                                var cassa = fields[2].Trim();
                                var fio = fields[1].Trim();

                                // The key is the first field plus the third, padded to two
                                // characters when it is one character long: "12;Name;5" gives key
                                // "1205". A later line with the same key overwrites the earlier
                                // one.
                                var key = shopId + (cassa.Length == 1 ? "0" + cassa : cassa);
                                newMap[key] = fio;
                            }
                        }
                        MeldeRoPlugin.Ctx.Log.InfoFormat(this, "Sellermap readed, {0} entrys", newMap.Count);
                        _map = newMap;
                    }
                    catch (System.Exception e)
                    {
                        MeldeRoPlugin.Ctx.Log.Error(this, "Can't load sellermap " + e.Message);

                    }
                }
            }
            else
            {
                MeldeRoPlugin.Ctx.Log.Warn(this, "Sellermap file not found: " + _vssMapPath);
            }
        }

        public string Resolve(string vss, string shopId)
        {
            if (vss == "")
                return "";
            string resolved;
            // The vss string itself is the lookup key, and shopId is used only in the fallback. An
            // empty vss gives "", a found name is trimmed, and an unknown vss gives the shop id
            // followed by a fixed "_" label.
            return _map.TryGetValue(vss, out resolved) ? resolved.Trim() : shopId + "_Неизвестный продавец";
        }

    }
}
