/*
 * Loads the assortment file into a fresh code-to-name dictionary through the row parser and passes
 * it to the reload callback. A later row with the same code overwrites an earlier one.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace VelsaRo.Plugin.RunPosXMLInteractor.Category {
    public class AssortmentReader {
        private readonly Action<Dictionary<string, string>> _reloadedAction;
        private readonly string _filePath;

        public AssortmentReader(Action<Dictionary<string, string>> reloadedAction, string filePath) {
            _reloadedAction = reloadedAction;
            _filePath = filePath;
        }

        public void Read() {
            var dict = new Dictionary<string, string>();
            var parser = new AssortmentSaxParser(kv => dict[kv.Key] = kv.Value);
            using (var stream = new StreamReader(_filePath)) {
                parser.ParseStream(stream);
            }
            // An empty result never reaches the callback, so the previous dictionary stays in
            // place.
            if(dict.Count > 0) _reloadedAction(dict);
        }
    }
}
