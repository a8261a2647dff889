using System;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.Plugin.RunPosXMLInteractor
{
    public class ChequeCacheFilter
    {
        private readonly Action<ChequeModel> _filteredChequeAction;
        private readonly LastIdsFilter _filter;
        public ChequeCacheFilter(Action<ChequeModel> filteredChequeAction, LastIdsFilter filter)
        {
            _filteredChequeAction = filteredChequeAction;
            _filter = filter;
        }

        public void ChequeAction(ChequeModel cheque)
        {
            var id = CalcId(cheque);
            // Check then store: only the first cheque with a given id is passed on while it
            // remains within the recent-id window.
            if (!_filter.ContainsInLastIds(id))
            {
                _filter.StoreInLastIds(id);
                _filteredChequeAction(cheque);
            }
        }

        public string CalcId(ChequeModel cheque)
        {
            // Id is timestamp, amount and position count joined by "_", so distinct cheques sharing
            // all three are treated as duplicates.
            return cheque.Timestamp + "_" + cheque.Amount + "_" + cheque.Positions.Count;
        }

    }
}
