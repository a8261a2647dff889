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
			Code		= SplitedString[7].Trim();
			Name		= SplitedString.Length > 13 ? SplitedString[17].Trim() : "";
			Barcode		= SplitedString.Length > 13 ? SplitedString[18].Trim() : "";
			// Invariant culture parses "2.5" as 2.5 even where the machine uses a decimal comma.
			Amount		= double.Parse(SplitedString[10], CultureInfo.InvariantCulture);
			RawSum		= double.Parse(SplitedString[11], CultureInfo.InvariantCulture);
			// Records of 13 fields or fewer carry no discounted sum, so it equals RawSum.
			CleanSum	= SplitedString.Length > 13 ? double.Parse(SplitedString[15], CultureInfo.InvariantCulture) : RawSum;
		}
	}
}
