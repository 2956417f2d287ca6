/*
 * Converts integer flags into RegexOptions and returns MatchCursor objects over Regex.Matches
 * results; the static Replace substitutes every match in one call.
 */
namespace QueryEngine
{

	using System.Text.RegularExpressions;

	internal sealed class PatternMatcher
	{
		private const int SINGLELINE = 1;

		private const int MULTILINE = 2;

		private const int CASE_INSENSITIVE = 4;

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public PatternMatcher(string pattern) : this(pattern, 0)
		{

		}

		public PatternMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Singleline takes precedence over Multiline, so flags 3 yields only Singleline. Flags
			// 6 yields Multiline with IgnoreCase, and CultureInvariant is always added.
			if ((flags & SINGLELINE) == SINGLELINE)
			{
				options |= RegexOptions.Singleline;
			}
			else if ((flags & MULTILINE) == MULTILINE)
			{
				options |= RegexOptions.Multiline;
			}
			if ((flags & CASE_INSENSITIVE) == CASE_INSENSITIVE)
			{
				options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchCursor Match(string input)
		{
			// The pattern is only parsed here, so an invalid pattern throws from Match, not from
			// the constructor.
			MatchCursor cursor = new MatchCursor(input, Regex.Matches(input, pattern, options));
			return cursor;
		}

		public static string Replace(string input, string pattern, string replacement)
		{
			PatternMatcher matcher = new PatternMatcher(pattern);
			MatchCursor cursor = matcher.Match(input);
			string result;
			if (!cursor.HasMatches())
			{
				result = input;
			}
			else
			{
				// The replacement goes through Match.Result, so substitutions such as $1 are
				// expanded.
				result = cursor.ReplaceAll(replacement);
			}
			return result;
		}
	}
}
