/*
 * Root of the command line: clipr fills Descriptor when the descriptor verb is given, and leaves
 * it null otherwise.
 */
using clipr;
using GM.Config.Descriptors;


namespace GM.Config
{
    public class Args
    {
        private DescrArgs _descriptor;

        [Verb("descriptor")]
        public DescrArgs Descriptor
        {
            get { return _descriptor; }
            set { _descriptor = value; }
        }
    }
}
