/*
 * Rewrites a one-argument MONTHNAME(d) as DATENAME(month, d), putting the keyword month first and
 * keeping the call's l() value. Any other argument count is passed to base.DE.
 */
#pragma warning disable 1591
using System;
using System.Runtime.CompilerServices;

namespace ruo230f
{
    internal sealed class ptB : pUp
    {
        private String name = "MONTHNAME";

        public ptB() : base()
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
                XUd<XUK> nameArgs;
                XtL dateName;
                nameArgs = new XUd<XUK>(2);
                nameArgs.Add(new XrG(Xrj.Keyword, "month"));
                nameArgs.Add(args.e(0));
                dateName = new XtL("DATENAME", function.l(), nameArgs);
                result = dateName;
            }
            else
            {
                result = base.DE(function);
            }

            return result;
        }
    }
}
