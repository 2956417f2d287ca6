/*
 * Holds a regex pattern with options decoded from integer bit flags, and runs it over an input
 * string, returning the input together with every match as a MatchResultSet.
 */
namespace SapConnector
{
using System.Text.RegularExpressions;
	internal sealed class PatternMatcher
	{
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		#region No Document
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}
		#endregion
		#region No Document
		public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 selects Singleline. Bit 2 (Multiline) is checked only when bit 1 is clear, so
			// flags 3 gives Singleline alone.
			bool isSet = (flags & 1) == 1;
			if (isSet)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				isSet = (flags & 2) == 2;
				if (isSet)
				{
					this.options |= RegexOptions.Multiline;
				}
			}

			// Bit 4 adds IgnoreCase on its own, so flags 6 gives Multiline plus IgnoreCase.
			// CultureInvariant is always added.
			isSet = (flags & 4) == 4;
			if (isSet)
			{
				this.options |= RegexOptions.IgnoreCase;
			}

			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		#endregion
		#region No Document
		public MatchResultSet FindMatches(string input)
		{
			// The pattern is first parsed here, so an invalid pattern throws on each call rather
			// than in the constructor.
			MatchResultSet result = new MatchResultSet(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}
		#endregion
	}
}
