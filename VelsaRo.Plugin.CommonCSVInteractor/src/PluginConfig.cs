/*
 * Holds the plugin's XML settings under a Config root; the constructor sets the default of 1000
 * remembered cheque ids, which XML values override.
 */
using System.Xml.Serialization;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.CommonCSVInteractor
{
    [XmlRoot("Config", Namespace="")]
    public class PluginConfig : IPluginConfig
    {
        [XmlElement("ProcessedChequeLimit")]
        public int ProcessedChequeLimit { get; set; }

        public PluginConfig()
        {
            ProcessedChequeLimit = 1000;
        }
    }
}
