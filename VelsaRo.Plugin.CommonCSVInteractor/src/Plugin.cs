/*
 * Plug-in entry point that, once started, registers its configuration type and the CSV file
 * interactor with the host under id 103.
 */
using VelsaRo.SDK;

namespace VelsaRo.Plugin.CommonCSVInteractor
{
    public class Plugin : IMirilorPlugin
    {
        public const int InteractorId = 103;

        /// <summary>
        /// The host must set Context before calling Start, which reads Ctx.
        /// </summary>
        public static PluginContext Ctx;

        public PluginContext Context
        {
            get { return Ctx; }
            set { Ctx = value; }
        }

        public string PluginName
        {
            get { return "Common CSV"; }
        }

        public bool Start()
        {
            Ctx.RegistrationService.RegisterConfig<PluginConfig>();
            Ctx.RegistrationService.RegisterInteractor<CommonCSVFileInteractor>(InteractorId);
            // Always reports success, and a failing registration throws instead.
            return true;
        }
    }
}
