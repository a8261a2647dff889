using System;
using System.IO;
using System.Linq;
using COMExchangeProducer;

namespace ChequeApiExample
{
    /// <summary>
    /// Does what a till does through the COM cheque API: a purchase, a refund and an event, then
    /// prints the exchange files written. &lt;ApplicationData&gt;/KKMSuite must exist.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var exchange = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "KKMSuite", "Exchange");
            var before = Directory.Exists(exchange) ? Directory.GetFiles(exchange) : new string[0];

            IChequeApi api = new ChequeApiObject();
            api.PurchaseOpen(0, "Anna");
            api.PurchaseAddItem("Bread", 2, 90.50, "Bakery", "Oleg", "1001");
            api.PurchaseAddItem("Milk", 1, 60.25, "Dairy", "Oleg", "1002");
            api.PurchaseAddAttr("with_card", "CARD-42");
            api.PurchaseClose("sale-1");

            api.RefundOpen(60.25, "refund-1");
            api.RefundAddItem("Milk", 1, 60.25, "Dairy", "Oleg", "1002");
            api.RefundClose();

            api.EventOpen("shift_open");
            api.EventAddParam("till", "3");
            api.EventClose();

            foreach (var file in Directory.GetFiles(exchange).Except(before).OrderBy(f => f).Where(f => new FileInfo(f).Length > 0))
            {
                Console.WriteLine("== " + file);
                Console.WriteLine(File.ReadAllText(file));
            }
        }
    }
}
