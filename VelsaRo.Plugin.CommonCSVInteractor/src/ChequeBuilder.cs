/*
 * Turns a stream of CSV rows into cheques, treating each run of consecutive rows that share an id
 * from ChequeFilter.CalcIdForRow as one cheque. Each finished cheque goes to the listener passed
 * to the constructor, unless its id is among those recently recorded by ChequeFilter. The
 * per-cheque fields are instance state that Build resets, so one builder can be reused for one
 * list at a time. Build returns every finished group, including groups suppressed as duplicates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VelsaRo.Plugin.CommonCSVInteractor.Models;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.Plugin.CommonCSVInteractor
{
    public class ChequeBuilder
    {
        public delegate void ChequeListenerDelegate(ChequeModel cm);

        private readonly ChequeListenerDelegate _chequeListener;
        
        /// <summary>
        /// Counts finished groups, whether or not they reached the listener.
        /// </summary>
        private int _chequesProcessed;

        /// <summary>
        /// An empty string means no group has started yet, so the first row does not flush
        /// anything.
        /// </summary>
        private string _currentId = "";
        private double _currentSum;
        private double _currentDiscount;
        private List<ChequePositionsModel> _currentPosList;
        private CSVRowModel _currentRowModel;

        public ChequeBuilder(ChequeListenerDelegate chequeListener)
        {
            _chequeListener = chequeListener;
        }

        /// <summary>
        /// Enumerating the list is what drives CSVReader.Read, so the reader's consistency check
        /// and parse errors happen inside this loop.
        /// </summary>
        public int Build(IEnumerable<CSVRowModel> list)
        {
            _chequesProcessed = 0;
            _currentId = "";
            _currentSum = 0;
            _currentDiscount = 0;
            _currentPosList = null;
            _currentRowModel = null;

            foreach (var rowModel in list)
            {
                // Only adjacent rows are grouped. If rows with the same id come back after a
                // different id, they form a second cheque, and ReportCheque then filters that
                // cheque as a repeat.
                if (_currentId != ChequeFilter.CalcIdForRow(rowModel))
                {
                    // We could change the Id, now we send all collected data as cheque, and start to collect new
                    if (_currentId != "")
                    {
                        ReportCheque();
                    }
                    _currentId = ChequeFilter.CalcIdForRow(rowModel);
                    _currentPosList = new List<ChequePositionsModel>();
                    _currentDiscount = 0;
                    _currentSum = 0;
                    // The first row of each group supplies the cheque-level fields used in
                    // ReportCheque.
                    _currentRowModel = rowModel;
                }
                // Amount is negated when Operation is not 1, while position Sum and Discount keep
                // their sign; the cheque total is negated separately in ReportCheque.
                var chp = new ChequePositionsModel(
                    rowModel.GoodName,
                    rowModel.Amount*(rowModel.Operation == 1 ? 1d : -1d),
                    rowModel.Sum,
                    rowModel.Discount,
                    rowModel.Category
                );
                chp.Seller = rowModel.Seller;
                chp.ExtId = rowModel.GoodId;
                // These totals are raw sums. For example, rows with Sum 10 and 5.5 under Operation
                // 2 report a cheque sum of -15.5, while each position keeps its positive Sum.
                _currentSum += rowModel.Sum;
                _currentDiscount += rowModel.Discount;
                Debug.Assert(_currentPosList != null, "currentPosList != null");
                _currentPosList.Add(chp);
            }
            // A list that yields no rows leaves _currentPosList null, so nothing is reported and
            // Build returns 0.
            if (_currentPosList != null && _currentPosList.Count > 0)
            {
                // we have collected the last cheque, may be it's the only one
                ReportCheque();
            }

            Plugin.Ctx.Log.Info(this, "Cheques processed: " + _chequesProcessed);
            return _chequesProcessed;
        }

        /// <summary>
        /// Uses _currentRowModel, the first row of the group, for the timestamp, the sign, the
        /// point of sale and the external id.
        /// </summary>
        private void ReportCheque()
        {
            if (!ChequeFilter.IsInLastIds(_currentId))
            {
            var cheque = new ChequeModel(
                null, // ext
                Math.Round(_currentSum * (_currentRowModel.Operation == 1 ? 1d : -1d), 2),
                ChequeFilter.GetTimeSeconds(_currentRowModel.ChequeDateTime),
                100,
                Math.Round(_currentDiscount, 2),
                "",
                1,
                _currentRowModel.ExtChequeId,
                _currentPosList,
                new List<ChequeAttributesModel>()
                );
                // Combines the trade point and the register number into the point-of-sale id.
                cheque.PosExtId = _currentRowModel.TradePoint + _currentRowModel.KassNo;
                cheque.SynthPosExtId = SynthPosExtIdBuilder.Get()
                    .SetShopId(_currentRowModel.TradePoint)
                    .SetCashId(_currentRowModel.KassNo)
                    .Build();

                _chequeListener(cheque);
                // The id is recorded only after the listener returns, so a listener that throws
                // leaves the cheque unrecorded and it can be sent again later.
                ChequeFilter.AddChequeId(_currentId);
            }
            // This counts even when the cheque was skipped as a duplicate, so a file of repeats
            // still gives a positive result.
            _chequesProcessed++;
        }
    }
}
