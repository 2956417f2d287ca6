/*
 * Rewrites TRUNCATE with one or two arguments as a three-argument ROUND whose last argument is 1.
 * Other argument counts are passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUa : pUp
    {
        private String name = "TRUNCATE";

        public pUa() : base()
        {
            J = name;
        }

        public override XUK DE(XUm function)
        {
            XUd<XUK> args = ((XtL)function).t();
            bool matches = (args.V() == 1 || args.V() == 2);
            XUK result;

            if (matches)
            {
                XUd<XUK> roundArgs;
                XtL round;
                roundArgs = new XUd<XUK>(args.V());
                roundArgs.Add(args.e(0));
                // A missing scale becomes the literal 0, so TRUNCATE(x) gives ROUND(x, 0, 1) and
                // TRUNCATE(x, 2) gives ROUND(x, 2, 1).
                matches = (args.V() == 1);
                if (matches)
                {
                    roundArgs.Add(new XrG(Xrj.Number, "0"));
                }
                else
                {
                    roundArgs.Add(args.e(1));
                }

                roundArgs.Add(new XrG(Xrj.Number, "1"));
                /**
             * { ROUND( <numeric_value>, <integer>, 1 ) }
             */
                round = new XtL("ROUND", function.l(), roundArgs);
                result = round;
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
