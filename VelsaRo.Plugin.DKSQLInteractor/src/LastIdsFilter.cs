/*
 * Remembers the most recent cheque hashes in arrival order, held only in memory.
 */
using System.Collections.Generic;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    public class LastIdsFilter
    {
        private readonly Queue<string> _lastChequeIdsQueue;
        private int _filterSize;
        
        public LastIdsFilter(int filterSize)
        {
            _filterSize = filterSize;
            _lastChequeIdsQueue = new Queue<string>();
        }

        public void StoreInLastIds(string id)
        {            
            _lastChequeIdsQueue.Enqueue(id);

            // Keeps at most filterSize entries: with 100, the 101st store drops the oldest.
            if (_lastChequeIdsQueue.Count > _filterSize)
                _lastChequeIdsQueue.Dequeue();
        }

        public bool ContainsInLastIds(string id)
        {
            // Scans the whole queue linearly.
            return _lastChequeIdsQueue.Contains(id);
        }
    }
}
