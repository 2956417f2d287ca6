/*
 * Compares two strings through jj.RG. It passes the flag that jj.ls reads from the optional third
 * argument, or false when there is no third argument. When X holds for the first argument only,
 * the result is 1; for the second only, -1; for both, 0.
 */
using ue240u;

namespace ue240u
{
    internal class StringCompareFunction : Clr
    {
        // STRING_COMPARE(string_expression_one, string_expression_two [,case_sensitive])
        public StringCompareFunction() : base("STRING_COMPARE", 11, 2, 3)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            bool flag = false;
            object value;
            if (b.Length > 2)
            {
                // The third argument is converted to string before it is read as a flag.
                flag = jj.ls(Clr.K.SM(b[2], null), false);
            }

            if (X(b[0]) && !X(b[1]))
            {
                value = 1;
            }
            else if (!X(b[0]) && X(b[1]))
            {
                value = -1;
            }
            else if (X(b[0]) && X(b[1]))
            {
                value = 0;
            }
            else if (flag)
            {
                value = jj.RG(Clr.K.SM(b[0], ""), Clr.K.SM(b[1], ""), true);
            }
            else
            {
                value = jj.RG(Clr.K.SM(b[0], ""), Clr.K.SM(b[1], ""), false);
            }

            return value;
        }
    }
}
