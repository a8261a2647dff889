/*
 * Describes a named event with a timestamp and a parameter list, serialized through DataContract
 * with fixed element names and order. Private setters mean the values come only from the
 * constructor or the serializer. Both serialization hooks replace a null Params with an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelsaRo.SDK.Event {

    [DataContract(Namespace = "", Name = "EventModel")]
    public class EventModel {
        /// <summary>
        /// Название события
        /// </summary>
        [DataMember(Order = 1, Name = "Name")]
        public String Name { get; private set; }
        /// <summary>
        /// Момент времени, в котором возникло событие
        /// </summary>
        [DataMember(Order = 2, Name = "Ts")]
        public Int64 Ts { get; private set; }
        /// <summary>
        /// Параметры события
        /// </summary>
        [DataMember(Order = 3, Name = "Params")]
        public List<EventParameterModel> Params { get; private set; }

        /// <summary>
        /// DataContractSerializer does not call constructors, so Params gets its default here;
        /// input with no Params element yields an empty list rather than null.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializingMethod(StreamingContext context) {
            if (Params == null) {
                Params = new List<EventParameterModel>();
            }
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context) {
            if (Params == null) {
                Params = new List<EventParameterModel>();
            }
        }

        /// <summary>
        /// Leaves Params null until a serialization hook fills it.
        /// </summary>
        public EventModel() { }

        /// <summary>
        /// The parameters list is stored as given; passing null keeps Params null until
        /// serialization.
        /// </summary>
        public EventModel(string name, long ts, List<EventParameterModel> parameters) {
            Name = name;
            Params = parameters;
            Ts = ts;
        }
    }
}
