/*
 * The list available verb takes no arguments, and after parsing it prints each loaded plugin type.
 */
using clipr;

namespace GM.Config.Descriptors
{
    public class DescrListAvailable
    {
        [PostParse]
        public void DoListAvailable()
        {
            Program.DescrController.ListAvailable();
        }
    }
}
