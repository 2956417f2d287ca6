/*
 * Converts integer flags into .NET RegexOptions and runs regex matching. Match passes the input
 * and Regex.Matches results to MatchSet, and the static Replace chains construction, matching and
 * replacement, returning the input unchanged when L() is false.
 */
namespace Records {
    using System;

    internal sealed class RegexReplacer {
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";

        /// <summary>
        /// With flags 0, only CultureInvariant is applied.
        /// </summary>
        public RegexReplacer(string pattern)
            : this(pattern, 0) { }

        public RegexReplacer(string pattern, int flags) {
			// Convert input options into RegEx Options
			options = System.Text.RegularExpressions.RegexOptions.None;

			// Bit 1 selects Singleline, and bit 2 adds Multiline only when bit 1 is clear, so
			// flags 3 gives Singleline alone.
			if ((flags & 1) == 1)
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			else if ((flags & 2) == 2)
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			if ((flags & 4) == 4)
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;

			// Always added, so case-insensitive matching does not depend on the current culture.
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

			this.pattern = pattern;
		}
        
		public  MatchSet Match (string input) {
			MatchSet result = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
            return result;
		}

		public static string Replace(string input, string pattern, string replacement) {
			RegexReplacer replacer = new RegexReplacer(pattern);
			MatchSet matches = replacer.Match(input);
			
			if (!matches.L())
				return input;

			return matches.e(replacement);
		}
	}
}
