/*
 * Entry point: it sets the shared controller, then lets clipr parse the arguments, and parsing
 * also runs the chosen verb's PostParse method. Parse errors and GmConfigException messages from a
 * verb are printed as plain text.
 */
using System;
using clipr;
using System.Reflection;

namespace GM.Config
{
    public class Program
    {
        public static Descriptors.IDescrController DescrController;

        public static void Main(string[] args)
        {
            Console.WriteLine("WARNING!!! ALPHA version! For internal use only!");

            DescrController = new GM.Config.Descriptors.DescrController();

            try
            {
                Args parsedArgs = CliParser.Parse<Args>(args);

                if( parsedArgs.Descriptor == null )
                {
                    Console.WriteLine("Arguments required, --help for more");
                }
            }
            // Exception ocured from according method
            catch (TargetInvocationException te)
            {
                // clipr calls PostParse methods through reflection, so controller exceptions
                // arrive wrapped in TargetInvocationException. Only GmConfigException messages are
                // printed, and any other exception is rethrown.
                if (te.InnerException != null && te.InnerException is GmConfigException) Console.WriteLine(te.InnerException.Message);
                else throw;
            }
            catch (ParseException pe)
            {
                Console.WriteLine("Parse error: " + pe.Message);
            }
            catch (clipr.Core.ParserExit){}
        }
    }
}
