/*
 * Passes the name MEDIAN to RhS, so RhS's Lc rule applies.
 */
namespace draleRex
{
    internal sealed class Rhg : RhS
    {
        public Rhg()
            : base(RhE.r)
        {
        }
    }
}
