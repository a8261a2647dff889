/*
 * Arguments of descriptor set: an instance id and then a JSON file path, both positional and in
 * that order. After parsing they go to the controller's Set, which validates the file and replaces
 * the stored descriptor with its content.
 */
using clipr;

namespace GM.Config.Descriptors
{
    public class DescrSetArgs
    {
        private int _id;
        private string _fileName;

        [PositionalArgument(0, Description = "Instance Id to replace")]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [PositionalArgument(1, Description = ".json file with the descriptor")]
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        [PostParse]
        public void DoSet()
        {
            Program.DescrController.Set(Id, FileName);
        }
    }
}
