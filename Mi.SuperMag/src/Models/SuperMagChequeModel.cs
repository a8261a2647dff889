/*
 * Builds a cheque from split text rows. The first row supplies the header fields, and every row,
 * the first included, is also parsed into a position. Column indexes are shifted by the shared
 * DocOffset. Positions whose PosNo repeats are logged and left out of both the list and the sum.
 */
namespace Mi.SuperMag.Models
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;

    using VelsaRo.SDK.Mi.Context;

    public class SuperMagChequeModel : BaseSuperMagModel
    {
        private readonly ILogger _log;

        public int ShopIndex { get; private set; }

        public int CashNumber { get; private set; }

        public int Number { get; private set; }

        public DateTime Time { get; private set; }

        public double Sum { get; private set; }

        public string Cashier { get; private set; }

        public bool IsReturn { get; private set; }

        public string OrigDate { get; private set; }

        public string OrigTime { get; private set; }

        public List<SuperMagPositionModel> ChequePositions { get; private set; }

        /// <summary>
        /// Throws if strings is empty, since the header is read from index 0. A malformed number or
        /// date makes the parse throw.
        /// </summary>
        public SuperMagChequeModel(List<string[]> strings, Func<string, string> sellerResolveFunc, ILogger log)
        {
            this._log = log;

            var headrow = strings[0];

            this.ShopIndex = int.Parse(headrow[1 - BaseSuperMagModel.DocOffset]);
            this.CashNumber = int.Parse(headrow[2 - BaseSuperMagModel.DocOffset]);
            this.Number = int.Parse(headrow[4 - BaseSuperMagModel.DocOffset]);
            this.OrigDate = headrow[6 - BaseSuperMagModel.DocOffset];
            this.OrigTime = headrow[7 - BaseSuperMagModel.DocOffset];
            this.OrigTime = this.OrigTime.PadLeft(4, '0');
            // Seconds are not stored in the row, so they come from the cheque number modulo 60.
            // For example, OrigTime "930" pads to "0930" and number 125 gives "05", so the time is
            // 09:30:05.
            var sec =
                (int.Parse(headrow[4 - BaseSuperMagModel.DocOffset]) % 60).ToString();
            sec = sec.PadLeft(2, '0');
            var correctseconds = this.OrigTime + sec;

            this.Time = DateTime.ParseExact(this.OrigDate + " " + correctseconds, "dd/MM/yyyy HHmmss", CultureInfo.InvariantCulture);
            this.Cashier = headrow[17 - BaseSuperMagModel.DocOffset];

            var resolvedcashiername = sellerResolveFunc.Invoke(this.Cashier);

            // A resolver result equal to the trimmed raw code counts as no match, and a fixed
            // placeholder name is stored instead.
            this.Cashier =
                (resolvedcashiername.Equals(this.Cashier.Trim())) ?
                "Неизвестный кассир" :
                resolvedcashiername;

            // IsReturn is true only when the field is exactly "0".
            this.IsReturn = "0".Equals(headrow[19 - BaseSuperMagModel.DocOffset]);

            this.ChequePositions = new List<SuperMagPositionModel>();
            this.Sum = 0;

            // The first row with a given PosNo is kept, and later ones are skipped.
            var posnolist = new HashSet<int>();

            foreach (var positionRow in strings)
            {
                var pos = new SuperMagPositionModel(positionRow, sellerResolveFunc);

                if (!posnolist.Contains(pos.PosNo))
                {
                    this.ChequePositions.Add(pos);
                    this.Sum += pos.TotalRub;
                    posnolist.Add(pos.PosNo);
                }
                else
                {
                    this._log.Error(this, "Duplicate PosNo in the cehque " + this.Number + " ignoring..");
                }
            }
        }
    }
}
