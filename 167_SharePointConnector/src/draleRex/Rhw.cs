/*
 * Passes the name COUNT to RhE together with id 11.
 */
namespace draleRex
{
    internal sealed class Rhw : RhE
    {
        public Rhw()
            : base(RhE.P, 11)
        {
        }
    }
}
