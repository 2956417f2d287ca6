using System;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;

namespace Connectivity {
    /// <summary>
    /// Regular expression matcher with simple numeric match options.
    /// </summary>
    internal sealed class PatternMatcher
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PatternMatcher(string pattern) : this(pattern, 0) {
        }

        /// <summary>
        /// Match options
        /// </summary>
        private System.Text.RegularExpressions.RegexOptions matchOptions = System.Text.RegularExpressions.RegexOptions.None;

        /// <summary>
        /// Pattern for the regex match
        /// </summary>
        private string matchPattern = "";

        /// <summary>
        /// Constructor with provided match settings
        /// </summary>
        /// <param name="pattern">regex pattern</param>
        /// <param name="options">1: Single line match; 2: Multiline match (ignored when 1 is set); 4: Ignore case</param>
        public PatternMatcher(string pattern, int options) {
            matchOptions = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 wins over bit 2: options 3 gives Singleline only, and options 6 gives
            // Multiline with IgnoreCase. Other bits are ignored.
            if ((options & 1) == 1) {
                matchOptions |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else if ((options & 2) == 2) {
                matchOptions |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((options & 4) == 4) {
                matchOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Always added, so case-insensitive matching never depends on the current culture.
            matchOptions |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            // The pattern is not parsed here, so an invalid pattern only throws when Match runs.
            matchPattern = pattern;
        }

        /// <summary>
        /// Perform a match against a string.
        /// </summary>
        /// <param name="input">The input string</param>
        /// <returns>MatchResult which contains matches</returns>
        public MatchResult Match(string input) {
            // A null input throws from Regex.Matches.
            MatchResult result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, this.matchPattern, this.matchOptions));
            return result;
        }
    }
}
