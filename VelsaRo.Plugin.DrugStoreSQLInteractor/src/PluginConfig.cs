/*
 * Settings read from XML under a Config root with no namespace; the constructor values apply to
 * any element left out.
 */
using System.Xml.Serialization;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    [XmlRoot("Config", Namespace = "")]
    public class PluginConfig : IPluginConfig
    {
        [XmlElement("PollInterval")]
        public int PollInterval { get; set; }

        [XmlElement("SqlConnectionString")]
        public string SqlConnectionString { get; set; }

        [XmlElement("SqlCommandTimeout")]
        public int SqlCommandTimeout { get; set; }

        public PluginConfig()
        {
            // 600000 ms is ten minutes between polls; the command timeout of 180 is in seconds,
            // which is how SqlCommand.CommandTimeout takes it.
            PollInterval = 600000;
            SqlConnectionString = "connection string here";
            SqlCommandTimeout = 180;
        }
    }

}
