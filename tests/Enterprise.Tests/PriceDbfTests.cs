using System;
using System.IO;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// Data/dbf holds two FoxPro tables with memo files (Windows-1251): good.dbf, whose third
    /// record is deleted, and bad.dbf, whose first record has an empty NAME. They are copied under
    /// upper-case names, as FoxPro writes them.
    /// </summary>
    public class PriceDbfTests
    {
        private static HostRun Run(string table)
        {
            var run = new HostRun();
            foreach (var ext in new[] { ".dbf", ".fpt" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "dbf", table + ext), Path.Combine(run.Dir, (table + ext).ToUpperInvariant()));
            return run.Run(typeof(VelsaRo.Plugin.PriceUpdaterDBF.Plugin).Assembly);
        }

        [Fact]
        public void TableGivesResetAndPriceLinePerRecordWithJoinedCategories()
        {
            var run = Run("good");
            Assert.Equal(new[]
            {
                "price-category-reset",
                "price Болт М8 {\"ExtId\":\"1001\",\"Category\":\"Крепёж&&Болты\",\"Price\":\"0\"}",
                "price Гайка {\"ExtId\":\"1002\",\"Category\":\"Гайки\",\"Price\":\"0\"}",
                "price Шайба {\"ExtId\":\"1004\",\"Category\":\"Крепёж\",\"Price\":\"0\"}",
                "completed " + Path.Combine(run.Dir, "GOOD.DBF"),
                "completed " + Path.Combine(run.Dir, "GOOD.FPT")
            }, run.Lines);
        }

        [Fact]
        public void EmptyNameRenamesTableAndMemo()
        {
            var run = Run("bad");
            Assert.DoesNotContain(run.Lines, l => l.StartsWith("completed"));
            Assert.True(File.Exists(Path.Combine(run.Dir, "BAD.DBF.err")));
            Assert.True(File.Exists(Path.Combine(run.Dir, "BAD.FPT.err")));
        }
    }
}
