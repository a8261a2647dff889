using System;
using clipr;
using System.Collections.Generic;

namespace GM.Config.Descriptors
{
    /// <summary>
    /// Sub-verbs of "descriptor". Only the chosen sub-verb's property is set and the others stay
    /// null. That verb's PostParse handler performs the action.
    /// </summary>
    public class DescrArgs
    {
        private DescrCreateArgs b;
        private DescrDeleteArgs c;
        private DescrListArgs d;
        private DescrUpdateArgs e;
        private DescrGetArgs f;
        private DescrSetArgs g;

        [Verb("create", "Create the descriptor instance")]
        public DescrCreateArgs Create
        {
            get { return b; }
            set { b = value; }
        }

        [Verb("delete", "Delete the descriptor instance")]
        public DescrDeleteArgs Delete
        {
            get { return c; }
            set { c = value; }
        }

        [Verb("list", "List different descriptor objects")]
        public DescrListArgs List
        {
            get { return d; }
            set { d = value; }
        }


        [Verb("update", "Update the descriptor instance")]
        public DescrUpdateArgs Update
        {
            get { return e; }
            set { e = value; }
        }

        [Verb("get", "Get descriptor's content")]
        public DescrGetArgs Get
        {
            get { return f; }
            set { f = value; }
        }

        [Verb("set", "Replace the descriptor instance with the content of the file")]
        public DescrSetArgs Set
        {
            get { return g; }
            set { g = value; }
        }

        /// <summary>
        /// Runs after parsing. If no sub-verb was given, every property is null, so only a hint is
        /// printed and no action runs.
        /// </summary>
        [PostParse]
        public void CheckVerbs()
        {
            if (    Create == null
                 && Delete == null
                 && List   == null
                 && Update == null
                 && Get    == null
                 && Set    == null )
            {
                Console.WriteLine("Action required, please --help for help");
            }
        }
    }
}
