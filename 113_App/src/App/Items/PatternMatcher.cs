/*
 * Decodes an integer flag mask into regex options and runs the stored pattern over input,
 * returning all matches together with the input as a MatchResult.
 */
namespace App.Items
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string  pattern) : this(pattern, 0)
		{
		}
		  private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		  private string expression = "";

		public PatternMatcher(string  pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 wins over bit 2, so flags 3 yield Singleline only.
			if ((flags & 1) == 1)
			{
				options = (this.options | System.Text.RegularExpressions.RegexOptions.Singleline);
			}
			else if ((flags & 2) == 2)
			{
				options = (this.options | System.Text.RegularExpressions.RegexOptions.Multiline);
			}
			if ((flags & 4) == 4)
			{
				options = (this.options | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}
			// Added regardless of flags, so case folding ignores the current culture.
			options = (this.options | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
			expression = pattern;
		}

		public MatchResult Match(string  input)
		{
// An invalid pattern throws here, not in the constructor.
var result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, expression, options));
return  result;
		}
	}
}
