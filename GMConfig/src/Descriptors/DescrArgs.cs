/*
 * Holds the sub-verbs of the descriptor command, and clipr sets the property of the verb that was
 * given. Each verb class does its work in its own PostParse method, so this class only routes
 * parsing to them.
 */
using System;
using clipr;
using System.Collections.Generic;

namespace GM.Config.Descriptors
{
    public class DescrArgs
    {
        private DescrCreateArgs _create;
        private DescrDeleteArgs _delete;
        private DescrListArgs _list;
        private DescrUpdateArgs _update;
        private DescrGetArgs _get;
        private DescrSetArgs _set;

        [Verb("create", "Create the descriptor instance")]
        public DescrCreateArgs Create
        {
            get { return _create; }
            set { _create = value; }
        }

        [Verb("delete", "Delete the descriptor instance")]
        public DescrDeleteArgs Delete
        {
            get { return _delete; }
            set { _delete = value; }
        }

        [Verb("list", "List different descriptor objects")]
        public DescrListArgs List
        {
            get { return _list; }
            set { _list = value; }
        }


        [Verb("update", "Update the descriptor instance")]
        public DescrUpdateArgs Update
        {
            get { return _update; }
            set { _update = value; }
        }

        [Verb("get", "Get descriptor's content")]
        public DescrGetArgs Get
        {
            get { return _get; }
            set { _get = value; }
        }

        [Verb("set", "Replace the descriptor instance with the content of the file")]
        public DescrSetArgs Set
        {
            get { return _set; }
            set { _set = value; }
        }

        /// <summary>
        /// Runs after parsing. If no sub-verb was given, all six properties stay null, so only a
        /// hint is printed. Nothing is thrown, and Program sees a non-null Descriptor and prints
        /// nothing more.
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
