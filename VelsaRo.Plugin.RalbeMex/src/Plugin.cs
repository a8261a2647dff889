/*
 * Stores the host context in a static field that other classes read, and registers RalbeMex as
 * interactor 106 on start.
 */
using VelsaRo.SDK;

namespace VelsaRo.Plugin.RalbeMex
{
	public class Plugin : IMirilorPlugin
	{
		public static PluginContext Ctx;
		public const int InteractorId = 106;

		public bool Start()
		{
			Ctx.RegistrationService.RegisterInteractor<RalbeMex>(InteractorId);
			return true;
		}

		public PluginContext Context
		{
			get { return Ctx; }
			set { Ctx = value; }
		}

		public string PluginName => "RalbeMex";
	}
}
