/*
 * Wraps a regex pattern and options decoded from an integer bit mask, and passes the string and
 * its matches to MatchResult. The static Replace builds an instance with no option bits and
 * returns either V(replacement) or the untouched subject, chosen by M().
 */
using System.Text.RegularExpressions;

namespace cos160P
{
		sealed class PatternReplacer // Generic REGEX functions
		{

			#region Class Constructor: public PatternReplacer(string pattern):this(pattern,0)
			public PatternReplacer(string pattern):this(pattern,0)
			{
			}
			#endregion
			#region Class Constructor: public PatternReplacer(string pattern, int options)
			/// <summary>
			/// The options are set once in the constructor, and each FindMatches call reuses them.
			/// </summary>
			private RegexOptions			m_recompileOptions=RegexOptions.None;
			private string					m_pattern="";
			public PatternReplacer(string pattern, int options)
			{
				#region Evaluate Options
				// bit 1: Singleline
				// bit 2: Multiline (only when bit 1 is not set)
				// bit 4: IgnoreCase
				m_recompileOptions = RegexOptions.None;

				// Bit 1 overrides bit 2. For example, options 3 gives Singleline only, and options
				// 6 gives Multiline plus IgnoreCase.
				if((options & 1) == 1) 
				{
					m_recompileOptions |= RegexOptions.Singleline;
				} 
				else 
				{
					if((options & 2) == 2) 
					{
						m_recompileOptions |= RegexOptions.Multiline;
					}
				}
				if((options & 4) == 4) 
				{
					m_recompileOptions |= RegexOptions.IgnoreCase;
				}
				// This flag is always added, so IgnoreCase matching does not depend on the current
				// culture.
				m_recompileOptions |= RegexOptions.CultureInvariant;

				#endregion
				// set pattern
				m_pattern = pattern;
			}
			#endregion
			#region Class Method: MatchResult FindMatches(string fromString)
			public MatchResult FindMatches(string fromString)
			{
				// Regex.Matches throws on a null string or pattern, or on an invalid pattern.
				MatchResult		result = new MatchResult(fromString, Regex.Matches(fromString,m_pattern,m_recompileOptions));
				return result;
			}
			#endregion
			#region Class Public Static Method: Replace(string subject, string pattern, string replacement)
			public static string Replace(string subject, string pattern, string replacement)
			{
				// Options 0 leaves only CultureInvariant, so matching here is case-sensitive.
				PatternReplacer		rl_regex = new PatternReplacer(pattern,0);
				MatchResult	rl_match = rl_regex.FindMatches(subject);
				string	rl_result;
				if(rl_match.M())
				{
					rl_result = rl_match.V(replacement);
				}
				else
				{
					rl_result = subject;
				}
				return rl_result;
			}
			#endregion
		}
}
