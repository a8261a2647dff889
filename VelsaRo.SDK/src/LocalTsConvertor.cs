using System;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.SDK
{
    /// <summary>
    /// Конвертор TS для чека
    /// </summary>
    public class LocalTsConvertor
    {

        public LocalTsConvertor(LocatTsConvertValue global, bool local)
        {
            // Global True always converts, while Undefinded defers to the plugin's own flag; any
            // other global value disables conversion.
            ShouldConvert = (global == LocatTsConvertValue.True) || ((global == LocatTsConvertValue.Undefinded) && local);
        }

        /// <summary>
        /// Осуществить конвертацию для чека (если требуется)
        /// </summary>
        public void Process(ChequeModel cheque)
        {
            if (!ShouldConvert) return;
            // Всегда следует только вычитать смещение локального времени от utc, даже для дат другого года летнее/зимнее время будет определяться по текущему времени.
            var tzOffsetTimeSpan = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now.ToUniversalTime());
            var tzOffsetSeconds = (long)tzOffsetTimeSpan.TotalSeconds;
            // Timestamp is in seconds; for UTC+3 it is lowered by 10800.
            cheque.Timestamp -= tzOffsetSeconds;
        }

        public bool ShouldConvert { get; private set; }
    }
}
