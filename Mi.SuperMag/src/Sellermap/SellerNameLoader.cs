using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelsaRo.SDK.Mi.Context;

namespace Mi.SuperMag.Sellermap
{
    /// <summary>
    /// Загрузчик карты продавцов.
    /// </summary>
    public class SellerNameLoader
    {
        /// <summary>
        /// Вызывается по окончанию очередной успешной загрузки.
        /// </summary>
        public Action<Dictionary<String, String>> LoadCurrentAction { get; set; }

        private readonly Object _loadSyncObject = new Object();
        private readonly String _mapPath;
        private readonly ILogger _log;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="mapPath">Путь к карте продавцов.</param>
        /// <param name="log">Используемый логгер.</param>
        public SellerNameLoader(string mapPath, ILogger log)
        {
            _mapPath = mapPath;
            _log = log;
        }

        /// <summary>
        /// Загружает соответствия.
        /// </summary>
        public void Load()
        {
            // Both the poller and an on-demand reload from the resolver can call Load, so loads
            // run one at a time instead of in parallel.
            lock (_loadSyncObject)
            {
                //Проверяем наличие файла карты
                if (File.Exists(_mapPath))
                {
                    using (var reader = new StreamReader(_mapPath))
                    {
                        try
                        {
                            // The map is built in a fresh dictionary and handed over only after
                            // the whole file is read. If reading throws, the previous map stays in
                            // effect.
                            var dict = new Dictionary<String, String>();

                            //Ридер читает пока не закончится файл
                            while (!reader.EndOfStream)
                            {
                                //Читает строку
                                var line = reader.ReadLine();
                                // Each line is "id;name". Empty fields are dropped, so "12;;Ivan"
                                // still gives id 12. A later line with the same id overwrites an
                                // earlier one. The name keeps only letters, digits, spaces and
                                // hyphens, so "Ivanov, I." becomes "Ivanov I".
                                if (line != null)
                                {
                                    //Сплитим строку
                                    var data = line.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                                    //Если длина меньше двух, значит не все параметры там указаны, выдает ошибку
                                    if (data.Length < 2)
                                    {
                                        _log.Error(this, "Bad sellermap entry " + line);
                                        continue;
                                    }
                                    //ИД кассира. Триммим - обрезаем пробелы в начале и в конце
                                    var cashierId = data[0].Trim();

                                    //Имя кассира. Триммим - обрезаем пробелы в начале и в конце
                                    var name = new string(data[1].Where(c => char.IsLetterOrDigit(c) || c == ' ' || c == '-').ToArray()).Trim();

                                    //Заносим в словарь
                                    dict[cashierId] = name;
                                }
                            }

                            _log.Info(this, $"Sellermap readed, {dict.Count} entrys");
                            // LoadCurrentAction must be assigned before the first Load.
                            LoadCurrentAction(dict);
                        }
                        catch (Exception e)
                        {
                            _log.Error(this, "Can't load sellermap ", e);
                        }
                    }
                }
                else
                {
                    // A missing file leaves the current map unchanged.
                    _log.Warn(this, "Sellermap file not found: " + _mapPath);
                }
            }
        }
    }
}
