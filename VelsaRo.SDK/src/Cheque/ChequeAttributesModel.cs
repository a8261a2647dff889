/*
 * Holds one name/value attribute of a cheque. Both strings are set only through the constructor
 * and stay read-only afterwards.
 */
using System;

namespace VelsaRo.SDK.Cheque {
    public class ChequeAttributesModel {

        /// <summary>
        /// Наименование атрибута
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Значение атрибута
        /// </summary>
        public string Value { get; private set; }

        public ChequeAttributesModel(string name, string value) {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// A null Name or Value prints as empty text, because String.Format writes null arguments
        /// as empty.
        /// </summary>
        public override string ToString() {
            return String.Format("Name: {0}, Value: {1}", Name, Value);
        }
    }
}
