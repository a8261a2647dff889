/*
 * Plugin entry point that keeps the host context in a static field and registers the DBF price
 * interactor when the plugin starts.
 */
namespace VelsaRo.Plugin.PriceUpdaterDBF
{
    using VelsaRo.SDK;

    public class Plugin : IMirilorPlugin
    {
        /// <summary>
        /// PriceUpdaterDbf reads this for logging and web calls. It stays null until the Context
        /// setter runs, so Start only works after that.
        /// </summary>
        public static PluginContext Ctx;

        /// <summary>
        /// Обработка данных при старте плагина 
        /// </summary>
        public bool Start()
        {
            Ctx.RegistrationService.RegisterInteractor<PriceUpdaterDbf>(109);
            return true;
        }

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

        public string PluginName
        {
            get
            {
                return "PriceUpdaterDBF";
            }
        }
    }
}
