/*
 * Unit tests for shared libraries: ChunkQueue order, chunk splitting and reading back from disk,
 * the long and short add-position records read by the Shtrih and VIKI models, and SuperMag
 * position rows with a seller map. Item is the protobuf-serialized payload stored in the queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ChunkQueueLib;
using ChunkQueueLib.Models;
using ProtoBuf;
using VelsaRo.Plugin.SuperMagCsvReader;
using VelsaRo.SDK.Mi.Context.Mok;
using Xunit;

namespace Enterprise.Tests
{
    [ProtoContract]
    public class Item
    {
        [ProtoMember(1)]
        public int Id { get; set; }
    }

    public class LibraryTests
    {
        /// <summary>
        /// Reads chunks on a worker task until the wanted count has arrived. The lock guards the
        /// list shared with the test thread. If the chunks don't all arrive within 5 s, the Wait
        /// assertion fails.
        /// </summary>
        private static List<ConsumerChunk<Item>> Consume(ChunkQueue<Item> queue, int chunks)
        {
            var result = new List<ConsumerChunk<Item>>();
            var consumer = Task.Run(() =>
            {
                foreach (var chunk in queue.GetConsumerEnumerable())
                {
                    lock (result) result.Add(chunk);
                    if (result.Count == chunks) return;
                }
            });
            Assert.True(consumer.Wait(5000));
            return result;
        }

        [Fact]
        public void ChunkQueueKeepsOrderSplitsAtChunkSizeAndFlushesPartialChunk()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // With 3 items per chunk, seven items give chunks of 3, 3 and 1. The last one is a
            // part-filled chunk that the queue hands out without waiting for more items.
            using (var queue = new ChunkQueue<Item>(dir, 3, 200))
            {
                foreach (var i in Enumerable.Range(1, 7)) Assert.True(queue.WriteOne(new Item { Id = i }));
                var chunks = Consume(queue, 3);
                Assert.Equal(new[] { 3, 3, 1 }, chunks.Select(c => c.Payload.Count));
                Assert.Equal(Enumerable.Range(1, 7), chunks.SelectMany(c => c.Payload).Select(p => p.Id));
            }
        }

        [Fact]
        public void NewQueueReadsChunksLeftOnDiskAndDeletesCorruptOne()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // Disposing the first queue leaves its twelve one-item chunks on disk for the second
            // queue to pick up.
            using (var queue = new ChunkQueue<Item>(dir, 1, 60000))
                foreach (var i in Enumerable.Range(1, 12)) queue.WriteOne(new Item { Id = i });
            var corrupt = Path.Combine(dir, "0.0.cq");
            File.WriteAllBytes(corrupt, new byte[] { 2, 0, 0, 0, 0x0F, 0x00 });
            using (var queue = new ChunkQueue<Item>(dir, 1, 60000))
            {
                // The corrupt chunk is delivered first, as an empty chunk, and its file is
                // deleted. The twelve stored items follow in their original order.
                var chunks = Consume(queue, 13);
                Assert.True(chunks[0].IsEmpty);
                Assert.False(File.Exists(corrupt));
                Assert.Equal(Enumerable.Range(1, 12), chunks.Skip(1).SelectMany(c => c.Payload).Select(p => p.Id));
            }
        }

        [Fact]
        public void AddPositionRecordsOfBothLengths()
        {
            // Fields are split at ';'. In the long record, Amount, RawSum and CleanSum are fields
            // 10, 11 and 15 (2, 181, 171), and the padded code and name are trimmed. The short
            // record has only 13 fields, so Name and Barcode come back empty and CleanSum is taken
            // from field 11 (60.25).
            var longRecord = "1;d;t;1;3;11;1; 1001 ;0;0;2;181;0;0;0;171;0; Bread ;460001".Split(';');
            var shortRecord = "2;d;t;1;3;12;1;1002;0;0;1;60.25;0".Split(';');

            var shtrih = new VelsaRo.Plugin.ShtrihMiniposInteractor.Models.TransactionAddPosition(new VelsaRo.Plugin.ShtrihMiniposInteractor.Models.TransactionModel(longRecord));
            Assert.Equal(("1001", "Bread", "460001", 2.0, 181.0, 171.0), (shtrih.Code, shtrih.Name, shtrih.Barcode, shtrih.Amount, shtrih.RawSum, shtrih.CleanSum));
            shtrih = new VelsaRo.Plugin.ShtrihMiniposInteractor.Models.TransactionAddPosition(new VelsaRo.Plugin.ShtrihMiniposInteractor.Models.TransactionModel(shortRecord));
            Assert.Equal(("", "", 60.25), (shtrih.Name, shtrih.Barcode, shtrih.CleanSum));

            var viki = new VelsaRo.Plugin.VIKIInteractor.Models.TransactionAddPosition(new VelsaRo.Plugin.VIKIInteractor.Models.TransactionModel(longRecord));
            Assert.Equal(("Bread", "460001", 171.0), (viki.Name, viki.Barcode, viki.CleanSum));
            viki = new VelsaRo.Plugin.VIKIInteractor.Models.TransactionAddPosition(new VelsaRo.Plugin.VIKIInteractor.Models.TransactionModel(shortRecord));
            Assert.Equal(("", "", 60.25), (viki.Name, viki.Barcode, viki.CleanSum));
        }

        [Fact]
        public void SuperMagRowSellerFromMapOrUnknown()
        {
            var map = Path.Combine(Directory.CreateTempSubdirectory().FullName, "sellermap.csv");
            File.WriteAllText(map, "12S;Petrov, P.\n");
            // Sets the static context instance, which the position model reads its seller map
            // from.
            InternalInteractorContext.Instance = new InternalInteractorContext(map, new MokLogger());
            // Name, quantity, total and position number come from fields 7, 10, 13 and 4. Seller
            // code 12S maps to 'Petrov, P.', which comes back without its comma and period.
            var known = new VelsaRo.Plugin.SuperMagCsvReader.Models.SuperMagPositionModel("5,2,x,77,1,d,t,Bread,x,x,2,x,x,90.5,x,12S,12C".Split(','));
            Assert.Equal(("Bread", 2.0, 90.5, 1, "Petrov P"), (known.Name, known.Quantity, known.TotalRub, known.PosNo, known.Seller));
            // Code 99 is not in the map, so the model gives its fixed unknown-seller text.
            var unknown = new VelsaRo.Plugin.SuperMagCsvReader.Models.SuperMagPositionModel("5,2,x,77,2,d,t,Milk,x,x,1,x,x,40,x,99,12C".Split(','));
            Assert.Equal("Неизвестный продавец", unknown.Seller);
        }
    }
}
