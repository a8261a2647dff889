using clipr;

namespace GM.Config.Descriptors
{
    /// <summary>
    /// Takes a stored instance id, as printed by "list instances", and deletes it.
    /// </summary>
    public class DescrDeleteArgs
    {
        private int i;

        [PositionalArgument(0, Description = "Instance Id to delete")]
        public int Id
        {
            get { return i; }
            set { i = value; }
        }

        [PostParse]
        public void DoDelete()
        {
            Program.DescrController.Delete(Id);
        }
    }
}
