/*
 * Default export interface for extension type TE with descriptor type TD. It builds a descriptor
 * naming both types, and returns null from validation and migration, so every descriptor is
 * accepted as is.
 */
using VelsaRo.SDK.Mi.Descriptor;

namespace VelsaRo.SDK.Mi.PluginInterfaces
{
    public abstract class BaseExtensionExportInterfaceImpl<TD, TE> : IExtensionExportInterface
        where TD : BaseDescriptor, new()
        where TE : BaseExtension
    {
        public virtual BaseDescriptor GetDefaultDescriptor()
        {
            System.Type extensionType = typeof(TE);
            // GetType returns the runtime subclass, so the exported name is that subclass. Both
            // names take the "Namespace.Type, AssemblyName" form, without a version.
            System.Type exportInterfaceType = GetType();
            return new TD
            {
                ShortName = extensionType.Name,
                ExtensionTypeString = extensionType.FullName + ", " + extensionType.Assembly.GetName().Name,
                ExportInterfaceTypeString = exportInterfaceType.FullName + ", " + exportInterfaceType.Assembly.GetName().Name
            };
        }


        public virtual string ValidateJsonDescriptor(string jsonDescriptor)
        {
            return null;
        }

        public virtual string MigrateJsonDescriptorIfNeeded(string jsonDescriptor)
        {
            return null;
        }
    }
}
