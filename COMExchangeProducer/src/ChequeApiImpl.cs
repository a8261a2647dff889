/*
 * Builds one cheque or one event at a time from a sequence of calls and, on close, hands it to
 * FileController to be written as a file. Open methods create CurrentCheque or CurrentEvent, add
 * methods append positions, attributes or parameters, and close methods finish the totals, number
 * the cheque and clear the current model so the next open starts fresh. Refunds reuse the cheque
 * path: RefundOpen sets _totalSign to -1 so that ChequeClose negates the amount. Text values are
 * passed through FixSpecialCharacters before they are stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using COMExchangeProducer.Models;

namespace COMExchangeProducer
{
    public class ChequeApiImpl : IChequeApi
    {
        /// <summary>
        /// Created in the constructor; its constructor throws a COMException when the suite data
        /// folder is missing, so this object cannot be built without that folder.
        /// </summary>
        private FileController _fileController;
        private ImChequeModel CurrentCheque { get; set; }
        private EventModel CurrentEvent { get; set; }
        /// <summary>
        /// Counts cheques closed by this instance only; it starts at 0, so the first cheque gets
        /// number "1", and since it is kept in memory a new instance starts counting again.
        /// </summary>
        private int ChequeNumber { get; set; }
        /// <summary>
        /// Set to "No error" by the constructor and overwritten by FileController when it cannot
        /// find the data folder; GetLastError returns it.
        /// </summary>
        public string LastError { get; set; }

        /// <summary>
        /// Multiplier applied to Amount in ChequeClose: 1 for purchases and plain cheques, -1 after
        /// RefundOpen.
        /// </summary>
        private int _totalSign = 1;

        public ChequeApiImpl()
        {
            LastError = "No error";
            _fileController = new FileController(this);
        }

        public void ChequeOpen(double amount, short currency, double discount,
                               string name, short payment)
        {
            // Reset here because RefundOpen sets -1 only after calling this method. Any cheque
            // already open is replaced without being written.
            _totalSign = 1;
            CurrentCheque = new ImChequeModel
            {
                Amount = amount,
                Currency = currency,
                Discount = discount,
                Cashier = FixSpecialCharacters(name),
                Payment = payment,
                Timestamp = FileController.GetTimeSeconds(),
                ExtId = ""
            };
            Logger.Log(this, "Cheque opened: " + CurrentCheque);
        }

        public void ChequeAddItem(string name, double count, double total,
                                  double discount, string category = "",
                                  string sellerName = "")
        {
            // Delegates with an empty ExtId; positions built by either overload get an empty
            // Barcode.
            ChequeAddItem(name, count, total, discount, category, sellerName, "");
        }

        public void ChequeAddItem(string name, double count, double total,
                                  double discount, string category,
                                  string sellerName, string extId)
        {
            // Without an open cheque the item is dropped with no error; the Purchase methods check
            // the state first and throw instead.
            if (CurrentCheque == null) return;
            var position = new ChequePositionsModel(FixSpecialCharacters(name), count, total, discount,
                FixSpecialCharacters(category), FixSpecialCharacters(sellerName))
            {
                ExtId = extId,
                Barcode = ""
            };
            Logger.Log(this, "Position added: " + position);
            CurrentCheque.AddPosition(position);
        }

        public void ChequeSetOwner(string name)
        {
            // The owner is stored in Token. The log line runs even when no cheque is open and
            // shows the name before character replacement.
            if (CurrentCheque != null) CurrentCheque.Token = FixSpecialCharacters(name);
            Logger.Log(this, "Owner set: " + name);
        }

        public ushort ChequeClose()
        {
            // Returns 1 when nothing is open and 0 after the model has been written.
            if (CurrentCheque == null) return 1;
            // An Amount or Discount within 0.01 of zero is treated as not given, and the cheque
            // derives it from its positions instead.
            if (Math.Abs(CurrentCheque.Amount) < 0.01) CurrentCheque.SumFromPositions();
            if (Math.Abs(CurrentCheque.Discount) < 0.01) CurrentCheque.DiscountFromPositions();
            // The sign is applied after that derivation. RefundOpen(-150) stores 150 at open, and
            // the amount becomes -150 here; a zero refund total is first filled from the positions
            // and then negated.
            CurrentCheque.Amount *= _totalSign;

            ChequeNumber++;
            CurrentCheque.Number = Convert.ToString(ChequeNumber);
            // Logged before rounding, so the log can show more decimal places than the written
            // file.
            Logger.Log(this, CurrentCheque.ToString());
            // Amounts, discounts, counts and totals are rounded to two decimals just before
            // writing, e.g. 12.3456 becomes 12.35.
            CurrentCheque.Amount = Math.Round(CurrentCheque.Amount, 2);
            CurrentCheque.Discount = Math.Round(CurrentCheque.Discount, 2);
            foreach (var position in CurrentCheque.Positions)
            {
                position.Count = Math.Round(position.Count, 2);
                position.Discount = Math.Round(position.Discount, 2);
                position.Total = Math.Round(position.Total, 2);
            }

            // If writing throws, CurrentCheque stays set, so ChequeClose can be called again;
            // ChequeNumber has already been incremented, so a second attempt takes the next
            // number.
            _fileController.WriteModel(CurrentCheque.ToNormalizedChequeModel());
            CurrentCheque = null;
            Logger.Log(this, "Cheque closed");
            return 0;
        }

        public void ChequeAddAttr(string name, string value)
        {
            if (CurrentCheque == null) return;
            var attribute = new ChequeAttributesModel(FixSpecialCharacters(name), FixSpecialCharacters(value));
            Logger.Log(this, "Attribute added: " + attribute);
            CurrentCheque.AddAttribute(attribute);
        }

        public string GetLastError()
        {
            return LastError;
        }

        public ushort Status()
        {
            return 0;
        }

        public void PurchaseOpen(double total = 0, string cashier = "")
        {
            // A purchase is an ordinary cheque opened with currency 100, no discount and payment
            // 1.
            ChequeOpen(total, 100, 0, FixSpecialCharacters(cashier), 1);
        }

        public void PurchaseAddItem(string name, double count, double total,
                                    string category = "", string seller = "", 
                                    string extId = "")
        {
            if (CurrentCheque == null)
            {
                // Purchase, RefundClose, SetCashier, SetDateTime and the Event methods report a
                // missing open model with this COMException, while the Cheque methods ignore it.
                throw new COMException("Wrong state", unchecked((int)0x80240711));
            }
            ChequeAddItem(FixSpecialCharacters(name), count, total, 0,
                FixSpecialCharacters(category), FixSpecialCharacters(seller),
                FixSpecialCharacters(extId));
        }

        public void PurchaseAddAttr(string name, string value)
        {
            if (CurrentCheque == null)
            {
                throw new COMException("Wrong state", unchecked((int)0x80240711));
            }
            ChequeAddAttr(FixSpecialCharacters(name), FixSpecialCharacters(value));
        }

        public void PurchaseClose(string extId = "")
        {
            if (CurrentCheque == null)
            {
                throw new COMException("Wrong state", unchecked((int)0x80240711));
            }
            // The external id is stored on the cheque before closing; ChequeClose's return code is
            // not passed on.
            CurrentCheque.ExtId = extId;
            ChequeClose();
        }

        public void RefundOpen(double total = 0, string extId = "")
        {
            // The stored amount stays non-negative until ChequeClose applies _totalSign.
            total = Math.Abs(total);
            ChequeOpen(total, 100, 0, "", 1);
            // Must come after ChequeOpen, which resets the sign to 1.
            _totalSign = -1;
            CurrentCheque.ExtId = extId;
        }

        public void RefundAddItem(string name, double count, double total,
                                  string category = "", string seller = "", 
                                  string extId = "")
        {
            // Refund positions get a negative count and a positive total, e.g. count 2 and total
            // -30 become count -2 and total 30. With no cheque open, ChequeAddItem drops the item
            // instead of raising an error.
            if (count > 0) count *= -1;
            total = Math.Abs(total);
            ChequeAddItem(FixSpecialCharacters(name), count, total, 0,
                FixSpecialCharacters(category), FixSpecialCharacters(seller),
                FixSpecialCharacters(extId));
        }

        public void RefundClose()
        {
            if (CurrentCheque == null)
            {
                throw new COMException("Wrong state", unchecked((int)0x80240711));
            }
            ChequeClose();
        }

        public void SetDateTime(string dateTimeString)
        {
            // Applies to every open model; when both a cheque and an event are open, both get the
            // same time.
            if (CurrentCheque == null && CurrentEvent == null)
            {
                throw new COMException("Wrong state", unchecked((int)0x80240711));
            }

            try
            {
                // Expects exactly 14 digits: year, month, day, hour, minute, second. The parsed
                // value has no time zone, and subtracting the UTC epoch ignores the kind, so the
                // wall-clock time is stored as if it were UTC, and LocalTs is set on the cheque.
                var dt = DateTime.ParseExact(dateTimeString, "yyyyMMddHHmmss",
                    CultureInfo.InvariantCulture);
                var diff = dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                if (CurrentCheque != null)
                {
                    CurrentCheque.Timestamp = (long) diff.TotalSeconds;
                    CurrentCheque.LocalTs = true;
                }
                if (CurrentEvent != null)
                {
                    CurrentEvent.Ts = (long) diff.TotalSeconds;
                }
                Logger.Log(this, "Time was set to " + diff.TotalSeconds);
            }
            catch (Exception)
            {
                // Any failure inside the try, including one from logging, is reported as an
                // invalid date format.
                throw new COMException("Invalid date format", unchecked((int)0x80048367));
            }
        }

        public void SetCashier(string name)
        {
            if (CurrentCheque == null)
            {
                throw new COMException("Wrong state", unchecked((int)0x80240711));
            }
            CurrentCheque.Cashier = FixSpecialCharacters(name);
        }

        public void EventOpen(string name)
        {
            // Opening an event replaces any event not yet closed, without writing it. The
            // timestamp is taken now and can be changed with SetDateTime.
            CurrentEvent = new EventModel(FixSpecialCharacters(name), FileController.GetTimeSeconds(),
                new List<EventParameterModel>());
        }

        public void EventAddParam(string name, string value)
        {
            if (CurrentEvent == null) throw new COMException("Wrong state", unchecked((int) 0x80240711));
            CurrentEvent.Params.Add(new EventParameterModel(FixSpecialCharacters(name), FixSpecialCharacters(value)));
        }

        public void EventClose()
        {
            if (CurrentEvent == null) throw new COMException("Wrong state", unchecked((int)0x80240711));
            // Events go through the same controller as cheques and are written to a file of their
            // own.
            _fileController.WriteModel(CurrentEvent);
            CurrentEvent = null;
        }

        public string FixSpecialCharacters(string input)
        {
            // Null and empty strings are returned unchanged, so callers may still store null.
            if (string.IsNullOrEmpty(input)) return input;
            var sb = new StringBuilder();
            for (var i = 0; i < input.Length; i++)
            {
                switch (input[i])
                {
                    case (char) 8211: // Short dash
                    case (char) 8212: // Long dash
                        sb.Append('-');
                    break;
					default:
						if ((input[i] >= 32) ||
							input[i] == '\t' ||
							input[i] == '\n' ||
							input[i] == '\r')
						{
							sb.Append(input[i]);
						}
					break;
                }
            }
            return sb.ToString();
        }
    }
}
