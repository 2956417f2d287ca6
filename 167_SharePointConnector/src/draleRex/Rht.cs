/*
 * Passes the name MIN to RhE with its default id -99.
 */
namespace draleRex
{
    internal sealed class Rht : RhE
    {
        public Rht()
            : base(RhE.A)
        {
        }
    }
}
