/*
 * Runs the CommonCSV plug-in through HostRun on a day file and checks the cheques it registers. A
 * file is read only once it ends with the ___EOF___ line, is removed after reading, and the same
 * content is not registered twice.
 */
using System.IO;
using System.Linq;
using VelsaRo.Plugin.CommonCSVInteractor;
using Xunit;

namespace Enterprise.Tests
{
    public class CommonCsvTests
    {
        /// <summary>
        /// The two rows of cheque 701 have operation 1 and form one sale: 90.50 + 60.25 = 150.75,
        /// with discount 9.5. Cheque 702 has operation 2 and becomes a refund of -60.25. The quoted
        /// name keeps its semicolon.
        /// </summary>
        private const string Day = "# date;shop;till;cheque;operation;good id;good;category;amount;sum;discount;seller\n" +
                                   "2026-12-14 10:15:00;12;3;701;1;1001;\"Bread; white\";Bakery;2;90.50;9.50;Oleg\n" +
                                   "2026-12-14 10:15:00;12;3;701;1;1002;Milk;Dairy;1;60.25;0;Irina\n" +
                                   "2026-12-14 11:00:00;12;3;702;2;1002;Milk;Dairy;1;60.25;0;Irina\n";

        [Fact]
        public void SaleAndRefundChequesThenSameFileAgainGivesNone()
        {
            var run = new HostRun();
            var file = run.File("day.csv", Day + "___EOF___\n");
            var cheques = run.Run(typeof(Plugin).Assembly).Json("cheque");
            Assert.Equal(2, cheques.Count);
            Assert.Equal(150.75, (double)cheques[0]["Amount"]);
            Assert.Equal(9.5, (double)cheques[0]["Discount"]);
            Assert.Equal("Bread; white|Milk", string.Join("|", cheques[0]["Positions"].Select(p => p["Name"])));
            Assert.Equal(-60.25, (double)cheques[1]["Amount"]);
            Assert.Equal(-1.0, (double)cheques[1]["Positions"][0]["Count"]);
            Assert.Equal("@0/12/3", (string)cheques[1]["SynthPosExtId"]);
            Assert.False(File.Exists(file));

            // The same folder gets the same content again. The second run registers no cheque and
            // only reports the file as completed.
            run.File("day.csv", Day + "___EOF___\n");
            run.Run(typeof(Plugin).Assembly);
            Assert.Equal(new[] { "completed " + file }, run.Lines);
        }

        [Fact]
        public void FileWithoutEofMarkIsNotReadAndStays()
        {
            var run = new HostRun();
            // Cheque numbers become 801 and 802. Without the end mark the file is neither read nor
            // removed, and no host call is made.
            var file = run.File("part.csv", Day.Replace(";70", ";80"));
            run.Run(typeof(Plugin).Assembly);
            Assert.Empty(run.Lines);
            Assert.True(File.Exists(file));
        }
    }
}
