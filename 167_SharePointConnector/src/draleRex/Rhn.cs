/*
 * Passes the name STDEV to RhS, so RhS's Lc rule applies.
 */
namespace draleRex
{
    internal sealed class Rhn : RhS
    {
        public Rhn()
            : base(RhE.b)
        {
        }
    }
}
