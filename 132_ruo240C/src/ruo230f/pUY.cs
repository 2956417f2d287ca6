/*
 * Rewrites a one-argument LENGTH(s) as LEN(s), keeping the same argument list and the call's l()
 * value. Any other argument count is passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUY : pUp
    {
        private String name = "LENGTH";

        public pUY() : base()
        {
            J = name;
        }

        public override XUK DE(XUm function)
        {
            XUd<XUK> args = ((XtL)function).t();
            bool matches = (args.V() == 1);
            XUK result;

            if (matches)
            {
                result = new XtL("LEN", function.l(), args);
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
