/*
 * Hosts a JavaScript price-update script in a Jint engine and runs it as a file interactor. The
 * constructor builds one engine with CLR access and exposes logging, include, price-position
 * registration and finish-processing callbacks to the script as globals. Init parses the main
 * script, requires top-level init, processFiles and watchFilter functions, executes it and needs
 * init to return true. The script's functions exist in the engine only after that, so WatchFilter
 * and ProcessFiles, which forward to them, depend on Init having run. Script errors in these calls
 * are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Jint;
using Jint.Native;
using Jint.Parser;
using Jint.Parser.Ast;
using Jint.Runtime;
using VelsaRo.SDK.Mi.Context;
using VelsaRo.SDK.Mi.PluginInterfaces;
using VelsaRo.SDK.Mi.Descriptor;

namespace Mi.JsPriceUpdater {
  public class JsPriceUpdaterInteractor : BaseFileInteractor {
    private readonly Engine _engine;
    
    private readonly string _jsFile;
    private readonly string _jsPath;

    public JsPriceUpdaterInteractor(IContext ctx, BaseDescriptor descriptor) : base(ctx, descriptor) {
      // Scripts live in a js folder beside the assembly; the descriptor names the main one.
      _jsPath = Path.Combine(AssemblyDirectory, "js");
      // The descriptor must be a JsPriceUpdaterDescriptor, or this cast throws before the engine
      // is built.
      _jsFile = Path.Combine(_jsPath, ((JsPriceUpdaterDescriptor)descriptor).JsFileName);
      _engine = new Engine(cfg => cfg.AllowClr())
        .SetValue("logInfo", new Action<string>(JsLog))
        .SetValue("logWarn", new Action<string>(JsWarn))
        .SetValue("logError", new Action<string>(JsError))
        .SetValue("include", new Func<string, bool>(JsInclude))
        .SetValue("registerPricePosition", new Func<string, Object, bool>(JsRegisterPricePosition))
        .SetValue("finishFileProcessing", new Action<string>(FinishFileProcessing));
    }

    public override bool Init() {
      if(!base.Init()) return false;
      
      try {
        String jsCode = File.ReadAllText(_jsFile);
        //test for necessarry js methods;
        JavaScriptParser parser = new JavaScriptParser();
        var program = parser.Parse(jsCode);
        List<string> requiredMethods = new List<string>(){ "init", "processFiles", "watchFilter"};
        foreach (var funcName in requiredMethods) {
          // Only function declarations are checked here, so a required function assigned to a
          // variable fails this test.
          if (program.FunctionDeclarations.All(x => x.Id.Name != funcName)) {
            Ctx.Log.Error(this, "Cannot find function: " + funcName);
            return false;
          }
        }
        // Execute defines the script's globals in the shared engine, then init is called; a
        // non-boolean result makes AsBoolean throw, which the catch below logs.
        var res = _engine.Execute(jsCode).Invoke("init");
        if (!res.AsBoolean()) {
          Ctx.Log.Error(this, "False returned by jsInit");
          return false;
        }
      } catch (Exception err) {
        Ctx.Log.Error(this, "Cannot load js file: " + err.Message);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Script log lines go out under the source name "JS" instead of this interactor.
    /// </summary>
    private void JsLog(string s) => Ctx.Log.Info("JS", s);
    private void JsWarn(string s) => Ctx.Log.Warn("JS", s);
    private void JsError(string s) => Ctx.Log.Error("JS", s);

    public override bool WatchFilter(string path) {
      try {
        var res = _engine.Invoke("watchFilter", path);
        return res.AsBoolean();
      } catch (JavaScriptException err) {
        Ctx.Log.Error(this, "JsException in watchFilter: (" + err.LineNumber + "," + err.Column + ") " + err.Message);
      } catch (TargetInvocationException err) {
        // An exception of a .NET call made by the script arrives wrapped.
        Ctx.Log.Error(this, err.InnerException.GetType().Name + " in watchFilter: " + err.InnerException.Message);
      }
      // Any caught error counts as a rejected path.
      return false;
    }

    public override void ProcessFiles(List<string> filesList) {
      try {
        // The cast keeps the array as one argument; passed bare, a string[] would fill the params
        // array and each file would become a separate argument.
        _engine.Invoke("processFiles", (object)filesList.ToArray());
      }catch(JavaScriptException err) {
        Ctx.Log.Error(this, "JsException in ProcessFiles: (" + err.LineNumber + "," + err.Column + ") " + err.Message);
      }catch(TargetInvocationException err) {
        Ctx.Log.Error(this, err.InnerException.GetType().Name + " in ProcessFiles: " + err.InnerException.Message);
      }catch(ArgumentException err) {
        Ctx.Log.Error(this, "ArgumentException in ProcessFiles: " + err.Message);
      }
      
    }

    public bool JsInclude(String path) {
      // Every ".." is removed, then the name is joined to the js folder, so "lib/x.js" reads
      // js/lib/x.js.
      path = path.Replace("..", "");
      try {
        String jsCode = File.ReadAllText(Path.Combine(_jsPath, path));
        // The included code runs in the same engine, so its declarations become globals that the
        // main script can call.
        _engine.Execute(jsCode);
      }catch(Exception err) {
        Ctx.Log.Error(this, "JS Include error: " + err.Message);
        return false;
      }
      return true;
    }
    
    public bool JsRegisterPricePosition(string name, Object props) {
      // A script object arrives as a dictionary of its properties; for any other value the cast
      // yields null.
      var dict = props as IDictionary<string, Object>;
      if (dict == null) {
        Ctx.Log.Error(this, "Wrong type has been passed to Register price positoin, must be object!" );
        return false;
      }

      // Every value is passed on as its string form; null or undefined as null.
      Dictionary<string, string> propsSource = dict.ToDictionary( kv => kv.Key, kv => kv.Value?.ToString());
      return Ctx.Register.PricePosition(name, propsSource);
    }

    public static string AssemblyDirectory {
      get {
        // CodeBase is a file URI, so its path is unescaped (%20 becomes a space) before the
        // directory is taken.
        string codeBase = Assembly.GetExecutingAssembly().CodeBase;
        UriBuilder uri = new UriBuilder(codeBase);
        string path = Uri.UnescapeDataString(uri.Path);
        return Path.GetDirectoryName(path);
      }
    }
  }
}
