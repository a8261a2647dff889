using System;

namespace VelsaRo.SDK.Cheque {
    /// <summary>
    /// One receipt line. Name and Category are fixed at construction; the quantity and money fields
    /// can be changed later.
    /// </summary>
    public class ChequePositionsModel {
        /// <summary>
        /// Наименование товарной позиции
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Количество товарной позиции
        /// </summary>
        public double Count { get; set; }
        /// <summary>
        ///  Стоимость позиции (с учетом скидки)
        /// </summary>
        public double Total { get; set; }
        /// <summary>
        /// Единичная скидка
        /// </summary>
        public double Discount { get; set; }
        /// <summary>
        /// Категория позиции
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// ФИО продавца
        /// </summary>
        public string Seller { get; set; }
        /// <summary>
        /// Строковый идентификатор позиции чека во внешней системе
        /// </summary>
        public string ExtId { get; set; }
        /// <summary>
        /// Штрих-код
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// Total is the line cost after discount, while discount is per unit. So 3 items at 100
        /// with a unit discount of 10 give a Total of 270, not 300.
        /// </summary>
        public ChequePositionsModel(string name, double count, double total, double discount, string category) {
            Name = name;
            Count = count;
            Total = total;
            Discount = discount;
            Category = category;
        }

        /// <summary>
        /// Seller, ExtId and Barcode stay null unless set, and String.Format prints null as an
        /// empty string.
        /// </summary>
        public override string ToString() {
            return String.Format("Name: {0}, Count: {1}, Total: {2}, Discount: {3}, Category: {4}, Seller: {5}, ExtId: {6}, Barcode: {7}, ",
                Name, Count, Total, Discount, Category, Seller, ExtId, Barcode);
        }
    }
}
