/*
 * Program prints the message of these exceptions, when they come out of a verb's handler, instead
 * of letting them crash the run. JsonPatcherException marks patching errors.
 */
using System;

namespace GM.Config
{
    public class GmConfigException : Exception
    {
        public GmConfigException(string s) : base (s) {}
    }

    public class JsonPatcherException : GmConfigException
    {
        public JsonPatcherException(string s) : base (s) {}
    }
}
