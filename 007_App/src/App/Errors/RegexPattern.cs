using System.Text.RegularExpressions;

namespace App.Errors
{
    internal sealed class RegexPattern
    {
        // Different options used for regular expressions
        public RegexPattern(string pattern) : this(pattern, 0) { }
        private RegexOptions options = RegexOptions.None;
        // Pattern sent to the regular expression create
        private string pattern = "";

        /// <summary>
        /// Bits other than 1, 2 and 4 are ignored; flags 0 leaves only CultureInvariant.
        /// </summary>
        public RegexPattern( string pattern, int flags ) {
			options = RegexOptions.None;

			// check for each of the options sent
			// and set the option appropriately.
			bool isSet = ( flags & 1 ) == 1;
			if ( isSet ) {
				options |= RegexOptions.Singleline;
			}
			else {
				// Multiline is only considered when bit 1 is clear, so flags 3 yields Singleline
				// alone.
				isSet = ( flags & 2 ) == 2;
				if ( isSet ) {
					options |= RegexOptions.Multiline;
				}
			}
			// Bit 4 is checked independently of the first two, so flags 5 gives Singleline plus
			// IgnoreCase.
			isSet = ( flags & 4 ) == 4;
			if ( isSet ) {
				options |= RegexOptions.IgnoreCase;
			}
			// tell regex to always use invariant culture
			options |= RegexOptions.CultureInvariant;
			// save the pattern
			this.pattern = pattern;
		}

        // Perform a regular expression on the matching string sent in
        // input: the string to evaluate; returns an object containing the string
        // that was evaluated and the regular expression matches for the string
        public MatchSet FindMatches( string input ) {
			// perform the regular expression evaluation
			MatchSet result = new MatchSet( input, Regex.Matches( input, pattern, options ) );
			return result;
		}
    }
}
