/*
 * Test IRegistration whose methods each forward to an optional delegate property, returning true
 * when that delegate is not set, so tests can capture or reject registrations.
 */
using System;
using System.Collections.Generic;
using VelsaRo.SDK.Cheque;
using VelsaRo.SDK.Inventory;

namespace VelsaRo.SDK.Mi.Context.Mok
{
    public class MokRegister : IRegistration
    {
        /// <summary>
        /// When a delegate returns false, the matching method returns false to its caller.
        /// </summary>
        public Func<ChequeModel, bool> ChequeAction { get; set; }
        public Func<Event.EventModel, bool> EventAction { get; set; }
        public Func<string, Dictionary<string, string>, bool> PricePositionAction { get; set; }
        public Func<bool> PriceCategoryResetAction { get; set; }
        public Func<List<InventoryItemModel>, bool> InventoryItemsAction { get; set; }

        /// <summary>
        /// block and wait are accepted but not passed to the delegate; Event and InventoryItems do
        /// the same.
        /// </summary>
        public bool Cheque(ChequeModel chequeModel, bool block = true, int wait = 0)
        {
            return (ChequeAction != null) ? ChequeAction(chequeModel) : true;
        }

        public bool Event(Event.EventModel eventModel, bool block = true, int wait = 0)
        {
            return (EventAction != null) ? EventAction(eventModel) : true;
        }

        public bool InventoryItems(List<InventoryItemModel> inventoryItems, bool block = true, int wait = 0)
        {
            return (InventoryItemsAction != null) ? InventoryItemsAction(inventoryItems) : true;
        }

        public bool PriceCategoryReset()
        {
            return (PriceCategoryResetAction != null) ? PriceCategoryResetAction() : true;
        }

        public bool PricePosition(string name, Dictionary<string, string> parameters)
        {
            return (PricePositionAction != null) ? PricePositionAction(name, parameters) : true;
        }
    }
}
