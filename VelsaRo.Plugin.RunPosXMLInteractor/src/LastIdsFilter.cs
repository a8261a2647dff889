/*
 * Remembers the most recent ids in arrival order, up to a fixed count, so they can be checked for
 * duplicates.
 */
using System.Collections.Generic;

namespace VelsaRo.Plugin.RunPosXMLInteractor
{
    public class LastIdsFilter
    {
        private readonly Queue<string> _lastChequeIdsQueue;
        private readonly int _filterSize;

        public LastIdsFilter(int filterSize)
        {
            _filterSize = filterSize;
            _lastChequeIdsQueue = new Queue<string>();
        }

        public void StoreInLastIds(string id)
        {
            _lastChequeIdsQueue.Enqueue(id);
            // The oldest id drops out once the count exceeds the size: with size 3, storing a, b,
            // c and d leaves b, c and d.
            if (_lastChequeIdsQueue.Count > _filterSize)
                _lastChequeIdsQueue.Dequeue();
        }

        public bool ContainsInLastIds(string id)
        {
            return _lastChequeIdsQueue.Contains(id);
        }
    }
}
