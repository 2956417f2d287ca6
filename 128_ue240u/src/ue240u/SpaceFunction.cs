/*
 * Returns a string of as many spaces as the integer argument, or null when X holds.
 */
using ue240u;

namespace ue240u
{
    internal class SpaceFunction : Clr
    {
        // SPACE(integer_expression)
        public SpaceFunction() : base("SPACE", 16, 1, 1)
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
                int num = 0;
                num = Clr.K.SJ(b[0], 0);
                string text = "";
                // A count of zero or less skips the loop and gives an empty string; SPACE(3) gives
                // three spaces.
                while (num > 0)
                {
                    text += " ";
                    num--;
                }

                value = text;
            }

            return value;
        }
    }
}
