/*
 * Turns an integer flag set into RegexOptions, keeps the pattern, and runs Regex.Matches over
 * input, wrapping the results with the input in a MatchSet; ReplaceIfMatched chains both for one
 * pattern.
 */
using System;
using System.Text.RegularExpressions;

namespace Addressing
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(String szExpr) : this(szExpr, 0) {}

		const int	kRegexSingleline		= 1;
		const int	kRegexMultiline			= 2;
		const int	kRegexCaseInsensitive	= 4;

		RegexOptions options = RegexOptions.None;
		String expression = "";

		public PatternMatcher(String szExpr, int nOptions)
		{
			options = RegexOptions.None;

			// Singleline wins over Multiline: with nOptions 6, Multiline and IgnoreCase are set;
			// with 3, only Singleline.
			if ((nOptions & kRegexSingleline) == kRegexSingleline)
				options |= RegexOptions.Singleline;
			else if ((nOptions & kRegexMultiline) == kRegexMultiline)
				options |= RegexOptions.Multiline;

			if ((nOptions & kRegexCaseInsensitive) == kRegexCaseInsensitive)
				options |= RegexOptions.IgnoreCase;

			options |= RegexOptions.CultureInvariant;

			expression = szExpr;
		}

		public MatchSet Match(String szInput)
		{
			MatchSet s = new MatchSet(szInput, Regex.Matches(szInput, expression, options));
			return s;
		}

		public static String ReplaceIfMatched(String szInput, String szExpr, String szReplacement)
		{
			PatternMatcher sr = new PatternMatcher(szExpr, 0);
			MatchSet s = sr.Match(szInput);
			String szResult;

			// When q() is false the input is returned as is, without calling f().
			if (s.q() == false)
				szResult = szInput;
			else
				szResult = s.f(szReplacement);

			return szResult;
		}
	};
}
