/*
 * Loads a plug-in assembly, resolving its missing dependencies from its own folder, and runs it in
 * Host on the watch folder with an optional settings file. Output goes to stdout and logs to
 * stderr, and the host is stopped once standard input ends.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;

namespace PluginHost
{
    /// <summary>
    /// dotnet run --project examples/PluginHost -- &lt;plugin.dll&gt; &lt;watch-folder&gt; [&lt;settings-file&gt;]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PluginHost <plugin.dll> <watch-folder> [<settings-file>]");
                // Exit code 2 marks a usage error, which is the same code the other examples use.
                return 2;
            }
            // Code-page encodings are not built into .NET, so plug-ins reading non-Unicode files
            // need this registration.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // The plug-in's own packages come from its folder (its .deps.json); the SDK is the host's.
            var pluginPath = Path.GetFullPath(args[0]);
            var resolver = new AssemblyDependencyResolver(pluginPath);
            // This handler fires only after the default lookup fails, so assemblies the host
            // already provides win.
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var path = resolver.ResolveAssemblyToPath(name);
                return path != null ? context.LoadFromAssemblyPath(path) : null;
            };
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
            {
                var path = resolver.ResolveUnmanagedDllToPath(name);
                return path != null ? System.Runtime.InteropServices.NativeLibrary.Load(path) : IntPtr.Zero;
            };
            var assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(pluginPath);

            var host = new Host(args[1], args.Length > 2 ? args[2] : null, Console.Out, Console.Error);
            host.Start(assembly);
            // Blocks until standard input is closed, so closing a pipe or sending end-of-input
            // triggers Stop.
            Console.In.ReadToEnd();
            host.Stop();
            return 0;
        }
    }
}
