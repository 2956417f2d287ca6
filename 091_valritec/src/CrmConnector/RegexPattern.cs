using System.Data.Odbc;
using System.Text.RegularExpressions;

namespace CrmConnector
{
    internal sealed class RegexPattern
    {
        /// <summary>
        /// The options used when Match objects are created by this instance.
        /// </summary>
        private RegexOptions options = RegexOptions.None;

        /// <summary>
        /// Flags 0 leaves only CultureInvariant set.
        /// </summary>
        public RegexPattern(string pattern): this(pattern, 0)
        {
        }

        private string pattern = "";

        /// <summary>
        /// Initializes a new instance of the RegexPattern class.
        /// </summary>
        /// <param name="pattern">Regular expression pattern to match.</param>
        /// <param name="flags">
        /// Option flags: 1 for single-line, 2 for multi-line (ignored when 1 is set), 4 for case-insensitive.</param>
        public RegexPattern(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Because of the else, flag 1 wins over flag 2: flags 3 gives Singleline only, and
            // flags 6 gives Multiline plus IgnoreCase.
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
            // Always added, so case-insensitive matching does not depend on the current culture.
            options |= RegexOptions.CultureInvariant;
            // The pattern is not checked here; an invalid pattern throws ArgumentException only
            // when Matches runs.
            this.pattern = pattern;
        }

        /// <summary>
        /// Searches the input string for all occurrences of a regular expression.
        /// </summary>
        /// <returns>A MatchResults object with the input and all Match objects.</returns>
        /// <param name="input">The input string.</param>
        public MatchResults Matches(string input)
        {
            MatchResults results = new MatchResults(input, Regex.Matches(input, pattern, options));
            return results;
        }
    }
}
