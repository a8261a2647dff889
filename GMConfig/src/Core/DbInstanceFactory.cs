/*
 * Remembers the data folder given to Init, and on each request opens a new LiteDatabase over
 * descriptors.db in that folder, wrapped so that disposing the manager closes it.
 */
using System;
using System.IO;
using LiteDB;

namespace VelsaRo.Core.SdkManager.Mi
{
    /// <summary>
    /// Opens the descriptor database, descriptors.db in the data directory given to Init.
    /// </summary>
    public static class DbInstanceFactory
    {
        private static string _dataDir;

        /// <summary>
        /// Call this before GetDescriptorDbManager, because otherwise _dataDir is null and
        /// Path.Combine throws.
        /// </summary>
        public static void Init(string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            _dataDir = dataDir;
        }

        public static DescriptorDbManager GetDescriptorDbManager()
        {
            return new DescriptorDbManager(new LiteDatabase(Path.Combine(_dataDir, "descriptors.db")));
        }
    }

    public class DescriptorDbManager : IDisposable
    {
        public LiteDatabase Db { get; private set; }

        public DescriptorDbManager(LiteDatabase db)
        {
            Db = db;
        }

        public void Dispose()
        {
            Db.Dispose();
        }
    }
}
