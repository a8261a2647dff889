/*
 * Pairs each purchase record with its discount record, keyed by shop, cash and number, and passes
 * each pair, or a purchase alone, to the cheque action. The dictionary holds whichever half
 * arrived first; the other half completes the entry and removes it. processQueue drains purchases,
 * then discounts, and only then expires entries, so a half whose partner arrived in the same tick
 * is paired before any timeout is checked. Only processQueue touches the dictionary, while the two
 * input queues are filled elsewhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mi.Centrum10.Models;

namespace Mi.Centrum10.Processing
{
    class QueueKeeper
    {
        /// <summary>
        /// Maps each key to its waiting entry; an entry holds either a purchase or discounts, never
        /// both.
        /// </summary>
        Dictionary<string, QueueItem> queue;

        Centrum10Descriptor descriptor;

        Queue purchasesQueue;
        Queue discountsQueue;

        Action<PurchaseModel, PurchaseModel> chequeAction;

        public QueueKeeper(Centrum10Descriptor descriptor, Queue purchasesQueue, Queue discountsQueue, 
            Action<PurchaseModel, PurchaseModel> chequeAction)
        {
            queue = new Dictionary<string, QueueItem>();
            this.purchasesQueue = purchasesQueue;
            this.discountsQueue = discountsQueue;
            
            this.chequeAction = chequeAction;

            this.descriptor = descriptor;
        }

        public void processQueue()
        {
            processPurchases();
            processDiscounts();

            cleanupQueue();
        }

        private void processPurchases()
        {
            while (purchasesQueue.Count > 0)
            { 
                var purchase = (PurchaseModel) purchasesQueue.Dequeue();
                var id = IdOf(purchase);

                // A waiting entry with discounts is paired; an earlier purchase with the same id
                // still waiting is sent without discounts, as at its timeout, and this one waits.
                if (queue.ContainsKey(id) && queue[id].Purchase == null)
                {
                    var discounts = queue[id].Discounts;
                    queue.Remove(id);
                    chequeAction(purchase, discounts);
                }
                else
                {
                    if (queue.ContainsKey(id)) chequeAction(queue[id].Purchase, null);
                    queue[id] = new QueueItem()
                    {
                        Purchase = purchase
                    };
                }
            }
        }

        private void processDiscounts()
        {
            while (discountsQueue.Count > 0)
            { 
                var discounts = (PurchaseModel) discountsQueue.Dequeue();
                var id = IdOf(discounts);

                if (queue.ContainsKey(id) && queue[id].Purchase != null)
                {
                    var purchase = queue[id].Purchase;
                    queue.Remove(id);
                    chequeAction(purchase, discounts);
                }
                else if (queue.ContainsKey(id))
                {
                    // An earlier discount record for the same receipt is still waiting: this
                    // one's discounts join it.
                    var waiting = queue[id].Discounts;
                    // For example, waiting [d1] plus new [d2, d3] give [d1, d2, d3]. A null list
                    // counts as empty, and the entry keeps its original timestamp.
                    waiting.Discounts = (waiting.Discounts ?? new DiscountModel[0]).Concat(discounts.Discounts ?? new DiscountModel[0]).ToArray();
                }
                else
                {
                    queue[id] = new QueueItem()
                    {
                        Discounts = discounts
                    };
                }
            }
        }

        /// <summary>
        /// Timeouts run from when the entry was created here, not from when the file arrived. A
        /// purchase waiting longer than WaitForDiscountTimeout (60000 by default) is sent without
        /// discounts, and discounts waiting longer than OrphanDiscountTimeout (120000) are dropped.
        /// Keys are removed after the loop because a Dictionary cannot change while it is being
        /// enumerated.
        /// </summary>
        private void cleanupQueue()
        {
            var toRemove = new List<string>();

            foreach (var queueItem in queue)
            {
                if (queueItem.Value.Purchase != null 
                    && VelsaRo.SDK.Utils.CurrentTimeMillis() - queueItem.Value.CreationTimestamp > descriptor.WaitForDiscountTimeout)
                {
                    chequeAction(queueItem.Value.Purchase, null);
                    toRemove.Add(queueItem.Key);
                } 
                else if (queueItem.Value.Discounts != null 
                    && VelsaRo.SDK.Utils.CurrentTimeMillis() - queueItem.Value.CreationTimestamp > descriptor.OrphanDiscountTimeout)
                    toRemove.Add(queueItem.Key);
            }

            foreach (var key in toRemove)
                queue.Remove(key);
        }

        /// <summary>
        /// For example, shop "12", cash "3" and number 457 give "12_3_457". Purchase and discount
        /// records must agree on these three values to pair.
        /// </summary>
        private string IdOf(PurchaseModel model)
        {
            return model.Shop + "_" + model.Cash + "_" + model.Number;
        }
    }
}
