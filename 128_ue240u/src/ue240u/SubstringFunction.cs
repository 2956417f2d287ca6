/*
 * Returns part of a string from a 1-based start, optionally limited by a length; the result is
 * null when X holds.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class SubstringFunction : Clr
    {
        // SUBSTRING(string_expression, start [, length])
        public SubstringFunction() : base("SUBSTRING", 16, 2, 3)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]))
            {
                value = null;
            }
            else
            {
                string text = Clr.K.SM(b[0], null);
                int num = -1;
                num = Clr.K.SJ(b[1], 0) - 1;
                // A start below 1 is clamped to index 0 without shortening the span, so
                // SUBSTRING("abc", 0, 2) ends at index 2.
                if (num < 0)
                {
                    num = 0;
                }

                // A start past the end of the text gives an empty string.
                if (num >= text.Length)
                {
                    value = "";
                }
                else
                {
                    // Without a length argument the span runs to the end of the text.
                    int num2 = text.Length - num;
                    if (b.Length > 2)
                    {
                        num2 = Clr.K.SJ(b[2], 0);
                    }

                    if (num2 < 0)
                    {
                        throw Nro.X("Function", Nro.e("You must specify a positive number for the length.", new object[0]), new object[0]);
                    }

                    value = Iex.O(text, num, Math.Min(text.Length, num + num2));
                }
            }

            return value;
        }
    }
}
