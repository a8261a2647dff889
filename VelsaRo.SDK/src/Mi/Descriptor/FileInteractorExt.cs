/*
 * Settings for a folder-polling interactor, with both intervals in milliseconds. PollingInterval
 * sets the Poller timer period, and GuardInterval sets the minimum file age before a file is
 * listed. The parameterless constructor gives 2000 and 500 and turns deletion after processing on.
 */
namespace VelsaRo.SDK.Mi.Descriptor
{
    public class FileInteractorExt
    {
        private string _watchPath;

        private int _pollingInterval;

        private int _guardInterval;

        private bool _deleteOnFinish;

        public FileInteractorExt()
        {
            WatchPath = @"C:\file\watch\path\here";
            PollingInterval = 2000;
            GuardInterval = 500;
            // delete file after processing by default
            DeleteOnFinish = true;
        }

        /// <summary>
        /// This overload leaves DeleteOnFinish at false, so processed files are kept unless it is
        /// set.
        /// </summary>
        public FileInteractorExt(string watchPath, int pollingInterval, int guardInterval)
        {
            WatchPath = watchPath;
            PollingInterval = pollingInterval;
            GuardInterval = guardInterval;
        }

        public string WatchPath
        {
            get { return _watchPath; }
            set { _watchPath = value; }
        }

        public int PollingInterval
        {
            get { return _pollingInterval; }
            set { _pollingInterval = value; }
        }

        public int GuardInterval
        {
            get { return _guardInterval; }
            set { _guardInterval = value; }
        }

        public bool DeleteOnFinish
        {
            get { return _deleteOnFinish; }
            set { _deleteOnFinish = value; }
        }
    }
}
