using VelsaRo.SDK.Mi.Descriptor;

namespace Mi.SuperMag
{
    /// <inheritdoc />
    public class SuperMagDescriptor : BaseDescriptor
    {
        /// <summary>
        /// Путь по умолчанию
        /// </summary>
        public const string DefaultSellermapPath = "default";
        /// <summary>
        /// Путь к файлу с информацией о имени кассира
        /// </summary>
        public string SellermapFilePath { get; set; }

        /// <summary>
        /// Интервал обновлений карты продавцов, миллисекунды.
        /// </summary>
        public int SellermapPollingInterval { get; set; }

        /// <summary>
        /// Версия SuperMag
        /// </summary>
        public int SuperMagVer { get; set; }

        /// <summary>
        /// Указывать в позициях чека кассира вместо продавца
        /// </summary>
        public bool FallbackToCashier { get; set; }
        /// <inheritdoc />
        public SuperMagDescriptor()
        {
            Interactor = new GenericInteractorExt();
            Interactor.FileInteractor = new FileInteractorExt();
            // The "default" value makes the interactor use data\sellermap.csv under the watch
            // folder.
            SellermapFilePath = DefaultSellermapPath;
            FallbackToCashier = false;
            // 250000 ms is about 4 minutes 10 seconds between map reloads.
            SellermapPollingInterval = 250000;
            Description = "SuperMag Interactor";
            LocalTsConvert = true;
            SuperMagVer = 1;
        }
    }
}
