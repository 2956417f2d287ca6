/*
 * Parses a string into a date value with FH.f, using the second argument's text as the format. The
 * result is null when X holds for the string, and any exception thrown by FH.f also becomes null.
 */
using System;
using ue240u;

namespace ue240u
{
    internal class StrToDateFunction : Clr
    {
        // STRTODATE(string_expression, format)
        public StrToDateFunction() : base("STRTODATE", 6, 2, 2)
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
                string a2 = Clr.K.SM(b[0], "");
                string format = Clr.K.SM(b[1], "");
                try
                {
                    FH fh = FH.f(a2, format);
                    value = fh;
                }
                catch (Exception)
                {
                    value = null;
                }
            }

            return value;
        }
    }
}
