/*
 * Base for extensions that poll a folder. A Poller calls InnerProcessFiles every PollingInterval
 * ms; that method lists the folder, keeps files old enough and accepted by WatchFilter, and hands
 * them to ProcessFiles. Init creates the folder if it is missing; without the folder, each pass
 * fails at GetFiles and is logged and skipped. Subclasses call FinishFileProcessing for each
 * handled file to delete it or keep it, as DeleteOnFinish decides.
 */
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VelsaRo.SDK.Mi.PluginInterfaces
{
    public abstract class BaseFileInteractor : BaseInteractor
    {
        private readonly Poller _poller;

        protected FileInteractorExt FileInteractorDescr { get; set; }

        /// <summary>
        /// The base constructor runs first and throws when Interactor is null, so reading
        /// Interactor.FileInteractor here never meets a null Interactor. Validation comes before
        /// the Poller is built, because its timer rejects an interval of zero or less.
        /// </summary>
        protected BaseFileInteractor(IContext ctx, BaseDescriptor descriptor)
            : base(ctx, descriptor)
        {
            FileInteractorDescr = descriptor.Interactor.FileInteractor;
            if (FileInteractorDescr == null || string.IsNullOrEmpty(FileInteractorDescr.WatchPath) ||
                FileInteractorDescr.PollingInterval <= 0 || FileInteractorDescr.GuardInterval < 0)
                throw new InvalidDataException("Invalid FileInteractor section!");
            _poller = new Poller(FileInteractorDescr.PollingInterval, InnerProcessFiles, Ctx.Log);
        }

        public abstract bool WatchFilter(string path);
        public abstract void ProcessFiles(List<string> filesList);

        /// <summary>
        /// Returns false only when the folder is missing and cannot be created; an existing folder
        /// returns true without further checks.
        /// </summary>
        public override bool Init()
        {
            if (!Directory.Exists(FileInteractorDescr.WatchPath))
            {
                Ctx.Log.Info(this, "Directory for watch not found: " + FileInteractorDescr.WatchPath + ", attempting to create it.");
                try
                {
                    Directory.CreateDirectory(FileInteractorDescr.WatchPath);
                    Ctx.Log.Info(this, "Directory created successfully");
                }
                catch (Exception ex)
                {
                    Ctx.Log.Error(this, "Failed to create directory: " + ex.Message);
                    return false;
                }
            }
            return true;
        }

        public override bool Start()
        {
            // Runs one pass at once so files already waiting are handled without a full interval's
            // delay; through the poller, so it never overlaps a pass still running.
            _poller.Poll(null, null);
            _poller.Start();
            Ctx.Log.Info(this, "File Watcher has been started for directory: " + FileInteractorDescr.WatchPath);
            return true;
        }

        /// <summary>
        /// Only disables the timer. A pass already running finishes, so its files may still be
        /// processed after this logs.
        /// </summary>
        public override bool Stop()
        {
            _poller.Stop();
            Ctx.Log.Info(this, "File Watcher has been stopped for directory: " + FileInteractorDescr.WatchPath);
            return true;
        }

        /// <summary>
        /// A null list means the listing failed. An empty list is still passed to ProcessFiles, so
        /// subclasses must accept one.
        /// </summary>
        private void InnerProcessFiles()
        {
            List<string> filesList = CreateList();
            if (filesList == null)
            {
                Ctx.Log.Info(this, "No files to precess - skip poll");
                return;
            }
            ProcessFiles(filesList);
        }

        private List<string> CreateList()
        {
            string[] filePaths; 
            try
            {
                filePaths = Directory.GetFiles(FileInteractorDescr.WatchPath);
                // Name order, as Windows lists them; a Linux listing has no order.
                Array.Sort(filePaths, StringComparer.Ordinal);
            }
            catch (Exception ex)
            {
                Ctx.Log.Error(this, "Failed to execute GetFiles: " + ex.Message, ex);
                return null;
            }

            // A GuardInterval of 0 turns off the age check. With 500, a file created 300 ms ago is
            // skipped and is picked up on a later pass once it is 500 ms old. WatchFilter sees
            // only files that pass the age check.
            return filePaths.Where(fp => FileInteractorDescr.GuardInterval == 0 || (DateTime.UtcNow - File.GetCreationTimeUtc(fp)).TotalMilliseconds >= FileInteractorDescr.GuardInterval)
                                .Where(WatchFilter)
                                .ToList();
        }

        /// <summary>
        /// Delete failures are logged inside SafeDeleteFile, and its false result is dropped here,
        /// so the caller cannot tell that the file remains. With DeleteOnFinish false, every call
        /// logs a warning.
        /// </summary>
        public void FinishFileProcessing(string path)
        {
            if (FileInteractorDescr.DeleteOnFinish)
            {
                Utils.SafeDeleteFile(path, Ctx.Log);
                return;
            }
            Ctx.Log.Warn(this, "File " + path + " has not been deleted because DeleteOnFinish is False");
        }
    }
}
