using System;
using System.Collections.Generic;

namespace VelsaRo.SDK.Cheque {
    /// <summary>
    /// Receipt sent to the loyalty service. Most fields are fixed at construction; only Timestamp,
    /// PosExtId and SynthPosExtId can be changed afterwards.
    /// </summary>
    public class ChequeModel {
        /// <summary>
        /// E-mail покупателя по умолчанию
        /// </summary>
        public static readonly String GuestUser = "guest@shop.example";
        /// <summary>
        /// These codes are the values expected in Payment; Visa and MasterCard are separate codes
        /// next to the generic card code.
        /// </summary>
        public static readonly Int32 PaymentTypeCash = 1;
        public static readonly Int32 PaymentTypeCard = 100;
        public static readonly Int32 PaymentTypeVisa = 101;
        public static readonly Int32 PaymentTypeMasterCard = 102;

        /// <summary>
        /// ФИО или e-mail покупателя
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// Сумма чека c учетом скидки
        /// </summary>
        public double Amount { get; private set; }

        /// <summary>
        /// Время чека, совпадает с OrigTimestamp
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// Время чека
        /// </summary>
        public long OrigTimestamp { get; private set; }

        /// <summary>
        /// Валюта чека
        /// Коды валют совпадают с ISO 4217 стандартом. Российский рубль: 810.
        /// </summary>
        public Int32 Currency { get; private set; }

        /// <summary>
        /// Скидка по чеку в рублях.
        /// </summary>
        public double Discount { get; private set; }

        /// <summary>
        /// Имя кассира
        /// </summary>
        public string Cashier { get; private set; }

        /// <summary>
        /// Тип оплаты по чеку.
        /// Cash = 1
        /// Card = 100
        /// Visa = 101
        /// MC = 102
        /// </summary>
        public Int32 Payment { get; private set; }

        /// <summary>
        /// Список товарных позиций, который содержит товарные позиции с количествами и ценами, попавшими в чек.
        /// </summary>
        public List<ChequePositionsModel> Positions { get; private set; }
        
        /// <summary>
        /// Список атрибутов, которые есть у чека
        /// </summary>
        public List<ChequeAttributesModel> Attributes { get; private set; }

        /// <summary>
        /// Внешний идентификатор чека
        /// </summary>
        public string ExtId { get; private set; }

        /// <summary>
        /// ExtId of chequePos (0 if no specific position involved)
        /// </summary>
        public string PosExtId { get; set; }


        /// <summary>
        /// The same as PostExtId, but it is guaranteed never has empty value (so server does not create mapping pos_ext_id -> 0). Default: "0/0"
        /// </summary>
        public string SynthPosExtId { get; set; }

        /// <summary>
        /// None of the arguments are checked. Amount already includes the discount, and Currency is
        /// an ISO 4217 numeric code.
        /// </summary>
        public ChequeModel(string token, double amount, long timestamp, Int32 currency, double discount, string cashier, Int32 payment, string extId, List<ChequePositionsModel> positions, List<ChequeAttributesModel> attributes) {
            // Only null falls back to the guest e-mail; an empty string is kept as it is.
            Token = token ?? GuestUser;
            Amount = amount;
            Timestamp = timestamp;
            // OrigTimestamp keeps the constructor value even if Timestamp is reassigned later.
            OrigTimestamp = timestamp;
            Currency = currency;
            Discount = discount;
            Cashier = cashier;
            Payment = payment;
            // The caller's list references are stored, not copied, so later changes to those lists
            // show up here; null lists stay null.
            Positions = positions;
            Attributes = attributes;
            ExtId = extId;

            // PosExtId stays null, while its synthetic twin always starts non-empty.
            SynthPosExtId = "0/0";
        }
    }
}
