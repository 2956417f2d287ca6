/*
 * Rewrites a one-argument MINUTE(t) as DATEPART(minute, t), putting the keyword first and keeping
 * the call's l() value. Any other argument count is passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class ptK : pUp
    {
        private String name = "MINUTE";

        public ptK() : base()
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
                XUd<XUK> partArgs;
                XtL datePart;
                partArgs = new XUd<XUK>(2);
                partArgs.Add(new XrG(Xrj.Keyword, "minute"));
                partArgs.Add(args.e(0));
                datePart = new XtL("DATEPART", function.l(), partArgs);
                result = datePart;
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
