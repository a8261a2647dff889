/*
 * Services given to Mi extensions through IContext: structured logging, registration of cheques,
 * events, inventory items and price data, an extension data folder path, and KPI submission. Each
 * registration call reports success as a bool, and the ones with block and wait parameters default
 * to true and zero.
 */
using System.Collections.Generic;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Event;
using VelsaRo.SDK.Inventory;
using VelsaRo.SDK.Kpi;

namespace VelsaRo.SDK.Mi.Context
{
    /// <summary>
    /// Values rise with severity, from Debug at 0 to Fatal at 4.
    /// </summary>
    public enum LoggingEventType {
        Debug = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Fatal = 4
    }

    public interface IContext
    {
        ILogger Log { get; }
        IRegistration Register { get; }
        IStorage Storage { get; }
        IKpi Kpi { get; }
    }

    public interface ILogger
    {
        void Log(LogEntry entry);
    }

    public interface IRegistration
    {
        bool Cheque(ChequeModel chequeModel, bool block = true, int wait = 0);
        bool Event(EventModel eventModel, bool block = true, int wait = 0);
        bool PriceCategoryReset();
        bool PricePosition(string name, Dictionary<string, string> parameters);
        bool InventoryItems(List<InventoryItemModel> inventoryItems, bool block = true, int wait = 0);
    }
     
    public interface IStorage
    {
        string ExtensionDataPath { get; }
    }

    public interface IKpi
    {
        bool SetKpiValues(List<KpiValueModel> kpiValueModels);
    }
}
