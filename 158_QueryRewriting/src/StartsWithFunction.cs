/*
 * Tests whether the first string begins with the second and returns the int 1 or 0 rather than a
 * bool. When context.gb() returns true, the test uses case-sensitive current-culture comparison;
 * otherwise it ignores case. An empty prefix always gives 1.
 */
using System;
using QueryRewriting;
using EvdeFen.Sql;

namespace QueryRewriting
{
    internal class StartsWithFunction : ScalarFunctionBase
    {
        public StartsWithFunction() : base("STARTSWITH", 11, 2, 2)
        {
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            if(!AllArgumentsValid(args, true))
            {
                return null;
            }

            string text = ValueConverter.pn(args[0], "");
            string prefix = ValueConverter.pn(args[1], "");
            if(context.gb())
            {
                return text.StartsWith(prefix, StringComparison.CurrentCulture) ? 1 : 0;
            }
            return text.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase) ? 1 : 0;
        }
    }
}
