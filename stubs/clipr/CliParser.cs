// Stand-in for the clipr command-line parser (not served by the package registry): fills an
// argument object from its Verb, PositionalArgument and NamedArgument properties, then runs its
// PostParse methods.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace clipr
{
    public static class CliParser
    {
        public static T Parse<T>(string[] args)
        {
            return (T)Fill(typeof(T), args, 0, "");
        }

        private static object Fill(Type type, string[] args, int pos, string usage)
        {
            var obj = Activator.CreateInstance(type);
            var props = type.GetProperties();
            var verbs = props.Where(p => p.GetCustomAttribute<VerbAttribute>() != null).ToList();
            var positionals = props.Where(p => p.GetCustomAttribute<PositionalArgumentAttribute>() != null)
                .OrderBy(p => p.GetCustomAttribute<PositionalArgumentAttribute>().Index).ToList();
            var named = props.Where(p => p.GetCustomAttribute<NamedArgumentAttribute>() != null).ToList();
            var filled = 0;
            while (pos < args.Length)
            {
                var arg = args[pos];
                if (arg == "-h" || arg == "--help")
                {
                    PrintHelp(usage, verbs, positionals, named);
                    throw new Core.ParserExit();
                }
                if (verbs.Count > 0)
                {
                    var verb = verbs.FirstOrDefault(p => p.GetCustomAttribute<VerbAttribute>().Name == arg);
                    if (verb == null) throw new ParseException("Unknown verb: " + arg);
                    verb.SetValue(obj, Fill(verb.PropertyType, args, pos + 1, usage + " " + arg));
                    break;
                }
                if (arg.Length > 1 && arg[0] == '-' && !char.IsDigit(arg[1]))
                {
                    var option = named.FirstOrDefault(p => arg == "-" + p.GetCustomAttribute<NamedArgumentAttribute>().ShortName
                                                           || arg == "--" + p.GetCustomAttribute<NamedArgumentAttribute>().LongName);
                    if (option == null) throw new ParseException("Unknown option: " + arg);
                    if (option.GetCustomAttribute<NamedArgumentAttribute>().Action == ParseAction.StoreConst)
                    {
                        option.SetValue(obj, option.GetCustomAttribute<NamedArgumentAttribute>().Const);
                        pos++;
                        continue;
                    }
                    // In this stub every option that is not StoreConst takes exactly one value,
                    // and the attribute's Constraint is never read. clipr differs here:
                    // NumArgsConstraint.AtLeast lets an option take several values.
                    if (pos + 1 >= args.Length) throw new ParseException("Option " + arg + " needs a value");
                    option.SetValue(obj, Convert(option, args[pos + 1]));
                    pos += 2;
                    continue;
                }
                if (filled >= positionals.Count) throw new ParseException("Unexpected argument: " + arg);
                positionals[filled].SetValue(obj, Convert(positionals[filled], arg));
                filled++;
                pos++;
            }
            if (filled < positionals.Count) throw new ParseException("Missing argument: " + positionals[filled].Name);
            foreach (var method in type.GetMethods().Where(m => m.GetCustomAttribute<PostParseAttribute>() != null))
                method.Invoke(obj, null);
            return obj;
        }

        private static object Convert(PropertyInfo property, string value)
        {
            try
            {
                return System.Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                throw new ParseException("Bad value for " + property.Name + ": " + value);
            }
        }

        private static void PrintHelp(string usage, System.Collections.Generic.List<PropertyInfo> verbs,
            System.Collections.Generic.List<PropertyInfo> positionals, System.Collections.Generic.List<PropertyInfo> named)
        {
            Console.WriteLine("Usage:" + usage + (verbs.Count > 0 ? " <verb>" : "")
                              + string.Concat(positionals.Select(p => " <" + p.Name + ">"))
                              + string.Concat(named.Select(p => " [-" + p.GetCustomAttribute<NamedArgumentAttribute>().ShortName + " " + p.Name + "]")));
            foreach (var verb in verbs)
                Console.WriteLine("  " + verb.GetCustomAttribute<VerbAttribute>().Name + "\t" + verb.GetCustomAttribute<VerbAttribute>().Description);
            foreach (var p in positionals)
                Console.WriteLine("  " + p.Name + "\t" + p.GetCustomAttribute<PositionalArgumentAttribute>().Description);
            foreach (var p in named)
            {
                var a = p.GetCustomAttribute<NamedArgumentAttribute>();
                Console.WriteLine("  -" + a.ShortName + ", --" + a.LongName + "\t" + a.Description);
            }
        }
    }
}
