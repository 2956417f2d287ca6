/*
 * Matches text against a wildcard pattern. A * stands for any run of characters, ? for exactly
 * one, and <...> for one character from a listed class whose entries may be ranges such as a-z.
 * Any other pattern character must match exactly. Match walks pattern and text with two indexes.
 * At a * it tries the rest of the pattern recursively against each suffix of the text, so cost
 * grows with repeated stars. MatchIgnoreCase lower-cases both strings first.
 */
namespace QueryEngine
{
    internal class WildcardMatcher2
	{
        internal static char NegationChar = '^';
        internal static char RangeStart = '<';
        internal static char RangeEnd = '>';

        /// <param name="expr"> text </param>
        /// 
        /// <param name="pattern"> text </param>
        /// 
        /// <returns> b </returns>
        public static bool MatchIgnoreCase(string expr, string pattern)
        {
            return WildcardMatcher2.Match(expr.ToLower(), pattern.ToLower());
        }

        /// <param name="str"> text </param>
        /// 
        /// <param name="patt"> pattern </param>
        /// 
        /// <returns> b </returns>
        public static bool Match(string str, string patt)
        {
            int p = 0;
            int s = 0;
            while (true)
            {
                // The pattern is used up, so this is a match only if the text is used up as well.
                // Text that runs out while a non-star pattern character remains cannot match.
                if (patt.Length == p)
                {
                    return str.Length == s;
                }
                else if (str.Length == s && patt[p] != '*')
                {
                    return false;
                }

                if (patt[p] == '*')
                {
                    p++;
                    // A trailing star matches whatever text remains, including none.
                    if (patt.Length == p)
                    {
                        return true;
                    }
                    else
                    {
                        while (true)
                        {
                            // Tries the rest of the pattern on each later suffix, down to the
                            // empty one. For example, "a*c" on "abbc" fails on "bbc" and "bc",
                            // then succeeds on "c".
                            if (WildcardMatcher2.Match(str.Substring(s), patt.Substring(p)))
                            {
                                return true;
                            }
                            else if (str.Length == s)
                            {
                                break;
                            }
                            else
                            {
                                s++;
                            }
                        }

                        return false;
                    }
                }
                else if (patt[p] == '?')
                {
                    p++;
                    s++;
                }
                else if (patt[p] == RangeStart)
                {
                    p++;
                    while (true)
                    {
                        // Reaching the closing bracket or the end of the pattern without a hit
                        // means the character is not in the class.
                        if (patt.Length == p || patt[p] == RangeEnd)
                        {
                            return false;
                        }

                        if (patt[p] == str[s])
                        {
                            break;
                        }

                        // it's a range, check both sides.
                        if (patt.Length > p + 1 && patt[p + 1] == '-')
                        {
                            if (patt.Length <= (p + 2))
                            {
                                return false;
                            }

                            char r = patt[p + 2];

                            // Both bound orders are accepted, so <z-a> matches like <a-z>. For
                            // 'c', the first test holds for a-z and the second for z-a.
                            if (patt[p] <= str[s] && r >= str[s])
                            {
                                break;
                            }

                            if (patt[p] >= str[s] && r <= str[s])
                            {
                                break;
                            }

                            // Skips the hyphen and the upper bound; the p++ below then reaches the
                            // next class entry.
                            p += 2;
                        }

                        p++;
                    }

                    // Find the end of the class.
                    while (patt.Length == p || patt[p] != RangeEnd)
                    {
                        if (patt.Length == p)
                        {
                            // On an unclosed class, steps back so that the p++ below lands exactly
                            // at the pattern end.
                            p--;
                            break;
                        }

                        p++;
                    }

                    // Moves past the closing bracket and consumes the one matched text character.
                    p++;
                    s++;
                }
                else
                {
                    // Any other pattern character must equal the text character exactly.
                    if (patt[p] != str[s])
                    {
                        return false;
                    }

                    p++;
                    s++;
                }
            }
        }
	}
}
