using System.Collections.Generic;

namespace VelsaRo.SDK
{

    /// <summary>
    /// Хранилище идентификаторов с фильтром.
    /// В нем хранятся последние идентификаторы из очереди, уже имеющиеся повторно не добавляются.
    /// </summary>
    public class LastIdsFilter
    {
        /// <param name="filterSize">Размер очереди с присутствующими в хэше идентификаторами</param>
        public LastIdsFilter(int filterSize) {
            // The queue keeps the arrival order for eviction, and the hash set gives fast lookups;
            // both must always hold the same ids.
            _filterSize = filterSize;
            _lastChequeIdsQueue = new Queue<string>();
            _lastChequeIdsHash = new HashSet<string>();
        }

        /// <summary>
        /// Сохранение идентификатора (при наличии в хранилище ничего не делает)
        /// </summary>
        public void Store(string id) {
            // A repeated id neither moves to the back of the queue nor resets its age.
            if (Contains(id)) return;
            _lastChequeIdsQueue.Enqueue(id);
            _lastChequeIdsHash.Add(id);
            // At most one id is over the limit after each add, so one dequeue keeps the size at
            // filterSize. For example, with size 2, storing a, b, c evicts a.
            if (_lastChequeIdsQueue.Count > _filterSize) {
                var removedId = _lastChequeIdsQueue.Dequeue();
                _lastChequeIdsHash.Remove(removedId);
            }
        }

        /// <summary>
        /// Проверка наличия идентификатора
        /// </summary>
        public bool Contains(string id) {
            return _lastChequeIdsHash.Contains(id);
        }

        private readonly Queue<string> _lastChequeIdsQueue;
        private readonly HashSet<string> _lastChequeIdsHash;
        private readonly int _filterSize;
    }
}
