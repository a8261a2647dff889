/*
 * Parses the main script with Jint's parser and checks that it declares init, start, stop and run
 * as function declarations. Logging and returning false happen at the first name missing. A
 * function assigned to a variable is not counted. A syntax error throws from Parse and is caught
 * in Init.
 */
using System.Collections.Generic;
using System.Linq;
using VelsaRo.SDK.Mi.Context;
using Jint.Parser;

namespace Mi.JsInteractor
{
    public class JsProgramValidator
    {
        private readonly ILogger _logger;

        public JsProgramValidator(ILogger logger)
        {
            _logger = logger;
        }

        public bool Validate(string mainJsModule)
        {
            var parser = new JavaScriptParser();
            var program = parser.Parse(mainJsModule);
            foreach (var funcName in new List<string> { "init", "start", "stop", "run" })
            {
                if (program.FunctionDeclarations.All(x => x.Id.Name != funcName))
                {
                    _logger.Error(this, "Cannot find function: " + funcName);
                    return false;
                }
            }
            return true;
        }
    }
}
