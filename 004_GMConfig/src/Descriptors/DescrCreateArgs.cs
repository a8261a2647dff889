using System;
using clipr;

namespace GM.Config.Descriptors
{
    /// <summary>
    /// Id is the short type hash printed by "list available", not a stored instance id.
    /// </summary>
    public class DescrCreateArgs
    {
        private string h;

        [PositionalArgument(0, Description = "Type id")]
        public string Id
        {
            get { return h; }
            set { h = value; }
        }
      
        [PostParse]
        public void DoCreate()
        {
            Program.DescrController.Create(Id);
        }
    }
}
