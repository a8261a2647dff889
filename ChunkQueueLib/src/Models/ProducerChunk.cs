/*
 * Appends payload items to one chunk file, each as a Fixed32 length-prefixed protobuf record, up
 * to a fixed item count. WriteAndGetExceed returns whatever it could not write, because the chunk
 * filled or an IO error stopped it, so the caller can hand the rest to another chunk. The file
 * name joins the current UTC epoch milliseconds with the chunk number. The file is created on the
 * first append.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

namespace ChunkQueueLib.Models
{
    public class ProducerChunk<PayloadType>
    {
        public const string ChunkFileExt = ".cq";
        public string FileName { get; private set; }
        /// <summary>
        /// Counts items appended by this instance only; it starts at zero even if the file already
        /// exists.
        /// </summary>
        public int Size { get; private set; }
        private readonly int _maxSize;
        private readonly long _chunkNo;

        private static readonly ILogger Logger = LogFacade.GetLogger("ProducerChunk");

        public bool IsFull { get { return Size == _maxSize; } }

        public List<PayloadType> WriteAndGetExceed(List<PayloadType> payload)
        {
            if (IsFull) return payload;
            var index = 0;
            while (index < payload.Count && !IsFull)
            {
                try
                {
                    // The file is reopened for each item, so a record is written and closed before
                    // Size counts it.
                    using (var fs = new FileStream(FileName, FileMode.Append))
                    {
                        var chunk = SerializePrefexedProtobuf(payload[index]);
                        fs.Write(chunk, 0, chunk.Length);
                    }
                }
                catch (IOException ex)
                {
                    Logger.Error("Exeption while adding payload to chunk " + ex.Message);
                    // The failing item and all after it are returned unwritten.
                    return payload.GetRange(index, payload.Count - index);
                }
                ++Size;
                ++index;
            }
            // With maxSize 3 and Size 1, a five-item list writes two items, fills the chunk and
            // returns the last three.
            if (index < payload.Count) return payload.GetRange(index, payload.Count - index);
            return new List<PayloadType>();
        }

        public ProducerChunk(string baseDir, int maxSize, long chunkNo)
        {
            _chunkNo = chunkNo;
            _maxSize = maxSize;
            FileName = Path.Combine(baseDir, GenerateChunkFileName());
        }

        public static byte[] SerializePrefexedProtobuf<T>(T value)
        {
            using (var msBuffer = new MemoryStream())
            {
                Serializer.SerializeWithLengthPrefix(msBuffer, value, PrefixStyle.Fixed32);
                return msBuffer.ToArray();
            }
        }

        private static long GetTimeMilliSeconds()
        {
            // Subtracting the Unix epoch from the current UTC time gives milliseconds since 1970
            // for the file name.
            var time = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)Math.Round(time.TotalMilliseconds);
        }

        private string GenerateChunkFileName()
        {
            return GetTimeMilliSeconds() + "." + _chunkNo + ChunkFileExt;
        }


        public void Delete()
        {
            try
            {
                File.Delete(FileName);
            }
            catch (Exception) { }
        }
    }
}
