/*
 * Hep request with no extra string and count 0, whose Qt answer comes from the context's rQ(), so
 * a null context makes Qt throw.
 */
namespace fpp240k
{
    internal class Hev : Hep
    {
        public Hev(Hey kind, bool active, bool sync, string sql, NBq connection, NAL context, int options, string label)
            : base(kind, active, sync, sql, connection, context, options, label, null, 0)
        {
        }

        public override bool Qt()
        {
            return E().rQ();
        }
    }
}
