/*
 * Arguments of descriptor update: the instance id, a JSON path and the new value as positional
 * arguments, plus an optional value type and print flag. After parsing, all five go to the
 * controller's Update, where the value type selects how JsonPathPatcher converts the value text.
 */
using System;
using clipr;


namespace GM.Config.Descriptors
{
    public class DescrUpdateArgs
    {

        /// <summary>
        /// Defaults to str, so without -t the value is written as a JSON string. clipr replaces it
        /// only when the option is given.
        /// </summary>
        public DescrUpdateArgs()
        {
            ValueType = "str";
        }

        private int    _id;
        private string _jsonPath;
        private string _value;
        private string _valueType;
        private bool _printResult;

        [PositionalArgument(0, Description = "Instance Id to update")]
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [PositionalArgument(1, Description = "JsonPath to update")]
        public string JsonPath
        {
            get { return _jsonPath; }
            set { _jsonPath = value; }
        }

        [PositionalArgument(2, Description = "Value for the JsonPath")]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// The name must be one of the patcher's keys: str, int, float, bool or json. Any other
        /// name fails in Patch before the stored JSON is even parsed.
        /// </summary>
        [NamedArgument('t', "type", Constraint = NumArgsConstraint.AtLeast, Description = "Type of the value (int, float, str, json) str is default", Action = ParseAction.Store, Const = true)]
        public string ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }

        /// <summary>
        /// StoreConst sets PrintResult to true when -p or --print is present, and otherwise it
        /// stays false.
        /// </summary>
        [NamedArgument('p', "print", Constraint = NumArgsConstraint.AtLeast, Description = "Print the descriptor after the update", Action = ParseAction.StoreConst, Const = true)]
        public bool PrintResult
        {
            get { return _printResult; }
            set { _printResult = value; }
        }

        [PostParse]
        public void DoUpdate()
        {
            Program.DescrController.Update(Id, JsonPath, Value, ValueType, PrintResult);
        }
    }
}
