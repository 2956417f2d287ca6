/*
 * Rewrites a three-argument TIMESTAMPADD(interval, count, timestamp) as DATEADD(interval, count,
 * timestamp), keeping the call's l() value. Other argument counts are passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class ptG : ptw
    {
        private String name = "TIMESTAMPADD";

        public ptG() : base()
        {
            J = name;
        }

        public override XUK DE(XUm function)
        {
            XUd<XUK> args = ((XtL)function).t();
            bool matches = (args.V() == 3);
            XUK result;

            if (matches)
            {
                String interval;
                XUd<XUK> addArgs;
                XtL dateAdd;
                // The interval must be an XtY, or the cast throws. The inherited l turns it into
                // the keyword text that DATEADD receives.
                interval = l((XtY)args.e(0));
                addArgs = new XUd<XUK>(3);
                addArgs.Add(new XrG(Xrj.Keyword, interval));
                addArgs.Add(args.e(1));
                addArgs.Add(args.e(2));
                dateAdd = new XtL("DATEADD", function.l(), addArgs);
                result = dateAdd;
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
