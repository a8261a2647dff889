/*
 * Reads script files from a "js" directory beside the executing assembly. It logs each file's MD5
 * hash and returns the content decoded as UTF-8. The directory is computed once for each loader
 * instance.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using VelsaRo.SDK.Mi.Context;

namespace Mi.JsInteractor
{
    public class JsFileLoader
    {
        private readonly ILogger _logger;
        private readonly string _jsPath = Path.Combine(AssemblyDirectory, "js");
        public string JsPath { get { return _jsPath; } }

        public JsFileLoader(ILogger logger)
        {
            _logger = logger;
        }

        public string Load(string path)
        {
            // Every ".." substring is removed after combining the paths. A name like "lib..v2.js"
            // therefore also loses its dots and becomes "libv2.js".
            var fullPath = Path.Combine(_jsPath, path).Replace("..", "");

            var file = File.ReadAllBytes(fullPath);

            string md5 = Md5String(file);

            _logger.Info(this, "Loading js file " + path + " , md5 hash is: " + md5);

            return Encoding.UTF8.GetString(file);
        }

        public static string Md5String(byte[] input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(input);
                // The 16-byte hash becomes 32 lowercase hex characters with no dashes.
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
            }
        }

        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI. UriBuilder takes its path part and UnescapeDataString
                // decodes escapes such as %20 before the directory name is taken.
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }
    }
}
