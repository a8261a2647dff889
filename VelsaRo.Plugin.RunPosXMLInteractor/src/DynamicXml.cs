/*
 * Wraps an XElement as a dynamic object so XML can be read with member and index syntax. A member
 * name picks child elements and a string index reads an attribute. Parse and Load both build the
 * wrapper from the document root with the same reader settings. A child with no children or
 * attributes comes back as a plain string and any other child as a nested wrapper, so callers get
 * strings at the leaves.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace VelsaRo.Plugin.RunPosXMLInteractor
{
    public class DynamicXml : DynamicObject
    {
        private readonly XElement _root;
        private DynamicXml(XElement root)
        {
            _root = root;
        }

        private static XmlReaderSettings CreateReaderSettings()
        {
            return new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Parse,
                XmlResolver = null,
                IgnoreWhitespace = true
            };
        }

        public static DynamicXml Parse(string xmlString)
        {
            using (var reader = XmlReader.Create(new StringReader(xmlString), CreateReaderSettings()))
            {
                return new DynamicXml(XDocument.Load(reader).Root);
            }
        }
 
        public static DynamicXml Load(string filename)
        {
            using (var reader = XmlReader.Create(filename, CreateReaderSettings()))
            {
                return new DynamicXml(XDocument.Load(reader).Root);
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;
            var elements = _root.Elements(binder.Name);
            if (elements.Count() > 1)
            {
                // With more than one child of that name, the result is a list of strings and
                // wrappers; for example, two leaf <item> children give a list of two strings.
                result = elements.Select(n => n.HasElements || n.HasAttributes ? (object)new DynamicXml(n) : n.Value).ToList();
                return true;
            }
            var element = _root.Element(binder.Name);
            if (element != null)
            {
                result = element.HasElements || element.HasAttributes ? (object)new DynamicXml(element) : element.Value;
                return true;
            }
            // Returning true with a null result makes an absent child read as null instead of
            // raising a binder exception.
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            result = null;
            var index = indexes[0] as int?;
            if (index.HasValue)
            {
                // Integer indexing treats a single node as a one-element sequence: [0] is this
                // node and any other integer gives null.
                result = index.Value == 0 ? this : null;
                return true;
            }
            var attribute = _root.Attribute(indexes[0] as string);
            if (attribute != null)
            {
                result = attribute.Value;
                return true;
            }
            return true;
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            // Conversion to any enumerable but string wraps this node in a one-element list,
            // matching the multi-element case.
            if (binder.Type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(binder.Type))
            {
                result = new List<DynamicXml> {this};
                return true;
            }
            // Otherwise the node converts to its text. An element that IsEmpty falls back to the
            // base conversion, which reports the conversion as unsupported.
            if (!_root.IsEmpty)
            {
                result = _root.Value;
                return true;
            }
            return base.TryConvert(binder, out result);
        }
    }
}
