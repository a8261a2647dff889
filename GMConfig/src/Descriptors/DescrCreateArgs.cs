/*
 * Arguments of descriptor create: once clipr has filled the positional type id, it is passed to
 * the controller's Create.
 */
using System;
using clipr;

namespace GM.Config.Descriptors
{
    public class DescrCreateArgs
    {
        private string _id;

        [PositionalArgument(0, Description = "Type id")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
      
        [PostParse]
        public void DoCreate()
        {
            Program.DescrController.Create(Id);
        }
    }
}
