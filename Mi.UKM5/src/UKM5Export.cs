/*
 * Exposes the descriptor and interactor pair to the host through the inherited base export.
 */
using VelsaRo.SDK.Mi.PluginInterfaces;

namespace Mi.UKM5
{
    public class UKM5Export : BaseExtensionExportInterfaceImpl<UKM5Descriptor, UKM5Interactor>
    {
    }
}
