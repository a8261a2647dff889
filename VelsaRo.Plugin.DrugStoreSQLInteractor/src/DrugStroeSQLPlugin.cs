/*
 * Plugin entry point. The host sets Context, which is kept in the static Ctx that every other
 * class reads for logging, config and events; Start then registers the config type and the
 * interactor under id 102.
 */
using VelsaRo.SDK;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    class DrugStroeSQLPlugin : IMirilorPlugin
    {
        public const int INTERACTOR_ID = 102;

        /// <summary>
        /// Must be set before the interactor's Init runs, because the store constructors read it.
        /// </summary>
        public static PluginContext Ctx;

        public PluginContext Context
        {
            get
            {
                return Ctx;
            }
            set
            {
                Ctx = value;
            }
        }

        public bool Start()
        {
            Ctx.RegistrationService.RegisterConfig<PluginConfig>();
            Ctx.RegistrationService.RegisterInteractor<DrugStoreSQLInteractor>(INTERACTOR_ID);
            return true;
        }

        public string PluginName { get { return "DrugStoreSQL Iteractor Plugin"; } }
    }
}
