/*
 * Turns rows from the cheque view into ChequeModel objects and hands finished cheques to the
 * host's ChequeCaptured event. CheuqeSource streams rows into OnRowRead, which starts a new cheque
 * whenever the NKass+NCHEK key changes and otherwise adds a position. A cheque is reported only
 * when the next key appears, or when ReportChequeIfExist flushes it at the end of a run. Fetch and
 * Revise each install their own _chequeAction, so the same row parsing serves two purposes:
 * incremental capture, which advances the stored start time and records ids, and day revision,
 * which only re-sends cheques missing from a revise file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using VelsaRo.SDK;
using VelsaRo.SDK.Cheque;

namespace VelsaRo.Plugin.DrugStoreSQLInteractor
{
    class ChequeBuilder
    {
        /// <summary>
        /// Unix time in whole seconds, rounded to the nearest second; for example, 00:00:01.6 UTC
        /// on the epoch day gives 2. ToUniversalTime treats a DateTime of unspecified kind as
        /// local.
        /// </summary>
        public static long GetTimeSeconds(DateTime dt)
        {
            return (long)Math.Round((dt.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
        }

        private readonly CheuqeSource _source;
        private readonly StartDateTimeStore _dateTimeStore;
        private readonly ReviseDataStore _reviseDataStore;
        private readonly LastIdsFilter _lastIdsFilter;

        /// <summary>
        /// Per-run state, reset at the start of Fetch and Revise; once _stopParse is set, OnRowRead
        /// ignores every later row of the run.
        /// </summary>
        private int _chequesProcessed;
        private bool _stopParse;

        /// <summary>
        /// These hold the cheque being assembled, the DT of its head row and its NKass+NCHEK key.
        /// _currentKassCheque is cleared after each run so that the first row of the next run
        /// always starts a new cheque.
        /// </summary>
        private ChequeModel _currentCheque;
        private SqlDateTime? _insertDateTime;
        private string _currentKassCheque = "";

        /// <summary>
        /// ReportChequeIfExist calls this once for each completed cheque; Fetch or Revise sets it
        /// before any rows are read.
        /// </summary>
        private Action _chequeAction;

        public ChequeBuilder(CheuqeSource source, StartDateTimeStore dateTimeStore, 
            ReviseDataStore reviseDataStore, LastIdsFilter lastIdsFilter)
        {
            _source = source;
            _dateTimeStore = dateTimeStore;
            _reviseDataStore = reviseDataStore;
            _lastIdsFilter = lastIdsFilter;
        }

        public void Fetch()
        {
            _chequesProcessed = 0;
            _stopParse = false;

            _chequeAction = () =>
            {
                // If the position totals do not add up to the cheque amount, the run halts: later
                // rows are skipped and the start time stays at the last good cheque, so the next
                // poll reads from there again.
                if (!IsSumsMatch())
                {
                    DrugStroeSQLPlugin.Ctx.Log.Warn(this, "Cheque " + _currentCheque.ExtId + " is incpmpleet, stop parsing");
                    _stopParse = true;
                    _currentCheque = null;
                }
                else if (_lastIdsFilter.ContainsInLastIds(_reviseDataStore.CalcChequeId(_currentCheque)))
                {
                    // The cheque was already reported in an earlier poll. The >= query re-reads
                    // rows at the stored start time, and this branch drops them.
                    _currentCheque = null;
                }
                else
                {
                    DrugStroeSQLPlugin.Ctx.Events.ChequeCaptured(_currentCheque);
                    _chequesProcessed++;
                    if (!_insertDateTime.HasValue) DrugStroeSQLPlugin.Ctx.Log.Warn(this, "insertTime is null!!");
                    // Rows arrive ordered by dt, so storing this cheque's DT after each capture
                    // makes the next query start at the newest captured cheque.
                    _dateTimeStore.StartDateTime = _insertDateTime ?? new SqlDateTime(DateTime.Now); // время последней проверки чеков
                    _dateTimeStore.Store();
                    // The id goes both to today's revise file, which is checked on a later day,
                    // and to the in-memory filter tested above.
                    _reviseDataStore.StoreIdFromCheque(_currentCheque);
                    _lastIdsFilter.StoreInLastIds(_reviseDataStore.CalcChequeId(_currentCheque));
                }

            };

            // Blocks until every row has been passed to OnRowRead.
            _source.GetHeadsToFetch(OnRowRead, _dateTimeStore.StartDateTime);

            // The last cheque is never followed by a key change, so it has to be flushed here.
            ReportChequeIfExist();

            _currentKassCheque = "";

            DrugStroeSQLPlugin.Ctx.Log.Info(this, "Cheques fetched: " + _chequesProcessed);
        }

        public void Revise(String file)
        {
            DrugStroeSQLPlugin.Ctx.Log.Info(this, "Revising file:" + file); // выводим в лог имя переданного в метод файла

            _chequesProcessed = 0;
            _stopParse = false;

            var fetchedIds = _reviseDataStore.GetIdsFromFile(file);

            _chequeAction = () =>
            {
                // Only cheques missing from the file's id list are sent again; nothing is stored
                // and the start time is left unchanged.
                if (!fetchedIds.Contains(_reviseDataStore.CalcChequeId(_currentCheque)))
                {
                    DrugStroeSQLPlugin.Ctx.Events.ChequeCaptured(_currentCheque);
                    _chequesProcessed++;
                }
            };

            // Reads every row whose dt falls on the date encoded in the file name.
            _source.GetHeadsToRevise(OnRowRead, _reviseDataStore.GetDateFromFile(file));

            ReportChequeIfExist();

            _currentKassCheque = "";

            DrugStroeSQLPlugin.Ctx.Log.Info(this, "Cheques revised: " + _chequesProcessed);
        }

        /// <summary>
        /// Each head row carries both the cheque fields and one position. Rows of one cheque must
        /// arrive next to each other, which the source's ORDER BY provides.
        /// </summary>
        private void OnRowRead(IDataRecord record)
        {
            if (_stopParse)
            {
                DrugStroeSQLPlugin.Ctx.Log.Warn(this, "stopParse - skip row");
                return;
            }

            var nCheck = ((string)record["NCHEK"]).Trim();
            // The cheque key is the till number NKass joined to the trimmed NCHEK.
            var nKassCheck = (record["NKass"] as string) + nCheck;

            if (!nKassCheck.Equals(_currentKassCheque))
            {
                // The previous cheque is flushed before _insertDateTime is replaced, so the action
                // sees the DT of the cheque it is reporting.
                ReportChequeIfExist();
                _insertDateTime = record["DT"] as DateTime?;

                // The last character of NCHEK is read as a digit and added to the timestamp; for
                // example, NCHEK "1234" with DT at second T gives Timestamp T+4. If the last
                // character is not a digit, int.Parse throws and the poll ends in the caller's
                // catch.
                var number = int.Parse(nCheck.Substring(nCheck.Length - 1));

                var amount = Math.Round(decimal.ToDouble((record["SUM_CHEK"] as decimal?) ?? 0), 2);

                _currentCheque = new ChequeModel(
                   null,
                   amount,
                   GetTimeSeconds((record["DT"] as DateTime?).GetValueOrDefault()) + number,
                   100,
                   0,
                   record["FIO"] as string,
                   1,
                   nCheck,
                   new List<ChequePositionsModel>(),
                   new List<ChequeAttributesModel>()
               );

                _currentCheque.PosExtId = record["NKass"] as string;
                _currentCheque.SynthPosExtId = SynthPosExtIdBuilder.Get().
                    SetCashId(record["NKass"] as string).
                    Build();

                _currentKassCheque = nKassCheck;
                // Re-enters with the key now equal, so this same row is also added as the cheque's
                // first position.
                OnRowRead(record);
            }
            else
            {
                var quantity = Math.Round(decimal.ToDouble((record["KOL"] as decimal?) ?? 0), 2);
                var positionPrice = Math.Round(decimal.ToDouble((record["SUMMU"] as decimal?) ?? 0), 2);
                var differenceSum = Math.Round(decimal.ToDouble((record["DIFF_SUM"] as decimal?) ?? 0), 2);
                // The position total is SUMMU plus DIFF_SUM, each rounded to cents, with missing
                // values counted as 0; for example, 12.30 and -0.30 give 12.00.
                var total = Math.Round(positionPrice + differenceSum, 2);
                var position = new ChequePositionsModel(
                   record["NP"] as string,
                   quantity,
                   total,
                   differenceSum,
                   string.Empty + record["pr_marg"]
                );
                _currentCheque.Positions.Add(position);
            }
        }

        private void ReportChequeIfExist()
        {
            if (_currentCheque != null)
            {
                _chequeAction();
                _currentCheque = null;
            }
        }

        /// <summary>
        /// Returns false when there is no cheque. Otherwise the position totals must sum to Amount
        /// within 0.001; for example, 10.50 + 4.25 matches 14.75.
        /// </summary>
        private bool IsSumsMatch()
        {
            return _currentCheque == null
                ? false
                : Math.Abs(_currentCheque.Positions.Aggregate(0d, (double s, ChequePositionsModel p) => s + p.Total)
                    - _currentCheque.Amount) < 0.001;
        }
    }
}
