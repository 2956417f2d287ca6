/*
 * Takes the last characters of a string; the result is null when X holds for either argument.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class RightFunction : Clr
    {
        // RIGHT(character_expression, integer_expression)
        public RightFunction() : base("RIGHT", 16, 2, 2)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]) || X(b[1]))
            {
                value = null;
            }
            else
            {
                string text = Clr.K.SM(b[0], null);
                int num = -1;
                num = Clr.K.SJ(b[1], 0);
                if (num < 0)
                {
                    // A negative count raises an error instead of giving an empty result.
                    throw Nro.X("Function", Nro.e("You must provide a positive number for the characters to count.", new object[0]), new object[0]);
                }

                // The start index is clamped at 0, so "hello" with 3 starts at index 2 and with 9
                // starts at 0; the end is always the text length.
                value = Iex.O(text, Math.Max(0, text.Length - num), text.Length);
            }

            return value;
        }
    }
}
