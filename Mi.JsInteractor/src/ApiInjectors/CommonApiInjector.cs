/*
 * Publishes logging, a few CLR types (SynthPosExtIdBuilder and the ODBC classes), an include
 * function and two directory paths as globals on the shared Jint engine. The globals exist only
 * after Inject runs. JsInclude runs another script file in that same engine, so whatever the
 * included file declares becomes visible to the script that called include.
 */
using System;
using System.Data.Odbc;
using VelsaRo.SDK;
using VelsaRo.SDK.Mi.Context;
using Jint;
using Jint.Runtime.Interop;

namespace Mi.JsInteractor.ApiInjectors
{
    // ReSharper disable once InconsistentNaming
    public class CommonApiInjector
    {
        private readonly IStorage _storage;
        private readonly Engine _engine;
        private readonly JsFileLoader _fileLoader;
        private readonly ILogger _logger;

        public CommonApiInjector(IStorage storage, ILogger logger,
            Engine engine, JsFileLoader fileLoader)
        {
            _logger = logger;

            _storage = storage;
            _engine = engine;
            _fileLoader = fileLoader;
        }

        public void Inject()
        {
            // All three log functions pass the fixed source "JS" to the logger instead of this
            // object.
            _engine.SetValue("logInfo", new Action<string>((s) => _logger.Info("JS", s)));
            _engine.SetValue("logWarn", new Action<string>((s) => _logger.Warn("JS", s)));
            _engine.SetValue("logError", new Action<string>((s) => _logger.Error("JS", s)));

            _engine.SetValue("SynthPosExtIdBuilder", TypeReference.CreateTypeReference(_engine, typeof(SynthPosExtIdBuilder)));
            _engine.SetValue("OdbcConnection", TypeReference.CreateTypeReference(_engine, typeof(OdbcConnection)));
            _engine.SetValue("OdbcCommand", TypeReference.CreateTypeReference(_engine, typeof(OdbcCommand)));
            _engine.SetValue("OdbcDataAdapter", TypeReference.CreateTypeReference(_engine, typeof(OdbcDataAdapter)));
            _engine.SetValue("OdbcDataReader", TypeReference.CreateTypeReference(_engine, typeof(OdbcDataReader)));

            // Scripts call include(path), with the path relative to the js directory, and get
            // false back on any load or execution error.
            _engine.SetValue("include", new Func<string, bool>(JsInclude));
            _engine.SetValue("jsPath", _fileLoader.JsPath);
            _engine.SetValue("extensionDataPath", _storage.ExtensionDataPath);
        }

        public bool JsInclude(string path)
        {
            try
            {
                var file = _fileLoader.Load(path);
                // The file runs in the shared engine, so its top-level functions and variables
                // land in the same global scope as the main script.
                _engine.Execute(file);
            }
            catch (Exception e)
            {
                // Every exception is swallowed here, whether from a missing file or a script
                // error. The script sees only false.
                _logger.Error(this, "JS Include error: " + e.Message);
                return false;
            }

            return true;
        }
    }
}
