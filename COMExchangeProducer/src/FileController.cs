/*
 * Serializes each closed cheque or event to XML with DataContractSerializer and writes it to a
 * newly created file in the Exchange folder under the suite's application-data directory. One file
 * stream is opened ahead of time: WriteModel fills and closes it and then opens the next, so after
 * the first write an empty spare file exists until the next write or clean-up. Files are named by
 * milliseconds since the Unix epoch plus ".chq", and a name clash is resolved by retrying after a
 * short random pause. CleanUp deletes the unwritten spare file when the process exits or the
 * controller is finalized.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;

namespace COMExchangeProducer
{
    internal class FileController
    {
        private static string ExchangeFolderName = "Exchange";
        private static string SuiteDirName = "KKMSuite";
        private static string FileExt = ".chq";
        private string _workPath;
        private string _currentFile;
        private FileStream _currentFS;
        /// <summary>
        /// Up to 10 attempts, each failed one followed by a random pause of 0 to 99 milliseconds.
        /// </summary>
        private const int MAX_COLLISION_RETRY = 10;
        private const int MAX_COLLISION_WAIT = 100;

        private ChequeApiImpl _impl;

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, truncated; used for cheque and event
        /// timestamps.
        /// </summary>
        public static long GetTimeSeconds()
        {
            return (long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public static long GetTimeMilliseconds()
        {
            return (long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public FileController(ChequeApiImpl impl)
        {
            _impl = impl;
            // GetDataDir returns null when the suite directory does not exist and also writes the
            // reason into the impl's LastError.
            _workPath = GetDataDir();
            if (_workPath == null)
            {
                Logger.Log(this, "No Suite directory found");
                throw new COMException("No Suite found", unchecked((int)0x80240006));
            }
            // .NET runs no finalizers when the process exits, so the clean-up runs then as well.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => CleanUp();
        }

        ~FileController()
        {
            CleanUp();
        }

        private void CleanUp()
        {
            // The field only ever holds the spare stream, because WriteModel clears it after each
            // write, so this delete never removes a written model.
            if (_currentFS != null)
            {
                try
                {
                    _currentFS.Close();
                }
                catch (Exception)
                {
                }
                // Delete if not written
                try
                {
                    Logger.Log(this, "Clean up file " + _currentFS.Name);
                    File.Delete(_currentFS.Name);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Synchronized locks on this instance, so two writes never use the same stream at the same
        /// time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void WriteModel<T>(T model)
        {
            GetCurrentFS();
            // Disposing closes the file. Nulling it afterwards makes GetCurrentFS open a fresh
            // one; a model that fails to serialize leaves no partial file behind.
            try
            {
                using (_currentFS)
                {
                    var settings = new XmlWriterSettings { Indent = true, IndentChars = "\t" };
                    var serializer = new DataContractSerializer(typeof(T));
                    using (var writer = XmlWriter.Create(_currentFS, settings))
                    {
                        serializer.WriteObject(writer, model);
                    }
                }
            }
            catch (Exception)
            {
                // The catch runs before the finally, so _currentFS still refers to the partly
                // written file here. The exception is then rethrown to the caller.
                File.Delete(_currentFS.Name);
                throw;
            }
            finally
            {
                _currentFS = null;
            }
            // Opens the spare file for the next write. If this fails, the model is already on disk
            // even though the call throws.
            GetCurrentFS();
        }

        private string GetDataDir()
        {
            // Only an existing suite directory is accepted; the Exchange subfolder below it is
            // created when missing.
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SuiteDirName);
            Logger.Log(this, "Check for Suite exchange dir " + path);
            if (Directory.Exists(path))
            {
                var exchPath = Path.Combine(path, ExchangeFolderName);
                if (!Directory.Exists(exchPath))
                    Directory.CreateDirectory(exchPath);
                return exchPath;
            }
            Logger.Log(this, "Dir not found");
            _impl.LastError = "Dir not found" + path;
            return null;
        }

        private string GenerateFileName()
        {
            // Two writes within the same millisecond produce the same name; FileMode.CreateNew
            // then fails, and GetOwnedFS retries.
            return Path.Combine(_workPath, GetTimeMilliseconds() + FileExt);
        }

        private void GetCurrentFS()
        {
            if (_currentFS == null) _currentFS = GetOwnedFS();
        }

        private FileStream GetOwnedFS()
        {
            var maxRetry = MAX_COLLISION_RETRY;
            // Seeded from the current millisecond, a value from 0 to 999.
            var rnd = new Random(DateTime.Now.Millisecond);
            while (maxRetry > 0)
            {
                var path = GenerateFileName();
                try
                {
                    Logger.Log(this, "Try create new file name is " + path + " retry " + maxRetry);
                    return new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    // Any IOException counts as a collision, not only an existing file, and uses
                    // up one retry; after 10 the loop ends and the COMException below is thrown.
                    Logger.Log(this, "File " + path + "already exists, try create another");
                    maxRetry--;
                    Thread.Sleep(rnd.Next(MAX_COLLISION_WAIT));
                }
            }
            throw new COMException("Race condition losed..");
        }
    }
}
