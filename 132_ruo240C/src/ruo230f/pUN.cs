/*
 * Rewrites a two-argument REPEAT(s, n) as REPLICATE(s, n), keeping the same argument list and the
 * call's l() value. Any other argument count is passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUN : pUp
    {
        private String name = "REPEAT";

        public pUN() : base()
        {
            J = name;
        }

        public override XUK DE(XUm function)
        {
            XUd<XUK> args = ((XtL)function).t();
            bool matches = (args.V() == 2);
            XUK result;

            if (matches)
            {
                result = new XtL("REPLICATE", function.l(), args);
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
