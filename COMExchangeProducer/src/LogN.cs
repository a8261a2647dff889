/*
 * Configures NLog for the process and prunes its log archive. Init sends Debug-level messages from
 * every logger to a per-process file named after the process id under the Program Files suite data
 * folder, and also to the console when a debugger is attached. Archived .log files older than
 * eight days are deleted at start-up and then every 24 hours by a timer. Debug, Exception and
 * UnhandledExcepton derive a logger name from their first argument and write through LogManager.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Timers;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace COMExchangeProducer
{
    internal static class LogN
    {
        /// <summary>
        /// On a 64-bit OS this resolves to the 32-bit Program Files folder, otherwise to the normal
        /// one.
        /// </summary>
        private static readonly string programFiles = Environment.GetFolderPath(
            Environment.Is64BitOperatingSystem
                ? Environment.SpecialFolder.ProgramFilesX86
                : Environment.SpecialFolder.ProgramFiles);

        private static readonly string ArchiveDirectory =
            Path.Combine(programFiles, "KKMSuite", "data", "logs", "archive");

        /// <summary>
        /// ClearOldFiles adds one to this value, so files last written more than 8 days ago are
        /// removed.
        /// </summary>
        private static readonly int ArchiveFiles = 7;

        static public void Init()
        {            
            ClearOldFiles();
            
            // 24 × 60 × 60 × 1000 ms is one day; the first clean-up is the direct call above, not
            // the timer.
            var deleteTimer = new Timer(24 * 60 * 60 * 1000);
            deleteTimer.Elapsed += deleteTimer_Elapsed;
            deleteTimer.Enabled = true;
            var config = new LoggingConfiguration();
            ConsoleTarget consoleTarget = null;
            if (Debugger.IsAttached)
            {
                consoleTarget = new ConsoleTarget { Layout = "${longdate} [${logger}] ${message}" };
                config.AddTarget("debug", consoleTarget);
            }

            var fileTarget = new FileTarget
            {
                FileName = Path.Combine(programFiles, "KKMSuite", "data", "logs", "cepl." + Process.GetCurrentProcess().Id + ".log"),
                Layout = "${longdate} [${logger}] ${message}"
            };
            config.AddTarget("file", fileTarget);

            if (consoleTarget != null)
            {
                var rule1 = new LoggingRule("*", LogLevel.Debug, consoleTarget);
                config.LoggingRules.Add(rule1);
            }

            var rule2 = new LoggingRule("*", LogLevel.Debug, fileTarget);
            config.LoggingRules.Add(rule2);

            LogManager.Configuration = config;
        }

        private static void deleteTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearOldFiles();
        }

        static public void Debug(object clazz, string message)
        {
            // A string argument is itself used as the logger name; any other object gives its type
            // name, so all instances of a class share one logger. A null argument throws here.
            var key = clazz as string ?? clazz.GetType().Name;
            LogManager.GetLogger(key).Debug(message);
        }

        static public void Exception(object clazz, string message, Exception ex)
        {
            var key = clazz as string ?? clazz.GetType().Name;
            // Exceptions are logged at Debug level together with the exception.
            LogManager.GetLogger(key).Debug(ex, message);
        }

        static public void UnhandledExcepton(string name, string message, Exception ex)
        {
            LogManager.GetLogger(name).Fatal(ex, message);
        }    
        
        private static void ClearOldFiles()
        {
            try
            {
                // clean up old logs automatically
                var dir = new DirectoryInfo(ArchiveDirectory);

                var files = dir.GetFiles("*.log");

                foreach (var file in files)
                {
                    // Last-write times are compared in UTC, so the local time zone does not move
                    // the cut-off.
                    if (DateTime.UtcNow - file.LastWriteTimeUtc > TimeSpan.FromDays(ArchiveFiles + 1))
                    {
                        SafeDeleteFile(file.FullName);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Удалить файл.
        /// </summary>
        /// <param name="path">Путь к файлу.</param>
        /// <returns>True если файл удалился и false если файл не удалился.</returns>
        static private bool SafeDeleteFile(string path)
        {
            try { File.Delete(path); return true; }
            catch (Exception) { return false; }
        }

    }
}
