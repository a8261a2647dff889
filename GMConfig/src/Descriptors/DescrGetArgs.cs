/*
 * Arguments of descriptor get: after parsing, the integer instance id goes to the controller,
 * which prints that instance's stored JSON.
 */
using clipr;


namespace GM.Config.Descriptors
{
    public class DescrGetArgs
    {
        private int _id;

        [PositionalArgument(0, Description = "Instance Id to get")]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [PostParse]
        public void DoGet()
        {
            Program.DescrController.Get(Id);
        }
    }
}
