/*
 * Describes this plugin to the SDK by pairing a generic interactor with a file interactor and
 * giving it a display description.
 */
using VelsaRo.SDK.Mi.Descriptor;

namespace Mi.UKM5
{
    public class UKM5Descriptor : BaseDescriptor
    {
        public UKM5Descriptor()
        {
            Interactor = new GenericInteractorExt{FileInteractor = new FileInteractorExt()};
            Description = "UKM5 Interactor";
        }
    }
}
