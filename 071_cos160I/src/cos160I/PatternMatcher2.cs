using System.Runtime.Serialization.Formatters;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Management;
using System.Web;

namespace cos160I
{
    internal sealed class PatternMatcher2
    {
        public PatternMatcher2(string pattern) : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        /// <summary>
        /// Create an Regex more easier.
        /// </summary>
        /// <param name="pattern">patter string</param>
        /// <param name="flags">1 = single line, 2 = multi line, 4 = ignore case</param>
        public PatternMatcher2(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Flag 1 takes precedence over flag 2. With flags 3, only Singleline is set, because
            // the multi-line check sits in the else branch.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flag value, so case-insensitive matching does
            // not depend on the current culture.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        /// <summary>
        /// Do a regular match.
        /// </summary>
        /// <param name="input">the content need to match</param>
        /// <returns></returns>
        public MatchResult Match(string input)
        {
            // The pattern is parsed here, not in the constructor, so an invalid pattern throws
            // ArgumentException only when Match is called.
            MatchResult result = new MatchResult(input, Regex.Matches(input, pattern, options));
            return result;
        }

        /// <summary>
        /// Static replace string using regex.
        /// </summary>
        /// <param name="input">the content need to replace</param>
        /// <param name="pattern">the pattern to search</param>
        /// <param name="replacement">the content to replace</param>
        /// <returns></returns>
        public static string Replace(string input, string pattern, string replacement)
        {
            // This uses flags 0, so the only option applied is CultureInvariant.
            PatternMatcher2 matcher = new PatternMatcher2(pattern);
            MatchResult result = matcher.Match(input);
            string output;
            // When u() is false, the caller gets back the same input string.
            if (!result.u())
            {
                output = input;
            }
            else
            {
                output = result.s(replacement);
            }
            return output;
        }
    }
}
