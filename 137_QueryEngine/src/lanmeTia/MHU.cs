/*
 * Overrides two MHM hooks to read integer values from a node whose t() result is a kHS clause.
 */
namespace lanmeTia
{
    internal class MHU : MHM
    {
        public MHU(MIk source, MYJ context, Mpt options) : base(source, context, options)
        {
        }

        protected override int cb(Map<MIk> node)
        {
            // The cast throws InvalidCastException if t() returns anything other than a kHS.
            kHS clause = (kHS)node.t();
            int offset = clause.B();
            return offset;
        }

        protected override int cJ(Map<MIk> node)
        {
            kHS clause = (kHS)node.t();
            int limit = clause.S();
            return limit;
        }
    }
}
