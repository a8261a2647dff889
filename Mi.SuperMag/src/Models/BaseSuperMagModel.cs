namespace Mi.SuperMag.Models
{
    /// <summary>
    /// Базовый класс моделей
    /// </summary>
    public class BaseSuperMagModel
    {
        /// <summary>
        /// Смещение по документам
        /// </summary>
        protected static readonly int DocOffset = 1;
    }
}
