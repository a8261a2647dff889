/*
 * Reads the positions of one cheque and appends each to that cheque's position list, running one
 * group query per position row.
 */
using System;
using System.Data;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.Plugin.DKSQLInteractor
{
    internal class PosBuilder
    {
        private readonly CheuqeSource _source;
        private readonly ChequeModel _cheque;
        private readonly long _chequeId;

        public PosBuilder(CheuqeSource source, ChequeModel cheque, long chequeId)
        {
            _source = source;
            _cheque = cheque;
            _chequeId = chequeId;
        }

        public void Build()
        {
            _source.GetPos(_chequeId, OnPosRead);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "RedundantCast")]
        public void OnPosRead(IDataRecord record)
        {
            // quant may come back as a double or a float; any other type, including null, gives 0.
            var quant = record["quant"] as double? ?? record["quant"] as float? ?? (float)0;
            var amount = Math.Round(Decimal.ToDouble(record["summ_pos"] as decimal? ?? default(decimal)), 2);
            var disc = Math.Round(Decimal.ToDouble(record["summ_disc"] as decimal? ?? default(decimal)), 2);

            // Net line sum: 50.00 with a 5.00 discount gives 45.00, and the discount is also
            // passed on separately.
            var fullAmount = Math.Round(amount - disc, 2);

            var goodId = record["id_good"] as int? ?? 0;

            string category = "";
            // The handler runs at most once because the group query takes the top 1 row; with no
            // group, the category stays empty.
            _source.GetGroups(goodId, r => { category = r["GroupName"] as string ?? ""; });

            var position = new ChequePositionsModel(record["name_good"] as string, quant, fullAmount, disc, category);
            position.ExtId = record["articul"] as string ?? "";

            _cheque.Positions.Add(position);
        }

        
    }
}
