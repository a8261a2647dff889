using clipr;

namespace GM.Config.Descriptors
{
    /// <summary>
    /// Groups "list available" (plugin types with their short ids) and "list instances" (stored
    /// descriptors).
    /// </summary>
    public class DescrListArgs
    {
        private DescrListAvailable j;

        [Verb("available", "List available descriptors' types")]
        public DescrListAvailable Available
        {
            get { return j; }
            set { j = value; }
        }


        private DescrListInstances k;

        [Verb("instances", "List existent deacriptor instnaces")]
        public DescrListInstances Instances
        {
            get { return k; }
            set { k = value; }
        }
    }
}
