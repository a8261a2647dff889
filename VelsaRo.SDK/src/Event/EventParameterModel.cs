/*
 * Holds one name/value parameter of an event, serialized as an EventParameter element with Name
 * before Value. Name is fixed after construction, while Value stays writable.
 */
using System;
using System.Runtime.Serialization;

namespace VelsaRo.SDK.Event {
    [DataContract(Namespace = "", Name = "EventParameter")]
    public class EventParameterModel {
        /// <summary>
        /// Название параметра
        /// </summary>
        [DataMember(Order = 1, Name = "Name")]
        public String Name { get; private set; }
        /// <summary>
        /// Значение параметра
        /// </summary>
        [DataMember(Order = 2, Name = "Value")]
        public String Value { get; set; }

        /// <summary>
        /// Leaves both Name and Value null.
        /// </summary>
        public EventParameterModel() { }

        public EventParameterModel(string name, string value) {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// A null Name or Value prints as empty text in this output.
        /// </summary>
        public override string ToString() {
            return String.Format("Name: {0}, Value: {1}", Name, Value);
        }
        
    }
}
