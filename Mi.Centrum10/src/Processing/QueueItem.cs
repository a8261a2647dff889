/*
 * Entry waiting in QueueKeeper for its partner record; the timestamp taken at construction starts
 * its timeout.
 */
namespace Mi.Centrum10.Processing
{
    class QueueItem
    {
        public QueueItem()
        {
            CreationTimestamp = VelsaRo.SDK.Utils.CurrentTimeMillis();
        }
        
        public long CreationTimestamp { get; set; }

        public PurchaseModel Purchase { get; set; }

        public PurchaseModel Discounts { get; set; }
    }
}
