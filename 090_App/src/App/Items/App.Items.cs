/*
 * Builds regex options from bit flags once, then runs the stored pattern over each input to
 * produce a match set.
 */
using System.Text.RegularExpressions;
namespace App.Items
{
	//This class is used to match against a string given a regular expression.
	internal sealed class PatternMatcher
	{
		/// <summary>
		/// Flags 0 leaves only CultureInvariant set.
		/// </summary>
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}
		private RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		public PatternMatcher(string pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			bool notSet = !((flags & 1) == 1);
			if (!notSet)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				// Bit 2 is checked only when bit 1 is clear, so flags 3 yields Singleline without
				// Multiline.
				notSet = !((flags & 2) == 2);
				if (!notSet)
				{
					options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			notSet = !((flags & 4) == 4);
			if (!notSet)
			{
				// Bit 4 adds IgnoreCase regardless of bits 1 and 2.
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		public MatchSet Search(string input)
		{
			MatchSet result = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, options));
			return result;
		}
	}
}
