/*
 * Passes the name VAR to RhS, so RhS's Lc rule applies.
 */
namespace draleRex
{
    internal sealed class Rho : RhS
    {
        public Rho()
            : base(RhE.E)
        {
        }
    }
}
