/*
 * Carries out each descriptor sub-command against a LiteDB store of descriptor instances and a
 * folder of plugins. Every method that touches stored instances first calls DbInstanceFactory.Init
 * with the data directory, then opens a descriptor database manager in a using block, so it is
 * disposed on every exit, and wraps it in a DescriptorDao. Create and ListAvailable identify each
 * plugin by the first three hex characters of the MD5 of its default descriptor's
 * ExtensionTypeString. Update and Set rebuild a descriptor from JSON, check it with the plugin's
 * ValidateJsonDescriptor, and turn database and plugin-load errors into GmConfigException.
 */
using System;
using System.Collections.Generic;
using VelsaRo.SDK.Mi.PluginInterfaces;
using VelsaRo.SDK.Mi.Descriptor;
using VelsaRo.Core.SdkManager.Mi;
using LiteDB;
using VelsaRo.Core.SdkManager.Mi.Context;
using System.IO;
using VelsaRo.Core.Common;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography;


namespace GM.Config.Descriptors
{
    public class DescrController : IDescrController
    {
        /// <summary>
        /// Number of leading hex characters kept as a plugin's short type id, which gives 4096
        /// possible ids. Create takes the first loaded plugin whose id matches.
        /// </summary>
        public const int ShortIdLen = 3;

        // delete configruation for instance
        public void Delete( int id )
        {
            DbInstanceFactory.Init( AppPaths.DataDirectory );
            using ( var db = DbInstanceFactory.GetDescriptorDbManager() )
            {
                DescriptorDao descrDao = new DescriptorDao( db.Db );
                // A null result means no such instance. Control then leaves the using block and
                // reaches the not-found message at the end.
                var descr = descrDao.FindById( id );

                if ( descr != null )
                {
                    // The stored files, keyed by the descriptor's ShortName and Id, are removed
                    // first, while the record that names them still exists. The record is deleted
                    // right after.
                    StorageService storageService = new StorageService(AppPaths.DataDirectory, descr.ShortName, descr.Id);
                    storageService.delete();

                    descrDao.Delete( id );
                    Console.WriteLine( "Instnace with id: " + id + " has been deleted" );
                    return;
                }
            }
            Console.WriteLine( "No instnace with id: " + id );
        }

        /// <summary>
        /// Static readonly, so it is read once when the class is first used. Every plugin load in
        /// Create and ListAvailable scans this folder.
        /// </summary>
        public static readonly string PluginsDir = AppPaths.PluginsDirectory;

        /// <summary>
        /// The argument is a short type id as printed by ListAvailable, not an instance id. Each
        /// plugin's default descriptor is hashed in load order, the first match is inserted as a
        /// new instance, and the Id printed is read after Insert.
        /// </summary>
        public void Create( string id )
        {
            List<IExtensionExportInterface> plugins = new PluginLoader(PluginsDir).Load();
            foreach( IExtensionExportInterface extExp in plugins )
            {
                BaseDescriptor descr = extExp.GetDefaultDescriptor();
                // string.Equals is case-sensitive and GetShortHash yields lower-case hex, so an id
                // typed in upper case never matches.
                if( GetShortHash(descr.ExtensionTypeString, ShortIdLen).Equals( id ) )
                {
                    DbInstanceFactory.Init( AppPaths.DataDirectory );
                    using( var dbMgr = DbInstanceFactory.GetDescriptorDbManager() )
                    {
                        DescriptorDao daoDescr = new DescriptorDao( dbMgr.Db );
                        daoDescr.Insert( descr );
                        Console.WriteLine("New descriptor id: " + descr.Id);
                    }
                    return;
                }
            }
            Console.WriteLine("No available esxtensions with id " + id);
        }

