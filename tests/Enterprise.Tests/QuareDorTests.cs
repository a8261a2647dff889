/*
 * Runs the QuareDor plug-in over a Windows-1251 report, an empty file and a broken file, using a
 * settings file and a seller map. The checks cover cashier and seller names taken from the map,
 * promo and ignore categories, the discount and speed attributes, the sign of a non-sale, and
 * which files remain afterwards.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Enterprise.Tests
{
    public class QuareDorTests
    {
        [Fact]
        public void ReportGivesChequesEmptyFileCompletedBrokenLeft()
        {
            var run = new HostRun();
            var settings = Path.Combine(Directory.CreateTempSubdirectory().FullName, "settings.xml");
            // Cashier 9's cheque is expected to be kept, with &&ignore added to its category.
            // Discount type 7 adds the _PROMO suffix and a dsc/7 attribute.
            File.WriteAllText(settings, "<Config><DiscardPurchaseIfCassirIn>9</DiscardPurchaseIfCassirIn><PromoDiscountTypes>7</PromoDiscountTypes>" +
                                        "<CountDiscountTypes>7</CountDiscountTypes><BarcodeMasks>21VSSXXXX</BarcodeMasks></Config>");
            // Cashier id 5 maps to Анна Кассирова. Barcode 211030000 matches the mask and is
            // expected to take seller Петров Пётр from the 03 entry, while the other position
            // keeps its SALESMAN.
            run.File("data/sellermap.csv", "1;Петров Пётр;03\n1;Анна Кассирова;05\n");
            run.File("report.xml", @"<?xml version='1.0' encoding='windows-1251'?>
<REPORT><DAY><SHOP INDEX='1'><CASH NUMBER='3'><GANG>
  <HEAD ID='501' CASHIER='5' ISSALE='true' DATEOPEN='14.12.2026 10:13:00' DATECLOSE='14.12.2026 10:15:00' SUM='150.50' DISCOUNTSUM='10'>
    <POSITION ID='1' CODE='1001' GOODSNAME='Хлеб' BARCODE='211030000' QUANTITY='2' SUM='90.50' DISCOUNTSUM='10' DEPARTAMENTNUMBER='5' SALESMAN='Олег'>
      <DISCOUNT TYPE='7' SUM='10'/>
    </POSITION>
    <POSITION ID='2' CODE='1002' GOODSNAME='Молоко' BARCODE='4600000' QUANTITY='1' SUM='60' DISCOUNTSUM='0' DEPARTAMENTNUMBER='6' SALESMAN='Олег'/>
  </HEAD>
  <HEAD ID='502' CASHIER='9' ISSALE='true' DATEOPEN='14.12.2026 11:00:00' DATECLOSE='14.12.2026 11:00:30' SUM='60' DISCOUNTSUM='0'>
    <POSITION ID='1' CODE='1002' GOODSNAME='Молоко' QUANTITY='1' SUM='60' DISCOUNTSUM='0' DEPARTAMENTNUMBER='6'/>
  </HEAD>
  <HEAD ID='503' CASHIER='7' ISSALE='false' DATEOPEN='14.12.2026 12:00:00' DATECLOSE='14.12.2026 12:00:10' SUM='60' DISCOUNTSUM='0'>
    <POSITION ID='1' CODE='1002' GOODSNAME='Молоко' QUANTITY='1' SUM='60' DISCOUNTSUM='0' DEPARTAMENTNUMBER='6'/>
  </HEAD>
</GANG></CASH></SHOP></DAY></REPORT>", Encoding.GetEncoding("Windows-1251"));
            var empty = run.File("empty.xml", "");
            var broken = run.File("broken.xml", "<REPORT><DAY>");

            var cheques = run.Run(typeof(VelsaRo.Plugin.QuareDor.MeldeRoPlugin).Assembly, settings).Json("cheque");
            Assert.Equal(3, cheques.Count);
            var sale = cheques[0];
            Assert.Equal("Анна Кассирова", (string)sale["Cashier"]);
            Assert.Equal("5_PROMO|6", string.Join("|", sale["Positions"].Select(p => p["Category"])));
            Assert.Equal("Петров Пётр|Олег", string.Join("|", sale["Positions"].Select(p => p["Seller"])));
            // procspd is DATECLOSE minus DATEOPEN: 10:15:00 - 10:13:00 = 120 seconds.
            Assert.Equal("procspd=120 dsc/7=10", string.Join(" ", sale["Attributes"].Select(a => a["Name"] + "=" + a["Value"])));
            Assert.Equal("6&&ignore", (string)cheques[1]["Positions"][0]["Category"]);
            Assert.Equal(-60.0, (double)cheques[2]["Amount"]);
            // Cashier 7 has no map entry, so its raw id is kept.
            Assert.Equal("7", (string)cheques[2]["Cashier"]);
            // The empty file is completed and the read report is gone, while the broken file stays
            // in place.
            Assert.Contains("completed " + empty, run.Lines);
            Assert.False(File.Exists(Path.Combine(run.Dir, "report.xml")));
            Assert.True(File.Exists(broken));
        }
    }
}
