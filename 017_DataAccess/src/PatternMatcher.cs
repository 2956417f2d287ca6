/*
 * Stores a regular expression pattern with RegexOptions built once from bit flags, then runs
 * Regex.Matches on each Match call and wraps the results in a MatchSet. The static Replace builds
 * a matcher with no flags and returns either the match set's output or the input unchanged.
 */
using System.Text.RegularExpressions;

namespace DataAccess
{
    internal sealed class PatternMatcher
    {
        public PatternMatcher(string pattern) : this(pattern, 0) { }

        private RegexOptions options = RegexOptions.None;          //Optionを保存

        private string pattern = "";         //正規表現を保存

        public PatternMatcher(string pattern, int flags)
        {
            //'Option
            options = RegexOptions.None;
            // If bits 1 and 2 are both set, only Singleline applies: flags 3 gives Singleline, and
            // flags 6 gives Multiline with IgnoreCase.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) options |= RegexOptions.IgnoreCase;

            options |= RegexOptions.CultureInvariant;

            //正規表現を保存
            this.pattern = pattern;
        }
        public MatchSet Match(string input)
        {
            // The pattern is parsed on every call, so an invalid pattern throws here rather than
            // in the constructor.
            var result = new MatchSet(input, Regex.Matches(input, pattern, options));

            return result;
        }

        //文字列置換
        public static string Replace(string input, string pattern, string replacement)
        {

            // Flags 0 leaves only CultureInvariant, so matching for replacement is case-sensitive.
            var matcher = new PatternMatcher(pattern, 0);

            var matches = matcher.Match(input);
            string output;
            if (matches.b())
            {
                output = matches.g(replacement);
            }
            else
            {
                output = input;
            }

            return output;
        }

    }
}
