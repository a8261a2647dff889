using clipr;
using GM.Config.Descriptors;


namespace GM.Config
{
    /// <summary>
    /// Parse root; its single verb "descriptor" carries every action as a sub-verb.
    /// </summary>
    public class Args
    {
        private DescrArgs a;

        [Verb("descriptor")]
        public DescrArgs Da
        {
            get { return a; }
            set { a = value; }
        }
    }
}
