/*
 * Rewrites a four-argument INSERT(source, start, length, insertion) as a CONCAT of the text before
 * start, the insertion, and the text from start + length onward. Other argument counts are passed
 * to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class pUj : pUp
    {
        private String name = "INSERT";

        public pUj() : base()
        {
            J = name;
        }

        public override XUK DE(XUm function)
        {
            XUd<XUK> args = ((XtL)function).t();
            bool matches = (args.V() == 4);

            if (matches)
            {
                XUK source, start, length, insertion;
                XUd<XUK> headArgs;
                XtL head;
                XUd<XUK> tailArgs;
                XtL tail;
                XUd<XUK> concatArgs;
                XUK result;

                source = args.e(0);
                start = args.e(1);
                length = args.e(2);
                insertion = args.e(3);
                headArgs = new XUd<XUK>(3);
                headArgs.Add(source);
                headArgs.Add(new XrG(Xrj.Number, "1"));
                // For INSERT(s, 3, 2, 'XY') this builds CONCAT(SUBSTRING(s, 1, 3 - 1), 'XY',
                // SUBSTRING(s, 3 + 2)). The same source and start nodes appear in both SUBSTRING
                // calls, and only the outer CONCAT carries the call's l() value.
                headArgs.Add(new XaL(Xae.Minus, start, new XrG(Xrj.Number, "1")));
                head = new XtL("SUBSTRING", headArgs);
                tailArgs = new XUd<XUK>(2);
                tailArgs.Add(source);
                tailArgs.Add(new XaL(Xae.Plus, start, length));
                tail = new XtL("SUBSTRING", tailArgs);
                concatArgs = new XUd<XUK>(3);
                concatArgs.Add(head);
                concatArgs.Add(insertion);
                concatArgs.Add(tail);
                result = new XtL("CONCAT", function.l(), concatArgs);
                return result;
            }

            return base.DE(function);
        }
    }
}
