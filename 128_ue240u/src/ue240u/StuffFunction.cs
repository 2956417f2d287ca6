/*
 * Removes a run of characters from a string and inserts another string at the same place, with a
 * 1-based start. The result is null when X holds for the first argument.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class StuffFunction : Clr
    {
        // STUFF(character_expression1, start, length, character_expression2)
        public StuffFunction() : base("STUFF", 16, 4, 4)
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
                string text2 = Clr.K.SM(b[3], null);
                int num;
                try
                {
                    num = Clr.K.SJ(b[1], 0) - 1;
                }
                catch (Exception)
                {
                    throw Nro.X("Function", Nro.e("You must specify an integer for the start position.", new object[0]), new object[0]);
                }

                int num2;
                try
                {
                    num2 = Clr.K.SJ(b[2], 0);
                }
                catch (Exception)
                {
                    throw Nro.X("Function", Nro.e("You must specify an integer for the length.", new object[0]), new object[0]);
                }

                // The start must fall from 1 to the text length and the length must not be
                // negative; otherwise the result is null rather than an error.
                if (num < 0 || num >= text.Length || num2 < 0)
                {
                    value = null;
                }
                else
                {
                    // For "abcdef" with start 2 and length 3, the split points are 1 and 4. A
                    // length running past the end clamps the second point to the text length.
                    value = Iex.O(text, 0, num) + text2 + Iex.X(text, Math.Min(text.Length, num + num2));
                }
            }

            return value;
        }
    }
}
