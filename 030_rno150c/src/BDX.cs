/*
 * Builds and runs the last block. The constructor first calls BDC.w on node.G() so that its
 * statement exists, and then requires that statement to be a Biw or BuY. This is the case for
 * call, for push with an op attribute, and for enum. The node may not have attributes. At run
 * time, fE runs the child statements in order and skips children that have no statement.
 */
namespace rno150c
{
    internal sealed class BDX : BiF
    {
        private BCu node;

        public BDX(BCu o)
        {
            node = o;
            BDC.w(node.G());
            if (!(node.G().u is Biw || node.G().u is BuY))
            {
                throw new BYv("rsb:last", "rsb:last can only be within rsb:call or rsb:enum.", node);
            }
            if (!(o.s == null || o.s.p() == 0))
            {
                throw new BYv("rsb:last", "rsb:last should not have any attributes.", node);
            }
        }

        public void fE(BDi context)
        {
            context.F();
            context.ms(node.W);
            BvD children = node.A();
            Bvo iterator = children.V();
            while (iterator.fP())
            {
                BCu child = (BCu)iterator.fT();
                BiF statement = (BiF)child.u;
                if (statement != null)
                {
                    statement.fE(context);
                }
            }
        }
    }
}
