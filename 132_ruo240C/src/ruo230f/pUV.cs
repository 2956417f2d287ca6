/*
 * Rewrites NOW() with no arguments as the keyword CURRENT_TIMESTAMP, wrapped in an XUt that keeps
 * the call's l() value. A call with arguments is passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUV : pUp
    {
        private String name = "NOW";

        public pUV() : base()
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
                result = new XUt(function.l(), new XrG(Xrj.Keyword, "CURRENT_TIMESTAMP"));
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
