/*
 * Declares the dual COM interface a till calls, grouped into open, add and close sequences for
 * cheques, purchases, refunds and events, plus error and status queries and time and cashier
 * settings.
 */
using System.Runtime.InteropServices;

namespace COMExchangeProducer
{
    /// <summary>
    /// The members a till program calls; ChequeApiObject exposes them to COM, ChequeApiImpl does
    /// the work.
    /// </summary>
    [Guid(ChequeApiObject.InterfaceId)]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IChequeApi
    {
        void ChequeOpen(double amount, short currency, double discount, string name, short payment);
        /// <summary>
        /// Trailing parameters have defaults, so a caller may omit them and they arrive as empty
        /// strings.
        /// </summary>
        void ChequeAddItem(string name, double count, double total, double discount, string category = "", string sellerName = "");
        void ChequeSetOwner(string name);
        ushort ChequeClose();
        void ChequeAddAttr(string name, string value);
        string GetLastError();
        ushort Status();
        /// <summary>
        /// Both parameters are optional, so PurchaseOpen() with no arguments passes a total of 0
        /// and an empty cashier.
        /// </summary>
        void PurchaseOpen(double total = 0, string cashier = "");
        void PurchaseAddItem(string name, double count, double total, string category = "", string seller = "", string extId = "");
        void PurchaseAddAttr(string name, string value);
        void PurchaseClose(string extId = "");
        /// <summary>
        /// With no arguments the total is 0 and extId is empty.
        /// </summary>
        void RefundOpen(double total = 0, string extId = "");
        void RefundAddItem(string name, double count, double total, string category = "", string seller = "", string extId = "");
        void RefundClose();
        void SetDateTime(string dateTimeString);
        void SetCashier(string name);
        void EventOpen(string name);
        void EventAddParam(string name, string value);
        void EventClose();
    }
}
