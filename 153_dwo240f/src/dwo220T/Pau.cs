/*
 * Implements a binary AND/OR expression that can fold itself into a literal once its sides are
 * known. After the base PX runs, PX reads the literals of both sides. With two literals it
 * combines them through Rv; with one it keeps that literal only when the literal alone settles the
 * operator. Rv picks the combining routine by the stored operator, while the negation flag and the
 * function only affect the Bi, Bf and Bc queries.
 */
using System;

namespace dwo220T
{
    /** the implementation for logical operators
	*/
    class Pau : Pan, PWn, PWE
    {
        private gbM logicalOperator;

        private bool negated;

        private gbi function;
        /** Construct a binary logical operator expression (PWE)
	* @param op the string rep of the operator
	* @param lhs the left hand side expression
	* @param func the function of this expression
	* @param not whether to inverse this expression.
	*/
        public Pau(gHb op, PWn lhs, gbi func, bool not): base("LOGICAL", lhs, op)
        {
            this.logicalOperator = op.Eo();
            this.function = func;
            this.negated = not;
        }
        public override gbi hl()
        {
            gbi a = function;
            return a;
        }
        public gbM C()
        {
            gbM a = logicalOperator;
            return a;
        }
        public override void PX(Pat context)
        {
            base.PX(context);
            PWl litl = base.C().gl();
            PWl litr = this.Q().gl();
            PWl lit;
            // If neither side is known, nothing is set; if both are known, the folded value is
            // set.
            bool b0 = litl == null && litr == null;
            if (!b0)
            {
                b0 = litl == null || litr == null;
                if (!b0)
                {
                    this.PP(Rv(litl, litr));
                }
                else
                {
                    lit = litl != null ? litl : litr;
                    // With one known side, that literal becomes the result only for AND with Pax.r
                    // or OR with Pax.C; any other pairing leaves the expression unset.
                    b0 = 
                    (C() != gbM.AND || !lit.Equals(Pax.r)) && 
                    (C() != gbM.OR || !lit.Equals(Pax.C));
                    if (!b0)
                    {
                        this.PP(lit);
                    }
                }
            }
        }
        protected override PWl Rv(PWl litl, PWl litr)
        {
            PWl a0;
            bool b0 = !(C() == gbM.AND);
            if (!b0)
            {
                a0 = Pax.F(litl, litr);
            }
            else
            {
                b0 = !(C() == gbM.OR);
                if (!b0)
                {
                    a0 = Pax.t(litl, litr);
                }
                else
                {
                    // Any operator other than AND and OR is reported through Pov.D with false and
                    // yields Pax.s.
                    Pov.D(false, "Not expected logical operator " + logicalOperator);
                    a0 = Pax.s;
                }
            }
            return a0;
        }
        protected override PWl RX(PWl litl, PWl litr)
        {
            PWl a0 = Rv(litl, litr);
            return a0;
        }
        public override bool Bi()
        {
            bool b0 = base.Bi() || negated;
            return b0;
        }
        public override bool Bm()
        {
            bool b0 = true;
            return b0;
        }
        public override bool Bf()
        {
            bool b1 = function != null || base.Bf();
            return b1;
        }
        public override string Bc()
        {
            // Null when there is no function or its O() is null; otherwise the C() of
            // function.O().
            string b0 = function == null ? null :
            function.O() == null ? null :
            function.O().C();
            return b0;
        }
    }
}
