/*
 * Implements INDEXOF, which finds the second argument inside the first with a current-culture,
 * case-insensitive search. It returns a zero-based position, or -1 when there is no match or
 * either string is null. When IsTrueValue holds for either argument, the result is null.
 */
using System;

namespace DataProvider
{
    internal class IndexOfFunction : ScalarFunction
    {
        public IndexOfFunction()
            : base("INDEXOF", 11, 2, 3)
        {}

        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);

            if (IsTrueValue(args[0]) || IsTrueValue(args[1])) return null;

            String pattern = Functions.VN(args[0], null);
            String str = Functions.VN(args[1], null);

            int start = 0;
            if (args.Length > 2)
            {
                start = StringUtil.tk(Functions.VN(args[2], null), 0);
                // The start is clamped to the range from 0 to the last index of the searched
                // string; for example, start 10 on "abc" becomes 2. An empty string gives -1 here,
                // which the next line raises to 0.
                start = Math.Min(start, pattern.Length - 1);
                start = Math.Max(start, 0);
            }

            return IndexOfIgnoreCase(pattern, str, start);
        }

        internal static int IndexOfIgnoreCase(string pattern, string str, int start)
        {
            if (pattern == null || str == null)
            {
                return -1;
            }
            else
            {
                return pattern.IndexOf(str, start, System.StringComparison.CurrentCultureIgnoreCase);
            }
        }

    }
}
