/*
 * Holds process-wide static helpers that build string ids for cheques and rows and remember
 * recently sent cheque ids. Their queue lets the builder skip repeats across files, and it is
 * bounded by QueueSize.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using VelsaRo.Plugin.CommonCSVInteractor.Models;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.Plugin.CommonCSVInteractor
{
    public class ChequeFilter
    {
        public static int QueueSize { get; set; }

        private static readonly ConcurrentQueue<string> LastIdsQueue;

        static ChequeFilter()
        {
            LastIdsQueue = new ConcurrentQueue<string>();
            QueueSize = 1000;
        }

        public static long GetTimeSeconds(DateTime dt)
        {
            // The date is not converted between time zones; its clock value is counted in seconds
            // from 1970-01-01 as it stands.
            return (long) Math.Round((dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified)).TotalSeconds);
        }

        public static string CalcIdForCheque(ChequeModel cm)
        {
            return cm.Timestamp + cm.PosExtId + cm.ExtId;
        }

        public static string CalcIdForRow(CSVRowModel rm)
        {
            // For example, 1000 seconds, trade point 5, register 2 and cheque 77 give
            // "1000_5_2_77".
            return GetTimeSeconds(rm.ChequeDateTime) + "_" + rm.TradePoint + "_" + rm.KassNo + "_" + rm.ExtChequeId;
        }

        public static void AddChequeId(string id)
        {
            LastIdsQueue.Enqueue(id);
            // Removes at most one old id per add, so lowering QueueSize shrinks the queue only
            // gradually.
            if (LastIdsQueue.Count > QueueSize)
            {
                string ret;
                LastIdsQueue.TryDequeue(out ret);
            }
        }

        public static bool IsInLastIds(string id)
        {
            // This is a linear scan over up to QueueSize ids.
            return LastIdsQueue.Contains(id);
        }
    }
}
