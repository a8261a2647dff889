using System;
using System.IO;

namespace VelsaRo.Core.Common
{
    /// <summary>
    /// Folders beside the program: descriptors and extension storage in data, extension
    /// assemblies in plugins.
    /// </summary>
    public static class AppPaths
    {
        public static string DataDirectory
        {
            get { return Path.Combine(AppContext.BaseDirectory, "data"); }
        }

        public static string PluginsDirectory
        {
            get { return Path.Combine(AppContext.BaseDirectory, "plugins"); }
        }
    }
}
