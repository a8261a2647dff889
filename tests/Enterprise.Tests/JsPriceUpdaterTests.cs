/*
 * Runs the JsPriceUpdater plug-in with a script through HostRun. The shipped example turns a price
 * CSV into price calls and removes the file, and a script missing processFiles makes Init fail.
 */
using System;
using System.IO;
using Xunit;

namespace Enterprise.Tests
{
    public class JsPriceUpdaterTests
    {
        /// <summary>
        /// Merged into every settings file these tests write.
        /// </summary>
        private const string NoGuard = "\"Interactor\": { \"FileInteractor\": { \"GuardInterval\": 0 } }";

        [Fact]
        public void ShippedExampleRegistersPricesAndFinishesFile()
        {
            // Climbs from the test binary folder to the folder that holds Enterprise.sln, where
            // the shipped script lives. If no parent has it, GetDirectoryName ends in null and
            // Path.Combine throws.
            var repo = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "Enterprise.sln"))) repo = Path.GetDirectoryName(repo);
            var script = Path.Combine(repo, "Mi.JsPriceUpdater", "js", "example.js");
            var run = new HostRun();
            var settings = run.File("settings.json", "{ " + NoGuard + ", \"JsFileName\": \"" + script + "\" }");
            // The second row has three fields, so its price call has no ExtId. Prices stay text
            // exactly as written.
            var prices = run.File("prices.csv", "Loaf,Bread,45.50,1001\nCheese,Dairy,160\n");
            run.Run(typeof(Mi.JsPriceUpdater.JsPriceUpdaterInteractor).Assembly, settings);
            Assert.Equal(new[] { "price Loaf {\"Category\":\"Bread\",\"Price\":\"45.50\",\"ExtId\":\"1001\"}",
                "price Cheese {\"Category\":\"Dairy\",\"Price\":\"160\"}" }, run.Lines);
            Assert.False(File.Exists(prices));
        }

        [Fact]
        public void ScriptWithoutProcessFilesFailsInit()
        {
            var run = new HostRun();
            var script = run.File("bad.js", "function init() { return true; } function watchFilter(p) { return true; }");
            var settings = run.File("settings.json", "{ " + NoGuard + ", \"JsFileName\": \"" + script + "\" }");
            run.Run(typeof(Mi.JsPriceUpdater.JsPriceUpdaterInteractor).Assembly, settings);
            Assert.Contains("Cannot find function: processFiles", run.Log);
            Assert.Contains("Init of JsPriceUpdaterInteractor failed", run.Log);
        }
    }
}
