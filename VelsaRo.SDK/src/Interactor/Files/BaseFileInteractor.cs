/*
 * Polls a configured directory for files matching a filter supplied by a subclass, and hands each
 * batch to that subclass's ProcessFiles. Init must run first: it takes the path from Context,
 * creates the directory if it is missing, runs one pass, then starts the poller that repeats the
 * pass. Subclasses send parsed cheques through RegisterChequeWithLocalTs, which adjusts the
 * timestamp and then raises the captured event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Mi.Context;


namespace VelsaRo.SDK.Interactor.Files
{
    /// <summary>
    /// Работает аналогично PollingFilesystemWatcher, только обоработка файлов вызывается унаследованным классом
    /// </summary>
    public abstract class BaseFileInteractor : IBaseKkmInteractor
    {

        public abstract string GetInteractorName();
        public PluginContext Context { get; set; }
        /// <summary>
        /// Minimum age in milliseconds, counted from file creation time, before a file is listed; 0
        /// turns the wait off.
        /// </summary>
        public int FileReadDelay
        {
            get { return _fileReadDelay; }
            set { _fileReadDelay = value; }
        }
        public abstract void ProcessFiles(List<BaseChequeFileInfo> filesList);
        public abstract string GetWatchFilter();
        public abstract bool GetLocalTsConvert();
        private string _watchPath;
        private Poller _poller;
        private LocalTsConvertor _tsConvertor;
        private int _fileReadDelay;

        public void IsStartPossible() { }
        public bool Init()
        {
            _watchPath = Context.AppConfig.WatchPath;
            if (!Directory.Exists(_watchPath))
            {
                Context.Log.Info(this, "Directory for watch not found: " + _watchPath + ", attempting to create it.");
                try
                {
                    Directory.CreateDirectory(_watchPath);
                    Context.Log.Info(this, "Directory created successfully");
                }
                catch (Exception e)
                {
                    Context.Log.Error(this, "Failed to create directory: " + e.Message);
                    return false;
                }
            }

            // One pass runs here synchronously, before the poller exists, so files already present
            // are handled during Init.
            InnerProcessFiles();
            _poller = new Poller(1000, InnerProcessFiles, Context.Log);
            _poller.Start();
            Context.Log.Info(this, "File Watcher started for directory: " + _watchPath);
            return true;
        }

        private void InnerProcessFiles()
        {
            var filesList = CreateList();
            // Null means GetFiles threw; an empty list is not null and still reaches ProcessFiles.
            if (filesList == null)
            {
                Context.Log.Info(this, "No files to precess - skip poll");
                return;
            }
            ProcessFiles(filesList);
        }

        private List<BaseChequeFileInfo> CreateList()
        {
            string[] files;
            try {
                // The filter ignores letter case, as on Windows, so "*.csv" also takes "PRICES.CSV".
                files = Directory.GetFiles(_watchPath, GetWatchFilter(), new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive });
            } catch(Exception e) {
                Context.Log.Error(this, "Failed to execute GetFiles: " + e.Message);
                return null;
            }
            // Every matching file still in the directory is listed again on each pass, so
            // ProcessFiles must move or delete it. Example: with FileReadDelay at 2000, a file
            // created 1500 ms ago is skipped now and taken on a later pass.
            return files.Where(fp => (FileReadDelay == 0) || ((DateTime.UtcNow - File.GetCreationTimeUtc(fp)).TotalMilliseconds >= FileReadDelay)).Select(fp => new BaseChequeFileInfo(fp)).ToList();
        }

        /// <summary>
        /// Регистрация чека с локальной конвертацией TS
        /// </summary>
        protected void RegisterChequeWithLocalTs(ChequeModel cheque)
        {
            // The convertor is created on first use, so the global setting and GetLocalTsConvert
            // are read only once. Conversion runs before ChequeCaptured, so listeners get the
            // adjusted Timestamp.
            if( _tsConvertor == null )
                _tsConvertor = new LocalTsConvertor(Context.AppConfig.GlobalLocatTsConvert, GetLocalTsConvert());
            _tsConvertor.Process(cheque);

            Context.Events.ChequeCaptured(cheque);
        }

        public bool Shutdown()
        {
            if (_poller != null)
                _poller.Stop();
            return true;
        }

        /// <summary>
        /// False before Init, after Init failed to create the directory, or once the poller reports
        /// that it has stopped.
        /// </summary>
        public bool IsWorking()
        {
            return _poller != null && _poller.IsRunning();
        }
    }
}
