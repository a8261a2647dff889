/*
 * Holds the Centrum10 plugin settings with their defaults, and wires a generic interactor with a
 * file interactor. QueueKeeper compares the two timeouts with differences of
 * Utils.CurrentTimeMillis. A WaitForDiscountTimeout of zero or less makes the interactor skip
 * discount files. The four string settings are comma-separated lists read by PromoMatcher,
 * PromoCounter and CassirFilter.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using VelsaRo.SDK.Mi.Descriptor;

namespace Mi.Centrum10
{
    public class Centrum10Descriptor : BaseDescriptor
    {
        public int WaitForDiscountTimeout { get; set; }
        public int OrphanDiscountTimeout { get; set; }

        public string PromoDiscountTypes { get; set; }
        public string CountDiscountTypes { get; set; }

        public string DiscardPurchaseIfCassirIn { get; set; }
        public string DiscardRefundIfCassirIn { get; set; }

        public Centrum10Descriptor()
            :base()
        {
            Interactor = new GenericInteractorExt()
            {
                FileInteractor = new FileInteractorExt()
            };

            Description = "Centrum10 Interactor";
            LocalTsConvert = true;

            WaitForDiscountTimeout = 60000;
            OrphanDiscountTimeout = 120000;

            PromoDiscountTypes = "0000, 000";
            CountDiscountTypes = "0000, 000";

            DiscardPurchaseIfCassirIn = "0000";
            DiscardRefundIfCassirIn = "0000";
        }
    }
}
