/*
 * Converts one purchase record, with its optional discount record, into a ChequeModel and passes
 * it to the action given at construction. Positions become cheque lines whose department string
 * can carry a promo suffix and an ignore marker. The discounts on each line also feed a
 * PromoCounter, whose per-type totals become dsc/ attributes. PromoCounter keeps state between
 * calls and GetResult empties it, so cheques must be processed one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using VelsaRo.SDK.Cheque;
using Mi.Centrum10.Models;

namespace Mi.Centrum10
{
    public class ChequeReader
    {
        Func<ChequeModel, bool> _chequeAction;

        PromoMatcher _promoMatcher;
        PromoCounter _promoCounter;

        CassirFilter _cassirFilter;

        public ChequeReader(Centrum10Descriptor descriptor, Func<ChequeModel, bool> chequeAction)
        {
            _chequeAction = chequeAction;
            _promoMatcher = new PromoMatcher(descriptor.PromoDiscountTypes);
            _promoCounter = new PromoCounter(descriptor.CountDiscountTypes);
            _cassirFilter = new CassirFilter(descriptor.DiscardPurchaseIfCassirIn, descriptor.DiscardRefundIfCassirIn);
        }

        public void ProcessCheque(PurchaseModel purchase, PurchaseModel discounts)
        {
            var cpmList = new List<ChequePositionsModel>();

            // A blocked cassir does not drop the cheque; instead "&&ignore" is appended to each
            // line's department. OperationType true selects the purchase block list and false
            // selects the refund list.
            string skip = (_cassirFilter.ShouldDiscardCheque(purchase.UserName, purchase.OperationType))? "&&ignore" : "";

            // A purchase without a positions element gives a cheque without positions.
            foreach (var position in purchase.Positions ?? new PositionsModel[0])
            {
                updatePromocounter(position, discounts);
                var promoSuffix = buildPromosuffix(position, discounts);

                // The line discount is amount minus costWithDiscount, so 100 and 85 give 15. The
                // department becomes DepartNumber, then "_PROMO" if matched, then the ignore
                // marker, for example "12_PROMO&&ignore".
                var cpm = new ChequePositionsModel(position.GoodsCode, position.Count, position.Amount,
                                position.Amount - position.CostWithDiscount, position.DepartNumber + promoSuffix + skip)
                {
                    ExtId = position.GoodsCode,
                    Barcode = position.BarCode
                };

                cpmList.Add(cpm);
            }

            var attrs = new List<ChequeAttributesModel>();

            addLoyMaxBonus(purchase, attrs);

            if (purchase.DiscountCards != null)
            {
                // One with_card=1 attribute is added per card, so two cards give two identical
                // attributes.
                foreach (var card in purchase.DiscountCards.DiscountCard)
                {
                    attrs.Add(new ChequeAttributesModel("with_card", "1"));
                }
            }

            // Gives one sum per counted discount type for this cheque only. For example, {T1: 8}
            // becomes dsc/T1 = "8", formatted with the invariant culture.
            attrs.AddRange(_promoCounter.GetResult()
                .Select(kv => new ChequeAttributesModel("dsc/" + kv.Key, kv.Value.ToString(CultureInfo.InvariantCulture))));

            //procspd
            //Время обработки цен и скидок (из кассы).Разность значений атрибутов begintime и saletime.

            long saleTime = VelsaRo.SDK.Utils.ConvertTimestamp(purchase.SaleTime);
            // BeginTime stays default(DateTime) when the begintime attribute is absent, and then
            // no procspd attribute is added.
            if (purchase.BeginTime != default(DateTime))
            {
                long dDifference = saleTime - VelsaRo.SDK.Utils.ConvertTimestamp(purchase.BeginTime);
                attrs.Add(new ChequeAttributesModel("procspd", Convert.ToString(dDifference)));
            }

            // SaleTime is formatted with the current culture, so shop 12, cash 3 and number 457
            // give "12-3-<saletime>-457". Unlike QueueKeeper's key, this id includes the sale
            // time.
            string uniqueId = string.Join("-", new object[] { purchase.Shop, purchase.Cash, purchase.SaleTime, purchase.Number });

            // The sign comes from OperationType, not from the amount: on a refund, 250 and -250
            // both become -250.
            int nPurchase = (purchase.OperationType) ? 1 : -1;

            ChequeModel cm = new ChequeModel(null, Math.Abs(purchase.Amount) * nPurchase,
                    saleTime, 1, purchase.DiscountAmount, purchase.UserName, 1, uniqueId, cpmList, attrs);

            cm.PosExtId = purchase.Shop + "_" + purchase.Cash;
            cm.SynthPosExtId = VelsaRo.SDK.SynthPosExtIdBuilder.Get()
                .SetShopId(purchase.Shop)
                .SetCashId(purchase.Cash)
                .Build();

            _chequeAction(cm);
        }

        /// <summary>
        /// Returns the suffix from the first discount on this position (PositionId equal to the
        /// position's order) whose external code is a promo type. Returns empty when nothing
        /// matches or when there are no discounts.
        /// </summary>
        private string buildPromosuffix(PositionsModel position, PurchaseModel discounts)
        {
            if (discounts != null && discounts.Discounts != null)
            {
                foreach (var disc in discounts.Discounts)
                {
                    if (disc.PositionId == position.Order)
                    {
                        string suffix = _promoMatcher.GetPromoSuffix(disc.AdvertActExternalCode);
                        if (!string.IsNullOrEmpty(suffix))
                            return suffix;
                    }
                }
            }

            return "";
        }


        /// <summary>
        /// Every discount on the position is offered to the counter, keyed by goods code; the
        /// counter keeps only the configured types.
        /// </summary>
        private void updatePromocounter(PositionsModel position, PurchaseModel discounts)
        {
            if (discounts != null && discounts.Discounts != null)
            {
                foreach (var disc in discounts.Discounts)
                {
                    if (disc.PositionId == position.Order)
                    {
                        _promoCounter.AddDiscount(position.GoodsCode, disc.AdvertActDiscountType, disc.Amount);
                    }
                }
            }
        }

        static readonly XmlSerializer paymentResponseDeserializer = new XmlSerializer(typeof(XmlResponseModel));
        /// <summary>
        /// Scans every PAYMENT.RESPONSE property in order and adds loy_max_bonus from the first
        /// payment with ErrorCode 0, then returns, so at most one such attribute is added. The
        /// bonus is formatted with the current culture.
        /// </summary>
        public void addLoyMaxBonus(PurchaseModel purchase, List<ChequeAttributesModel> attrs)
        {
            if (purchase.PluginProperties != null)
            {
                var responsesData = 
                    purchase.PluginProperties
                    .Where(p => p.Key == "PAYMENT.RESPONSE")
                    .Select(p => p.Value)
                    .ToList();

                foreach (var responseData in responsesData)
                {
                    using (TextReader reader = new StringReader(responseData))
                    {
                        var paymentResponse = paymentResponseDeserializer.Deserialize(reader) as XmlResponseModel;
                        foreach (var payment in paymentResponse.Payments)
                        {
                            if (payment.ErrorCode == 0)
                            {
                                attrs.Add(new ChequeAttributesModel("loy_max_bonus", Convert.ToString(payment.BonusAmount)));
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
