/*
 * Wraps .NET regular expressions: the constructor turns an integer flag set into RegexOptions and
 * stores it with the pattern, Match runs both against input and wraps the results with that input
 * in a RegexMatchSet, and ReplaceMatches chains the two.
 */
using System.Text.RegularExpressions;

namespace XeroRsbScripts
{
	internal sealed class PatternMatcher
	{		
		public PatternMatcher(string pattern) : this(pattern, 0)
		{				
		}
		
		System.Text.RegularExpressions.RegexOptions regexOptions = System.Text.RegularExpressions.RegexOptions.None;		

		string regexPattern = "";
		
		public PatternMatcher(string pattern, int options)
		{						
			regexOptions =	System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 takes priority over bit 2, so options 3 yields Singleline without Multiline.
			if ((options & 1) == 1)			
			{
				regexOptions |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			if ((options & 2) == 2)
			{
				regexOptions = regexOptions | System.Text.RegularExpressions.RegexOptions.Multiline;
			}

			if ((options & 4) == 4)
			{
				regexOptions = regexOptions | System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}

			// CultureInvariant is added for every flag value, including 0.
			regexOptions |=	System.Text.RegularExpressions.RegexOptions.CultureInvariant;
						
			regexPattern = pattern;
		}

		public RegexMatchSet Match(string input)
		{
			RegexMatchSet match = new RegexMatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, regexOptions));
			return match;
		}
		
		public static string ReplaceMatches(string expr,string pattern,string replacement)
		{
			// Option 0 leaves only CultureInvariant, so this matching is case-sensitive.
			PatternMatcher matcher = new PatternMatcher(pattern, 0);			
			RegexMatchSet matches = matcher.Match(expr);
			
			string result;

			if (!matches.s())
			{
				result = expr;
			}
			else
			{
				result = matches.m(replacement);				
			}

			return result;
		}
	}
}
