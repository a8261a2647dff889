/*
 * Holds one price entry and checks each field as it is assigned. Setters reject null and enforce
 * length limits by throwing ValidationException, so a failed set leaves the previous value in
 * place. ExtId stays null until set. ToDictionary exports category, price and any set external id
 * as string pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;



namespace Mi.PriceUpdater
{
    public class PricePosition
    {
        private string _name="noname";
        private string _category="*";
        private string _price="0";
        /// <summary>
        /// Null until ExtId is assigned; the setter never stores null.
        /// </summary>
        private string _extId;

        public string Name {
            get {
                return _name;
            }
            set {
                if (value==null) throw new ValidationException("name not set");
                // The trimmed text is stored and measured, so " Milk " is saved as "Milk".
                string name=value.Trim();
                if (name.Length==0) throw new ValidationException("name empty");
                if (name.Length>200) throw new ValidationException("name too long");
                _name=name;
            }
        }
        public string Category {
            get {
                return _category;
            }
            set {
                if (value==null) throw new ValidationException("category not set");
                string category=value.Trim();
                if (category.Length>409600) throw new ValidationException("category too long");
                // Only text joined with "&&" gets a per-part limit: "Food&&Dairy" splits into
                // "Food" and "Dairy", each at most 2048 characters. Parts are not trimmed, and
                // empty parts pass.
                if (category.Contains("&&")) {
                    string[] parts=category.Split(new string[] { "&&" },StringSplitOptions.None);
                    foreach (string part in parts) {
                        if (part.Length>2048) throw new ValidationException("string '"+part+"' in category too long");
                    }
                }
                _category=category;
            }
        }
        public string Price {
            get {
                return _price;
            }
            set {
                if (value==null) throw new ValidationException("price not set");
                // Stored as given, neither trimmed nor parsed, so any text passes, including
                // empty.
                _price=value;
            }
        }
        public string ExtId {
            get {
                return _extId;
            }
            set {
                if (value==null) throw new ValidationException("ExtId not set");
                string extId=value.Trim();
                if (extId.Length==0) throw new ValidationException("extId empty");
                if (extId.Length>40) throw new ValidationException("extId too long");
                _extId=extId;
            }
        }

        public Dictionary<String,String> ToDictionary()
        {
            Dictionary<String,String> result=new Dictionary<String,String>();
            result["Category"]=Category;
            result["Price"]=Price;
            // The ExtId key is added only after ExtId was set.
            if (ExtId!=null) result["ExtId"]=ExtId;
            return result;
        }
    }
}
