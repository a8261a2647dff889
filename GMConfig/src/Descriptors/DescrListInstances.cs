/*
 * The list instances verb takes no arguments, and after parsing it prints all stored descriptor
 * instances.
 */
using clipr;

namespace GM.Config.Descriptors
{
    public class DescrListInstances
    {
        [PostParse]
        public void DoListInstances()
        {
            Program.DescrController.ListInstances();
        }
    }
}
