/*
 * Arguments of descriptor delete: after parsing, the integer instance id goes to the controller's
 * Delete, which removes that instance's stored data and record.
 */
using clipr;

namespace GM.Config.Descriptors
{
    public class DescrDeleteArgs
    {
        private int _id;

        [PositionalArgument(0, Description = "Instance Id to delete")]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [PostParse]
        public void DoDelete()
        {
            Program.DescrController.Delete(Id);
        }
    }
}
