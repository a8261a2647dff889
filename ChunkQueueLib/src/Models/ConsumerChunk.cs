/*
 * Loads one chunk file, stored as a run of Fixed32 length-prefixed protobuf records, into an
 * in-memory payload list. The constructor reads the whole file at once. An IO failure leaves the
 * payload empty and keeps the file for a later try, while a protobuf parse failure deletes the
 * file as corrupted. Delete removes the file once the caller has used the payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ChunkQueueLib;
using ProtoBuf;

namespace ChunkQueueLib.Models
{
    public class ConsumerChunk<PayloadType>
    {
        private readonly string _fileName;
        public List<PayloadType> Payload { get; private set; }

        public bool IsEmpty { get { return Payload.Count == 0; } }

        private static readonly ILogger Logger = LogFacade.GetLogger("ConsumerChunk");

        public ConsumerChunk(string fileName)
        {
            Payload = new List<PayloadType>();
            _fileName = fileName;
            try
            {
                // The list is filled only after the whole file parses, so a corrupt record leaves
                // Payload empty rather than partial.
                var payload = DeserializePrefexedProtobuf<PayloadType>(File.ReadAllBytes(fileName));
                Payload.AddRange(payload);
            }
            catch (IOException ex)
            {
                //ignore exceptions as IO problems
                Logger.Info("IOException while process chuck " + fileName + ", ignore " + ex.Message);
            }
            catch (ProtoException ex)
            {
                Logger.Info("Looks like chunk " + fileName + " is corrupted " + ex.Message + " try to delete");
                Delete();
            }
        }

        /// <summary>
        /// Every failure is swallowed, so a missing or locked file is silently left in place.
        /// </summary>
        public void Delete()
        {
            try
            {
                File.Delete(_fileName);
            }
            catch (Exception) { }
        }

        public static List<T> DeserializePrefexedProtobuf<T>(byte[] bytes)
        {
            var result = new List<T>();
            using (var stream = new MemoryStream(bytes))
            {
                // AddRange enumerates the lazily read items in full before the memory stream is
                // disposed.
                result.AddRange(Serializer.DeserializeItems<T>(stream, PrefixStyle.Fixed32, 0));
            }
            return result;
        }
    }
}
