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
			Code		= SplitedString[7].Trim();
			Name		= SplitedString.Length > 13 ? SplitedString[17].Trim() : "";
			Barcode		= SplitedString.Length > 13 ? SplitedString[18].Trim() : "";
			// Parsing with invariant culture expects a dot as decimal separator; malformed text
			// throws.
			Amount		= double.Parse(SplitedString[10], CultureInfo.InvariantCulture);
			RawSum		= double.Parse(SplitedString[11], CultureInfo.InvariantCulture);
			// Short records of 13 fields or fewer fall back to the undiscounted sum and empty name
			// and barcode.
			CleanSum	= SplitedString.Length > 13 ? double.Parse(SplitedString[15], CultureInfo.InvariantCulture) : RawSum;
		}
	}
}