        /// <summary>
        /// Reads the instance twice: once as an object, for its runtime type and plugin type name,
        /// and once as JSON, for patching. It then patches the JSON at jsonPath, validates it with
        /// a new instance of the plugin's export type, maps it back onto the stored runtime type
        /// and stores it. The id checked and printed after mapping is read from the patched JSON,
        /// not taken from the id argument.
        /// </summary>
        public void Update(int id, string jsonPath, string value, string valueType, bool print)
        {
            DbInstanceFactory.Init( AppPaths.DataDirectory );
            using( var dbMgr = DbInstanceFactory.GetDescriptorDbManager() )
            {

                try 
                {
                    DescriptorDao daoDescr = new DescriptorDao( dbMgr.Db );
                    var d       = daoDescr.FindById(id);
                    var descrJs = daoDescr.FindByIdJson(id, false);

                    if( d != null && descrJs != null )
                    {
                        JsonPathPatcher patcher = new JsonPathPatcher();
                        var newDescrJs = patcher.Patch(descrJs, jsonPath, value, valueType);

                        // Type.GetType returns null for a name it cannot find, and the ?? turns
                        // that into a GmConfigException. A name that resolves but fails to load
                        // throws one of the load exceptions caught below.
                        Type expIntType = Type.GetType(d.ExportInterfaceTypeString) ?? throw new GmConfigException("Can't load plugin: " + d.ExportInterfaceTypeString);
                        // Activator.CreateInstance needs a public parameterless constructor on the
                        // plugin's export type.
                        IExtensionExportInterface expIntObj = (IExtensionExportInterface)Activator.CreateInstance(expIntType);
                        // A non-null result is the validation error text. Null means the patched
                        // JSON passed.
                        var validErr = expIntObj.ValidateJsonDescriptor(newDescrJs);
                        if (validErr != null) throw new GmConfigException("Validation failed: "+validErr);

                        // LiteDB parses the JSON into a BsonDocument, and BsonMapper builds an
                        // object of d's runtime type rather than of BaseDescriptor.
                        BaseDescriptor newDescr = (BaseDescriptor) BsonMapper.Global.ToObject(d.GetType(), 
                                                                                              LiteDB.JsonSerializer.Deserialize(newDescrJs).AsDocument ); 

                        // If the Id from the patched document names no stored record, nothing is
                        // written and a not-found message with that Id is printed.
                        if ( daoDescr.FindById(newDescr.Id) != null )
                        {
                            daoDescr.Update(newDescr);
                            Console.WriteLine("Updated!");
                            if ( print )
                            {
                                Console.WriteLine(daoDescr.FindByIdJson( newDescr.Id, true ));
                            }
                            return;
                        }

                        Console.WriteLine( "No instnace with id: " + newDescr.Id );
                    
                    }
                    else 
                    {
                        Console.WriteLine( "No instnace with id: " + id );
                    }
                }
                catch(LiteDB.LiteException ex) {throw new GmConfigException("LiteDB error: "+ex.Message);}
                catch(TypeLoadException ex)    {throw new GmConfigException("Can't load plugin: "+ex.Message);}
                catch(FileLoadException ex)    {throw new GmConfigException("Can't load plugin: "+ex.Message);}
                catch(BadImageFormatException ex) {throw new GmConfigException("Can't load plugin: "+ex.Message);}
            }
        }

        /// <summary>
        /// Prints the stored JSON of one instance. The second FindByIdJson argument is true here
        /// and in Update's print path, and false where the JSON goes to the patcher.
        /// </summary>
        public void Get(int id)
        {
            DbInstanceFactory.Init( AppPaths.DataDirectory );
            using( var dbMgr = DbInstanceFactory.GetDescriptorDbManager() )
            {
                DescriptorDao daoDescr = new DescriptorDao( dbMgr.Db );
                var descrJs = daoDescr.FindByIdJson(id, true);

                if( descrJs != null ) 
                {
                    Console.WriteLine(descrJs);
                    return;
                }
           }
           Console.WriteLine( "No instnace with id: " + id );
        }

