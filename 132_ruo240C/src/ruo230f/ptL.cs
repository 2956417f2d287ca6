/*
 * Rewrites a one-argument WEEK(d) as DATEPART(week, d), putting the keyword first and keeping the
 * call's l() value. Any other argument count is passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class ptL : pUp
    {
        private String name = "WEEK";

        public ptL() : base()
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
                partArgs.Add(new XrG(Xrj.Keyword, "week"));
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
