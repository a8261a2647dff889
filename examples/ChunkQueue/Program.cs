using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ChunkQueueLib;
using ProtoBuf;

namespace ChunkQueueExample
{
    [ProtoContract]
    public class Sale
    {
        [ProtoMember(1)]
        public int Id { get; set; }
        [ProtoMember(2)]
        public string Goods { get; set; }
        [ProtoMember(3)]
        public double Sum { get; set; }
    }

    /// <summary>
    /// produce: queues sales in chunk files of three and leaves them on disk; consume: a new queue
    /// picks the chunk files up, prints their sales in order and deletes them.
    /// </summary>
    public static class Program
    {
        private const int ChunkSize = 3;
        private const int ChunkDelay = 300;

        public static int Main(string[] args)
        {
            if (args.Length < 2 || args[1] != "produce" && args[1] != "consume")
            {
                Console.Error.WriteLine("usage: ChunkQueueExample <dir> produce <count> | <dir> consume");
                return 2;
            }
            Directory.CreateDirectory(args[0]);
            using (var queue = new ChunkQueue<Sale>(args[0], ChunkSize, ChunkDelay))
            {
                if (args[1] == "produce")
                {
                    var count = args.Length > 2 ? int.Parse(args[2]) : 7;
                    // One by one, so the chunks keep the order of the sales.
                    foreach (var i in Enumerable.Range(1, count))
                        queue.WriteOne(new Sale { Id = i, Goods = "goods " + i, Sum = i * 10.5 });
                    Console.WriteLine("written: " + count);
                    // The last partial chunk is flushed by the delay timer.
                    Thread.Sleep(ChunkDelay * 3);
                    Console.WriteLine("chunk files on disk: " + Directory.GetFiles(args[0], "*.cq").Length);
                    return 0;
                }
                var idle = 0;
                var consumer = Task.Run(() =>
                {
                    foreach (var chunk in queue.GetConsumerEnumerable())
                    {
                        foreach (var sale in chunk.Payload)
                            Console.WriteLine(sale.Id + "\t" + sale.Goods + "\t" + sale.Sum);
                        chunk.Delete();
                        Interlocked.Exchange(ref idle, 0);
                    }
                });
                while (Interlocked.Increment(ref idle) < 10) Thread.Sleep(100);
                Console.WriteLine("chunk files left: " + Directory.GetFiles(args[0], "*.cq").Length);
            }
            return 0;
        }
    }
}
