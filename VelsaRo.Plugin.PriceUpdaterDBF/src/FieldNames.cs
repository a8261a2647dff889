/*
 * Keys naming the per-row price values that are checked and then sent onward.
 */
namespace VelsaRo.Plugin.PriceUpdaterDBF
{
    public enum FieldNames
    {
        Name,
        Category,
        Price,
        ExtId
    }
}
