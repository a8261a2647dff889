/*
 * Tests SDK pieces directly, using the mock context and logger. They cover timestamp conversion,
 * how the poller handles overlapping ticks and thrown errors, the SynthPosExtIdBuilder, and the
 * file interactor's settings checks and guard interval.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Context.Mok;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.PluginInterfaces;
using Xunit;

namespace Enterprise.Tests
{
    public class SdkTests
    {
        /// <summary>
        /// A True or False global value decides alone, and Undefinded falls back to the plug-in
        /// flag. When converting, the timestamp 100000 loses the local UTC offset in seconds,
        /// giving 89200 at UTC+3.
        /// </summary>
        [Theory]
        [InlineData(LocatTsConvertValue.True, false, true)]
        [InlineData(LocatTsConvertValue.True, true, true)]
        [InlineData(LocatTsConvertValue.False, true, false)]
        [InlineData(LocatTsConvertValue.False, false, false)]
        [InlineData(LocatTsConvertValue.Undefinded, true, true)]
        [InlineData(LocatTsConvertValue.Undefinded, false, false)]
        public void LocalTsConvertorFollowsGlobalThenPluginFlag(LocatTsConvertValue global, bool local, bool converts)
        {
            var convertor = new LocalTsConvertor(global, local);
            var cheque = new ChequeModel(null, 1, 100000, 643, 0, "c", 1, "1", new List<ChequePositionsModel>(), null);
            convertor.Process(cheque);
            var offset = (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalSeconds;
            Assert.Equal(converts, convertor.ShouldConvert);
            Assert.Equal(converts ? 100000 - offset : 100000, cheque.Timestamp);
        }

        [Fact]
        public void PollerSkipsTickWhilePassRunsAndGoesOnAfterThrow()
        {
            var warnings = new ConcurrentQueue<string>();
            var errors = new ConcurrentQueue<string>();
            var log = new MokLogger();
            var skipped = new ManualResetEventSlim();
            // Any non-warning event counts as an error. The first warning also releases pass 1.
            log.LogAction = e =>
            {
                (e.Severity == LoggingEventType.Warning ? warnings : errors).Enqueue(e.Message);
                if (e.Severity == LoggingEventType.Warning) skipped.Set();
            };
            int passes = 0;
            // Pass 1 blocks until a tick is skipped with a warning, which shows passes never
            // overlap. Pass 2 throws, and reaching pass 4 shows that polling goes on after the
            // logged error.
            var poller = new Poller(20, () =>
            {
                var n = Interlocked.Increment(ref passes);
                if (n == 1) skipped.Wait(5000);
                if (n == 2) throw new InvalidOperationException("boom");
            }, log);
            poller.Start();
            var until = DateTime.UtcNow.AddSeconds(5);
            while (Volatile.Read(ref passes) < 4 && DateTime.UtcNow < until) Thread.Sleep(10);
            poller.Stop();
            Assert.True(passes >= 4);
            Assert.Contains(warnings, w => w.Contains("skip poll"));
            Assert.Contains(errors, e => e.Contains("boom"));
        }

        [Fact]
        public void SynthPosExtIdBuilderKeepsPreviousOnEmptyAndReplacesSlash()
        {
            // Slashes become underscores, an empty shop id keeps the earlier s1, and a null cash
            // id becomes 0.
            var id = SynthPosExtIdBuilder.Get().SetNetworkId("n/1").SetShopId("s1").SetShopId("").SetCashId(null).Build();
            Assert.Equal("@n_1/s1/0", id);
        }

        /// <summary>
        /// Accepts every path and records each batch it is handed, so a test sees exactly which
        /// files a pass delivered.
        /// </summary>
        private class ListingInteractor : BaseFileInteractor
        {
            public readonly List<string> Seen = new List<string>();
            public ListingInteractor(IContext ctx, BaseDescriptor d) : base(ctx, d) { }
            public override bool WatchFilter(string path) { return true; }
            public override void ProcessFiles(List<string> filesList) { Seen.AddRange(filesList); }
        }

        [Fact]
        public void MiFileInteractorRefusesMissingOrBadSection()
        {
            var ctx = new MokContext();
            Assert.Throws<InvalidDataException>(() => new ListingInteractor(ctx, new BaseDescriptor()));
            Assert.Throws<InvalidDataException>(() => new ListingInteractor(ctx, new BaseDescriptor { Interactor = new GenericInteractorExt() }));
            // A zero polling interval is refused just like a missing section.
            var bad = new BaseDescriptor { Interactor = new GenericInteractorExt { FileInteractor = new FileInteractorExt { WatchPath = "x", PollingInterval = 0 } } };
            Assert.Throws<InvalidDataException>(() => new ListingInteractor(ctx, bad));
        }

        [Fact]
        public void MiFileInteractorLeavesYoungFileForLaterPoll()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var file = Path.Combine(dir, "a.txt");
            File.WriteAllText(file, "x");
            // The file is younger than the 1000 guard interval, so the first Start hands nothing
            // over, and after 1100 ms it is old enough. The long polling interval keeps timed
            // passes out of the test, and the test expects each Start to run a pass.
            var d = new BaseDescriptor { Interactor = new GenericInteractorExt { FileInteractor = new FileInteractorExt { WatchPath = dir, PollingInterval = 100000, GuardInterval = 1000 } } };
            var interactor = new ListingInteractor(new MokContext(), d);
            Assert.True(interactor.Init());
            interactor.Start();
            Assert.Empty(interactor.Seen);
            Thread.Sleep(1100);
            interactor.Start();
            interactor.Stop();
            Assert.Equal(new[] { file }, interactor.Seen);
        }
    }
}
