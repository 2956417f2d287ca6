/*
 * Picks one element out of a string split on a separator. Only the first character of the
 * separator is passed to jj.nv. The result is null when X holds for any argument.
 */
using ue240u;

namespace ue240u
{
    internal class SplitFunction : Clr
    {
        // SPLIT(string_expression, separator_token, element_number)
        public SplitFunction() : base("SPLIT", 16, 3, 3)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]) || X(b[1]) || X(b[2]))
            {
                value = null;
            }
            else
            {
                string text = Clr.K.SM(b[0], null);
                string text2 = Clr.K.SM(b[1], null);
                if (jj.Yd(text2))
                {
                    // When jj.Yd accepts the separator text, the result is null before any
                    // splitting.
                    value = null;
                }
                else
                {
                    int num = Clr.K.SJ(b[2], 1);
                    string[] array = jj.nv(text, text2[0]);
                    // Positive element numbers are 1-based and negative ones count from the end.
                    // With three parts, 1 picks index 0 and -1 picks index 2. An element number of
                    // 0 becomes -1 and gives null, like any index outside the array.
                    if (num >= 0)
                    {
                        num--;
                    }
                    else
                    {
                        num += array.Length;
                    }

                    if (num < 0 || num >= array.Length)
                    {
                        value = null;
                    }
                    else
                    {
                        value = array[num];
                    }
                }
            }

            return value;
        }
    }
}
