/*
 * Drives the cheque COM API through purchases, refunds and events, and checks the XML each one
 * leaves in the suite's Exchange folder. Each test instance points ApplicationData at a fresh
 * temporary folder, so Written sees only that test's files. The tests also check the state errors
 * reported as COMException HResults and the text cleanup helper.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using COMExchangeProducer;
using Xunit;

namespace Enterprise.Tests
{
    public class ChequeApiTests
    {
        private readonly string _exchange;
        private readonly IChequeApi _api;

        public ChequeApiTests()
        {
            // ApplicationData is $XDG_CONFIG_HOME here; the suite folder must exist.
            var appData = Directory.CreateTempSubdirectory("appdata").FullName;
            // The variable is process-wide and is set before the API object is built, so that
            // object writes under this test's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            Directory.CreateDirectory(Path.Combine(appData, "KKMSuite"));
            _exchange = Path.Combine(appData, "KKMSuite", "Exchange");
            _api = new ChequeApiObject();
        }

        /// <summary>
        /// Empty .chq files are skipped. Single then fails unless this test wrote exactly one
        /// non-empty cheque.
        /// </summary>
        private XElement Written()
        {
            return Directory.GetFiles(_exchange, "*.chq").Where(f => new FileInfo(f).Length > 0)
                .Select(f => XDocument.Load(f).Root).Single();
        }

        [Fact]
        public void PurchaseWithoutAmountWritesRoundedSumOfPositions()
        {
            // Opening with amount 0 makes the cheque amount come from its positions: 2 × 10.004 +
            // 20.111 = 30.119, written as 30.12. The first position's Total is its 10.004 price
            // rounded to 10.
            _api.PurchaseOpen(0, "Anna");
            _api.PurchaseAddItem("Bread", 2, 10.004, "Bakery", "Oleg", "1001");
            _api.PurchaseAddItem("Milk", 1, 20.111);
            _api.PurchaseAddAttr("with_card", "42");
            _api.PurchaseClose("sale-1");
            var cheque = Written();
            Assert.Equal("ChequeModel", cheque.Name.LocalName);
            Assert.Equal("30.12", cheque.Element("Amount").Value);
            Assert.Equal("sale-1", cheque.Element("ExtId").Value);
            Assert.Equal("10", cheque.Descendants("Total").First().Value);
            Assert.Equal("42", cheque.Element("Attributes").Descendants("Value").Single().Value);
        }

        [Fact]
        public void ChequeThatFailsToSerializeLeavesNoFileAndNextIsWritten()
        {
            _api.PurchaseOpen(10);
            // A lone surrogate cannot be written as XML, so PurchaseClose throws. The next cheque
            // must still be written and be the only non-empty file.
            _api.PurchaseAddItem("Bread\uD800", 1, 10);
            Assert.ThrowsAny<ArgumentException>(() => _api.PurchaseClose());
            _api.PurchaseOpen(20);
            _api.PurchaseAddItem("Milk", 1, 20);
            _api.PurchaseClose();
            Assert.Equal("20", Written().Element("Amount").Value);
        }

        [Fact]
        public void RefundWritesNegativeAmountAndNonPositiveCounts()
        {
            // The refund amount 50 is stored as -50. Counts come out non-positive (2 becomes -2,
            // -1 is kept) and totals as magnitudes (-30 becomes 30, 20 is kept).
            _api.RefundOpen(50, "r-1");
            _api.RefundAddItem("Milk", 2, -30);
            _api.RefundAddItem("Bread", -1, 20);
            _api.RefundClose();
            var cheque = Written();
            Assert.Equal("-50", cheque.Element("Amount").Value);
            Assert.Equal(new[] { "-2", "-1" }, cheque.Descendants("Count").Select(c => c.Value));
            Assert.Equal(new[] { "30", "20" }, cheque.Descendants("Total").Select(c => c.Value));
        }

        [Fact]
        public void CallsWithoutOpenChequeOrEventThrowWrongState()
        {
            // Each of these eight calls needs an open cheque or event, and each throws the same
            // HResult. ChequeClose instead returns 1 when nothing is open.
            foreach (var call in new Action[] { () => _api.PurchaseAddItem("x", 1, 1), () => _api.PurchaseAddAttr("a", "b"),
                         () => _api.PurchaseClose(), () => _api.RefundClose(), () => _api.SetCashier("x"),
                         () => _api.SetDateTime("20261214101500"), () => _api.EventAddParam("a", "b"), () => _api.EventClose() })
                Assert.Equal(unchecked((int)0x80240711), Assert.Throws<COMException>(call).HResult);
            Assert.Equal(1, _api.ChequeClose());
        }

        [Fact]
        public void SetDateTimeTakesFourteenDigitsOnly()
        {
            _api.PurchaseOpen(10);
            // A string that is not fourteen digits throws a different HResult and leaves the
            // cheque open, as the calls after it show.
            Assert.Equal(unchecked((int)0x80048367), Assert.Throws<COMException>(() => _api.SetDateTime("2026-12-14 10:15")).HResult);
            _api.SetDateTime("20261214101500");
            _api.PurchaseAddItem("x", 1, 10);
            _api.PurchaseClose();
            var cheque = Written();
            // The expected Timestamp is the fourteen digits counted as UTC Unix seconds, and
            // LocalTs marks that value as local time.
            Assert.Equal("1797243300", cheque.Element("Timestamp").Value);
            Assert.Equal("true", cheque.Element("LocalTs").Value);
        }

        [Fact]
        public void EventWritesItsParameters()
        {
            _api.EventOpen("shift_open");
            _api.EventAddParam("till", "3");
            _api.EventAddParam("cashier", "Anna");
            _api.EventClose();
            var ev = Written();
            Assert.Equal("EventModel", ev.Name.LocalName);
            Assert.Equal("shift_open", ev.Element("Name").Value);
            // Parameters come out as EventParameter elements in the order they were added.
            Assert.Equal(new[] { "till=3", "cashier=Anna" }, ev.Descendants("EventParameter").Select(p => p.Element("Name").Value + "=" + p.Element("Value").Value));
        }

        [Fact]
        public void FixSpecialCharactersReplacesDashesAndDropsControls()
        {
            // En and em dashes become '-' and U+0001 is removed. Tab, CR, LF and the Cyrillic
            // letter stay.
            Assert.Equal("a-b-cd\te\r\nж", new ChequeApiImpl().FixSpecialCharacters("a\u2013b\u2014c\u0001d\te\r\nж"));
        }
    }
}
