/*
 * Request that keeps an eHH parameter set and a parent HeH, and QG returns that parent instead of
 * the base null.
 */
namespace fpp240k
{
    internal sealed class HeM : Hep
    {
        private eHH parameters;

        private HeH parent;

        /// <summary>
        /// The count passed to Hep is 0 when vG.nv accepts extra, and connection.Sv() otherwise.
        /// </summary>
        public HeM(Hey kind, bool active, bool sync, string sql, NBq connection, NAL context, eHH parameters, int options, HeH parent, string label, string extra)
            : base(kind, active, sync, sql, connection, context, options, label, extra, vG.nv(extra) ? 0 : connection.Sv())
        {
            this.parameters = parameters;
            this.parent = parent;
        }

        public eHH B()
        {
            return parameters;
        }

        public override NGu QG()
        {
            return parent;
        }
    }
}
