/*
 * Passes the name VARP to RhS, so RhS's Lc rule applies.
 */
namespace draleRex
{
    internal sealed class Rhx : RhS
    {
        public Rhx()
            : base(RhE.D)
        {
        }
    }
}
