/*
 * Turns each cheque head row into a cheque model, fills its positions through PosBuilder and
 * raises it as a captured event unless its hash was seen recently. Build reads heads from the
 * stored start time onward and handles each row as it arrives, so position queries run while the
 * head reader is still open. After each emitted cheque, the start time moves to that cheque's time
 * and is written to disk, and the hash enters the shared filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    internal class ChequeBuilder
    {
        private readonly CheuqeSource _source;
        private readonly StartDateTimeStore _dateTimeStore;
        private readonly LastIdsFilter _lastIdsFilter;
        private int _chequesProcessed;

        /// <summary>
        /// Gives whole Unix seconds, truncated, and treats an Unspecified-kind value as local time;
        /// 1970-01-01 00:01:05 UTC gives 65.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleLossOfFraction")]
        public static long GetTimeSeconds(DateTime dt) => 
            (long)((dt.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);

        public ChequeBuilder(
            CheuqeSource source,
            StartDateTimeStore dateTimeStore,
            LastIdsFilter lastIdsFilter)
        {
            _source = source;
            _dateTimeStore = dateTimeStore;
            _lastIdsFilter = lastIdsFilter;
        }

        public void Build()
        {
            _chequesProcessed = 0;
            _source.GetHeads(OnHeadRead, _dateTimeStore.StartDateTime);
            DKSQLPlugin.Ctx.Log.Info(this, "Cheques processed: " + _chequesProcessed);            
        }


        private void OnHeadRead(IDataRecord record)
        {
            var chequeId = record["id_check"] as long? ?? default(long);
            // Unlike the other reads, this one throws when the column is not a DateTime.
            var chequeTimestamp = record["date_check"] as DateTime? ?? (DateTime) record["date_check"];

            var amount = Math.Round(Decimal.ToDouble(record["summ_check"] as decimal? ?? default(decimal)), 2);
            var discount = Math.Round(Decimal.ToDouble(record["summ_disc"] as decimal? ?? default(decimal)), 2);                        
            
            // direct_operation multiplies the net sum and is 1 when it is not an int: 100.00 with
            // a 10.00 discount and -1 gives -90.
            var amountWithDiscount = Math.Round((amount - discount) * Decimal.ToDouble(record["direct_operation"] as int? ?? 1), 2);
                        
            var cheque = new ChequeModel(null, amountWithDiscount,
                GetTimeSeconds(record["date_check"] as DateTime? ?? default(DateTime)),
                100, discount, record["CashierName"] as string, 1,
                record["num_check"] as string, new List<ChequePositionsModel>(), new List<ChequeAttributesModel>());

            cheque.PosExtId = record["name_device"] as string;
            
            cheque.SynthPosExtId = SDK.SynthPosExtIdBuilder.Get().SetCashId(record["name_device"] as string).Build();

            var checkDate = record["date_check"] as DateTime? ?? default(DateTime);
            var operDay = record["oper_day"] as DateTime? ?? default(DateTime);
            // Whole seconds between the operation day and the cheque: 1 min 5 s gives 65.
            var diff = (int)(checkDate - operDay).TotalSeconds;
            
            cheque.Attributes.Add(new ChequeAttributesModel("procspd", diff.ToString()));
            
            
            // Positions are fetched before the repeat check, so they are queried even for cheques
            // that are then skipped.
            new PosBuilder(_source, cheque, chequeId).Build();
            
            var hash = string.Concat(cheque.Timestamp, cheque.Amount, chequeId);

            if (_lastIdsFilter.ContainsInLastIds(hash))
            {
                DKSQLPlugin.Ctx.Log.Info(this, "Ingnore repeated cheque " + hash);
                return;
            }

            DKSQLPlugin.Ctx.Events.ChequeCaptured(cheque);
            _chequesProcessed += 1;
            // The store's setter subtracts the back-offset, so a cheque at 12:00:00 with the
            // default 300000 ms saves 11:55:00 and the next poll reads it again; the hash check
            // above drops such repeats.
            _dateTimeStore.StartDateTime = chequeTimestamp;
            _dateTimeStore.Store();
            _lastIdsFilter.StoreInLastIds(hash);
        }
    }
}
