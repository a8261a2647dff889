/*
 * Empty marker interface that RegisterConfig requires of any plugin config type.
 */
namespace VelsaRo.SDK
{
    public interface IPluginConfig
    {
    }
}
