/*
 * Persists payloads as chunk files under BaseDir and hands them out in order through a blocking
 * queue of file names. Writers split each payload list into slices of at most maxChunkSize. A
 * slice of exactly that size gets its own ProducerChunk. Smaller slices are appended under a lock
 * to one shared partial chunk, which is queued when full or when the timer finds it non-empty.
 * Consumers wrap each queued name in a ConsumerChunk. At construction, chunk files already in
 * BaseDir are queued before the timer starts.
 */
using ChunkQueueLib.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace ChunkQueueLib
{
    public class ChunkQueue<PayloadType> : IDisposable
    {
        public string BaseDir { get; private set; }

        private readonly BlockingCollection<string> _chunksQueue;
        /// <summary>
        /// Guards every read and replacement of _currentPartialChunk, both from writer tasks and
        /// from timer ticks.
        /// </summary>
        private readonly object _currentPartialChunkLockObject = new object();
        private ProducerChunk<PayloadType> _currentPartialChunk;
        private bool disposedValue = false;
        private int _maxChunkSize;
        private readonly Timer _chunkDelayTimer;
        /// <summary>
        /// Chunk counter, bumped atomically so concurrent writer tasks get distinct chunk numbers.
        /// </summary>
        private long _chunksNo;

        public ChunkQueue(string baseDir, int maxChunkSize, int chunkDelayThreshold)
        {
            _maxChunkSize = maxChunkSize;
            BaseDir = baseDir;
            _chunksQueue = new BlockingCollection<string>();
            _chunkDelayTimer = new Timer(chunkDelayThreshold);
            _currentPartialChunk = GetNextChunk();
            _chunkDelayTimer.Elapsed += (sender, e) =>
            {
                lock (_currentPartialChunkLockObject)
                {
                    // Empty partial chunks are not queued; the same chunk keeps collecting until
                    // something is written.
                    if (_currentPartialChunk.Size > 0)
                    {
                        AddChunkToQueue(_currentPartialChunk);
                        _currentPartialChunk = GetNextChunk();
                    }
                }
            };
            // Leftover files go in before the timer starts, so they come out ahead of new chunks.
            loadQueue(); //first load old
            _chunkDelayTimer.Start();
        }

        public bool WriteOne(PayloadType payload, bool block = true, int wait = Timeout.Infinite)
        {
            return WriteMultple(new List<PayloadType> { payload }, block, wait);
        }

        public bool WriteMultple(List<PayloadType> payload, bool block = true, int wait = Timeout.Infinite)
        {
            if (_chunksQueue.IsAddingCompleted) return false;

            List<Task<bool>> tasksList = new List<Task<bool>>();
            // Ceiling division, e.g. 25 items with a max of 10 gives 2 + 1 = 3 slices of 10, 10
            // and 5.
            int chunksCount = (payload.Count / _maxChunkSize) + (payload.Count % _maxChunkSize > 0 ? 1 : 0);
            for (int i = 0; i < chunksCount; i++)
            {
                // Items still left from this slice's start; for the third slice above, 25 - 20 =
                // 5.
                int count = payload.Count - i * _maxChunkSize;
                int cnt = count >= _maxChunkSize ? _maxChunkSize : count;
                List<PayloadType> data = payload.GetRange(i * _maxChunkSize, cnt);

                // Each slice is written on its own pool task, so the slices of one call may reach
                // the queue in any order.
                tasksList.Add(Task<bool>.Factory.StartNew(WriteOneChunk, data));
            }
            // Returns true at once, without waiting for the write results.
            if (!block) return true;
            // On timeout this returns false while the tasks keep running.
            if (!Task.WaitAll(tasksList.ToArray(), wait)) return false;
            return tasksList.TrueForAll(t => t.Result);
        }

        private bool WriteOneChunk(object obj)
        {
            List<PayloadType> payload = obj as List<PayloadType>;
            // Only a slice of exactly the max size takes a fresh chunk; shorter ones share the
            // partial chunk.
            if (payload.Count == _maxChunkSize)
                return WriteFullChunk(payload);
            return WritePartialChunk(payload);
        }

        private bool WriteFullChunk(List<PayloadType> payload)
        {
            ProducerChunk<PayloadType> chunk = GetNextChunk();
            List<PayloadType> exceed = chunk.WriteAndGetExceed(payload);
            if (exceed.Count == 0)
            {
                AddChunkToQueue(chunk);
                return true;
            }
            // A chunk that reports leftover items has its file deleted and is never queued.
            chunk.Delete();
            return false;
        }

        private bool WritePartialChunk(List<PayloadType> payload)
        {
            List<PayloadType> exceed;
            lock (_currentPartialChunkLockObject)
            {
                exceed = _currentPartialChunk.WriteAndGetExceed(payload);
                // A full chunk is queued and replaced before any leftover is written, so the
                // leftover starts the next chunk.
                if (_currentPartialChunk.IsFull)
                {
                    AddChunkToQueue(_currentPartialChunk);
                    _currentPartialChunk = GetNextChunk();
                }
                if (exceed.Count > 0)
                {
                    // The result depends only on whether the fresh chunk takes all of the
                    // leftover.
                    return _currentPartialChunk.WriteAndGetExceed(exceed).Count == 0;
                }
            }
            return true;
        }

        public IEnumerable<ConsumerChunk<PayloadType>> GetConsumerEnumerable()
        {
            // Blocks while the queue is empty and ends once adding is completed and no names
            // remain.
            foreach (string fileName in _chunksQueue.GetConsumingEnumerable())
            {
                ConsumerChunk<PayloadType> chunk = new ConsumerChunk<PayloadType>(fileName);
                yield return chunk;
            }
        }

        /// <summary>
        /// Turns true once Dispose has completed adding.
        /// </summary>
        public bool Stopped { get { return _chunksQueue.IsAddingCompleted; } }

        private ProducerChunk<PayloadType> GetNextChunk()
        {
            return new ProducerChunk<PayloadType>(BaseDir, _maxChunkSize, Interlocked.Increment(ref _chunksNo));
        }

        private void AddChunkToQueue(ProducerChunk<PayloadType> chunk)
        {
            bool added;
            // Dispose may complete adding while a timer tick or a writer is still queueing.
            try { added = _chunksQueue.TryAdd(chunk.FileName); }
            catch (InvalidOperationException) { added = false; }
            if (!added)
            {
                // Failures are logged rather than thrown, so callers still treat the write as
                // done.
                Logger.Info("Failed to add chunk " + chunk.FileName + " to the queue, it will be loaded on the next start");
            }
        }

        private void loadQueue()
        {
            DirectoryInfo di = new DirectoryInfo(BaseDir);
            // Names are "<unix milliseconds>.<chunkNo>.cq": ordered by both numbers, they give queue order.
            di.GetFiles("*" + ProducerChunk<PayloadType>.ChunkFileExt).OrderBy(f => long.Parse(f.Name.Split('.')[0])).ThenBy(f => long.Parse(f.Name.Split('.')[1]))
                .ToList().ForEach(f => _chunksQueue.Add(f.FullName));
        }

        private static readonly ILogger Logger = LogFacade.GetLogger("ChunkQueue");

        #region IDisposable Implementation
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The timer is disposed before adding is completed, which limits late ticks
                    // reaching the closed queue.
                    _chunkDelayTimer.Dispose();
                    _chunksQueue.CompleteAdding();
                    string fileName;
                    // Drains the remaining names from memory; this loop touches no files.
                    while (_chunksQueue.TryTake(out fileName))
                    {
                    }
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
