/*
 * Passes the name COUNT_BIG to RhE together with id 12.
 */
namespace draleRex
{
    internal sealed class RhD : RhE
    {
        public RhD()
            : base(RhE.k, 12)
        {
        }
    }
}
