/*
 * Defines what a plugin receives: the six host services bundled in PluginContext, plus the plugin,
 * event, web and helper contracts. The constructor rejects any null service, but the fields are
 * public and writable, so that check holds only at construction.
 */
using System.Collections.Generic;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Event;
using VelsaRo.SDK.Inventory;
using VelsaRo.SDK.Monitoring;


namespace VelsaRo.SDK
{
    public class PluginContext
    {
        public ILog Log;
        public IAppConfig AppConfig;
        public IPluginEvents Events;
        public IRegistrationService RegistrationService;
        public IWebApi WebApi;
        public IHelper Helper;

        public PluginContext(ILog log, IAppConfig appConfig, IPluginEvents events,
            IRegistrationService registrationService, IWebApi webApi, IHelper helper)
        {
            // The checks run in this order, and the first null throws an ArgumentException whose
            // message is the parameter name, so one call reports only one missing service.
            if (log == null) { throw new System.ArgumentException("log"); }
            if (appConfig == null) { throw new System.ArgumentException("appConfig"); }
            if (events == null) { throw new System.ArgumentException("events"); }
            if (registrationService == null) { throw new System.ArgumentException("registrationService"); }
            if (webApi == null) { throw new System.ArgumentException("webApi"); }
            if (helper == null) { throw new System.ArgumentException("helper"); }

            Log = log;
            AppConfig = appConfig;
            Events = events;
            RegistrationService = registrationService;
            WebApi = webApi;
            Helper = helper;
        }
    }

    public interface IMirilorPlugin
    {
        PluginContext Context { get; set; }
        string PluginName { get; }
        bool Start();
    }

    /// <summary>
    /// Events reach the host through these calls. Neither call returns a result, unlike the
    /// bool-returning IRegistration methods in the Mi context.
    /// </summary>
    public interface IPluginEvents
    {
        void RegisterEvent(EventModel e);
        void ChequeCaptured(ChequeModel cheque);
    }

    public interface IWebApi
    {
        void PriceCategoryReset();
        void PriceUpdate(string name, Dictionary<string, string> parameters);
    }

    public interface IHelper
    {
        bool CompleteChequeProcessing(string path);
        long ConvertTimestamp(System.DateTime dt);
    }
}
