/*
 * Matches a whole text against a glob-style pattern. In the pattern, '*' matches any run of
 * characters, '?' matches one character, '[...]' matches one character from a set or range, and a
 * backslash makes the next pattern character literal. The string overloads turn their arguments
 * into char arrays, and every path ends in the five-argument method. That method walks both arrays
 * in step and recurses only at '*' to try each possible split.
 */
using System;
namespace ruo200u
{
    internal sealed class WildcardMatcher
    {
        /// <summary>
        /// Case-sensitive match; a null text or pattern throws when ToCharArray is called on it.
        /// </summary>
        public static bool Match(string text, string pattern)
        {
            return Match(text.ToCharArray(), 0, pattern.ToCharArray(), 0);
        }
        public static bool Match(string text, string pattern, bool ignoreCase)
        {
            return Match(text.ToCharArray(), 0, pattern.ToCharArray(), 0, ignoreCase);
        }
        public static bool Match(char[] text, int textPos, char[] pattern, int patternPos)
        {
            return Match(text, textPos, pattern, patternPos, false);
        }
        /// <summary>
        /// Each pass of the loop consumes one pattern token and normally one text character.
        /// Success needs both arrays to run out together, so a pattern that ends early fails, and
        /// so does text that runs out before a non-'*' token.
        /// </summary>
        public static bool Match(char[] text, int textPos, char[] pattern, int patternPos, bool ignoreCase)
        {
            while (true)
            {
                if (patternPos == pattern.Length)
                {
                    return textPos == text.Length;
                }
                // Only '*' can match at the end of the text, since it may stand for zero
                // characters. This check also lets the '?', '[' and literal branches below read
                // text[textPos] without going out of range.
                if (textPos == text.Length && pattern[patternPos] != '*')
                {
                    return false;
                }

                char token = pattern[patternPos];
                if (token == '*')
                {
                    patternPos++;
                    // A trailing star accepts whatever text is left, so the search over the
                    // remaining text is skipped.
                    if (patternPos == pattern.Length)
                    {
                        return true;
                    }
                    // Backtracking: the rest of the pattern is tried at every text offset from the
                    // current one up to and including the end. For "abc" against "a*c", after 'a'
                    // the star first tries "bc", which fails on 'b' against 'c', then "c", which
                    // succeeds. Several stars multiply the number of retries.
                    while (true)
                    {
                        if (Match(text, textPos, pattern, patternPos, ignoreCase))
                        {
                            return true;
                        }
                        if (textPos == text.Length)
                        {
                            return false;
                        }
                        textPos++;
                    }
                }

                if (token == '?')
                {
                    patternPos++;
                    textPos++;
                }
                else if (token == '[')
                {
                    patternPos++;
                    // Class members are compared with the raw character; ignoreCase is not applied
                    // inside brackets.
                    char current = text[textPos];
                    while (true)
                    {
                        // Reaching ']' or the end of the pattern without a hit means the character
                        // is not in the set, so the whole match fails. There is no negation
                        // syntax.
                        if (patternPos == pattern.Length || pattern[patternPos] == ']')
                        {
                            return false;
                        }
                        if (pattern[patternPos] == current)
                        {
                            break;
                        }
                        // An x-y range accepts a character between its two ends in either order,
                        // so [a-c] and [c-a] both accept 'b'. A '-' with nothing after it fails
                        // the match.
                        if (patternPos + 1 < pattern.Length && pattern[patternPos + 1] == '-')
                        {
                            if (pattern.Length <= patternPos + 2)
                            {
                                return false;
                            }
                            char low = pattern[patternPos];
                            char high = pattern[patternPos + 2];
                            if ((low <= current && high >= current) || (low >= current && high <= current))
                            {
                                break;
                            }
                            // Together with the increment below, this steps over all three
                            // characters of the range.
                            patternPos += 2;
                        }
                        patternPos++;
                    }

                    // After a hit, the remaining members are skipped up to the closing ']', which
                    // is consumed if present.
                    while (patternPos < pattern.Length && pattern[patternPos] != ']')
                    {
                        patternPos++;
                    }
                    if (patternPos < pattern.Length)
                    {
                        patternPos++;
                    }
                    textPos++;
                }
                else
                {
                    // A trailing backslash has nothing to escape, so it fails the match.
                    if (token == '\\')
                    {
                        patternPos++;
                        if (patternPos == pattern.Length)
                        {
                            return false;
                        }
                    }

                    char expected = pattern[patternPos];
                    char actual = text[textPos];
                    // char.ToUpper uses the current culture.
                    if (ignoreCase)
                    {
                        expected = char.ToUpper(expected);
                        actual = char.ToUpper(actual);
                    }
                    if (expected != actual)
                    {
                        return false;
                    }
                    patternPos++;
                    textPos++;
                }
            }
        }
    }
}
