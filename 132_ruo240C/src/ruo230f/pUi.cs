/*
 * Rewrites a two-argument POSITION(a, b) as CHARINDEX(a, b), keeping the arguments in their
 * original order and the call's l() value. Any other argument count is passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUi : pUp
    {
        private String name = "POSITION";

        public pUi() : base()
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
                result = new XtL("CHARINDEX", function.l(), args);
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
