/*
 * Drives the GMConfig console program through Main for each descriptor verb and checks its printed
 * output, then checks the error messages of JsonPathPatcher. Console output is swapped for the
 * whole process, so the class joins a collection that has parallel runs disabled.
 */
using System;
using System.IO;
using System.Linq;
using GM.Config;
using VelsaRo.Core.Common;
using Xunit;

namespace Enterprise.Tests
{
    [CollectionDefinition("Console", DisableParallelization = true)]
    public class ConsoleCollection { }

    [Collection("Console")]
    public class GMConfigTests
    {
        /// <summary>
        /// Captures everything Main prints. The previous Console.Out is restored even when Main
        /// throws, so later tests still print normally.
        /// </summary>
        private static string RunMain(params string[] args)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { Program.Main(args); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        [Fact]
        public void EveryDescriptorVerbThroughMain()
        {
            // Starting from an empty data folder makes the first created descriptor get id 1.
            // Copying the UKM5 assembly into the plug-ins folder is what makes it listed as
            // available.
            if (Directory.Exists(AppPaths.DataDirectory)) Directory.Delete(AppPaths.DataDirectory, true);
            Directory.CreateDirectory(AppPaths.PluginsDirectory);
            var plugin = typeof(Mi.UKM5.UKM5Export).Assembly.Location;
            File.Copy(plugin, Path.Combine(AppPaths.PluginsDirectory, Path.GetFileName(plugin)), true);

            var available = RunMain("descriptor", "list", "available").Split('\n').Single(l => l.Contains("UKM5Interactor"));
            // The first tab-separated field of the listed line is what create takes.
            Assert.Contains("New descriptor id: 1", RunMain("descriptor", "create", available.Split('\t')[0]));
            var json = RunMain("descriptor", "get", "1");
            Assert.Contains("\"Description\": \"UKM5 Interactor\"", json);

            // With -t int the value 700 is stored as a number, and with -p the result is printed.
            // A path that is not in the descriptor is reported, not added.
            Assert.Contains("\"PollingInterval\": 700", RunMain("descriptor", "update", "1", "$.Interactor.FileInteractor.PollingInterval", "700", "-t", "int", "-p"));
            Assert.Contains("Can't find path: $.Nope", RunMain("descriptor", "update", "1", "$.Nope", "1"));

            var file = Path.Combine(AppPaths.DataDirectory, "set.json");
            // The text before the first '{' of the get output is cut off. The file's _id 9 has no
            // effect: list shows the change under id 1, the id given on the command line.
            File.WriteAllText(file, json.Substring(json.IndexOf('{')).Replace("UKM5 Interactor", "Shop 12").Replace("\"_id\": 1", "\"_id\": 9"));
            Assert.Contains("Updated!", RunMain("descriptor", "set", "1", file));
            Assert.Contains("1 UKM5Interactor Shop 12", RunMain("descriptor", "list", "instances"));
            Assert.Contains("No instnace with id: 4", RunMain("descriptor", "set", "4", file));

            Assert.Contains("Instnace with id: 1 has been deleted", RunMain("descriptor", "delete", "1"));
            Assert.Contains("No instnace with id: 1", RunMain("descriptor", "delete", "1"));
            // A non-numeric id fails in the argument parser's conversion and is reported as a
            // parse error.
            Assert.Contains("Parse error: Bad value for Id: x", RunMain("descriptor", "get", "x"));
        }

        [Theory]
        [InlineData("long", "1", "$.a", "Unknow type: long")]
        [InlineData("int", "one", "$.a", "Bad value:")]
        [InlineData("int", "1", "$.b", "Can't find path: $.b")]
        public void JsonPathPatcherErrors(string type, string value, string path, string message)
        {
            // Each case checks only the start of the message: an unknown type, a value that is not
            // an int, and a path absent from the document.
            var ex = Assert.Throws<JsonPatcherException>(() => new JsonPathPatcher().Patch("{\"a\":0}", path, value, type));
            Assert.StartsWith(message, ex.Message);
        }
    }
}
