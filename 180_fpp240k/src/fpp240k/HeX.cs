/*
 * Hev request of kind Hey.Lr with sync on, options 0 and the label "meta".
 */
namespace fpp240k
{
    internal sealed class HeX : Hev
    {
        public HeX(bool active, string sql, NBq connection, NAL context)
            : base(Hey.Lr, active, true, sql, connection, context, 0, "meta")
        {
        }
    }
}
