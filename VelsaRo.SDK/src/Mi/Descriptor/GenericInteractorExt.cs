/*
 * Interactor section of a descriptor. The network id defaults to "0" and is passed to
 * SynthPosExtIdBuilder.SetNetworkId. The file watcher section stays null unless set, and
 * BaseFileInteractor throws when it is null.
 */
namespace VelsaRo.SDK.Mi.Descriptor
{
    public class GenericInteractorExt
    {
        private string _networkId;

        private FileInteractorExt _fileInteractor;

        public GenericInteractorExt()
        {
            NetworkId = "0";
        }

        public GenericInteractorExt(string networkId)
        {
            NetworkId = networkId;
        }

        public string NetworkId
        {
            get { return _networkId; }
            set { _networkId = value; }
        }

        public FileInteractorExt FileInteractor
        {
            get { return _fileInteractor; }
            set { _fileInteractor = value; }
        }
    }
}
