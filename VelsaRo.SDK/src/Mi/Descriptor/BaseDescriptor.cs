/*
 * Plain settable record for one descriptor: its id, names, extension and interface type strings, a
 * conversion flag, a common-structures version and an attached interactor.
 */
using System.Runtime.CompilerServices;


namespace VelsaRo.SDK.Mi.Descriptor
{
    public class BaseDescriptor
    {
        public int Id { get; set; }

        public string ShortName { get; set; }

        public string Description { get; set; }

        // extension type
        public string ExtensionTypeString { get; set; }

        // interface type
        public string ExportInterfaceTypeString { get; set; }

        public bool LocalTsConvert { get; set; }

        public int CommonStructuresVer { get; set; }
    
        public BaseDescriptor() {
            // Default values
            LocalTsConvert = false;
            // Starts at version 1, not the int default of 0, until a caller sets it.
            CommonStructuresVer = 1;
        }

        public GenericInteractorExt Interactor { get; set; }
    }
}
