/*
 * Binds Centrum10Descriptor and Centrum10Interactor through the generic base export class.
 */
using VelsaRo.SDK.Mi.PluginInterfaces;

namespace Mi.Centrum10
{
    class Centrum10Export : BaseExtensionExportInterfaceImpl<Centrum10Descriptor, Centrum10Interactor>
    {
    }
}
