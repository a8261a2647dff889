using System;
using System.Runtime.Serialization;

namespace VelsaRo.SDK.Inventory
{

    /// <summary>
    /// Единица позиции прайс-листа - товарная позиция+цена
    /// </summary>
    [DataContract(Namespace = "", Name = "InventoryItemModel")]
    public class InventoryItemModel
    {
        /// <summary>
        /// Создание пустого объекта для deserialize()
        /// </summary>
        public InventoryItemModel() { }

        /// <param name="storeExtId">Внешний ID торговой точки</param>
        /// <param name="priceExtId">Внешний ID позиции прайс-листа</param>
        /// <param name="snapshotTime">Дата-время, на которое складывается остаток</param>
        /// <param name="inMatrix">Позиция активная в данной торговой точке</param>
        /// <param name="qty">Оставшийся в наличии объем продукта</param>
        /// <param name="sellPrice">Цена реализации</param>
        /// <param name="primeCost">Себестоимость (закупочная цена)</param>
        public InventoryItemModel(string storeExtId, string priceExtId, DateTime snapshotTime, bool inMatrix, decimal qty, decimal sellPrice, decimal primeCost) 
        {
            // Values are set only here or by deserialization, because every setter is private.
            StoreExtId = storeExtId;
            PriceExtId = priceExtId;
            // SnapshotTime is the moment the stock level was counted, not the time the record was
            // sent.
            SnapshotTime = snapshotTime;
            InMatrix = inMatrix;
            // Qty is decimal so fractional quantities such as weighed goods keep their exact
            // value.
            Qty = qty;
            // SellPrice and PrimeCost are kept separately, so the margin is their difference; for
            // example, 120 minus 85 gives 35.
            SellPrice = sellPrice;
            PrimeCost = primeCost;
        }

        /// <summary>
        /// Внешний ID торговой точки
        /// </summary>
        [DataMember(Order = 1, Name = "store_ext_id")]
        public string StoreExtId { get; private set; }

        /// <summary>
        /// Внешний ID позиции прайса
        /// </summary>
        [DataMember(Order = 2, Name = "price_ext_id")]
        public string PriceExtId { get; private set; }

        /// <summary>
        /// Дата-время, на которое складывается остаток
        /// </summary>
        [DataMember(Order = 3, Name = "snapshot_time")]
        public DateTime SnapshotTime { get; private set; }

        /// <summary>
        /// Позиция активная в данной торговой точке
        /// </summary>
        [DataMember(Order = 4, Name = "in_matrix")]
        public bool InMatrix { get; private set; }

        /// <summary>
        /// Оставшийся в наличии объем продукта
        /// </summary>
        [DataMember(Order = 5, Name = "qty")]
        public decimal Qty { get; private set; }

        /// <summary>
        /// Цена реализации
        /// </summary>
        [DataMember(Order = 6, Name = "sell_price")]
        public decimal SellPrice { get; private set; }

        /// <summary>
        /// Себестоимость (закупочная цена)
        /// </summary>
        [DataMember(Order = 7, Name = "prime_cost")]
        public decimal PrimeCost { get; private set; }
    }
}
