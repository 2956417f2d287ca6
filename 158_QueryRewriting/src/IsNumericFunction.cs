/*
 * Implements ISNUMERIC with a character scan. The text from ValueConverter.pn may start with one
 * "-" and may hold at most one "."; every other character must satisfy char.IsDigit, and the
 * result is 1 or 0.
 */
namespace QueryRewriting
{
    using System;

    /// <summary>Expression ISNUMERIC implementation.</summary>
    internal class IsNumericFunction : ScalarFunctionBase
    {
        public IsNumericFunction()
            : base("ISNUMERIC", 11, 1, 1)
        {
        }

        public override object Invoke(EvaluationContext ctx, object[] args)
        {
            this.ValidateArgumentCount(args);

            string value = ValueConverter.pn(args[0], null);

            bool flag;

            // Null or empty text gives 0. Leading zeros are allowed, so "0" and "0.5" give 1.
            if (value == null || value.Length == 0)
            {
                return 0;
            }

            flag = false;
            // Only a leading minus is skipped, so "+5" or "1-2" returns 0 at the sign.
            int k = value.StartsWith("-") ? 1 : 0;

            while (k < value.Length)
            {
                if (value[k] == '.')
                {
                    // flag records that a dot was already seen, so "1.2.3" returns 0 at the second
                    // dot while "-12.5" returns 1.
                    if (flag)
                    {
                        return 0;
                    }

                    flag = true;
                }
                else if (!char.IsDigit(value[k]))
                {
                    return 0;
                }

                k++;
            }

            return 1;
        }
    }
}
