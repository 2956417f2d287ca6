/*
 * Binary logical node that keeps the operator read from the jSC passed to its constructor, an
 * optional jvL parameter and a forced flag. tP first runs the base step, then combines the iY()
 * values of both operands through Wz. Wz maps LOGICAL_AND to Wnt.C and LOGICAL_OR to Wnt.B.
 */
#pragma warning disable 1591

using fn200a;
using System;

namespace fn200a
{
    /// <summary>Logical operator.</summary>
    internal class Wjm : Wja
    {
        private jvg      op;
        private Boolean  forced;
        private jvL      parameter;
        public Wjm(jSC a, Wnd c, jvL e, Boolean g) : base("LOGICAL", c, a)
        {
            op = a.Fb();
            parameter = e;
            forced = g;
        }

        /// <inheritdoc/>
        public override jvL bO()
        {
            jvL a = parameter;
            return a;
        }

        /// <inheritdoc/>
        public jvg f()
        {
            jvg a = op;
            return a;
        }
        
	    /// <inheritdoc/>
        public override void tP(WjS a)
        {
            base.tP(a);
            Wnh left = Q().iY();
            Wnh right = y().iY();
            // Nothing is set when both sides are null. When exactly one side is null, tc runs only
            // for the two cases tested below.
            if (!(left == null && right == null))
            {
                if (!(left == null || right == null))
                {
                    tc(Wz(left, right));
                }
                else
                {
                    Wnh known = left != null ? left : right;
                    // With one side missing, the known value is used only when it is Wnt.h under
                    // AND, or Wnt.i under OR.
                    if (f() == jvg.LOGICAL_AND && known.Equals(Wnt.h) || 
                        f() == jvg.LOGICAL_OR && known.Equals(Wnt.i))
                        tc(known);
                }
            }
        }
        
        /// <inheritdoc/>
        protected override Wnh Wz(Wnh b, Wnh c)
        {
            Wnh d;
            if (f() == jvg.LOGICAL_AND)
                d = Wnt.C(b, c);
            else if (f() == jvg.LOGICAL_OR)
                d = Wnt.B(b, c);
            else
            {
                // Any other operator is passed to Wjz.h with false and yields Wnt.n.
                Wjz.h(false, "Not expected logical operator " + op);
                d = Wnt.n;
            }

            return d;
        }
        
        protected override Wnh Hx(Wnh b, Wnh c)
        {
            // Hx gives exactly the Wz result for both operators.
            Wnh result = Wz(b, c);
            return result;
        }
        
        /// <inheritdoc/>
        public override Boolean @in()
        {
            // forced makes @in true even when the base returns false.
            Boolean result = base.@in() || forced;
            return result;
        }
        
        /// <inheritdoc/>
        public override Boolean iH()
        {
            Boolean result = true;
            return result;
        }
        
        /// <inheritdoc/>
        public override Boolean ig()
        {
            // Having a parameter is enough for ig to be true.
            Boolean result = parameter != null || base.ig();
            return result;
        }
        
        /// <inheritdoc/>
        public override String @is()
        {
            // Wja.Wl uses this as its descriptor name, so a null here gives an empty name there.
            String c = parameter == null ? null : parameter.J() == null ? null : parameter.J().Fc();
            return c;
        }
    }
}
