/*
 * Rewrites a two-argument EXTRACT(part, value) as DATEPART(part, value), turning the first
 * argument's text into a keyword. Other argument counts are passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUz : pUp
    {
        private String name = "EXTRACT";

        public pUz() : base()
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
                XUd<XUK> partArgs;
                XtL datePart;
                String part;
                partArgs = new XUd<XUK>(2);
                // The first argument must be an XrG, or the cast throws. Its text is copied
                // unchanged, so EXTRACT(YEAR, d) becomes DATEPART(YEAR, d).
                part = ((XrG)args.e(0)).C();
                partArgs.Add(new XrG(Xrj.Keyword, part));
                partArgs.Add(args.e(1));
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
