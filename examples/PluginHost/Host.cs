/*
 * Stands in for the loyalty host so that the plug-ins of one assembly can run outside it. Start
 * scans the assembly: old-SDK plug-ins share a single PluginContext built from the host itself,
 * and each Mi extension gets its default descriptor, optionally overlaid with the settings file
 * read as JSON, plus a mock context of its own. The same settings file is also read as XML by
 * RegisterConfig. Every cheque, event, price and KPI call, whether it arrives through the host
 * interfaces or through a mock register, is written as one line to the output writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Event;
using VelsaRo.SDK.Interactor;
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Context.Mok;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.PluginInterfaces;
using VelsaRo.SDK.Monitoring;

namespace PluginHost
{
    /// <summary>
    /// Plays the loyalty host's part for the plug-ins of one assembly: every host call becomes one
    /// line on the output, log lines go to the log writer.
    /// </summary>
    public class Host : ILog, IAppConfig, IPluginEvents, IRegistrationService, IWebApi, IHelper
    {
        /// <summary>
        /// When this is null, descriptors keep the defaults their export gives, and configs are
        /// built with their parameterless constructor.
        /// </summary>
        private readonly string _settingsFile;
        private readonly TextWriter _output;
        private readonly TextWriter _log;
        /// <summary>
        /// Holds one config instance per type, filled by RegisterConfig; GetConfig throws
        /// KeyNotFoundException for a type that was never registered.
        /// </summary>
        private readonly Dictionary<Type, IPluginConfig> _configs = new Dictionary<Type, IPluginConfig>();

        public readonly List<IBaseKkmInteractor> Interactors = new List<IBaseKkmInteractor>();
        public readonly List<BaseExtension> Extensions = new List<BaseExtension>();
        public PluginContext Context { get; private set; }

        public Host(string watchPath, string settingsFile, TextWriter output, TextWriter log)
        {
            // WatchPath is made absolute, and DataDir is its data subfolder; for example, a watch
            // path of "in" gives "<current dir>/in/data".
            WatchPath = Path.GetFullPath(watchPath);
            DataDir = Path.Combine(WatchPath, "data");
            Directory.CreateDirectory(DataDir);
            _settingsFile = settingsFile;
            // The synchronized wrappers serialize writes, so lines written from concurrent
            // callbacks do not mix within a single line.
            _output = TextWriter.Synchronized(output);
            _log = TextWriter.Synchronized(log);
            // The host passes itself for all six service roles of the context.
            Context = new PluginContext(this, this, this, this, this, this);
        }

        /// <summary>
        /// Starts every old-SDK plug-in and every Mi extension the assembly holds.
        /// </summary>
        public void Start(Assembly assembly)
        {
            // Only concrete classes are created, and because of the else, a type that implements
            // IMirilorPlugin is never also started as an extension.
            foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
            {
                if (typeof(IMirilorPlugin).IsAssignableFrom(type))
                {
                    // The true argument also allows a non-public parameterless constructor.
                    var plugin = (IMirilorPlugin)Activator.CreateInstance(type, true);
                    plugin.Context = Context;
                    Write(_log, "INFO", this, "Starting plug-in " + plugin.PluginName + ": " + plugin.Start());
                }
                else if (typeof(IExtensionExportInterface).IsAssignableFrom(type))
                {
                    StartExtension((IExtensionExportInterface)Activator.CreateInstance(type, true));
                }
            }
        }

        public BaseExtension StartExtension(IExtensionExportInterface export)
        {
            var descriptor = export.GetDefaultDescriptor();
            if (_settingsFile != null)
                JsonConvert.PopulateObject(File.ReadAllText(_settingsFile), descriptor);
            if (descriptor.Interactor != null && descriptor.Interactor.FileInteractor != null)
                descriptor.Interactor.FileInteractor.WatchPath = WatchPath;
            // Type.GetType with throwOnError set to true throws when the type string cannot be
            // resolved; the extension is then built through a constructor that takes the context
            // and the descriptor.
            var extension = (BaseExtension)Activator.CreateInstance(Type.GetType(descriptor.ExtensionTypeString, true), CreateContext(descriptor.ShortName), descriptor);
            // Added to the list before Init runs, so Stop also reaches an extension whose Init
            // failed.
            Extensions.Add(extension);
            if (extension.Init()) extension.Start();
            else Write(_log, "ERROR", this, "Init of " + descriptor.ShortName + " failed");
            return extension;
        }

        public IContext CreateContext(string shortName)
        {
            // A null short name falls back to the folder "extension", so all such extensions share
            // that one folder.
            var storage = Path.Combine(DataDir, shortName ?? "extension");
            Directory.CreateDirectory(storage);
            var logger = new MokLogger();
            // An exception, when present, is appended to the message through its string form.
            logger.LogAction = e => Write(_log, e.Severity.ToString(), e.Clazz, e.Message + (e.Exception != null ? " " + e.Exception : ""));
            return new MokContext
            {
                Log = logger,
                Storage = new MokStorage { ExtensionDataPath = storage },
                Kpi = new MokKpi { SetKpiValueAction = k => Output("kpi " + JsonConvert.SerializeObject(k)) },
                Register = new MokRegister
                {
                    ChequeAction = c => Output("cheque " + JsonConvert.SerializeObject(c)),
                    EventAction = e => Output("event " + JsonConvert.SerializeObject(e)),
                    PriceCategoryResetAction = () => Output("price-category-reset"),
                    PricePositionAction = (n, p) => Output("price " + n + " " + JsonConvert.SerializeObject(p)),
                    InventoryItemsAction = i => Output("inventory " + JsonConvert.SerializeObject(i))
                }
            };
        }

        public void Stop()
        {
            // Interactors are shut down before the extensions are stopped.
            foreach (var interactor in Interactors) interactor.Shutdown();
            foreach (var extension in Extensions) extension.Stop();
        }

        private bool Output(string line)
        {
            _output.WriteLine(line);
            // Always returns true, so Output can serve as the result of the register actions and
            // of CompleteChequeProcessing.
            return true;
        }

        private static void Write(TextWriter writer, string level, object cls, string message)
        {
            // cls is used as the name when it is a string, and its type name is used otherwise; a
            // null cls gives an empty name.
            writer.WriteLine(level + " " + (cls as string ?? cls?.GetType().Name) + ": " + message);
        }

        // IAppConfig
        public string WatchPath { get; private set; }
        public string DataDir { get; private set; }
        /// <summary>
        /// The host never asks for conversion and always reports Undefinded.
        /// </summary>
        public LocatTsConvertValue GlobalLocatTsConvert { get { return LocatTsConvertValue.Undefinded; } }

        // IRegistrationService
        public void RegisterInteractor<T>(int type) where T : IBaseKkmInteractor
        {
            var interactor = (T)Activator.CreateInstance(typeof(T), true);
            interactor.Context = Context;
            // The result of IsStartPossible is not checked, so the interactor is added and
            // initialized either way.
            interactor.IsStartPossible();
            Interactors.Add(interactor);
            Write(_log, "INFO", this, "Interactor " + type + " " + interactor.GetInteractorName() + " init: " + interactor.Init());
        }

        /// <summary>
        /// Monitoring commands are accepted and then dropped.
        /// </summary>
        public void RegisterMonitoringCommand<T>(string command) where T : IMonitoringCommand { }

        public void RegisterConfig<T>() where T : IPluginConfig
        {
            // With a settings file, the whole file is deserialized as XML, so its root element
            // must match T's XmlRoot; for PluginConfig that root is Config.
            _configs[typeof(T)] = _settingsFile != null
                ? (IPluginConfig)new XmlSerializer(typeof(T)).Deserialize(new StringReader(File.ReadAllText(_settingsFile)))
                : (IPluginConfig)Activator.CreateInstance(typeof(T), true);
        }

        public IPluginConfig GetConfig<T>() where T : IPluginConfig
        {
            return _configs[typeof(T)];
        }

        // IPluginEvents
        public void RegisterEvent(EventModel e) { Output("event " + JsonConvert.SerializeObject(e)); }
        public void ChequeCaptured(ChequeModel cheque) { Output("cheque " + JsonConvert.SerializeObject(cheque)); }

        // IWebApi
        public void PriceCategoryReset() { Output("price-category-reset"); }
        public void PriceUpdate(string name, Dictionary<string, string> parameters) { Output("price " + name + " " + JsonConvert.SerializeObject(parameters)); }

        // IHelper
        public bool CompleteChequeProcessing(string path)
        {
            // The file is deleted before the line is written, so if the delete throws, no
            // completed line appears.
            File.Delete(path);
            return Output("completed " + path);
        }

        public long ConvertTimestamp(DateTime dt) { return Utils.ConvertTimestamp(dt); }

        // ILog
        public void Error(object cls, string message) { Write(_log, "ERROR", cls, message); }
        /// <summary>
        /// Concatenation uses the exception's ToString, so the logged line includes its type and
        /// stack trace.
        /// </summary>
        public void Error(object cls, string message, Exception exception) { Write(_log, "ERROR", cls, message + " " + exception); }
        public void ErrorFormat(object cls, string format, object arg) { Write(_log, "ERROR", cls, string.Format(format, arg)); }
        public void ErrorFormat(object cls, string format, params object[] args) { Write(_log, "ERROR", cls, string.Format(format, args)); }
        public void ErrorFormat(object cls, string format, object arg0, object arg1) { Write(_log, "ERROR", cls, string.Format(format, arg0, arg1)); }
        public void ErrorFormat(object cls, string format, object arg0, object arg1, object arg2) { Write(_log, "ERROR", cls, string.Format(format, arg0, arg1, arg2)); }
        public void Info(object cls, string message) { Write(_log, "INFO", cls, message); }
        public void InfoFormat(object cls, string format, object arg) { Write(_log, "INFO", cls, string.Format(format, arg)); }
        public void InfoFormat(object cls, string format, params object[] args) { Write(_log, "INFO", cls, string.Format(format, args)); }
        public void InfoFormat(object cls, string format, object arg0, object arg1) { Write(_log, "INFO", cls, string.Format(format, arg0, arg1)); }
        public void InfoFormat(object cls, string format, object arg0, object arg1, object arg2) { Write(_log, "INFO", cls, string.Format(format, arg0, arg1, arg2)); }
        public void Warn(object cls, string message) { Write(_log, "WARN", cls, message); }
        public void WarnFormat(object cls, string format, object arg) { Write(_log, "WARN", cls, string.Format(format, arg)); }
        public void WarnFormat(object cls, string format, params object[] args) { Write(_log, "WARN", cls, string.Format(format, args)); }
        public void WarnFormat(object cls, string format, object arg0, object arg1) { Write(_log, "WARN", cls, string.Format(format, arg0, arg1)); }
        public void WarnFormat(object cls, string format, object arg0, object arg1, object arg2) { Write(_log, "WARN", cls, string.Format(format, arg0, arg1, arg2)); }
    }
}
