/*
 * Runs four older plug-ins end to end through HostRun. Each test writes input files into the run's
 * directory, runs one plug-in assembly, and checks either the cheques read back as JSON or the
 * plain lines the run recorded. Fixed-width cheque text for one plug-in is built column by column
 * with Put.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Enterprise.Tests
{
    public class OldSdkPluginTests
    {
        [Fact]
        public void RunPosSaleAndRefundWithCategoriesPassedOnce()
        {
            var run = new HostRun();
            // Only the second row carries a code. The position keyed 1001 is expected to take its
            // Bread category even though the item itself is named Loaf.
            run.File("info/assortment.xml", "<rows><row><g2name>No code</g2name></row><row><code>1001</code><g2name>Bread</g2name><id>7</id></row></rows>");
            // The two refund docs share one ts, so an expected count of two means the repeat is
            // passed only once.
            run.File("cheques.xml", @"<docs>
  <doc type='sale' ts='141226_101500_1'><totals total='180.00'/><users><user name='Anna'/></users>
    <items><item key='1001' name='Loaf' sum='100.00' discount='10.00' qty='2'/></items><cards><ci card='77'/></cards></doc>
  <doc type='refund' ts='141226_103000_2'><totals total='45.00'/><users><user name='Anna'/></users>
    <items><item key='1001' name='Loaf' sum='50.00' discount='5.00'/></items></doc>
  <doc type='refund' ts='141226_103000_2'><totals total='45.00'/><users><user name='Anna'/></users>
    <items><item key='1001' name='Loaf' sum='50.00' discount='5.00'/></items></doc>
</docs>");
            var cheques = run.Run(typeof(VelsaRo.Plugin.RunPosXMLInteractor.DynamicXml).Assembly).Json("cheque");
            Assert.Equal(2, cheques.Count);
            Assert.Equal(180.0, (double)cheques[0]["Amount"]);
            // Total is sum less discount: 100.00 - 10.00 = 90.
            Assert.Equal(90.0, (double)cheques[0]["Positions"][0]["Total"]);
            Assert.Equal("Bread", (string)cheques[0]["Positions"][0]["Category"]);
            Assert.Equal("77", (string)cheques[0]["Attributes"][0]["Value"]);
            // A refund comes out negative: total 45.00 becomes -45.
            Assert.Equal(-45.0, (double)cheques[1]["Amount"]);
        }

        /// <summary>
        /// Overwrites text into line starting at column pos, padding with spaces first when line is
        /// too short, so fields can be placed in any order. For example, Put("ab", 4, "xy") pads to
        /// "ab    " and returns "ab  xy", and Put("abcdef", 1, "XY") returns "aXYdef".
        /// </summary>
        internal static string Put(string line, int pos, string text)
        {
            line = line.PadRight(pos + text.Length);
            return line.Substring(0, pos) + text + line.Substring(pos + text.Length);
        }

        /// <summary>
        /// Builds one cheque as four CRLF-ended fixed-width records. The same total digits go into
        /// the position, total and closing records, and ret writes '-' at column 31 of the position
        /// record.
        /// </summary>
        private static string RalbeMexCheque(string extId, string total, bool ret)
        {
            var open = Put(Put("01000000000", 26, "141226"), 61, extId);
            var pos = Put(Put(Put(Put(Put(Put("1200   ", 7, "4600001      "), 31, ret ? "-" : " "), 32, "0000200"), 51, "00000" + total), 98, "Молоко"), 197, "120000");
            var tot = Put(Put(Put("0300000000000000000", 20, "000000" + total), 76, "K1"), 98, "101500");
            var close = Put("0413000000000000000", 20, "000000" + total);
            return string.Join("\r\n", open, pos, tot, close) + "\r\n";
        }

        [Fact]
        public void RalbeMexSaleAndReturnThenFileCompleted()
        {
            var run = new HostRun();
            // Totals 15050 and 07525 are expected as 150.5 and, with the return flag, -75.25.
            var file = run.File("day.255", RalbeMexCheque("000101", "15050", false) + RalbeMexCheque("000102", "07525", true) + RalbeMexCheque("000103", "00000", false), Encoding.GetEncoding("cp866"));
            var cheques = run.Run(typeof(VelsaRo.Plugin.RalbeMex.RalbeMex).Assembly).Json("cheque");
            Assert.Equal(3, cheques.Count);
            Assert.Equal(0.0, (double)cheques[2]["Amount"]);
            Assert.Equal(150.5, (double)cheques[0]["Amount"]);
            Assert.Equal("Молоко", (string)cheques[0]["Positions"][0]["Name"]);
            Assert.Equal(2.0, (double)cheques[0]["Positions"][0]["Count"]);
            // Going by the SdkTests builder layout, the network and shop are 0 and the cash is the
            // K1 written into the total record.
            Assert.Equal("@0/0/K1", (string)cheques[0]["SynthPosExtId"]);
            Assert.Equal(-75.25, (double)cheques[1]["Amount"]);
            // A fully read file is reported as completed and then no longer exists.
            Assert.Contains("completed " + file, run.Lines);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void Centrum10ExportWithCard()
        {
            var run = new HostRun();
            // Purchase 503 has no positions and a zero amount, yet it still yields a cheque. The
            // file's order is kept, so refund 502 comes third.
            run.File("purchases.xml", @"<purchases count='2'>
  <purchase shop='12' cash='3' number='501' operationType='true' amount='180.00' discountAmount='20.00' userName='Petrova' saletime='2026-12-14 10:15:00' begintime='2026-12-14 10:14:00'>
    <positions><position goodsCode='1001' barCode='460001' count='2' amount='200.00' costWithDiscount='180.00' departNumber='5'/></positions>
    <card number='CARD-42'/>
  </purchase>
  <purchase shop='12' cash='3' number='503' operationType='true' amount='0' discountAmount='0' userName='Petrova' saletime='2026-12-14 10:30:00'/>
  <purchase shop='12' cash='3' number='502' operationType='false' amount='90.00' discountAmount='0' userName='Petrova' saletime='2026-12-14 11:00:00'>
    <positions><position goodsCode='1001' barCode='460001' count='1' amount='90.00' costWithDiscount='90.00' departNumber='5'/></positions>
  </purchase>
</purchases>");
            var cheques = run.Run(typeof(VelsaRo.Plugin.Centrum10ChequeReader.Centrum10Plugin).Assembly).Json("cheque");
            Assert.Equal(3, cheques.Count);
            Assert.Equal(180.0, (double)cheques[0]["Amount"]);
            Assert.Empty(cheques[1]["Positions"]);
            // Discount is amount less costWithDiscount: 200.00 - 180.00 = 20.
            Assert.Equal(20.0, (double)cheques[0]["Positions"][0]["Discount"]);
            // procspd is saletime minus begintime in seconds: 10:15:00 - 10:14:00 = 60.
            Assert.Equal("with_card=CARD-42 procspd=60", string.Join(" ", cheques[0]["Attributes"].Select(a => a["Name"] + "=" + a["Value"])));
            // Shop 12 and cash 3 fill the last two segments, and the network is 0.
            Assert.Equal("@0/12/3", (string)cheques[0]["SynthPosExtId"]);
            Assert.Equal(-90.0, (double)cheques[2]["Amount"]);
        }

        [Fact]
        public void PriceCsvGoodFileSentBadFileRenamed()
        {
            var run = new HostRun();
            // The columns are name, category, price and id. An empty category becomes "*", and
            // "&&" passes through unchanged.
            run.File("good.csv", "Loaf,Bread&&White,45.50,1001\nCheese,,160,1002\n");
            // The blank name in the second row rejects the whole file: its valid first row is
            // never sent, and the file gets an .err suffix.
            var bad = run.File("bad.csv", "Loaf,Bread,45.50,1001\n ,Dairy,10,1003\n");
            run.Run(typeof(VelsaRo.Plugin.PriceUpdater.PriceUpdaterPlugin).Assembly);
            Assert.Equal(new[] { "completed " + Path.Combine(run.Dir, "good.csv"), "price-category-reset",
                "price Loaf {\"Category\":\"Bread&&White\",\"Price\":\"45.50\",\"ExtId\":\"1001\"}",
                "price Cheese {\"Category\":\"*\",\"Price\":\"160\",\"ExtId\":\"1002\"}" }, run.Lines);
            Assert.True(File.Exists(bad + ".err"));
        }
    }
}
