/*
 * Turns an already split transaction line into an add-position record, taking code, amount and raw
 * sum from fixed fields and, when the line is long enough, name, barcode and clean sum.
 */
using System.Globalization;

namespace VelsaRo.Plugin.VIKIInteractor.Models {
	public class TransactionAddPosition : TransactionModel {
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

		public TransactionAddPosition(TransactionModel tm) : base(tm) {
			Code		= SplitString[7].Trim();
			Name		= SplitString.Length > 13 ? SplitString[17].Trim() : "";
			Barcode		= SplitString.Length > 13 ? SplitString[18].Trim() : "";
			// Invariant culture makes a dot the decimal separator whatever the machine locale.
			Amount		= double.Parse(SplitString[10], CultureInfo.InvariantCulture);
			RawSum		= double.Parse(SplitString[11], CultureInfo.InvariantCulture);
			CleanSum	= SplitString.Length > 13 ? double.Parse(SplitString[15], CultureInfo.InvariantCulture) : RawSum;
		}
	}
}
