using Mi.SuperMag.Sellermap;
using VelsaRo.SDK;
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.PluginInterfaces;

namespace Mi.SuperMag
{
    /// <inheritdoc />
    public class SuperMagExport : BaseExtensionExportInterfaceImpl<SuperMagDescriptor, SuperMagInteractor>
    {
    }
}
