/*
 * Wraps .NET regular expressions: the constructor turns integer flag bits into RegexOptions and
 * keeps the pattern, Match runs it over an input, and the static Replace builds a flag-less
 * matcher and hands replacement to the resulting MatchSet.
 */
using global::System;

namespace cos160I
{
	internal sealed class PatternMatcher
    {
	public PatternMatcher(string pattern) : this(pattern, 0)
	{
	}

	private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
	private string pattern = "";

	public PatternMatcher(string pattern, int flags)
	{
		options = System.Text.RegularExpressions.RegexOptions.None;

		// Bit 2 only applies when bit 1 is clear, so flags 3 gives Singleline alone.
		if ((flags & 1) == 1)
		{
			options |= System.Text.RegularExpressions.RegexOptions.Singleline;
		}

		else if ((flags & 2) == 2)
		{
			options |= System.Text.RegularExpressions.RegexOptions.Multiline;
		}

		// Case-insensitivity (bit 4) combines with either mode, e.g. flags 5 gives Singleline plus
		// IgnoreCase.
		if ((flags & 4) == 4)
		{
			options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
		}

		options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

		this.pattern = pattern;
	}

	public MatchSet Match(string input)
	{
		MatchSet matches = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));

		return matches;
	}

	public static string Replace(string input, string pattern, string replacement)
	{
		PatternMatcher matcher = new PatternMatcher(pattern, 0);

		MatchSet matches = matcher.Match(input);

		string result;

		// When p() is false the input string is returned unchanged.
		if (! matches.p())
		{
			result = input;
		}

		else
		{
			result = matches.d(replacement);
		}

		return result;
    }
 }
}
