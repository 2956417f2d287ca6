/*
 * Runs a script directly in the caller's own context instead of in a child context. ss stores
 * context.e() as parentOutput, passes this object to context.N, runs the script, and calls
 * context.ng afterwards. Mi forwards each row to parentOutput and gathers rows for the cache
 * statement the same way BDF does, except that the metadata copy comes from context.nn().
 */
namespace rno150c
{
    internal sealed class BDL : BDF
    {
        private Big parentOutput = null;

        public BDL(string path) : base(path)
        {
        }

        public override void ss(BDi context, bool shareState)
        {
            context.box.u.V(bpt.bob);
            BYF input = context.G("_input");
            input.fz(bpu);
            g = new BvD();
            try
            {
                parentOutput = context.e();
                context.N(this);
                bpt.V(context);
                if (g != null && g.p() > 0)
                {
                    bpt.bob.j().V(context, g);
                }
            }
            finally
            {
                // Because these calls sit in a finally block, ng and the box.u.V() call also run
                // when the script throws.
                context.ng();
                context.box.u.V();
            }
        }

        public override void Mi(BDi context, BYF row)
        {
            if (parentOutput != null)
            {
                parentOutput.Mi(context, row);
            }
            if (bpt.bob != null && bpt.bob.j() != null)
            {
                Bik cache = bpt.bob.j();
                if (!cache.I() && cache.blq)
                {
                    if (g.p() == 0)
                    {
                        g.Add(BYF.N(context.nn(), false));
                    }
                    g.Add(BYF.N(row, false));
                }
            }
        }
    }
}
