/*
 * Pairs the descriptor with the interactor type through the SDK's export base class, adding
 * nothing.
 */
using VelsaRo.SDK.Mi.PluginInterfaces;

namespace Mi.JsPriceUpdater
{
    class JsPriceUpdaterExport : BaseExtensionExportInterfaceImpl<JsPriceUpdaterDescriptor, JsPriceUpdaterInteractor>
    {
    }
}
