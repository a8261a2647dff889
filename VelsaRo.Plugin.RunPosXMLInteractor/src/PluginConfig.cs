/*
 * Holds the polling intervals and the duplicate-cache size, serialized under a Config root. The
 * constructor sets defaults, and any element present in the XML overrides them.
 */
using System.Xml.Serialization;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.RunPosXMLInteractor
{
    [XmlRoot("Config", Namespace="")]
    public class PluginConfig : IPluginConfig
    {
        [XmlElement("CategoryPollInterval")]
        public int CategoryPollInterval { get; set; }
        [XmlElement("ChequePollInterval")]
        public int ChequePollInterval { get; set; }
        [XmlElement("CacheSize")]
        public int CacheSize { get; set; }

        public PluginConfig()
        {
            // Values are in milliseconds: 6 hours for categories and 5 minutes for cheques.
            CategoryPollInterval = 6*60*60*1000;
            ChequePollInterval = 5*60*1000;
            CacheSize = 5000;
        }
    }
    
}
