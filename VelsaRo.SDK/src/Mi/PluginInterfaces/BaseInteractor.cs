/*
 * Adds the Interactor section check and a SynthPosExtIdBuilder seeded with the descriptor's
 * network id, which subclasses can read or replace.
 */
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;
using System.IO;

namespace VelsaRo.SDK.Mi.PluginInterfaces
{
    public abstract class BaseInteractor : BaseExtension
    {
        public SynthPosExtIdBuilder PosExtIdBuilder { get; set; }
        protected BaseInteractor(IContext ctx, BaseDescriptor descriptor)
            : base(ctx, descriptor)
        {
            if (descriptor.Interactor == null) throw new InvalidDataException("No Interactor section!");
            PosExtIdBuilder = new SynthPosExtIdBuilder();
            PosExtIdBuilder.SetNetworkId(descriptor.Interactor.NetworkId);
        }
    }
}
