/*
 * Matches a text against a glob pattern without regard to case. c lowercases both strings and
 * calls A, which walks the pattern with index i and the text with index k. The pattern supports *
 * for any run of characters, ? for one character, sets written between the characters in X and w
 * with optional ranges, and literal characters. A * in the middle is handled by recursion on the
 * remaining text and pattern.
 */
namespace ralriRen
{
    /// <summary>
    /// Glob pattern text matcher.
    /// </summary>
    internal sealed class fCk
    {
        internal static char u = '^';
        internal static char X = '<';
        internal static char w = '>';

        /// <summary>
        /// urn is the text and text is the pattern: A takes the subject first and the pattern
        /// second.
        /// </summary>
        public static bool c(string urn, string text)
        {
            bool tmp = A(urn.ToLower(), text.ToLower());
            return tmp;
        }


        internal static bool A(string c1, string c2)
        {
            bool result;
            int i = 0;
            int k = 0;
            while (true)
            {
                // The pattern is used up, so the match succeeds only if the subject is too.
                if (c2.Length == i)
                {
                    result = c1.Length == k;
                    break;
                }
                else
                {
                    // The text is exhausted but pattern remains; only a * can still match the
                    // empty rest.
                    if (c1.Length == k && c2[i] != '*')
                    {
                        result = false;
                        break;
                    }
                    else
                    {
                        if (c2[i] == '*')
                        {
                            i++;
                            // A trailing * matches whatever text is left.
                            if (c2.Length == i)
                            {
                                result = true;
                                break;
                            }
                            else
                            {
                                while (true)
                                {
                                    // Tries the rest of the pattern against the text from each
                                    // position k onward, moving k one step per failure; once a try
                                    // at the end of the text fails, the whole match fails.
                                    if (A(BEM.f(c1, k),
											  BEM.f(c2, i)))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        if (c1.Length == k)
                                        {
                                            return false;
                                        }
                                        else
                                        {
                                            k++;
                                        }
                                    }
                                } // while
                            }
                        }
                        else
                        {
                            // ? consumes exactly one text character; the check above guarantees
                            // one is left here.
                            if (c2[i] == '?')
                            {
                                i++;
                                k++;
                                continue;
                            }
                            if (c2[i] == X)
                            {
                                char ch;
                                char ch2;
                                i++;
                                while (true)
                                {
                                    // Reaching the closing character or the end of the pattern
                                    // without a hit means the character is not in the set.
                                    if (c2.Length == i ||
											c2[i] == w)
                                    {
                                        result = false;
                                        return result;
                                    }
                                    if (c2[i] == c1[k])
                                    {
                                        break;
                                    }
                                    // A member followed by - forms a range that accepts either
                                    // order, so both <a-f> and <f-a> accept c: for a-f, a <= c and
                                    // f >= c.
                                    if (c2.Length > i + 1 && c2[i + 1] == '-')
                                    {
                                        if (c2.Length <= i + 2)
                                        {
                                            result = false;
                                            return result;
                                        }
                                        ch = c2[i];
                                        ch2 = c2[i + 2];
                                        if (ch <= c1[k] && ch2 >= c1[k])
                                        {
                                            break;
                                        }
                                        if (ch >= c1[k] && ch2 <= c1[k])
                                        {
                                            break;
                                        }
                                        i += 2;
                                    }
                                    i++;
                                }
                                // After a hit, skips to the closing character; with none, i stops
                                // at the last pattern position, so the increment below leaves it
                                // at the end.
                                while (c2.Length == i || c2[i] != w)
                                {
                                    if (c2.Length != i)
                                    {
                                        i++;
                                        continue;
                                    }
                                    i--;
                                    break;
                                }
                                i++;
                                k++;
                            }
                            else
                            {
                                // Any other character is compared as is; c has already lowercased
                                // both strings.
                                if (c2[i] != c1[k])
                                {
                                    result = false;
                                    break;
                                }
                                i++;
                                k++;
                            }
                        } //if c2==star
                    }//if c1=none and c2 notStar...
                }//if c1 notEmpty
            }//while
            return result;
        } // matchSub
    }
}
