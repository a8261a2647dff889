namespace VelsaRo.Plugin.VIKIInteractor.Models {
	/// <summary>
	/// One record of the till log, already split into its fields; the concrete transactions read
	/// their fields by index.
	/// </summary>
	public class TransactionModel {
		public string[] SplitString {
			get;
			private set;
		}

		public TransactionModel(string[] splitString) {
			SplitString = splitString;
		}

		public TransactionModel(TransactionModel tm) {
			SplitString = tm.SplitString;
		}
	}
}
