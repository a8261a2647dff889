/*
 * XML-serialized plugin settings: which CSV column holds each field, and whether price categories
 * are reset before each import.
 */
using System.Xml.Serialization;
using VelsaRo.Plugin.PriceUpdater.Models;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.PriceUpdater
{
	[XmlRoot("Config", Namespace = "")]
	public class PluginConfig : IPluginConfig
	{
		public PluginConfig()
		{
			CategoryReset = true;
			// Default order: column one is the name, column four the external id; rows with fewer
			// fields are skipped.
			Headers = new[] { FieldNames.Name, FieldNames.Category, FieldNames.Price, FieldNames.ExtId };
		}

		[XmlArray("Headers")]
		[XmlArrayItem("Header")]
		public FieldNames[] Headers { get; set; }

		[XmlElement("CategoryReset")]
		public bool CategoryReset
		{
			get;
			set;
		}
	}
}
