/*
 * Turns a pattern string and integer flag bits into .NET RegexOptions, then runs Regex.Matches on
 * demand and wraps the input and results in a MatchSet2. The static Replace builds a flagless
 * instance and either returns the input unchanged or passes the replacement to MatchSet2.N.
 */
using System;
using System.Text.RegularExpressions;

namespace App.Records
{
    internal sealed class RegexPattern
    {
        public RegexPattern(string pattern)
            : this(pattern, 0)
        {

        }

        private RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private String patternText = "";
        /// <summary>
        /// Bit 1 takes precedence over bit 2: flags 3 gives Singleline without Multiline, and flags
        /// 7 gives Singleline, IgnoreCase and CultureInvariant.
        /// </summary>
        public RegexPattern(String pattern, System.Int32 flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            if ((flags & 1) == 1)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flag value, including 0.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public MatchSet2 Match(String input)
        {
            // The pattern is parsed on each call by the static Regex.Matches, which throws on a
            // null input.
            MatchSet2 matches = new MatchSet2(input, System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
            return matches;
        }
        public static String Replace(String input, String pattern, String replacement)
        {
            RegexPattern regex = new RegexPattern(pattern);
            MatchSet2 matches = regex.Match(input);
            String result;
            if (!matches.y())
            {
                result = input;
            }
            else
            {
                result = matches.N(replacement);
            }
            return result;
        }
    }
}
