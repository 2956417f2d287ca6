/*
 * Extends OGb with one extra command name in e, which DT accepts before deferring to the base. TA
 * ignores every pair, AG does nothing, Al gives 1 and vp gives true. CT rebuilds a copy through
 * the private four-argument constructor from values read back through inherited accessors.
 */
using frp240r;
#nullable enable

#region


#endregion

namespace frp240r
{
    internal class OGS : OGb
    {
        private OGS(string name, string path, int kind, string extra) : base(name, path, kind, extra)
        {
        }

        public OGS(string name) : base(name)
        {
        }

        protected internal override bool DT(string command)
        {
            // A match through cJ.DE against e wins outright; only otherwise does the base class's
            // own test run.
            bool matches = cJ.DE(command, e) || base.DT(command);
            return matches;
        }

        /// <summary>
        /// Returns false for any name/value pair and stores nothing.
        /// </summary>
        protected internal override bool TA(string name, string value)
        {
            bool result = false;
            return result;
        }

        protected internal override void AG()
        {
        }

        protected internal override int Al()
        {
            int count = 1;
            return count;
        }

        public override bool vp()
        {
            bool result = true;
            return result;
        }

        public override object CT()
        {
            object copy = new OGS(vA(), ve(), u(), j());
            return copy;
        }

        public static readonly string e = "DROP_OBJECT";
    }
}
