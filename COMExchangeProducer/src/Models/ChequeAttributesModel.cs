/*
 * A name-value pair attached to a cheque, serialized as Name then Value elements with no XML
 * namespace; ToString supplies the log text.
 */
using System.Runtime.Serialization;

namespace COMExchangeProducer.Models
{
    [DataContract(Namespace="")]
    public class ChequeAttributesModel
    {
        [DataMember(Name = "Name", Order = 1)]
        public string Name { get; private set; }
        [DataMember(Name = "Value", Order = 2)]
        public string Value { get; set; }

        public ChequeAttributesModel(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public override string ToString()
        {
            return string.Format("Name: {0}, Value: {1}", Name, Value);
        }
    }
}
