/*
 * Holds a cheque file's path and file name, both fixed at construction.
 */
using System.IO;


namespace VelsaRo.SDK.Interactor.Files
{
    public class BaseChequeFileInfo
    {
        public string Path { get; private set; }

        public string Name { get; private set; }

        public BaseChequeFileInfo(string filePath)
        {
            Path = filePath;
            // Fully qualified because the Path property hides System.IO.Path inside this class.
            Name = System.IO.Path.GetFileName(filePath);
        }
    }
}
