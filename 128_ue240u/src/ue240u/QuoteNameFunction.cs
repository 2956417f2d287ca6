/*
 * Wraps a name in a pair of quote characters and doubles every closing quote inside it. The result
 * is null when X holds for the input, when it is empty, or when it is longer than 128 characters.
 * The quote character defaults to ]. Otherwise the first character of the second argument picks
 * one of four bracket pairs or one of three symmetric quotes, and any other character gives null.
 * For a bracket pair, c ends up as the closing character and the opening one is written first.
 */
using ue240u;

namespace ue240u
{
    internal class QuoteNameFunction : Clr
    {
        // QUOTENAME(string_expression [,quote_character])
        public QuoteNameFunction() : base("QUOTENAME", 16, 1, 2)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            if (X(b[0]) || Clr.K.SM(b[0], null).Length <= 0 || Clr.K.SM(b[0], null).Length > 128)
            {
                value = null;
            }
            else
            {
                string item = Clr.K.SM(b[0], null);
                char c;
                // A second argument that is absent, empty, or one for which X holds falls back to
                // the square-bracket pair.
                if (b.Length <= 1 || X(b[1]) || Clr.K.SM(b[1], null).Length <= 0)
                {
                    c = ']';
                }
                else
                {
                    c = Clr.K.SM(b[1], null)[0];
                }

                Ieu ieu = new Ieu();
                if (c == '[' || c == ']')
                {
                    // Either [ or ] selects the bracket pair: c becomes ], so the text opens with
                    // [ and closes with ]. The <>, () and {} branches follow the same pattern.
                    if (c == '[')
                    {
                        c = ']';
                    }
                    if (c == ']')
                    {
                        ieu.Gc('[');
                    }
                    else
                    {
                        ieu.Gc(c);
                    }
                }
                else if (c == '<' || c == '>')
                {
                    if (c == '<')
                    {
                        c = '>';
                    }
                    if (c == '>')
                    {
                        ieu.Gc('<');
                    }
                    else
                    {
                        ieu.Gc(c);
                    }
                }
                else if (c == '(' || c == ')')
                {
                    if (c == '(')
                    {
                        c = ')';
                    }
                    if (c == ')')
                    {
                        ieu.Gc('(');
                    }
                    else
                    {
                        ieu.Gc(c);
                    }
                }
                else if (c == '{' || c == '}')
                {
                    if (c == '{')
                    {
                        c = '}';
                    }
                    if (c == '}')
                    {
                        ieu.Gc('{');
                    }
                    else
                    {
                        ieu.Gc(c);
                    }
                }
                else if (c == '\'')
                {
                    // The straight quotes use the same character on both sides.
                    ieu.Gc('\'');
                }
                else if (c == '"')
                {
                    ieu.Gc('"');
                }
                else if (c == '`')
                {
                    ieu.Gc('`');
                }
                else
                {
                    // Any other quote character, such as "*", ends here with null.
                    value = null;
                    return value;
                }

                for (int i = 0; i < item.Length; i++)
                {
                    char c2 = item[i];
                    // Only the closing character is doubled, so "a]b" becomes "[a]]b]", and "x"
                    // with "<" becomes "<x>".
                    if (c2 == c)
                    {
                        ieu.Gc(c2).Gc(c2);
                    }
                    else
                    {
                        ieu.Gc(c2);
                    }
                }

                ieu.Gc(c);
                value = ieu.ToString();
            }

            return value;
        }
    }
}
