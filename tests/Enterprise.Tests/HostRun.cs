using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using PluginHost;

namespace Enterprise.Tests
{
    /// <summary>
    /// Runs one plug-in assembly through the example host on a fresh watch folder and gives back
    /// the host calls it made.
    /// </summary>
    public class HostRun
    {
        static HostRun()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public readonly string Dir = Directory.CreateTempSubdirectory("host").FullName;
        public List<string> Lines = new List<string>();
        public string Log;

        public string File(string name, string text, Encoding encoding = null)
        {
            var path = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text, encoding ?? new UTF8Encoding(false));
            return path;
        }

        /// <summary>
        /// Starts the plug-ins, waits (at most 10 s) until they made the expected number of host
        /// calls and logged logMark, then stops them.
        /// </summary>
        public HostRun Run(Assembly assembly, string settings = null, int expectedLines = 0, string logMark = null)
        {
            var output = new StringWriter();
            var log = new StringWriter();
            var host = new Host(Dir, settings, output, log);
            host.Start(assembly);
            var until = DateTime.UtcNow.AddSeconds(10);
            while ((output.ToString().Count(c => c == '\n') < expectedLines || logMark != null && !log.ToString().Contains(logMark)) && DateTime.UtcNow < until)
                System.Threading.Thread.Sleep(50);
            host.Stop();
            Log = log.ToString();
            Lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToList();
            return this;
        }

        public List<JObject> Json(string kind)
        {
            return Lines.Where(l => l.StartsWith(kind + " ")).Select(l => JObject.Parse(l.Substring(l.IndexOf('{')))).ToList();
        }
    }
}
