/*
 * Turns a pattern and flag bits into .NET regex options, then on each Search runs that pattern
 * over the input and wraps the matches with the input in a MatchSet.
 */
using App.Records;
using System.Data.Common;

namespace App.Records {
internal sealed class PatternMatcher {
	
	public PatternMatcher(string pattern):this (pattern, 0) {

	}

	System.Text.RegularExpressions.RegexOptions options =
		(System.Text.RegularExpressions.RegexOptions
		.None );
	string pattern = "";
	
	public PatternMatcher(string pattern, int flags) {
		options = System.Text.RegularExpressions.RegexOptions.None;
		// With both bit 1 and bit 2 set, only Singleline applies, because Multiline sits in the
		// else branch.
		if ((flags & 1 ) == 1 )
			options = options | System.Text.RegularExpressions.RegexOptions.Singleline;
		else if ((flags & 2 ) == 2)
			options = options | System.Text.RegularExpressions.RegexOptions.Multiline;
		if ((flags & 4 ) == 4)
			options = options | System.Text.RegularExpressions.RegexOptions.IgnoreCase;
		options = options | System.Text.RegularExpressions.RegexOptions.CultureInvariant;

		this.pattern = pattern;

	}
	
	
	public MatchSet Search(string input) {

		// The pattern is first parsed here, so an invalid pattern throws on search, not at
		// construction.
		MatchSet result = new MatchSet(input, ((System.Text.RegularExpressions.Regex.Matches(input, pattern, options))));

		return result;
	}

}
}
