/*
 * The host sets Context, which fills the static Ctx used by the other classes here; Start then
 * registers the config type and the interactor under id 101.
 */
using System;
using VelsaRo.SDK;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    public class DKSQLPlugin : IMirilorPlugin
    {
        public const int INTERACTOR_ID = 101;

        public static PluginContext Ctx;

        public PluginContext Context
        {
            get { return Ctx; }
            set { Ctx = value; }
        }


        public bool Start()
        {
            Ctx.RegistrationService.RegisterConfig<PluginConfig>();
            Ctx.RegistrationService.RegisterInteractor<DKSQLInteractor>(INTERACTOR_ID);

            return true;
        }

        public String PluginName
        {
            get { return "DKSQL Iteractor Plugin"; }
        }
       
    }
}
