// Stand-in for the clipr command-line parser (not served by the package registry): the attributes
// and enums the GMConfig argument classes use, and nothing more.
using System;

namespace clipr
{
    /// <summary>
    /// Marks a property whose type is parsed from the arguments after the verb's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class VerbAttribute : Attribute
    {
        public string Name { get; private set; }
        public string Description { get; private set; }

        public VerbAttribute(string name, string description = null)
        {
            Name = name;
            Description = description;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PositionalArgumentAttribute : Attribute
    {
        public int Index { get; private set; }
        public string Description { get; set; }

        public PositionalArgumentAttribute(int index)
        {
            Index = index;
        }
    }

    /// <summary>
    /// An option given as -s or --long, followed by its value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NamedArgumentAttribute : Attribute
    {
        public char ShortName { get; private set; }
        public string LongName { get; private set; }
        public string Description { get; set; }
        public NumArgsConstraint Constraint { get; set; }
        public ParseAction Action { get; set; }
        public object Const { get; set; }

        public NamedArgumentAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }
    }

    /// <summary>
    /// A method run once the object it belongs to is filled.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PostParseAttribute : Attribute
    {
    }

    public enum NumArgsConstraint
    {
        AtLeast
    }

    public enum ParseAction
    {
        /// <summary>
        /// Stores the value that follows the option.
        /// </summary>
        Store,
        /// <summary>
        /// Stores the attribute's Const; the option takes no value.
        /// </summary>
        StoreConst
    }

    public class ParseException : Exception
    {
        public ParseException(string message) : base(message) { }
    }
}

namespace clipr.Core
{
    /// <summary>
    /// Thrown after help was printed: the program has nothing more to do.
    /// </summary>
    public class ParserExit : Exception
    {
    }
}
