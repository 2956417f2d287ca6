/*
 * Rewrites CURDATE with no arguments as a CAST call whose arguments are a GETDATE call and the
 * keyword date. A call with arguments is passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUr : pUp
    {
        private String name = "CURDATE";

        public pUr() : base()
        {
            J = name;
        }

        public override XUK DE(XUm function)
        {
            XUd<XUK> args = ((XtL)function).t();
            bool matches = (args.V() == 0);
            XUK result;

            if (matches)
            {
                XUd<XUK> castArgs;
                XtL cast;
                castArgs = new XUd<XUK>(2);
                // GETDATE reuses the original empty argument list and, unlike the outer CAST, gets
                // no l() value.
                castArgs.Add(new XtL("GETDATE", args));
                castArgs.Add(new XrG(Xrj.Keyword, "date"));
                cast = new XtL("CAST", function.l(), castArgs);
                result = cast;
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
