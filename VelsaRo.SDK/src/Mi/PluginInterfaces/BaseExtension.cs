/*
 * Abstract extension base that keeps the context given at construction and requires Init, Start
 * and Stop, each reporting success as a bool.
 */
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;

namespace VelsaRo.SDK.Mi.PluginInterfaces
{
    public abstract class BaseExtension
    {
        public IContext Ctx { get; private set; }

        protected BaseExtension(IContext ctx, BaseDescriptor descriptor)
        {
            Ctx = ctx;
        }

        public abstract bool Init();
        public abstract bool Start();
        public abstract bool Stop();
    }
}
