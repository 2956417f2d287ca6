/*
 * Wraps .NET regular expressions: the constructor turns an integer of bit flags into RegexOptions,
 * and Match runs the stored pattern over the input and wraps every match in a MatchSet.
 */
using System.Text.RegularExpressions;
namespace Connectivity
{
	internal sealed class PatternMatcher2
	{
		public PatternMatcher2(string pattern) : this(pattern, 0)
		{
		}
		private RegexOptions options = RegexOptions.None;
		private string regexPattern = "";
		public PatternMatcher2(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 wins over bit 2, so flags 3 gives Singleline alone and never both options.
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
			options |= RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}
		public MatchSet Match(string input)
		{
			MatchSet result = new MatchSet(input, Regex.Matches(input, regexPattern, options));
			return result;
		}
		public static string Replace(string input, string pattern, string replacement)
		{
			PatternMatcher2 matcher = new PatternMatcher2(pattern, 0);
			MatchSet matches = matcher.Match(input);
			// When o() is false, the input comes back unchanged.
			if (!matches.o())
			{
				return input;
			}
			return matches.e(replacement);
		}
	}
}
