/*
 * Binds the descriptor and interactor types into the SDK's extension export base.
 */
using VelsaRo.SDK.Mi.PluginInterfaces;

namespace Mi.JsInteractor
{
    public class JsInteractorExport : BaseExtensionExportInterfaceImpl<JsInteractorDescriptor, JsInteractor>
    {
    }
}
