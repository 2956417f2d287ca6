/*
 * Matches text against a pattern where ? takes one character, * takes any run including none, and
 * <...> takes one character from a list of characters and ranges; anything else must match
 * exactly. Match walks both strings with two indexes. For a *, it recurses on each remaining
 * suffix of the text. MatchIgnoreCase lowercases both strings first.
 */
namespace cos160A
{
    using System;

    /// <summary>
    /// Pattern matching for wildcards; ? and *, plus character sets in &lt; &gt;
    /// </summary>
    internal class WildcardMatcher
    {
        internal static char Caret = '^';
        internal static char SetStart = '<';
        internal static char SetEnd = '>';

        public static bool MatchIgnoreCase(string text, string pattern)
        {
            return Match(text.ToLower(), pattern.ToLower());
        }

        public static bool Match(string text, string pattern)
        {
            int p = 0;
            int t = 0;

            for (;;)
            {
                if (pattern.Length == p)
                {
                    return text.Length == t;
                }

                // Once the text is used up, only a * can still match, since it may take zero
                // characters.
                if (text.Length == t && pattern[p] != '*')
                {
                    return false;
                }

                if (pattern[p] == '*')
                {
                    p++;

                    if (pattern.Length == p)
                    {
                        return true;
                    }

                    // Tries the rest of the pattern against each suffix, including the empty one:
                    // for "a*c" on "abc", "bc" fails against "c" and then "c" succeeds.
                    for (;;)
                    {
                        if (Match(text.Substring(t), pattern.Substring(p)))
                        {
                            return true;
                        }

                        if (text.Length == t)
                        {
                            return false;
                        }

                        t++;
                    }
                }

                if (pattern[p] == '?')
                {
                    p++;
                    t++;
                }
                else if (pattern[p] == SetStart)
                {
                    p++;

                    for (;;)
                    {
                        // Reaching '>' or the end of the pattern without a match means the
                        // character is not in the set.
                        if (p >= pattern.Length || pattern[p] == SetEnd)
                        {
                            return false;
                        }

                        char ch = text[t];

                        if (pattern[p] == ch)
                        {
                            break;
                        }

                        // A range accepts a character between its ends in either order, so <z-a>
                        // accepts 'm' just as <a-z> does.
                        if (p + 1 < pattern.Length && pattern[p + 1] == '-')
                        {
                            if (pattern.Length <= p + 2)
                            {
                                return false;
                            }

                            char first = pattern[p];
                            char last = pattern[p + 2];

                            if ((first <= ch && ch <= last) || (last <= ch && ch <= first))
                            {
                                break;
                            }

                            p += 2;
                        }

                        p++;
                    }

                    // After a match, skips the remaining set items and the closing '>', if
                    // present, before moving to the next text character.
                    while (p < pattern.Length && pattern[p] != SetEnd)
                    {
                        p++;
                    }

                    if (p < pattern.Length)
                    {
                        p++;
                    }

                    t++;
                }
                else
                {
                    if (pattern[p] != text[t])
                    {
                        return false;
                    }

                    p++;
                    t++;
                }
            }
        }
    }
}
