/*
 * Builds regex options from integer flag bits and runs the stored pattern over an input string,
 * wrapping the matches and that input in a RegexMatchSet; the static Replace uses a flags-0
 * matcher and returns the input unchanged unless the match set's e() is true, otherwise returning
 * Y(replacement).
 */
namespace Interop
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}
		private global::System.Text.RegularExpressions.RegexOptions options = global::System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		public PatternMatcher(string pattern, int flags)
		{
			this.options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 2 (Multiline) is read only when bit 1 is clear, so flags 3 yields Singleline
			// without Multiline.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				flag = ((flags & 2) == 2);
				if (flag)
				{
					this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			// Bit 4 is independent of the other bits; for example, flags 5 yields Singleline plus
			// IgnoreCase.
			flag = ((flags & 4) == 4);
			if (flag)
			{
				this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			// Added for every flag value, so case-insensitive matching does not follow the current
			// culture.
			this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		public RegexMatchSet FindMatches(string input)
		{
			RegexMatchSet result = new RegexMatchSet(input, global::System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
			return result;
		}
		public static string Replace(string input, string pattern, string replacement)
		{
			// Flags 0 leaves only CultureInvariant set.
			PatternMatcher matcher = new PatternMatcher(pattern, 0);
			RegexMatchSet matches = matcher.FindMatches(input);
			string result;
			bool flag = !matches.e();
			if (flag)
			{
				result = input;
			}
			else
			{
				result = matches.Y(replacement);
			}
			return result;
		}
	}
}
