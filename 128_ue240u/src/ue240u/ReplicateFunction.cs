/*
 * Repeats a string a given number of times, so REPLICATE("ab", 3) gives "ababab".
 */
using ue240u;

namespace ue240u
{
    internal class ReplicateFunction : Clr
    {
        // REPLICATE(value, n)
        public ReplicateFunction() : base("REPLICATE", 16, 2, 2)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]))
            {
                // When X holds for the value, the result is an empty string, not null, and the
                // count is never read.
                value = "";
            }
            else
            {
                int num = 0;
                num = Clr.K.SJ(b[1], 0);
                // A count of zero or less gives null, not an empty string.
                if (num < 1)
                {
                    value = null;
                }
                else
                {
                    Ieu ieu = new Ieu();
                    string text = Clr.K.SM(b[0], null);
                    while (num > 0)
                    {
                        ieu.Gc(text);
                        num--;
                    }

                    value = ieu.ToString();
                }
            }

            return value;
        }
    }
}
