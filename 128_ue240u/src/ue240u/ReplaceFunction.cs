/*
 * Replaces a pattern inside a string with a replacement string through jj.Rq. The result is null
 * when X holds for any of the three arguments, or when jj.Yd accepts the source text.
 */
using ue240u;

namespace ue240u
{
    internal class ReplaceFunction : Clr
    {
        // REPLACE(object_expression, pattern, replacement)
        public ReplaceFunction() : base("REPLACE", 16, 3, 3)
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
                if (jj.Yd(text))
                {
                    value = null;
                }
                else
                {
                    string text2 = Clr.K.SM(b[1], null);
                    if (jj.Yd(text2))
                    {
                        // When jj.Yd accepts the pattern, the result is the replacement text
                        // itself, not the source.
                        value = Clr.K.SM(b[2], null);
                    }
                    else
                    {
                        text = jj.Rq(text, text2, Clr.K.SM(b[2], null));
                        value = text;
                    }
                }
            }

            return value;
        }
    }
}
