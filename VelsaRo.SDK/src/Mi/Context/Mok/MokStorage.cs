/*
 * Test storage whose data path defaults to the current working directory.
 */
namespace VelsaRo.SDK.Mi.Context.Mok
{
    public class MokStorage : IStorage
    {
        public string ExtensionDataPath { get; set; }

        public MokStorage()
        {
            ExtensionDataPath = ".";
        }
    }
}
