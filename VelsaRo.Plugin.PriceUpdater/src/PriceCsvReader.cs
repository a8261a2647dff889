using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelsaRo.Plugin.PriceUpdater.Models;
using VelsaRo.SDK.Interactor.Files;
using Microsoft.VisualBasic.FileIO;

namespace VelsaRo.Plugin.PriceUpdater
{
	/// <summary>
	/// Работает с CSV файлом загружаемым админом на сервер. Приводит его к виду
	/// который нужен GM для обработки - вызывает API метод UpdatePrice.
	/// </summary>
	public class PriceCsvReader : BaseFileInteractor
	{
		private readonly PluginConfig _config = (PluginConfig)PriceUpdaterPlugin.Ctx.RegistrationService.GetConfig<PluginConfig>();

		/// <summary>
		/// Берем файлики и переправляем их дальше.
		/// </summary>
		/// <param name="filesList"></param>
		public override void ProcessFiles(List<BaseChequeFileInfo> filesList)
		{
			foreach (BaseChequeFileInfo item in filesList)
			{
				var dataSet = ParsePriceData(item.Path);

				// Return, not continue: an empty Headers stops every remaining file in this batch,
				// and this file was already parsed and possibly renamed.
				if (_config.Headers == null || _config.Headers.Length == 0)
				{
					PriceUpdaterPlugin.Ctx.Log.WarnFormat(this, "Headers is empty, file won't be processed: {0}", item.Path);
					return;
				}

				if (dataSet != null && dataSet.Count > 0)
				{
					PriceUpdaterPlugin.Ctx.Log.InfoFormat(this, "Price detected: {0}", Path.GetFileName(item.Path));
					// The reset runs once per accepted file, before any of its rows are sent.
					if (_config.CategoryReset)
						PriceUpdaterPlugin.Ctx.WebApi.PriceCategoryReset();

					foreach (Dictionary<FieldNames, String> dataSetItem in dataSet)
					{
						String name = null;

						Dictionary<string, string> restInfo = new Dictionary<string, string>();

						foreach (KeyValuePair<FieldNames, String> keyValuePair in dataSetItem)
						{
							if (keyValuePair.Key == FieldNames.Name)
								name = keyValuePair.Value;
							else
								restInfo.Add(keyValuePair.Key.ToString(), keyValuePair.Value);
						}

						// Name is only missing when Headers lacks FieldNames.Name; such rows are
						// skipped rather than sent.
						if (name == null)
							continue;

						PriceUpdaterPlugin.Ctx.WebApi.PriceUpdate(name, restInfo);
					}
				}
				else
				{
					PriceUpdaterPlugin.Ctx.Log.WarnFormat(this, "Failed to parse prices: {0}", item.Path);
				}
			}
		}

		/// <summary>
		/// Получаем список словарей, в которых каждый словарь это строка из файла, превращеная в пары ключ-значение.
		/// Массив ключей берется из headers в конфигах.
		/// </summary>
		/// <param name="fullPath">Путь к файлу</param>
		/// <returns></returns>
		private List<Dictionary<FieldNames, String>> ParsePriceData(string fullPath)
		{
			List<Dictionary<FieldNames, String>> result = null;
			String fileName = Path.GetFileName(fullPath);
			bool isOk = true;
			// needAccept turns false on any malformed line or failed row check, so one bad row
			// rejects the whole file and nothing from it is sent.
			bool needAccept = true;
			try
			{
				using (var csvReader = new TextFieldParser(fullPath))
				{
					// Headers is read without a null check here, so a null Headers throws and
					// lands in the generic catch as a failed file.
					result = new List<Dictionary<FieldNames, string>>();
					int lineRead = 0;
					while (!csvReader.EndOfData)
					{
						int dataCount = 0;
						string[] readRow = null;
						string line = null;
						try
						{
							// Each physical line is reparsed alone, so a quoted field spanning
							// several lines splits into separate rows.
							line = csvReader.ReadLine();
							readRow = ParseHelper(line, lineRead++);
						}
						catch (MalformedLineException ex)
						{
							PriceUpdaterPlugin.Ctx.Log.WarnFormat(this, "(MalformedLineException) Failed to parse line: {0}, reason: {1}",
								line, ex.Message);
							needAccept = false;
						}
						// Rows shorter than Headers are dropped silently; extra trailing fields
						// are ignored, so a row with five fields against four headers keeps the
						// first four.
						if (readRow == null || readRow.Length < _config.Headers.Length)
							continue;

						var dict = new Dictionary<FieldNames, String>();

						//ПРИМЕЧАНИЕ. Здесь идет маппинг csv заголовков в типизированные значения. Так мы в дальнейшем будем идти по заголовкам,
						//ища нужное нам значение в универсальном словаре
						foreach (var value in _config.Headers)
						{
							// Headers must hold no duplicates, or Dictionary.Add throws and the
							// file counts as failed.
							dict.Add(value, readRow[dataCount]);
							dataCount++;
						}

						try
						{
							CheckCorrectDataset(dict);
						}
						catch (ValidationException ex)
						{
							PriceUpdaterPlugin.Ctx.Log.WarnFormat(this, "(ValidationException) Failed to validate dataset: {0}, reason: {1}",
								fileName, ex.Message);
							needAccept = false;
						}

						// Rows failing validation are still added, but needAccept later discards
						// the whole result.
						result.Add(dict);
					}
				}
			}
			catch (IOException ex)
			{
				PriceUpdaterPlugin.Ctx.Log.WarnFormat(this, "(IOException) Failed to deserialize price from file: {0}, reason: {1}",
					fileName, ex.Message);
				isOk = false;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				PriceUpdaterPlugin.Ctx.Log.WarnFormat(this, "(Exception) Failed to deserialize price from file: {0}, reason: {1}",
					fileName, ex.Message);
				isOk = false;
			}

			if (needAccept == false)
			{
				result = null;
				try
				{
					// Renamed to "prices.csv.err", so the "*.csv" watch filter no longer picks it
					// up.
					File.Move(fullPath, fullPath + ".err");
				}
				catch (Exception ex)
				{
					PriceUpdaterPlugin.Ctx.Log.WarnFormat(this, "And failed to rename him because of {0}", ex.Message);
				}
				isOk = false;
			}
			// Only files that parsed without any error are marked complete and returned; failed
			// ones are left renamed or in place, and give null.
			if (isOk)
				PriceUpdaterPlugin.Ctx.Helper.CompleteChequeProcessing(fullPath);
			return isOk ? result : null;
		}

