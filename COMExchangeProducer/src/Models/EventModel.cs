/*
 * An event with a name, a timestamp in seconds since the Unix epoch and a list of name-value
 * parameters, serialized as an EventModel element.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace COMExchangeProducer.Models
{
    [DataContract(Namespace = "", Name = "EventModel")]
    public class EventModel
    {
        [DataMember(Name = "Name", Order = 1)]
        public string Name { get; private set; }

        [DataMember(Name = "Ts", Order = 2)]
        public long Ts { get; set; }

        [DataMember(Name = "Params", Order = 3)]
        public List<EventParameterModel> Params { get; private set; }

        public EventModel() { }

        public EventModel(string name, long ts, List<EventParameterModel> parameters)
        {
            Name = name;
            Params = parameters;
            Ts = ts;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so Params is created here; with the
        /// serializing hook below, the list is never null in either direction.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializingMethod(StreamingContext context)
        {
            if (Params == null) Params = new List<EventParameterModel>();
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            if (Params == null) Params = new List<EventParameterModel>();
        }
    }
}
