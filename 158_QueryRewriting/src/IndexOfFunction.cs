/*
 * Implements INDEXOF. The text and the sought substring are converted with ValueConverter.pn, and
 * an optional zero-based start is read from the third argument. The search then runs through
 * FindIndex with the current culture, case-sensitive or not according to ctx.gb().
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression INDEXOF implementation.</summary>
    internal class IndexOfFunction : ScalarFunctionBase
    {
        public IndexOfFunction()
            : base("INDEXOF", 11, 2, 3)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            if (this.IsValidArgument(args[0]) || this.IsValidArgument(args[1]))
            {
                return null;
            }

            string value = ValueConverter.pn(args[0], null);

            string substring = ValueConverter.pn(args[1], null);

            int startPosition = 0;

            if (args.Length > 2)
            {
                startPosition = StringUtil.nJ(ValueConverter.pn(args[2], null), 0);

                // Negative starts are clamped to 0. A start past the last character returns -1
                // early, as for "abc" with start 5, and an empty text with a given start also
                // gives -1 because 0 > -1.
                startPosition = Math.Max(startPosition, 0);

                if (startPosition > value.Length - 1)
                {
                    return -1;
                }
            }

            return FindIndex(ctx.gb(), value, substring, startPosition);
        }

        internal static int FindIndex(bool caseSensitive, string value, string substring, int startIndex)
        {
            // A null text or substring yields -1 rather than reaching string.IndexOf.
            if (!(value != null && substring != null))
            {
                return -1;
            }

            if (caseSensitive)
            {
                return value.IndexOf(substring, startIndex, StringComparison.CurrentCulture);
            }

            return value.IndexOf(substring, startIndex, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
