/*
 * Replaces one value inside a JSON object. The text is parsed into a JObject, the new value is
 * converted by the parser named by the value type, and the token found by the JSONPath expression
 * is swapped for it. Conversion and parse errors are rethrown as JsonPatcherException.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace GM.Config
{
    public class JsonPathPatcher
    {

        // Delegates indead of functions
        private Dictionary<string, Func<string, JToken>> _parsers;

        public JsonPathPatcher()
        {
            // Each parser turns the command-line text into a JToken. With str, 5 becomes the
            // string "5"; with int it becomes the number 5. float.Parse reads the text using the
            // current culture.
            _parsers = new Dictionary<string, Func<string, JToken>>()
            {
                { "str",   (string s) => s        },
                { "int",   (string s) => int.Parse(s)      },
                { "float", (string s) => float.Parse(s)    },
                { "bool",  (string s) => bool.Parse(s)     },
                { "json",  (string s) => JToken.Parse(s)   }
            };
        }


        public string Patch(string jsonString, string jsonPath, string value, string valueType)
        {
            if (!_parsers.ContainsKey(valueType)) throw new JsonPatcherException("Unknow type: "+valueType);
            try 
            {
                // JObject.Parse needs an object at the root. Invalid text or a root array throws
                // JsonReaderException, which the outer handler catches.
                var jObj = JObject.Parse(jsonString);

                try
                {
                    var jToken = _parsers[valueType](value);
                    // SelectToken throws a JsonException when the path matches more than one
                    // token, which is caught below as bad data.
                    var toPatch = jObj.SelectToken(jsonPath);
                    if (toPatch == null) throw new JsonPatcherException("Can't find path: "+jsonPath);
                    toPatch.Replace(jToken);
                    return jObj.ToString(Formatting.None);
                }
                catch(FormatException ex) {throw new JsonPatcherException("Bad value: "+ex.Message);} // Cant parse int/float
                catch(JsonReaderException ex) {throw new JsonPatcherException("Bad value: "+ex.Message);} // Cant parse json to JToken
                catch(JsonException ex) {throw new JsonPatcherException("Bad data: "+ex.Message);} // Something wrong with particular Json Tokens
            }
            catch(JsonReaderException ex) {throw new JsonPatcherException("Cant' parse target object: "+ex.Message);}
        }
    }
}
