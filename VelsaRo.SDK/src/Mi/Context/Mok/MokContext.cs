namespace VelsaRo.SDK.Mi.Context.Mok
{
    /// <summary>
    /// Контекст вызова AddIn в режиме выполнения юнит-тестов
    /// </summary>
    public class MokContext : IContext
    {
        /// <summary>
        /// Контроллер сообщений журнала, используемый AddIn
        /// </summary>
        public ILogger Log { get; set; }

        /// <summary>
        /// Объект регистрации событий
        /// </summary>
        public IRegistration Register { get; set; }

        /// <summary>
        /// Хранилище данных приложения
        /// </summary>
        public IStorage Storage { get; set; }

        /// <summary>
        /// Сервис регистрации метрик производительности
        /// </summary>
        public IKpi Kpi { get; set; }

        /// <summary>
        /// Kpi is not set here, so it stays null until a test assigns one such as MokKpi.
        /// </summary>
        public MokContext() {
            Log = new MokLogger();
            Register = new MokRegister();
            Storage = new MokStorage();
        }
    }
}
