/*
 * One name-value parameter of an event, written as an EventParameter element inside the event's
 * Params list.
 */
using System.Runtime.Serialization;

namespace COMExchangeProducer.Models
{
    [DataContract(Namespace = "", Name = "EventParameter")]
    public class EventParameterModel
    {
        [DataMember(Name = "Name", Order = 1)]
        public string Name { get; private set; }

        [DataMember(Name = "Value", Order = 2)]
        public string Value { get; set; }

        public EventParameterModel()
        {
        }

        public EventParameterModel(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Builds text for logging only; it is not part of the XML.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name: {0}, Value: {1}", Name, Value);
        }
    }
}
