/*
 * Interactor that, on Init, connects category lookup to cheque reading and starts two pollers.
 * Assortment data flows from info/assortment.xml under the watch path through AssortmentReader
 * into CategoryResolver, which RunPosXMLReader consults. Cheques pass through ChequeCacheFilter,
 * which drops recently seen ids before raising ChequeCaptured on the host. Each source is read
 * once right away, then again on its own interval until Shutdown stops the pollers.
 */
using System;
using System.IO;
using System.Linq;
using VelsaRo.Plugin.RunPosXMLInteractor.Category;
using VelsaRo.SDK;
using VelsaRo.SDK.Interactor;
 
namespace VelsaRo.Plugin.RunPosXMLInteractor {
 
    class RunPosXMLInteractor : IBaseKkmInteractor {
        private RunPosXMLReader _chequeReader;
        private Poller _categoryPoller;
        private Poller _chequePoller;
        private PluginConfig _config;
        private string _chequeFilePath;

        public void IsStartPossible()
        {
 	        
        }

        public bool Init()
        {
            Plugin.Ctx.Log.Info(this, GetInteractorName() + " plugin Init, read config..");
            _config = (PluginConfig)Plugin.Ctx.RegistrationService.GetConfig<PluginConfig>();
            Plugin.Ctx.Log.Info(this, "ChequePoll interval is " + _config.ChequePollInterval + " msec");
            _chequeFilePath = Plugin.Ctx.AppConfig.WatchPath;
            Plugin.Ctx.Log.Info(this, "Cheque file path is " + _chequeFilePath);


            var categoryResolver = new CategoryResolver();
            var assortmentReader = new AssortmentReader(categoryResolver.OnDataReloaded, Path.Combine(Plugin.Ctx.AppConfig.WatchPath, "info", "assortment.xml"));
            _chequeReader = new RunPosXMLReader(
                new ChequeCacheFilter(
                    model => Plugin.Ctx.Events.ChequeCaptured(model), new LastIdsFilter(_config.CacheSize)
                    ).ChequeAction, categoryResolver);
            // A failing first read is only logged, so a missing or rejected file does not stop
            // Init or keep the pollers from starting.
            try
            {
                assortmentReader.Read();
            }
            catch (Exception e)
            {
                Plugin.Ctx.Log.Error(this, "Exception on init category read:" + e.Message);
            }
            _categoryPoller = new Poller(_config.CategoryPollInterval, assortmentReader.Read, Context.Log);
            _categoryPoller.Start();

            try
            {
                ProcessChequeFile();
            }
            catch (Exception e)
            {
                Plugin.Ctx.Log.Error(this, "Exception on init cheque read:"+e.Message);
            }
            _chequePoller = new Poller(_config.ChequePollInterval, ProcessChequeFile, Context.Log);
            _chequePoller.Start();
            return true;
        }

        public bool Shutdown(){
            if(_categoryPoller != null) _categoryPoller.Stop();
            if(_chequePoller != null) _chequePoller.Stop();
            return true;
        }
        
        public bool IsWorking() {
            // Only the cheque poller decides whether the interactor counts as working.
            return _chequePoller != null && _chequePoller.IsRunning();
        }
 
        public string GetInteractorName() {
            return "RunPosXMLInteractor";
        }
 
        public PluginContext Context { get; set; }


        public void ProcessChequeFile()
        {
            // Only the top level of the watch path is searched, and the extension match is
            // case-sensitive, so a .XML file is ignored.
            var xmlFiles =
                new DirectoryInfo(_chequeFilePath)
                .GetFiles()
                .Where(f => f.Extension.Equals(".xml"))
                .OrderByDescending(f => f.LastWriteTime)
                .ToList();
            if (xmlFiles.Any())
            {
                Plugin.Ctx.Log.Info(this, "Found newest file: " + xmlFiles[0].FullName);
                // Only the newest file by last write time is read on each poll; older files are
                // left alone.
                var root = DynamicXml.Load(xmlFiles[0].FullName);
                if (root != null)
                {
                    _chequeReader.Read(root);
                }
            }
            else
            {
                Plugin.Ctx.Log.Info(this, "No cheque files found.");
            }
        }
    }
}
