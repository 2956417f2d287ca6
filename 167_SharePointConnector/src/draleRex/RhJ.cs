/*
 * Filters an operator's rows down to distinct ones per group: for each group key it keeps a map of
 * the row keys already passed, and a row whose key is already there is replaced by NoRow. Rows
 * that are null or report sh() also become NoRow. IG clears the seen keys so the operator can run
 * again.
 */
using System;

namespace draleRex
{
    internal class RhJ : Rhh
    {
        private RhF<int, RhF<object, object>> seenRowsByGroup = new RhF<int, RhF<object, object>>();

        public RhJ(xP distArg, RQU qp)
            : base("DISTINCT", qp)
        {
            this.Ic(distArg);
        }

        public override void OE(RQP qs, RQP qp)
        {
            // An RJL input whose cU() matches "*" through RwD.o is rejected with a syntax error
            // before the input is stored.
            bool tt14 = qp != null && qp is RJL;
            if (tt14)
            {
                tt14 = RwD.o(((RJL)qp).cU(), "*");
                if (tt14)
                {
                    throw new System.Exception("Incorrect syntax near '*': " + sx());
                }
            }
            base.OE(qs, qp);
        }

        public override void IG(RQx qp)
        {
            base.IG(qp);
            foreach (RhF<object, object> map4 in seenRowsByGroup.Values)
            {
                map4.Clear();
            }
        }

        public override void IU(int midx)
        {
            bool tt11 = sR() != null;
            if (tt11)
            {
                sR().IU(midx);
            }
        }

        protected override RQi sE(RQi k)
        {
            RQD trg;
            RQi qq;
            if (k == null || k.sh())
            {
                qq = RhJ.NoRow;
            }
            else
            {
                // The group comes from sR() when sR().sQ() holds; otherwise all rows share
                // DefaultGroupRow, an RQa(0). With keys 5, 5, 7 in one group, the output is 5,
                // NoRow, 7.
                trg = sR() != null && sR().sQ() ? ((RQQ)sR()).nM() : RhJ.DefaultGroupRow;
                bool tt11 = seenRowsByGroup.ContainsKey(trg.nD());
                if (!tt11)
                {
                    seenRowsByGroup.d(trg.nD(), new RhF<object, object>());
                }
                RhF<object, object> map4 = seenRowsByGroup.u(trg.nD());
                tt11 = map4.ContainsKey(k.sU());
                if (tt11)
                {
                    qq = RhJ.NoRow;
                }
                else
                {
                    map4.d(k.sU(), RhJ.NoRow);
                    qq = k;
                }
            }
            return qq;
        }

        protected override RQi sa(RQi fa)
        {
            RQi qq = fa;
            return qq;
        }

        protected override zt nI()
        {
            // Column taken from the input's Ih(-1).
            zt qq = this.i().Ih(-1);
            return qq;
        }

        private static RQi NoRow = RQg.o;

        private static RQD DefaultGroupRow = new RQa(0);
    }
}
