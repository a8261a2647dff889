/*
 * Exposes the price updater extension, pairing its descriptor with its interactor type.
 */
using VelsaRo.SDK.Mi.PluginInterfaces;
using VelsaRo.SDK.Mi.Descriptor;

namespace Mi.PriceUpdater
{
    public class PriceUpdaterExport : BaseExtensionExportInterfaceImpl<PriceUpdaterDescriptor, PriceUpdaterInteractor>
    {
    }

}
