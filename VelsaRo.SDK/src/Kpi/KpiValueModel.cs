using System;
using System.Runtime.Serialization;

namespace VelsaRo.SDK.Kpi {
    /// <summary>
    /// Member names are snake_case on the wire and must stay unchanged even if the properties are
    /// renamed.
    /// </summary>
    [DataContract(Namespace = "", Name = "KpiValueModel")]
    public class KpiValueModel {
        /// <summary>
        /// Идентификатор KPI
        /// </summary>
        [DataMember(Order = 1, Name = "kpi_id")]
        public Int64 KpiId { get; private set; }
        /// <summary>
        /// Внешний идентификатор ТТ
        /// </summary>
        [DataMember(Order = 2, Name = "store_ext_id")]
        public String StoreExtId { get; private set; }
        /// <summary>
        /// Момент времени, к которому относится измерение
        /// </summary>
        [DataMember(Order = 3, Name = "ts")]
        public DateTime Ts { get; private set; }
        /// <summary>
        /// Измеренное значение показателя
        /// </summary>
        [DataMember(Order = 4, Name = "value")]
        public Decimal Value { get; private set; }
        /// <summary>
        /// Вес, присваиваемый измерению
        /// </summary>
        [DataMember(Order = 5, Name = "weight")]
        public Decimal Weight { get; private set; }

        /// <summary>
        /// Unlike the other constructor, this one leaves Weight at 0 instead of 1.
        /// </summary>
        public KpiValueModel() { }

        /// <summary>
        /// Weight defaults to 1, so a value passed without a weight counts once.
        /// </summary>
        public KpiValueModel(long kpiId, string storeExtId, DateTime ts, decimal value, decimal weight = 1) {
            KpiId = kpiId;
            StoreExtId = storeExtId;
            Ts = ts;
            Value = value;
            Weight = weight;
        }
    }
}
