/*
 * Turns one integer code into a one-character string.
 */
using ue240u;

namespace ue240u
{
    internal class NCharFunction : Clr
    {
        // NCHAR(char_code)
        public NCharFunction() : base("NCHAR", 16, 1, 1)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]))
            {
                // Here the result is a one-character string holding '\0', not null.
                value = string.Concat('\0');
            }
            else
            {
                int num = Clr.K.SJ(b[0], -1);
                // Codes outside 0–65535 cannot fit in a UTF-16 char, so they give null; 65 gives
                // "A".
                if (num < 0 || num > 65535)
                {
                    value = null;
                }
                else
                {
                    value = string.Concat((char)num);
                }
            }

            return value;
        }
    }
}
