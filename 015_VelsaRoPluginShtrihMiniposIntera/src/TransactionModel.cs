namespace VelsaRo.Plugin.ShtrihMiniposInteractor.Models {
    /// <summary>
    /// One record of the till log, already split into its fields; the concrete transactions read
    /// their fields by index.
    /// </summary>
    public class TransactionModel
    {
        public string[] SplitedString { get; private set; }

        public TransactionModel(string[] splitedString)
        {
            SplitedString = splitedString;
        }

        public TransactionModel(TransactionModel tm)
        {
            SplitedString = tm.SplitedString;
        }
    }
}
