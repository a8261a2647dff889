/*
 * Loads extension assemblies from one folder and creates an instance of each concrete class
 * implementing IExtensionExportInterface. The constructor calls ResolveFrom, which hooks the
 * default load context's Resolving event so that dependencies not found elsewhere are looked up as
 * "<simple name>.dll" in that folder. Load then walks the folder's DLLs in path order and reuses
 * an assembly already loaded under the same simple name, loading it into the default context
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using VelsaRo.SDK.Mi.PluginInterfaces;

namespace VelsaRo.Core.SdkManager.Mi
{
    /// <summary>
    /// Creates an instance of every extension export interface found in the assemblies of a
    /// folder; assemblies that can't be loaded are passed over.
    /// </summary>
    public class PluginLoader
    {
        /// <summary>
        /// Shared by all loaders: each folder gets at most one Resolving handler per process, and
        /// handlers are never removed.
        /// </summary>
        private static readonly HashSet<string> ResolvedDirs = new HashSet<string>();
        private readonly string _dir;

        public PluginLoader(string dir)
        {
            _dir = dir;
            ResolveFrom(dir);
        }

        /// <summary>
        /// Lets assemblies named by type strings, and the plug-ins' own dependencies, be found in
        /// the folder.
        /// </summary>
        public static void ResolveFrom(string dir)
        {
            lock (ResolvedDirs)
            {
                if (!ResolvedDirs.Add(dir)) return;
            }
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var path = Path.Combine(dir, name.Name + ".dll");
                return File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
            };
        }

        public List<IExtensionExportInterface> Load()
        {
            var result = new List<IExtensionExportInterface>();
            if (!Directory.Exists(_dir)) return result;
            foreach (var path in Directory.GetFiles(_dir, "*.dll").OrderBy(p => p))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(path).Name;
                    // Matching is by simple name only, so an already loaded assembly of another
                    // version is reused.
                    var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name)
                                   ?? AssemblyLoadContext.Default.LoadFromAssemblyPath(path);
                    // Passing true allows non-public parameterless constructors. An exception from
                    // a constructor is not among those caught and leaves Load, while a failing
                    // GetTypes skips the whole assembly.
                    result.AddRange(assembly.GetTypes()
                        .Where(t => t.IsClass && !t.IsAbstract && typeof(IExtensionExportInterface).IsAssignableFrom(t))
                        .Select(t => (IExtensionExportInterface)Activator.CreateInstance(t, true)));
                }
                catch (Exception ex) when (ex is BadImageFormatException || ex is FileLoadException || ex is ReflectionTypeLoadException)
                {
                }
            }
            return result;
        }
    }
}
