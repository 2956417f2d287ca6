/*
 * Passes the name AVG, or a subclass's name, to RhE; its Lc keeps 7 from RhE's rule and turns
 * every other result into 8.
 */
namespace draleRex
{
    internal class RhS : RhE
    {
        public RhS()
            : base(RhE.h)
        {
        }

        protected RhS(string name)
            : base(name)
        {
        }

        public override int Lc(xP fxa, oS src)
        {
            int qw = base.Lc(fxa, src);
            if (qw != 7)
            {
                qw = 8;
            }
            return qw;
        }
    }
}
