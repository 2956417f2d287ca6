using System.Data.Common;
using System.Text.RegularExpressions;

namespace Records
{
	/// <summary>
	/// Wraps a regular expression pattern together with its matching options.
	/// </summary>
	internal sealed class PatternMatcher
	{
		/// <summary>
		/// Creates an instance of PatternMatcher class.
		/// </summary>
		/// <param name="pattern">The pattern of the regular expression.</param>
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;
		private string expression = string.Empty;

		/// <summary>
		/// Creates an instance of PatternMatcher class.
		/// </summary>
		/// <param name="pattern">The pattern of the regular expression.</param>
		/// <param name="flags">The options of the regular expression.</param>
		public PatternMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;

			// Bit 1 takes precedence: when both 1 and 2 are set, only Singleline is applied. For
			// example, flags 7 gives Singleline | IgnoreCase | CultureInvariant.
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

			// CultureInvariant is always added, so case-insensitive matching does not depend on
			// the current culture.
			options |= RegexOptions.CultureInvariant;
			expression = pattern;
		}

		/// <summary>
		/// Searches the specified input string for occurrences of this regular expression.
		/// </summary>
		/// <param name="input">The string to search for a match.</param>
		/// <returns>All the successful matches</returns>
		public MatchSet FindMatches(string input)
		{
			// The pattern is parsed on each call. A null input or pattern throws
			// ArgumentNullException, and an invalid pattern throws ArgumentException.
			MatchSet result = new MatchSet(input, Regex.Matches(input, expression, options));
			return result;
		}

		/// <summary>
		/// Replaces all the format-items with a custom value.
		/// </summary>
		/// <param name="format">The format that contains format-items.</param>
		/// <param name="pattern">The pattern of the regular expression.</param>
		/// <param name="replacement">The value which replace format items.</param>
		/// <returns>Result of replacing matched patterns within the format with '<paramref name="replacement"/>'</returns>
		public static string ReplaceMatches(string format, string pattern, string replacement)
		{
			// Flags 0 applies only CultureInvariant, so matching here is case-sensitive.
			PatternMatcher _regex = new PatternMatcher(pattern, 0);
			MatchSet _m = _regex.FindMatches(format);
			string _mm;

			if (!_m.b())
			{
				_mm = format;
			}
			else
			{
				_mm = _m.K(replacement);
			}

			return _mm;
		}
	}
}
