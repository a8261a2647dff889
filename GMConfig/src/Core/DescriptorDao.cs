/*
 * Gives typed create, read, update and delete access, plus raw JSON reads, to the descriptors
 * collection of an open LiteDatabase. The constructor registers the plugins folder with
 * PluginLoader before the collection is fetched.
 */
using System.Collections.Generic;
using LiteDB;
using VelsaRo.Core.Common;
using VelsaRo.SDK.Mi.Descriptor;

namespace VelsaRo.Core.SdkManager.Mi
{
    /// <summary>
    /// Descriptors are stored under their concrete type (LiteDB keeps it in _type), so a later run
    /// reads them back through the plug-in assemblies.
    /// </summary>
    public class DescriptorDao
    {
        private const string CollectionName = "descriptors";
        private readonly LiteDatabase _db;
        private readonly ILiteCollection<BaseDescriptor> _collection;

        public DescriptorDao(LiteDatabase db)
        {
            // Runs first, so the typed reads in FindById and FindAll happen only after the plugins
            // folder has been registered.
            PluginLoader.ResolveFrom(AppPaths.PluginsDirectory);
            _db = db;
            _collection = db.GetCollection<BaseDescriptor>(CollectionName);
        }

        public BaseDescriptor FindById(int id)
        {
            return _collection.FindById(id);
        }

        public string FindByIdJson(int id, bool indent)
        {
            // Reads an untyped BsonDocument, so no plug-in type is needed to read it, and returns
            // null when no document has this id.
            var doc = _db.GetCollection(CollectionName).FindById(id);
            return doc == null ? null : JsonSerializer.Serialize(doc, indent);
        }

        public int Insert(BaseDescriptor descriptor)
        {
            // Insert returns the id as a BsonValue, and AsInt32 turns it into the integer key.
            return _collection.Insert(descriptor).AsInt32;
        }

        public bool Update(BaseDescriptor descriptor)
        {
            // Returns false when no stored document has the descriptor's id.
            return _collection.Update(descriptor);
        }

        public bool Delete(int id)
        {
            return _collection.Delete(id);
        }

        public IEnumerable<BaseDescriptor> FindAll()
        {
            return _collection.FindAll();
        }
    }
}
