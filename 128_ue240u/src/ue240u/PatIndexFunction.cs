/*
 * Turns a LIKE-style pattern into a .NET regular expression and returns the 1-based position of
 * its first match in the second argument, or 0 when nothing matches. A leading or trailing %
 * decides which end stays open. The other end is anchored with ^ or $. A pattern with % at neither
 * end returns 0 without searching.
 */
using System;
using System.Text.RegularExpressions;
using ue240u;

namespace ue240u
{
    internal class PatIndexFunction : Clr
    {
        // PATINDEX(search_string, target_string)
        public PatIndexFunction() : base("PATINDEX", 11, 1, 2)
        {
        }

        public override object Sh(CNH a, object[] b)
        {
            n(b);
            object value;
            // The result is null when X holds for either argument, when the pattern text is empty,
            // or when only one argument was passed.
            if (X(b[0]) || Clr.K.SM(b[0], null).Length <= 0 || b.Length < 2 || X(b[1]))
            {
                value = null;
            }
            else
            {
                string text = Clr.K.SM(b[0], null);
                bool flag = false;
                bool flag2 = false;
                if (text.StartsWith("%"))
                {
                    flag = true;
                }
                if (text.EndsWith("%"))
                {
                    flag2 = true;
                }
                if (flag && flag2)
                {
                    // With % at both ends, both percent signs are cut and no anchor is added, so
                    // the match may start anywhere.
                    text = Iex.O(text, 1, text.Length - 1);
                }
                else if (flag && !flag2)
                {
                    text = Iex.X(text, 1) + "$";
                }
                else if (!flag && flag2)
                {
                    text = "^" + Iex.O(text, 0, text.Length - 1);
                }
                else
                {
                    value = 0;
                    return value;
                }

                Ieu ieu = new Ieu();
                bool inSet = false;
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (inSet)
                    {
                        ieu.Gc(c);
                        inSet = c != ']';
                    }
                    else if (c == '_')
                    {
                        // Each '_' becomes ".", which matches exactly one character.
                        ieu.Gc(".");
                    }
                    else if (c == '[' || (i == 0 && !flag) || (i == text.Length - 1 && !flag2))
                    {
                        // The added anchors and "[...]" sets are copied as they are.
                        ieu.Gc(c);
                        // Opening a set makes every character up to and including the closing ] be
                        // copied unescaped, so "[a-c]" keeps its range meaning.
                        inSet = c == '[';
                    }
                    else
                    {
                        // Any other character is escaped so it matches literally.
                        ieu.Gc(Regex.Escape(c.ToString()));
                    }
                }

                text = ieu.ToString();
                // Singleline lets the "." made from an underscore match a newline as well.
                Regex regex = new Regex(text, RegexOptions.Singleline);
                Match match = regex.Match(Clr.K.SM(b[1], null));
                if (match.Success)
                {
                    // Match.Index is 0-based. For example, a stripped pattern b_d becomes the
                    // regex b.d, which matches "abcd" at index 1 and gives 2.
                    value = match.Index + 1;
                }
                else
                {
                    value = 0;
                }
            }

            return value;
        }
    }
}
