/*
 * Exposes the cheque API to COM clients under a fixed class GUID and ProgId and forwards every
 * call to a private ChequeApiImpl. With ClassInterfaceType.None, clients see only the members of
 * IChequeApi, not a generated class interface. Each COM object owns its own impl and therefore its
 * own open cheque, open event and cheque counter.
 */
using System.Runtime.InteropServices;

namespace COMExchangeProducer
{
    [Guid(ClassId)]
    [ComVisible(true)]
    [ProgId("Mirilor.ChequeApi")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ChequeApiObject : IChequeApi
    {
        internal const string ClassId = "71F14BEF-11DE-4058-9DD3-91D593800802";
        internal const string InterfaceId = "988A24B6-601F-44A6-A424-42645EE3A188";
        private readonly ChequeApiImpl _impl;

        public ChequeApiObject()
        {
            // When the data folder is missing, the impl's constructor throws a COMException, so
            // creating this COM object fails as well.
            _impl = new ChequeApiImpl();
        }

        public void ChequeOpen(double amount, short currency, double discount,
            string name, short payment)
        {
            // Only the Cheque methods log their own name before delegating; the Purchase, Refund,
            // Event and setter methods forward without a log line here.
            Logger.Log(this, "ChequeOpen");
            _impl.ChequeOpen(amount, currency, discount, name, payment);
        }

        public void ChequeAddItem(string name, double count,
                                  double total, double discount,
                                  string category, string sellerName)
        {
            Logger.Log(this, "ChequeAddItems");
            // Uses the six-argument overload, so positions added through this method get an empty
            // ExtId.
            _impl.ChequeAddItem(name, count, total, discount, category, sellerName);
        }

        public void ChequeSetOwner(string name)
        {
            Logger.Log(this, "ChequeSetOwner");
            _impl.ChequeSetOwner(name);
        }

        public ushort ChequeClose()
        {
            Logger.Log(this, "ChequeClose");
            // Passes the status through unchanged: 0 after writing, 1 when no cheque was open.
            return _impl.ChequeClose();
        }

        public void ChequeAddAttr(string name, string value)
        {
            Logger.Log(this, "ChequeAddAttr");
            _impl.ChequeAddAttr(name, value);
        }

        public string GetLastError()
        {
            return _impl.GetLastError();
        }

        public ushort Status()
        {
            return _impl.Status();
        }

        public void PurchaseOpen(double total = 0.0, string cashier = "")
        {
            // The wrong-state and date-format COMExceptions thrown by the impl reach the COM
            // client as failures carrying their HRESULT codes.
            _impl.PurchaseOpen(total, cashier);
        }

        public void PurchaseAddItem(string name, double count, double total,
                                    string category = "", string seller = "",
                                    string extId = "")
        {
            _impl.PurchaseAddItem(name, count, total, category, seller, extId);
        }

        public void PurchaseAddAttr(string name, string value)
        {
            _impl.PurchaseAddAttr(name, value);
        }

        public void PurchaseClose(string extId = "")
        {
            _impl.PurchaseClose(extId);
        }

        public void RefundOpen(double total = 0.0, string extId = "")
        {
            _impl.RefundOpen(total, extId);
        }

        public void RefundAddItem(string name, double count, double total,
                                  string category = "", string seller = "",
                                  string extId = "")
        {
            _impl.RefundAddItem(name, count, total, category, seller, extId);
        }

        public void RefundClose()
        {
            _impl.RefundClose();
        }

        public void SetDateTime(string dateTimeString)
        {
            _impl.SetDateTime(dateTimeString);
        }

        public void SetCashier(string name)
        {
            _impl.SetCashier(name);
        }

        public void EventOpen(string name)
        {
            _impl.EventOpen(name);
        }

        public void EventAddParam(string name, string value)
        {
            _impl.EventAddParam(name, value);
        }

        public void EventClose()
        {
            _impl.EventClose();
        }
    }
}
