/*
 * Registers the plugin's config and the QuareDor file interactor on start; Context writes to the
 * static Ctx, which the other classes read for logging and helpers.
 */
using VelsaRo.SDK;

namespace VelsaRo.Plugin.QuareDor
{
    public class MeldeRoPlugin : IMirilorPlugin
    {
        public static PluginContext Ctx;

        public PluginContext Context { get { return Ctx; } set { Ctx = value; } }
        public string PluginName { get { return "MeldeRo Reader"; } }

        public bool Start()
        {
            Ctx.RegistrationService.RegisterConfig<PluginConfig>();
            Ctx.RegistrationService.RegisterInteractor<QuareDor>(22);
            return true;
        }
    }
}
