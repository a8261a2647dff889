/*
 * Keeps the most recently stored cheque ids in memory, up to a fixed count, so that recent cheques
 * can be recognised when they are read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    public class LastIdsFilter
    {
        /// <summary>
        /// The queue lives only in memory, so it starts empty after every restart.
        /// </summary>
        private readonly Queue<String> _lastChequeIdsQueue;
        private int _filterSize;

        public LastIdsFilter(int filterSize)
        {
            _filterSize = filterSize;
            _lastChequeIdsQueue = new Queue<String>();
        }

        public void StoreInLastIds(String id)
        {
            _lastChequeIdsQueue.Enqueue(id);
            // The oldest id is dropped once the count exceeds the size; with a size of 10, the
            // 11th store evicts the first id.
            if(_lastChequeIdsQueue.Count > _filterSize) _lastChequeIdsQueue.Dequeue();
        }

        public bool ContainsInLastIds(String id)
        {
            return _lastChequeIdsQueue.Contains(id);// найдётся ли в очереди  
        }
    }
}