        /// <summary>
        /// Replaces the whole descriptor with the file's content. The record is looked up first, so
        /// a missing id returns before the file is read.
        /// </summary>
        public void Set(int id, string fileName)
        {
            DbInstanceFactory.Init( AppPaths.DataDirectory );
            using( var dbMgr = DbInstanceFactory.GetDescriptorDbManager() )
            {
                try
                {
                    DescriptorDao daoDescr = new DescriptorDao( dbMgr.Db );
                    var d = daoDescr.FindById(id);
                    if( d == null )
                    {
                        Console.WriteLine( "No instnace with id: " + id );
                        return;
                    }

                    // A missing file or a denied read arrives as IOException or
                    // UnauthorizedAccessException, and each becomes a GmConfigException below.
                    var newDescrJs = File.ReadAllText(fileName);
                    Type expIntType = Type.GetType(d.ExportInterfaceTypeString) ?? throw new GmConfigException("Can't load plugin: " + d.ExportInterfaceTypeString);
                    IExtensionExportInterface expIntObj = (IExtensionExportInterface)Activator.CreateInstance(expIntType);
                    var validErr = expIntObj.ValidateJsonDescriptor(newDescrJs);
                    if (validErr != null) throw new GmConfigException("Validation failed: "+validErr);

                    // The file's content is mapped onto the stored type and keeps the instance id.
                    var newDoc = LiteDB.JsonSerializer.Deserialize(newDescrJs).AsDocument;
                    if (newDoc == null) throw new GmConfigException("The file holds no JSON object: " + fileName);
                    // BsonMapper maps _id onto the descriptor's Id, which Update uses to find the
                    // record to overwrite.
                    newDoc["_id"] = id;
                    BaseDescriptor newDescr = (BaseDescriptor) BsonMapper.Global.ToObject(d.GetType(), newDoc);
                    daoDescr.Update(newDescr);
                    Console.WriteLine("Updated!");
                }
                catch(LiteDB.LiteException ex) {throw new GmConfigException("LiteDB error: "+ex.Message);}
                catch(IOException ex)          {throw new GmConfigException("Can't read file: "+ex.Message);}
                catch(UnauthorizedAccessException ex) {throw new GmConfigException("Can't read file: "+ex.Message);}
                catch(TypeLoadException ex)    {throw new GmConfigException("Can't load plugin: "+ex.Message);}
                catch(BadImageFormatException ex) {throw new GmConfigException("Can't load plugin: "+ex.Message);}
            }
        }

        /// <summary>
        /// Prints one tab-separated line per loaded plugin: short type id, ShortName and
        /// Description. The short id is what create expects. Each default descriptor is built only
        /// to read these three values.
        /// </summary>
        public void ListAvailable()
        {
            List<IExtensionExportInterface> plugins = new PluginLoader(PluginsDir).Load();

            if (plugins.Count > 0)
            {
                Console.WriteLine("Extensions available:");
                foreach (IExtensionExportInterface extExp in plugins)
                {
                    BaseDescriptor descr = extExp.GetDefaultDescriptor();
                    Console.WriteLine(GetShortHash(descr.ExtensionTypeString, ShortIdLen) + "\t" + descr.ShortName + "\t" + descr.Description);
                }
            }
            else {
                Console.WriteLine("No extensions available");
            }
        }

        /// <summary>
        /// The header is printed even when the store is empty. Each line starts with the numeric Id
        /// that get, update, set and delete accept.
        /// </summary>
        public void ListInstances()
        {
            DbInstanceFactory.Init( AppPaths.DataDirectory );
            using( var dbMgr = DbInstanceFactory.GetDescriptorDbManager() )
            {
                DescriptorDao daoDescr = new DescriptorDao( dbMgr.Db );
                var descrs = daoDescr.FindAll();
                Console.WriteLine("Existing instances:");
                foreach (BaseDescriptor descr in descrs)
                {
                    Console.WriteLine(descr.Id +" "+ descr.ShortName +" "+ descr.Description);
                }
            }
        }

        /// <summary>
        /// Hex-encodes the 16-byte MD5 of the UTF-8 bytes as 32 lower-case characters and keeps the
        /// first len of them, and a len above 32 is cut to 32. With len 3, a digest starting with
        /// bytes 0x0a and 0xbc gives "0ab", since x2 pads each byte to two digits.
        /// </summary>
        private string GetShortHash(string str, int len)
        {
            MD5 hasher = MD5.Create();
            byte[] data = hasher.ComputeHash( System.Text.Encoding.UTF8.GetBytes(str) );
            StringBuilder sBuilder = new StringBuilder();

            foreach( byte b in data )
                sBuilder.Append( b.ToString("x2") ); // hex format, lower-case
            len = len > sBuilder.Length ? sBuilder.Length : len; 

            return sBuilder.ToString().Substring(0, len);
        }
    }
}
