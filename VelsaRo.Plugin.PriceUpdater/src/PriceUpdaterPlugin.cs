using VelsaRo.SDK;

namespace VelsaRo.Plugin.PriceUpdater
{
	/// <summary>
	/// Точка входа
	/// </summary>
	public class PriceUpdaterPlugin : IMirilorPlugin
	{
		/// <summary>
		/// Static so interactors created by the host can reach the context; it must be set before
		/// Start and before any PriceCsvReader is constructed, since its config field reads it.
		/// </summary>
		public static PluginContext Ctx;

		/// <summary>
		/// Контекст плагина.
		/// </summary>
		public PluginContext Context { get { return Ctx; } set { Ctx = value; } }

		/// <summary>
		/// Функция возвращает имя плагина. Это обязательный регламентный метод.
		/// </summary>
		public string PluginName { get { return "Price Updater"; } }

		/// <summary>
		/// Точка входа в плагин. Если вернется false - плагин останется неактивным.
		/// </summary>
		/// <returns></returns>
		public bool Start()
		{
			//регистриуем конфиги
			Ctx.RegistrationService.RegisterConfig<PluginConfig>();
			//регистрируем нашего интерактора
			Ctx.RegistrationService.RegisterInteractor<PriceCsvReader>(100);
			return true;
		}
	}
}
