/*
 * Plugin entry point that keeps the host context in a static field, so the interactor reads it
 * through Plugin.Ctx. On Start it registers the config type and the interactor under id 104.
 */
using VelsaRo.SDK;

namespace VelsaRo.Plugin.RunPosXMLInteractor {
    internal class Plugin : IMirilorPlugin
    {
        public const int InteractorId = 104;
        
        public static PluginContext Ctx;
 
        public PluginContext Context
        {
            get { return Ctx; }
            set { Ctx = value; }
        }
 
        public string PluginName
        {
            get { return "RunPosXml"; }
        }
 
        public bool Start()
        {
            Ctx.RegistrationService.RegisterConfig<PluginConfig>();
            Ctx.RegistrationService.RegisterInteractor<RunPosXMLInteractor>(InteractorId);
            return true;
        }
    }
}
