/*
 * Turns integer flags into RegexOptions, matches the stored pattern against a target string to
 * build a RegexMatchSet, and offers a static one-shot replace built on that match step.
 */
using System;
using System.Text.RegularExpressions;

namespace Addressing
{
    internal sealed class PatternMatcher2
    {
        public PatternMatcher2(string source)
            : this(source, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternMatcher2(string source, int options)
        {
            this.options = RegexOptions.None;
            // Bit 1 wins over bit 2: options 3 yields Singleline only, and Multiline is set only
            // when bit 1 is clear.
            if ((options & 1) == 1)
            {
                this.options |= RegexOptions.Singleline;
            }
            else if ((options & 2) == 2)
            {
                this.options |= RegexOptions.Multiline;
            }
            if ((options & 4) == 4)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            // Added for every flag value, including 0.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = source;
        }

        public RegexMatchSet Matches(string target)
        {
            RegexMatchSet matchSet = new RegexMatchSet(target, Regex.Matches(target, this.pattern, this.options));
            return matchSet;
        }

        public static string Replace(string target, string source, string replacement)
        {
            // Flags 0 mean only CultureInvariant applies, so matching is case-sensitive.
            PatternMatcher2 matcher = new PatternMatcher2(source, 0);
            RegexMatchSet matchSet = matcher.Matches(target);
            string result;
            // With no matches, the target string itself is returned and the match set's Replace is
            // never called.
            if (!matchSet.HasMatches())
            {
                result = target;
            }
            else
            {
                result = matchSet.Replace(replacement);
            }
            return result;
        }
    }
}
