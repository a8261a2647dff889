/*
 * Computes the storage folder path of one extension instance and deletes that folder recursively
 * on request.
 */
using System.IO;

namespace VelsaRo.Core.SdkManager.Mi.Context
{
    /// <summary>
    /// The storage folder of one extension instance: &lt;data&gt;/storage/&lt;ShortName&gt;_&lt;Id&gt;.
    /// </summary>
    public class StorageService
    {
        public string ExtensionDataPath { get; private set; }

        public StorageService(string dataDir, string shortName, int id)
        {
            ExtensionDataPath = Path.Combine(dataDir, "storage", shortName + "_" + id);
        }

        public void delete()
        {
            // The existence check is there because Directory.Delete throws for a folder that does
            // not exist.
            if (Directory.Exists(ExtensionDataPath)) Directory.Delete(ExtensionDataPath, true);
        }
    }
}
