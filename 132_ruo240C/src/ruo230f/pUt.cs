/*
 * Rewrites a two-argument MOD(a, b) as a Modulo operation on a and b, wrapped in an Xap. pu
 * decides which calls this rewrite applies to.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUt : Xhr
    {
        public override XUK pc(XUm function, Xho context)
        {
            XUd<XUK> args = ((XtL)function).t();
            bool matches = (args.V() == 2);
            XUK result;

            if (matches)
            {
                XaL operation;
                XUK wrapped;
                operation = new XaL(Xae.Modulo, args.e(0), args.e(1));
                // In a WHERE context the wrapper gets null instead of the call's l() value.
                wrapped = new Xap(
                    (context.m == Xia.Where) ? null : function.l(),
                    operation);
                result = wrapped;
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }

        /// <summary>
        /// Accepts only XtL calls whose C() matches "MOD" through qr.cj; any other node type is
        /// rejected.
        /// </summary>
        public override bool pu(XUm function, Xho context)
        {
            bool result;
            bool isFunction = (function is XtL);
            if (isFunction)
            {
                result = qr.cj(function.C(), this.name);
            }
            else
            {
                result = false;
            }

            return result;
        }

        /**
     * sqlserver uses modulo instead of mod
     */
        private String name = "MOD";

        public pUt() : base()
        {
        }
    }
}
