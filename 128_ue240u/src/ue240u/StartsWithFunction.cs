/*
 * Returns the int 1 when the first string begins with the second, and 0 otherwise.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class StartsWithFunction : Clr
    {
        // STARTSWITH(input_string, test_string)
        public StartsWithFunction() : base("STARTSWITH", 11, 2, 2)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]) || X(b[1]))
            {
                // When X holds for either argument the result is 0, not null.
                value = 0;
            }
            else
            {
                string text = Clr.K.SM(b[0], "");
                string text2 = Clr.K.SM(b[1], "");
                // The test ignores case under the current culture, so "Apple" starts with "ap".
                value = text.StartsWith(text2, StringComparison.CurrentCultureIgnoreCase) ? 1 : 0;
            }

            return value;
        }
    }
}
