using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using VelsaRo.SDK.Mi.Context;

namespace Mi.SuperMag.Sellermap
{
    /// <summary>
    /// Определяет имя кассира по его идентификатору.
    /// </summary>
    public class SellerNameResolver
    {
        /// <summary>
        /// Действие для обновления.
        /// </summary>
        public Action ReloadAction
        {
            private get { return _reloadAction; }
            set
            {
                _reloadAction = value;
                // Assigning the action runs a load at once, so the loader's LoadCurrentAction must
                // already be wired.
                _reloadAction();
            }
        }

        private readonly ILogger _log;

        private Action _reloadAction;
        /// <summary>
        /// The whole dictionary reference is swapped by LoadCurrent on the loader's thread and read
        /// by Resolve; a published map is never modified.
        /// </summary>
        private volatile Dictionary<String, String> _dict;
        private readonly ConcurrentQueue<String> _dontReloadQueue;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="log">Используемый логгер.</param>
        public SellerNameResolver(ILogger log)
        {
            _log = log;
            _dontReloadQueue = new ConcurrentQueue<String>();
            _dict = new Dictionary<String, String>();
        }

        private void AddToNoneReload(String s)
        {
            // The list of ids that no longer trigger reloads is capped: past 1000 entries the
            // oldest is dropped, so that id can cause a reload again.
            if (_dontReloadQueue.Count > 1000)
            {
                String removed;
                _dontReloadQueue.TryDequeue(out removed);
            }

            _dontReloadQueue.Enqueue(s);
        }

        private Boolean IsInNoneReload(String s)
        {
            // Linear scan over at most about 1001 entries.
            return _dontReloadQueue.Contains(s);
        }

        /// <summary>
        /// Заменяет текущую карту продавцов на загруженную.
        /// </summary>
        /// <param name="currentMap">Действующие данные </param>
        public void LoadCurrent(Dictionary<String, String> currentMap)
        {
            _dict = currentMap;
        }

        /// <summary>
        /// Получает имя кассира по его идентификатору.
        /// </summary>
        /// <param name="cashierId">Идентификатор кассира.</param>
        /// <returns></returns>
        public String Resolve(String cashierId)
        {
            // cashierId must not be null.
            var trimmedId = cashierId.Trim();
            var found = _dict.TryGetValue(trimmedId, out var name);
            if (!found)
            {
                _log.Info(this, $"Cant't find name for index {trimmedId}");

                //Не нашли в словаре
                if (!this.IsInNoneReload(trimmedId))
                {
                    //Если идентификатора нет в списке исключений, пробуем обновить карту сотрудников
                    _log.Info(this, $"Index {trimmedId} is not in NoneReload, try to reload");
                    // A synchronous reload of the map file; the caller waits for it. Each unknown
                    // id triggers this once until it leaves the list.
                    this.ReloadAction();

                    //Проверяем еще раз
                    found = _dict.TryGetValue(trimmedId, out name);
                    if (!found)
                    {
                        _log.Info(this, $"Cant't find name for index {trimmedId} after update, add to NoneReload");
                        AddToNoneReload(trimmedId);
                    }
                }

            }

            //Если не нашли, то нужно вернуть имя по умолчанию
            if (string.IsNullOrEmpty(name)) name = cashierId.Trim();
            // An unknown id, or one mapped to an empty name, yields the trimmed id itself, e.g. "
            // 42 " gives "42".
            return name;
        }
    }
}
