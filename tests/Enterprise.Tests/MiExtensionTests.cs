/*
 * End-to-end runs of several interactor plug-ins through HostRun, each on a fresh watch folder
 * with its own settings file. They cover Centrum10 purchase and discount pairing, UKM5 receipts, a
 * price CSV reader, SuperMag files in cp866, and a JS interactor that reads a database over ODBC.
 * One Centrum10 test instead drives its queue keeper directly through reflection. The tests check
 * the JSON of registered cheques and prices, which files are removed or left in place, and the log
 * lines written when a script fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Text;
using Mi.Centrum10;
using Mi.Centrum10.Models;
using Xunit;

namespace Enterprise.Tests
{
    public class MiExtensionTests
    {
        /// <summary>
        /// Shared file-interactor settings merged into the settings JSON of the file-based tests.
        /// </summary>
        private const string NoGuard = "\"Interactor\": { \"FileInteractor\": { \"GuardInterval\": 0, \"PollingInterval\": 200 } }";

        [Fact]
        public void Centrum10PairsPurchaseWithDiscountsAndSendsLonePurchaseAfterTimeout()
        {
            var run = new HostRun();
            // Purchases with no matching discount record are sent alone after
            // WaitForDiscountTimeout, 1000 ms here. A cheque by a cashier listed in
            // DiscardPurchaseIfCassirIn is marked, not dropped, as the second cheque shows.
            var settings = run.File("settings.json", "{ " + NoGuard + ", \"WaitForDiscountTimeout\": 1000, \"PromoDiscountTypes\": \"PR1\", " +
                "\"CountDiscountTypes\": \"T1\", \"DiscardPurchaseIfCassirIn\": \"Blocked\", \"DiscardRefundIfCassirIn\": \"\" }");
            // Truncated XML. It is left in place and must be the only .xml file after the run,
            // which means both good files are removed.
            var bad = run.File("bad.xml", "<purchases><purchase shop='12'");
            // The payment response is stored XML-escaped inside an attribute value. Its
            // BonusAmount of 15 becomes the loy_max_bonus attribute.
            var response = "&lt;XMLResponse&gt;&lt;Payments&gt;&lt;PaymentResponse ErrorCode=&quot;0&quot; BonusAmount=&quot;15&quot;/&gt;&lt;/Payments&gt;&lt;/XMLResponse&gt;";
            run.File("purchase_1.xml", @"<purchases count='2'>
  <purchase shop='12' cash='3' number='501' operationType='true' amount='180' discountAmount='20' userName='Anna' saletime='2026-12-14 10:15:00' begintime='2026-12-14 10:14:30'>
    <positions><position order='1' goodsCode='1001' barCode='460001' count='2' amount='200' costWithDiscount='180' departNumber='5'/></positions>
    <plugin-property key='PAYMENT.RESPONSE' value='" + response + @"'/>
    <discountCards><discountCard>C1</discountCard><discountCard>C2</discountCard></discountCards>
  </purchase>
  <purchase shop='12' cash='3' number='502' operationType='true' amount='50' discountAmount='0' userName='Blocked' saletime='2026-12-14 10:20:00'>
    <positions><position order='1' goodsCode='1002' count='1' amount='50' costWithDiscount='50' departNumber='6'/></positions>
  </purchase>
  <purchase shop='12' cash='3' number='503' operationType='true' amount='0' discountAmount='0' userName='Anna' saletime='2026-12-14 10:25:00'/>
</purchases>");
            run.File("discounts_1.xml", @"<purchases count='1'>
  <purchase shop='12' cash='3' number='501' saletime='2026-12-14 10:15:00'>
    <discount positionId='1' goodsCode='1001' amount='20' AdvertActDiscountType='T1' AdvertActExternalCode='PR1'/>
  </purchase>
</purchases>");
            // Waits for three host calls: purchase 501 paired with its discount, then 502 and 503,
            // which have no discount record.
            var cheques = run.Run(typeof(Mi.Centrum10.ChequeReader).Assembly, settings, 3).Json("cheque");
            Assert.Equal(3, cheques.Count);
            var paired = cheques[0];
            // Department 5 gets the _PROMO suffix because the discount's external code PR1 is
            // listed in PromoDiscountTypes.
            Assert.Equal("5_PROMO", (string)paired["Positions"][0]["Category"]);
            // There is one with_card per discount card (C1 and C2). dsc/T1 carries the 20 of the
            // discount typed T1, a CountDiscountTypes entry. procspd is begintime to saletime, 30
            // seconds.
            Assert.Equal("loy_max_bonus=15 with_card=1 with_card=1 dsc/T1=20 procspd=30",
                string.Join(" ", paired["Attributes"].Select(a => a["Name"] + "=" + a["Value"])));
            // Purchase 502, by cashier Blocked, is still sent, with &&ignore after its department
            // number.
            Assert.Equal("6&&ignore", (string)cheques[1]["Positions"][0]["Category"]);
            // Purchase 503 has no positions element and is sent with an empty list.
            Assert.Empty(cheques[2]["Positions"]);
            Assert.Equal(new[] { bad }, Directory.GetFiles(run.Dir, "*.xml"));
        }

        [Fact]
        public void Centrum10RepeatedDiscountRecordsJoinAndRepeatedPurchaseSendsTheEarlierOne()
        {
            // Builds the Centrum10 QueueKeeper through reflection, with two synchronized queues
            // and a callback that records each purchase and discount pair it sends. Each tick is
            // one processQueue pass.
            var purchases = Queue.Synchronized(new Queue());
            var discounts = Queue.Synchronized(new Queue());
            var sent = new List<(PurchaseModel Purchase, PurchaseModel Discounts)>();
            var keeper = Activator.CreateInstance(typeof(ChequeReader).Assembly.GetType("Mi.Centrum10.Processing.QueueKeeper"),
                new Centrum10Descriptor(), purchases, discounts,
                new Action<PurchaseModel, PurchaseModel>((p, d) => sent.Add((p, d))));
            Action tick = () => keeper.GetType().GetMethod("processQueue").Invoke(keeper, null);
            PurchaseModel Record(int number, double discount = 0) => new PurchaseModel { Shop = "12", Cash = "3", Number = number,
                Discounts = discount > 0 ? new[] { new DiscountModel { Amount = discount } } : null };

            discounts.Enqueue(Record(501, 20));
            discounts.Enqueue(Record(501, 5));
            // Discount records alone send nothing. Both records for 501 are held and later joined,
            // in arrival order, to the purchase when it comes.
            tick();
            Assert.Empty(sent);
            var purchase = Record(501);
            purchases.Enqueue(purchase);
            tick();
            Assert.Same(purchase, sent.Single().Purchase);
            Assert.Equal(new[] { 20.0, 5.0 }, sent.Single().Discounts.Discounts.Select(d => d.Amount));

            var first = Record(502);
            var second = Record(502);
            purchases.Enqueue(first);
            tick();
            purchases.Enqueue(second);
            discounts.Enqueue(Record(502, 7));
            // A second purchase with the same number makes the keeper send the earlier one without
            // discounts. The discount record for 502 goes with the later purchase.
            tick();
            Assert.Equal(new object[] { purchase, first, second }, sent.Select(s => s.Purchase));
            Assert.Null(sent[1].Discounts);
            Assert.Equal(7.0, sent[2].Discounts.Discounts.Single().Amount);
        }

        [Fact]
        public void UKM5ReceiptWithTwoItemsAndBadFileLeftInPlace()
        {
            var run = new HostRun();
            var settings = run.File("settings.json", "{ " + NoGuard + " }");
            // An unclosed receipt element cannot be parsed, and the file must stay where it is.
            var bad = run.File("receipt_0.xml", "<receipt storeId='12'>");
            run.File("receipt_1.xml", @"<receipt storeId='12' posNum='3' shiftNum='45' receiptNum='678'>
  <amount>130.50</amount><cashierName>Anna</cashierName>
  <receiptDateTime>2026-12-14T10:15:00</receiptDateTime>
  <receiptOpenDateTime>2026-12-14T10:13:00</receiptOpenDateTime>
  <receiptSubtotalDateTime>2026-12-14T10:14:40</receiptSubtotalDateTime>
  <item><article>1001</article><quantity>2</quantity><total>90</total><sellerName>Oleg</sellerName></item>
  <item><article>1002</article><quantity>1</quantity><total>40.50</total><sellerName>Irina</sellerName></item>
</receipt>");
            var cheques = run.Run(typeof(Mi.UKM5.ReceiptReader).Assembly, settings).Json("cheque");
            var cheque = Assert.Single(cheques);
            // ExtId joins storeId, posNum, shiftNum and receiptNum with '_'. SynthPosExtId is
            // built from store 12 and POS 3.
            Assert.Equal("12_3_45_678", (string)cheque["ExtId"]);
            Assert.Equal("@0/12/3", (string)cheque["SynthPosExtId"]);
            Assert.Equal("Oleg Irina", string.Join(" ", cheque["Positions"].Select(p => p["Seller"])));
            // From receiptOpenDateTime to receiptSubtotalDateTime is 1 min 40 s, so the first
            // attribute is 100 seconds.
            Assert.Equal("100", (string)cheque["Attributes"][0]["Value"]);
            Assert.True(File.Exists(bad));
        }

        [Fact]
        public void PriceCsvWithDelimiterGoodSentBadRenamed()
        {
            var run = new HostRun();
            // Delimitter is the setting's own spelling. With ';', each row is name, category,
            // price and an optional id.
            var settings = run.File("settings.json", "{ " + NoGuard + ", \"Delimitter\": \";\" }");
            run.File("good.csv", "Loaf;Bread;45.50;1001\nCheese;Dairy;160\n");
            // The blank name in this file's second row rejects the whole file. It is renamed with
            // .err and even its valid first row is not sent, so Loaf appears once. The good file
            // is removed after a category reset and its two price calls.
            var bad = run.File("bad.csv", "Loaf;Bread;45.50;1001\n ;Dairy;10;1003\n");
            run.Run(typeof(Mi.PriceUpdater.PriceCsvReader).Assembly, settings);
            Assert.Equal(new[] { "price-category-reset", "price Loaf {\"Category\":\"Bread\",\"Price\":\"45.50\",\"ExtId\":\"1001\"}",
                "price Cheese {\"Category\":\"Dairy\",\"Price\":\"160\"}" }, run.Lines);
            Assert.True(File.Exists(bad + ".err"));
            Assert.False(File.Exists(Path.Combine(run.Dir, "good.csv")));
        }

        [Fact]
        public void SuperMagChequeWithKnownAndUnknownSeller()
        {
            var run = new HostRun();
            var settings = run.File("settings.json", "{ " + NoGuard + " }");
            // The seller map is read from data/sellermap.csv under the watch folder. The .ret file
            // is written in cp866, which is available because HostRun registers the code-pages
            // provider.
            run.File("data/sellermap.csv", "12S;Петров Пётр\n12C;Анна Кассир\n");
            var cp866 = Encoding.GetEncoding("cp866");
            run.File("1.ret", "5,2,x,77,1,14/12/2026,1015,Хлеб,x,x,2,x,x,90.5,x,12S,12C,x,1\n" +
                              "5,2,x,77,2,14/12/2026,1015,Сыр,x,x,1,x,x,40,x,99,12C,x,1\n", cp866);
            var cheque = Assert.Single(run.Run(typeof(Mi.SuperMag.SuperMagCsvReader).Assembly, settings).Json("cheque"));
            // The amount is 90.5 + 40 = 130.5. The cashier code 12C and the seller code 12S come
            // from the map, and code 99 gets the unknown-seller text.
            Assert.Equal(130.5, (double)cheque["Amount"]);
            Assert.Equal("Анна Кассир", (string)cheque["Cashier"]);
            Assert.Equal("Петров Пётр|Неизвестный продавец", string.Join("|", cheque["Positions"].Select(p => p["Seller"])));
            // ExtId is fields 0 and 1 joined by '_', followed by the date, time and cheque number
            // fields 5, 6 and 3.
            Assert.Equal("5_214/12/20261015" + "77", (string)cheque["ExtId"]);
        }

        [Fact]
        public void JsScriptReadsOdbcAndRegistersChequeScriptWithoutStopRefused()
        {
            var run = new HostRun();
            var db = Path.Combine(run.Dir, "shop.db");
            // Builds a one-row SQLite table through the same ODBC driver the script uses.
            using (var connection = new OdbcConnection("Driver=SQLite3;Database=" + db))
            {
                connection.Open();
                new OdbcCommand("create table sales(id integer, amount real, ts integer, cashier text); " +
                    "insert into sales values (1, 120.5, 1797243300, 'Anna');", connection).ExecuteNonQuery();
            }
            var script = run.File("sales.js", @"
function init() { return true; }
function start() { return true; }
function stop() { return true; }
function run() {
    var connection = new OdbcConnection(descriptor.JsConfig['Odbc']);
    connection.Open();
    var reader = new OdbcCommand('select id, amount, ts, cashier from sales', connection).ExecuteReader();
    while (reader.Read()) {
        var positions = new ChequePositionModelList();
        positions.Add(new ChequePositionModel('goods', 1, reader.GetDouble(1), 0, '*'));
        registerCheque(new ChequeModel(null, reader.GetDouble(1), reader.GetInt64(2), 643, 0, reader.GetString(3), 1, 'sale-' + reader.GetInt32(0), positions, new ChequeAttributesModelList()));
    }
    connection.Close();
}");
            // JsRunInterval sets how often run() is called. The host run waits for one host call,
            // and First is used since more cheques may follow.
            var settings = run.File("settings.json", "{ \"JsFileName\": \"" + script + "\", \"JsRunInterval\": 200, \"JsConfig\": { \"Odbc\": \"Driver=SQLite3;Database=" + db + "\" } }");
            var cheque = run.Run(typeof(Mi.JsInteractor.JsInteractor).Assembly, settings, 1).Json("cheque").First();
            Assert.Equal("sale-1", (string)cheque["ExtId"]);
            Assert.Equal("Anna", (string)cheque["Cashier"]);

            // A script without stop() is refused, so nothing is registered and the log names the
            // missing function.
            File.WriteAllText(script, "function init() { return true; } function start() { return true; } function run() {}");
            run.Run(typeof(Mi.JsInteractor.JsInteractor).Assembly, settings);
            Assert.Empty(run.Lines);
            Assert.Contains("Cannot find function: stop", run.Log);

            // init() opens a database in a folder that does not exist. The failed connect makes
            // Init of the interactor fail.
            File.WriteAllText(script, "function init() { new OdbcConnection(descriptor.JsConfig['Odbc']).Open(); return true; } function start() { return true; } function stop() { return true; } function run() {}");
            settings = run.File("settings.json", "{ \"JsFileName\": \"" + script + "\", \"JsConfig\": { \"Odbc\": \"Driver=SQLite3;Database=" + Path.Combine(run.Dir, "none", "none.db") + "\" } }");
            run.Run(typeof(Mi.JsInteractor.JsInteractor).Assembly, settings);
            Assert.Contains("connect failed", run.Log);
            Assert.Contains("Init of JsInteractor failed", run.Log);
        }
    }
}
