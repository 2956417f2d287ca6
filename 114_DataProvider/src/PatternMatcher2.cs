using System.Data.Common;
using System.Text.RegularExpressions;

namespace DataProvider
{
	/// <summary>
	/// Matches a regular expression pattern against input strings and replaces the matches.
	/// </summary>
	internal sealed class PatternMatcher2
	{
		#region  Constructors 

		/// <summary>
		/// Initializes a new instance of the PatternMatcher2 class using the specified regular expression.
		/// </summary>
		/// <param name="pattern"> The regular expression pattern to match.</param>
		public PatternMatcher2(string pattern) : this(pattern, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PatternMatcher2 class using the specified regular expression with the specified option.
		/// </summary>
		/// <param name="pattern">The regular expression pattern to match. </param>
		/// <param name="options">A bitwise combination of flags: 1 for single line, 2 for multi line, 4 for ignore case.</param>
		public PatternMatcher2(string pattern, int options)
		{
			options_ = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 takes precedence over bit 2 because of the else: options 3 (1|2) yields
			// Singleline only, and Multiline applies only when bit 1 is clear. Other bits are
			// ignored.
			if ((options & 1) == 1)
			{
				options_ |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else if ((options & 2) == 2)
			{
				options_ |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}
			if ((options & 4) == 4)
			{
				options_ |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			// Always added, so IgnoreCase compares case without regard to the current thread
			// culture.
			options_ |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			regExStr_ = pattern;
		}

		#endregion
		private System.Text.RegularExpressions.RegexOptions options_ = System.Text.RegularExpressions.RegexOptions.None;
		private string regExStr_ = "";
		#region Public Methods 
		/// <summary>
		/// Searches the specified input string for all occurrences of the regular expression.
		/// </summary>
		/// <param name="input">The string to search for a match. </param>
		/// <returns>An collection of all the successful matches found by the search.</returns>
		public MatchResults2 Matches(string input)
		{
			// The pattern is first parsed here, not in the constructor, so an invalid pattern
			// throws ArgumentException on this call. A null input throws ArgumentNullException.
			return new MatchResults2(input, System.Text.RegularExpressions.Regex.Matches(input, regExStr_, options_));
		}

		/// <summary>
		/// In the specified input string, replaces all strings that match a regular expression pattern with a specified replacement string.
		/// </summary>
		/// <param name="input">The string to search for a match. </param>
		/// <param name="rePattern">The regular expression pattern to match. </param>
		/// <param name="rePlacement">The replacement string. </param>
		/// <returns>A new string that is identical to the input string, except that the replacement string takes the place of each matched string.</returns>
		public static string Replace(string input, string rePattern, string rePlacement)
		{
			// Options 0 applies only CultureInvariant, so Replace is always case-sensitive.
			PatternMatcher2 r = new PatternMatcher2(rePattern, 0);
			MatchResults2 m = r.Matches(input);
			string replacedStr;
			if (!m.l())
			{
				replacedStr = input;
			}
			else
			{
				replacedStr = m.H(rePlacement);
			}
			return replacedStr;
		}
		#endregion
	}

}
