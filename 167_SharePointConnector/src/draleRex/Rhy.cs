/*
 * Passes the name STDEVP to RhS, so RhS's Lc rule applies.
 */
namespace draleRex
{
    internal sealed class Rhy : RhS
    {
        public Rhy()
            : base(RhE.J)
        {
        }
    }
}
