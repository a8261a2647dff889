/*
 * Holds the two sub-verbs of descriptor list, and clipr fills the property of the one given. Each
 * sub-verb's class does its own printing after parsing, so this class only routes.
 */
using clipr;

namespace GM.Config.Descriptors
{
    public class DescrListArgs
    {
        private DescrListAvailable _available;

        [Verb("available", "List available descriptors' types")]
        public DescrListAvailable Available
        {
            get { return _available; }
            set { _available = value; }
        }


        private DescrListInstances _instances;

        [Verb("instances", "List existent deacriptor instnaces")]
        public DescrListInstances Instances
        {
            get { return _instances; }
            set { _instances = value; }
        }
    }
}
