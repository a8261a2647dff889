/*
 * Keys for a price row's fields; configured order sets column positions.
 */
namespace VelsaRo.Plugin.PriceUpdater.Models
{
	public enum FieldNames { Name, Category, Price, ExtId }
}
