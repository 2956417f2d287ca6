/*
 * Passes the name MAX to RhE with its default id -99.
 */
namespace draleRex
{
    internal sealed class RhB : RhE
    {
        public RhB()
            : base(RhE.X)
        {
        }
    }
}
