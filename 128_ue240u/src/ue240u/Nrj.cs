/*
 * Implements INDEXOF, returning the zero-based position of the second argument within the first,
 * or -1 when it is absent. The comparison ignores case under the current culture. An optional
 * third argument sets the start position, which is clamped into the string's range.
 */
using System;

namespace ue240u
{
    internal class Nrj : Clr
    {
        public Nrj()
            : base("INDEXOF", 11, 2, 3)
        {
        }


        public override object Sh(CNH context, object[] args)
        {
            n(args);
            if (X(args[0]) || X(args[1]))
            {
                return null;
            }

            string value = K.SM(args[0], null);
            string match = K.SM(args[1], null);
            int start = 0;
            if (args.Length > 2)
            {
                start = jj.lp(K.SM(args[2], null), 0);

                // bound to valid range
                start = Math.Min(start, value.Length - 1);
                // Min runs first, so a start of 10 on "abc" becomes 2; for an empty value Min
                // gives -1 and Max lifts it back to 0.
                start = Math.Max(start, 0);
            }

            Object resultValue = I(value, match, start);
            return resultValue;
        }

        internal static int I(string a, string b, int c)
        {
            int result;
            if (a == null || b == null)
            {
                result = -1;
                return result;
            }
            // The search starts at index c, so a match that begins before the start position is
            // not found.
            result = a.IndexOf(b, c, StringComparison.CurrentCultureIgnoreCase);
            return result;
        }

    }
}
