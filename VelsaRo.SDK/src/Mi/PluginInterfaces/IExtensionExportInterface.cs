using VelsaRo.SDK.Mi.Descriptor;

namespace VelsaRo.SDK.Mi.PluginInterfaces
{
    public interface IExtensionExportInterface
    {
        BaseDescriptor GetDefaultDescriptor();

        /// <summary>
        /// Validate extension's descriptor. Returns null if descriptor is OK.
        /// </summary>
        string ValidateJsonDescriptor(string jsonDescriptor);

        /// <returns>null if no migration performed. Changed descriptor otherwise</returns>
        string MigrateJsonDescriptorIfNeeded(string jsonDescriptor);
    }
}
