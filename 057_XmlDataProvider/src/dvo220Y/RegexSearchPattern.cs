/*
 * Converts an integer flag set to RegexOptions once at construction, then matches each searched
 * input against the stored pattern, wrapping input and matches in a gZY.
 */
using System.Text.RegularExpressions;

namespace dvo220Y
{
	/// <summary>
	/// Represents a regular expression search pattern.
	/// </summary>
	internal sealed class RegexSearchPattern {
		private const int SingleLineFlag = 1;
		private const int MultiLineFlag = 2;
		private const int IgnoreCaseFlag = 4;

		private string m = "";

		public RegexSearchPattern(string pattern) 
			: this(pattern, 0)
		{
		}

		private RegexOptions regexOptions = RegexOptions.None;

		public RegexSearchPattern(string pattern, int flags) 
		{
			regexOptions = RegexOptions.None;

			// Singleline and Multiline exclude each other here: flags value 3 yields only
			// Singleline, because the else-if skips the Multiline check.
			if ((flags & SingleLineFlag) == SingleLineFlag) 
			{
				regexOptions |= RegexOptions.Singleline;
			}
			else if ((flags & MultiLineFlag) == MultiLineFlag) 
			{
				regexOptions |= RegexOptions.Multiline;
			}

			if ((flags & IgnoreCaseFlag) == IgnoreCaseFlag) 
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}

			// Always added, so case-insensitive matching does not depend on the current culture.
			regexOptions |= RegexOptions.CultureInvariant;
			m = pattern;
		}

		public gZY Search(string input) 
		{
			gZY result = new gZY(input, Regex.Matches(input, m, regexOptions));
			return result;
		}
	}
}
