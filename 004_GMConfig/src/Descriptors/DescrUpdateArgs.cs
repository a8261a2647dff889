using System;
using clipr;


namespace GM.Config.Descriptors
{
    public class DescrUpdateArgs
    {

        /// <summary>
        /// Defaults to "str", so the value is stored as a JSON string unless -t names another type.
        /// </summary>
        public DescrUpdateArgs()
        {
            ValueType = "str";
        }

        private int    l;
        private string m;
        private string n;
        private string o;
        private bool p;

        [PositionalArgument(0, Description = "Instance Id to update")]
        public int Id
        {
            get { return l; }
            set { l = value; }
        }

        [PositionalArgument(1, Description = "JsonPath to update")]
        public string JsonPath
        {
            get { return m; }
            set { m = value; }
        }

        [PositionalArgument(2, Description = "Value for the JsonPath")]
        public string Value
        {
            get { return n; }
            set { n = value; }
        }

        /// <summary>
        /// Must be a key known to JsonPathPatcher (str, int, float, bool, json). Any other value is
        /// rejected before the descriptor is changed.
        /// </summary>
        [NamedArgument('t', "type", Constraint = NumArgsConstraint.AtLeast, Description = "Type of the value (int, float, str, json) str is default", Action = ParseAction.Store, Const = true)]
        public string ValueType
        {
            get { return o; }
            set { o = value; }
        }

        [NamedArgument('p', "print", Constraint = NumArgsConstraint.AtLeast, Description = "Print the descriptor after the update", Action = ParseAction.StoreConst, Const = true)]
        public bool PrintResult
        {
            get { return p; }
            set { p = value; }
        }

        [PostParse]
        public void DoUpdate()
        {
            Program.DescrController.Update(Id, JsonPath, Value, ValueType, PrintResult);
        }
    }
}
