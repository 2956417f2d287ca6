/*
 * Implements ISNUMERIC by scanning the argument's text one character at a time. It returns 1 for
 * an optionally negative run of digits with at most one decimal point, and 0 otherwise.
 */
using System;

namespace ue240u
{
    internal class NrY : Clr
    {
        public NrY()
            : base("ISNUMERIC", 11, 1, 1)
        {
        }

        public override object Sh(CNH context, object[] args)
        {
            n(args);

            String value = K.SM(args[0], null);
            // Null or empty text gives 0. Leading zeros are allowed, so "0" and "0.5" give 1.
            if (value == null || value.Length == 0)
            {
                return 0;
            }

            bool decimalPointFound = false;
            // Only a single leading minus is skipped; a plus sign, spaces or exponent letters fail
            // the digit test. Because the loop finds nothing to reject, "-" alone and "." alone
            // both give 1.
            int position = value.StartsWith("-") ? 1 : 0;

            // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0 to 9, and a second
            // '.' returns 0 at once.
            while (position < value.Length)
            {
                if (value[position] == '.')
                {
                    if (!decimalPointFound)
                    {
                        decimalPointFound = true;
                    }
                    else
                    {
                        return (0);
                    }
                }
                else if (!char.IsDigit(value[position]))
                {
                    return (0);
                }
                position++;
            }

            return 1;
        }
    }
}
