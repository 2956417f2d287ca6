using System;
using System.Text.RegularExpressions;

namespace DataProvider
{
	

	/// <summary> Matches input against a regular-expression pattern. </summary> 
	internal class RegexMatcher
	{
		/// <summary>
		/// Default constructor. This constructor does not accept any options.
		/// </summary>
		/// <param name="pattern">Regex pattern
		/// </param>
		public RegexMatcher(System.String pattern):this(pattern, 0)
		{
		}
		
		private RegexOptions recompileFlags = RegexOptions.None;
		
		/// <summary> Constructor. This constructor accepts option bits:
		/// 1 = single line, 2 = multi line (only when 1 is not set), 4 = ignore case.
		/// </summary>
		/// <param name="pattern">Regex pattern
		/// </param>
		/// <param name="matchflags">Options on how to interpret the regex pattern
		/// </param>
		public RegexMatcher(System.String pattern, int matchflags)
		{
			recompileFlags = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 wins over bit 2, so Singleline and Multiline are never set together.
			if ((matchflags & 1) == 1)
			{
				recompileFlags |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else if ((matchflags & 2) == 2)
			{
				recompileFlags |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}
			
			if ((matchflags & 4) == 4)
			{
				recompileFlags |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			
			// CultureInvariant is always added, so case-insensitive matching does not depend on
			// the current culture.
			recompileFlags |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}
		
		/// <summary> Checks whether a string is matching the predefined regular-expression
		/// definition.
		/// </summary>
		/// <param name="input">the string to check
		/// </param>
		/// <returns> <code>boolean</code> of the answer
		/// </returns>
		public bool IsMatch(System.String input)
		{
			// The static Regex methods are used, so the pattern is parsed or taken from the Regex
			// cache on every call.
			return System.Text.RegularExpressions.Regex.IsMatch(input, regexPattern, recompileFlags);
		}
		
		/// <summary> Creates the result </summary>
		/// <param name="input">the string to search
		/// </param>
		/// <returns> the result
		/// </returns>
		public MatchEnumerator Matches(System.String input)
		{
			MatchEnumerator m = new MatchEnumerator(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, recompileFlags));
			
			return m;
		}
		
		/// <summary> The regex pattern</summary>
		private System.String regexPattern = "";
	}
}
