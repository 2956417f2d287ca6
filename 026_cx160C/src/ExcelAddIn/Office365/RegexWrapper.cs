/*
 * Maps an integer option mask to RegexOptions, runs the stored pattern through Regex.Matches and
 * passes the input and results to MatchesWrapper; the static Replace builds on this with no
 * options.
 */
using System;
using Microsoft.VisualBasic;
using System.Text.RegularExpressions;
namespace ExcelAddIn.Office365
{
	//**********************************************************
	// * Class:		RegexWrapper
	// * Purpose:	System.Text.RegularExpressions.Regex wrapper.
	// *********************************************************
	internal sealed class RegexWrapper
	{
		public RegexWrapper(string pattern):this(pattern, 0)
		{
		}
		private RegexOptions regexOptions = RegexOptions.None;
		private string regexPattern = "";
		public RegexWrapper(string pattern, int options)
		{
			regexOptions = RegexOptions.None;
			// Bit 1 wins over bit 2: options 3 gives Singleline without Multiline, while 5 gives
			// Singleline with IgnoreCase.
			if ((options & 1) == 1)
			{
				regexOptions |= RegexOptions.Singleline;
			}
			else if ((options & 2) == 2)
			{
				regexOptions |= RegexOptions.Multiline;
			}
			if ((options & 4) == 4)
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}
			
			// Added for every mask, including 0.
			regexOptions |= RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}
		public MatchesWrapper Matches(string input)
		{
			MatchesWrapper matches = new MatchesWrapper(input, Regex.Matches(input, regexPattern, regexOptions));
			return matches;
		}
		public static string Replace(string input, string pattern, string replacement)
		{
			RegexWrapper regex = new RegexWrapper(pattern, 0);
			MatchesWrapper matches = regex.Matches(input);
			string result;
			// With no match, the input comes back unchanged without calling
			// MatchesWrapper.Replace.
			if (!matches.HasMatches())
			{
				result = input;
			}
			else
			{
				result = matches.Replace(replacement);
			}
			return result;
		}
	}
}
