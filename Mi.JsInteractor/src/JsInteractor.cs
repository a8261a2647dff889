/*
 * Hosts one Jint engine for each interactor and drives a user script through the plugin life
 * cycle. The constructor puts the descriptor and all injected APIs into the engine before any
 * script code runs. Init loads and validates the main file and executes it so that its functions
 * get defined, then calls the script's init. Start starts the poller and calls start, and Stop
 * stops the poller and calls stop. Between these, the poller repeatedly calls RunJs, which invokes
 * run. If Init has not executed the script, start and run have no function to call.
 */
using System;
using System.Data.Odbc;
using System.Reflection;
using Mi.JsInteractor.ApiInjectors;
using VelsaRo.SDK;
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.SDK.Mi.PluginInterfaces;
using Jint;
using Jint.Runtime;

namespace Mi.JsInteractor
{
    public class JsInteractor : BaseInteractor
    {
        private readonly Engine _engine;
        private readonly Poller _poller;
        private readonly JsFileLoader _fileLoader;
        private readonly JsProgramValidator _jsProgramValidator;
        private readonly JsInteractorDescriptor _descriptor;

        public JsInteractor(IContext ctx, BaseDescriptor descriptor) : base(ctx, descriptor)
        {
            // The cast throws InvalidCastException when the descriptor is not a
            // JsInteractorDescriptor.
            _descriptor = (JsInteractorDescriptor)descriptor;
            _fileLoader = new JsFileLoader(ctx.Log);
            _jsProgramValidator = new JsProgramValidator(ctx.Log);

            // AllowClr lets scripts use the injected CLR types.
            _engine = new Engine(cfg => cfg.AllowClr())
                .SetValue("descriptor", _descriptor);
            var commonApiInjector = new CommonApiInjector(ctx.Storage, ctx.Log, _engine, _fileLoader);
            var registrationApiInjector = new RegistrationApiInjector(ctx.Register, _engine);
            var kpiApiInjector = new KpiApiInjector(ctx.Kpi, _engine);

            commonApiInjector.Inject();
            registrationApiInjector.Inject();
            kpiApiInjector.Inject();

            // RunJs is handed to the poller here, but nothing runs until Start calls
            // _poller.Start.
            _poller = new Poller(_descriptor.JsRunInterval, RunJs, ctx.Log);
        }

        public override bool Init()
        {
            try
            {
                var file = _fileLoader.Load(_descriptor.JsFileName);

                // The check only looks for the four life-cycle functions. A false result skips
                // both executing the script and calling init.
                if (!_jsProgramValidator.Validate(file))
                    return false;

                // Executing the file defines its top-level functions in the engine; no life-cycle
                // function exists before this.
                _engine.Execute(file);
            }
            catch(Exception ex)
            {
                Ctx.Log.Error(this, "Cannot load main js module: " + ex.Message);
                return false;
            }

            // Errors raised by the script's init are handled inside InvokeLifeCycleFunctionInJs
            // and come back as false.
            return InvokeLifeCycleFunctionInJs("init");
        }

        public override bool Start()
        {
            // The poller is started first, so it stays running even when the script's start
            // returns false.
            _poller.Start();
            return InvokeLifeCycleFunctionInJs("start");
        }

        public override bool Stop()
        {
            _poller.Stop();
            return InvokeLifeCycleFunctionInJs("stop");
        }

        private bool InvokeLifeCycleFunctionInJs(string name)
        {
            try
            {
                // AsBoolean throws ArgumentException when the function returns a non-boolean,
                // including no value. The ArgumentException handler below then logs it.
                bool retVal = _engine.Invoke(name).AsBoolean();
                if (retVal == false)
                {
                    Ctx.Log.Error(this, "Js life cycle function " + name + " returned False");
                }
                return retVal;
            }
            catch (JavaScriptException ex)
            {
                Ctx.Log.Error(this, "JsException in " + name + $": ({ex.LineNumber},{ex.Column}) {ex.Message}" + "\n Callstack: " + ex.StackTrace);
            }
            catch (TargetInvocationException ex)
            {
                // An exception of a .NET call made by the script arrives wrapped.
                Ctx.Log.Error(this, ex.InnerException.GetType().Name + " in " + name + ": " + ex.InnerException.Message);
            }
            catch (ArgumentException ex)
            {
                Ctx.Log.Error(this, "ArgumentException in " + name + ": " + ex.Message);
            }
            catch (OdbcException ex)
            {
                Ctx.Log.Error(this, "OdbcException in " + name + ": " + ex.Message);
            }
            // Each caught error ends in false. Exception types not listed here propagate to the
            // caller.
            return false;
        }

        /// <summary>
        /// This is the poller's callback. It returns nothing, so failures of run show only in the
        /// log.
        /// </summary>
        private void RunJs()
        {
            try
            {
                // The return value of run is ignored. Errors of the four types below are logged
                // and kept from the poller.
                _engine.Invoke("run");
            }
            catch (JavaScriptException ex)
            {
                Ctx.Log.Error(this, $"JsException in run: ({ex.LineNumber},{ex.Column}) {ex.Message}" + "\n Callstack: " + ex.StackTrace);
            }
            catch (TargetInvocationException ex)
            {
                Ctx.Log.Error(this, ex.InnerException.GetType().Name + " in run: " + ex.InnerException.Message);
            }
            catch (ArgumentException ex)
            {
                Ctx.Log.Error(this, "ArgumentException in run: " + ex.Message);
            }
            catch (OdbcException ex)
            {
                Ctx.Log.Error(this, "OdbcException in run: " + ex.Message);
            }
        }
    }
}
