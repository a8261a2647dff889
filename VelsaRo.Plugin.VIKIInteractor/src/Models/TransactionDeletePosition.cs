/*
 * Turns a split transaction line into a delete-position record, reading the same field indexes as
 * the add record: code 7, amount 10, raw sum 11, and name, barcode and clean sum only beyond 13
 * fields.
 */
using System.Globalization;

namespace VelsaRo.Plugin.VIKIInteractor.Models {
	public class TransactionDeletePosition : TransactionModel {
		public string Code {
			get;
			private set;
		}
		public string Name {
			get;
			private set;
		}
		public string Barcode {
			get;
			private set;
		}
		public double Amount {
			get;
			private set;
		}
		public double RawSum {
			get;
			private set;
		}
		public double CleanSum {
			get;
			private set;
		}
		public TransactionDeletePosition(TransactionModel tm) : base(tm) {
			Code		= SplitString[7].Trim();
			Name		= SplitString.Length > 13 ? SplitString[17].Trim() : "";
			Barcode		= SplitString.Length > 13 ? SplitString[18].Trim() : "";
			Amount		= double.Parse(SplitString[10], CultureInfo.InvariantCulture);
			RawSum		= double.Parse(SplitString[11], CultureInfo.InvariantCulture);
			// Short lines reuse the raw sum as the clean sum.
			CleanSum	= SplitString.Length > 13 ? double.Parse(SplitString[15], CultureInfo.InvariantCulture) : RawSum;
		}
	}
}