		/// <summary>
		/// Функция описывает контракт корректоного .csv файла с ценами. Что в нем должно быть, какие названия полей и значения.
		/// </summary>
		/// <param name="checkDict">Словарь с полями считанной строки из .csv файла</param>
		private void CheckCorrectDataset(Dictionary<FieldNames, String> checkDict)
		{
			String name;
			checkDict.TryGetValue(FieldNames.Name, out name);
			if (name == null)
				throw new ValidationException("name not set");
			name = name.Trim();
			if (name.Length == 0)
				throw new ValidationException("name empty");
			if (name.Length > 200)
				throw new ValidationException("name too long");
			String category;
			checkDict.TryGetValue(FieldNames.Category, out category);
			if (category == null)
				checkDict[FieldNames.Category] = "*";
			else
			{
				category = category.Trim();
				if (category.Length > 2048)
					throw new ValidationException("category too long");
				// Category may list several parts joined by "&&"; each part is limited to 120
				// characters, the whole to 2048.
				if (category.Contains("&&"))
				{
					var strings = category.Split(new[] { "&&" }, StringSplitOptions.None);
					foreach (var str in strings)
					{
						if (str.Length > 120)
							throw new ValidationException("string '" + str + "' in category too long");
					}
				}
				if (category.Length == 0)
					checkDict[FieldNames.Category] = "*";
			}

			String price;
			checkDict.TryGetValue(FieldNames.Price, out price);
			if (price == null)
				checkDict[FieldNames.Price] = "0";
			else
			{
				price = price.Trim();
				if (price.Length == 0)
					checkDict[FieldNames.Price] = "0";
			}
			String extId;
			checkDict.TryGetValue(FieldNames.ExtId, out extId);
			// ExtId is optional; when a column exists it must be 1 to 40 characters after
			// trimming.
			if (extId != null)
			{
				extId = extId.Trim();
				if (extId.Length == 0)
					throw new ValidationException("extId empty");
				if (extId.Length > 40)
					throw new ValidationException("extId too long");
			}
		}

		/// <summary>
		/// Мапинг строки в массив полей. Используем Microsoft тул парсер для структурированных файлов.
		/// </summary>
		/// <param name="line">Строка из текущего открытого файла</param>
		/// <param name="lineRead">Сколько мы прочитали строчек</param>
		/// <returns></returns>
		private String[] ParseHelper(string line, int lineRead)
		{
			// Fields are comma-separated and may be quoted, for example a,"b,c",d gives three
			// fields.
			using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(line)))
			using (var strReader = new TextFieldParser(stream))
			{
				strReader.TextFieldType = FieldType.Delimited;
				strReader.SetDelimiters(",");
				strReader.HasFieldsEnclosedInQuotes = true;
				strReader.TrimWhiteSpace = true;
				return strReader.ReadFields();
			}
		}

		/// <summary>
		/// Кастомный Exception для валидации csv файла
		/// </summary>
		private class ValidationException : ArgumentException
		{
			public ValidationException(String message) : base(message)
			{ }
		}

		/// <summary>
		/// Просто заголовочек
		/// </summary>
		/// <returns></returns>
		public override string GetInteractorName()
		{
			return "Updated price reader";
		}

		/// <summary>
		/// Какие файлики будем брать
		/// </summary>
		/// <returns></returns>
		public override string GetWatchFilter()
		{
			return "*.csv";
		}

		/// <summary>
		/// </summary>
		/// <returns>true</returns>
		public override bool GetLocalTsConvert()
		{
			// The return value is handed to the host; this file does not use it.
			return true;
		}
	}
}
