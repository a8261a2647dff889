/*
 * Lists the descriptor operations that the argument classes call through Program.DescrController:
 * one per command-line verb, with list split into two.
 */
using VelsaRo.SDK.Mi.PluginInterfaces;
using VelsaRo.SDK.Mi.Descriptor;

namespace GM.Config.Descriptors
{
    public interface IDescrController
    {
        void Delete( int id );

        void Create( string id );

        void Update(int id, string jsonPath, string value, string valueType, bool print);

        void Get(int id);

        void Set(int id, string fileName);

        void ListAvailable();

        void ListInstances();

    }
}
