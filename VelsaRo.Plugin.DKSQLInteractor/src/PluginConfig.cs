/*
 * Holds the settings read from XML under a Config root; the constructor defaults stay for any
 * element absent from the file.
 */
using System;
using System.Xml.Serialization;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    [XmlRoot("Config", Namespace = "")]
    public class PluginConfig : IPluginConfig
    {
        [XmlElement("PollInterval")]
        public Int32 PollInterval { get; set; }

        [XmlElement("SqlConnectionString")]
        public string SqlConnectionString { get; set; }

        [XmlElement("SqlCommandTimeout")]
        public Int32 SqlCommandTimeout { get; set; }

        /// <summary>
        /// The element name must match this spelling; the value is in milliseconds, while
        /// SqlCommandTimeout is in seconds.
        /// </summary>
        [XmlElement("StartTimeBackOffest")]
        public Int32 StartTimeBackOffest { get; set; }

        public PluginConfig()
        {
            PollInterval = 600000;
            SqlConnectionString = "connection string here";
            SqlCommandTimeout = 180;
            StartTimeBackOffest = 300000;
            
        }
    }
}
