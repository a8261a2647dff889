/*
 * Keeps the host-supplied context in a static field that the reader uses for logging and helpers,
 * and registers the reader type when started.
 */
using VelsaRo.SDK;
namespace VelsaRo.Plugin.Centrum10ChequeReader
{
    public class Centrum10Plugin : IMirilorPlugin
    {
        /// <summary>
        /// Must be set through Context before Start or any reader call, since both dereference it.
        /// </summary>
        public static PluginContext Ctx;
        public PluginContext Context
        {
            get { return Ctx; }
            set { Ctx = value; }
        }

        public string PluginName
        {
            get { return "Centrum10 Reader"; }
        }

        public bool Start()
        {
            Ctx.RegistrationService.RegisterInteractor<Centrum10ChequeReader>(107);
            return true;
        }
    }
}
