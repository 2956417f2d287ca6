using System.Text.RegularExpressions;

namespace mivavik170g
{
	/// <summary>This class represents a regular expression engine.</summary>
	/// <summary>It's just a thin wrapper around .Net's Regex engine to allow parsing options to be specified in a friendlier manner.</summary>
	
	internal sealed class RegexEngine
	{
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		public RegexEngine(string pattern) : this(pattern,0)
		{}
		public RegexEngine(string pattern, int flags){
			unchecked{
				options = System.Text.RegularExpressions.RegexOptions.None;
				// Singleline wins when bits 1 and 2 are both set, because the Multiline bit is
				// only checked when bit 1 is clear.
				if((flags & 1) == 1)
				{
					options |= System.Text.RegularExpressions.RegexOptions.Singleline;
				}
				else if((flags & 2) == 2)
				{
					options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
				if((flags & 4) == 4)
				{
					options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
				}
				// CultureInvariant is added whatever the flags are, so IgnoreCase matching does
				// not depend on the current culture.
				options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
				// The pattern is not parsed here, so an invalid pattern fails only later, as an
				// ArgumentException from Matches.
				this.pattern = pattern;
			}
		}
		/// <summary>This method is used to find matches within a given string.</summary>
		/// <param name="input">The input string to find matches in.</param>
		/// <returns>A match object.</returns>
		
		public aZJ Matches(string input)
		{
			aZJ result = new aZJ(input,System.Text.RegularExpressions.Regex.Matches(input,pattern,options));
			return result;
		}
		/// <summary>This method is used to find and replace all the matches in a string using the .Net regex object.</summary>
		/// <param name="input">The string containing the text to match against.</param>
		/// <param name="pattern">The string containing the pattern string.</param>
		/// <param name="replacement">The string containing the text to replace matches with.</param>
		/// <returns>A new string with the matches replaced by the content specified in the third parameter.</returns>
		
		public static string ReplaceAll(string input, string pattern, string replacement)
		{
			// Flags 0 gives case-sensitive matching with default line handling.
			RegexEngine engine = new RegexEngine(pattern, 0);
			aZJ matches = engine.Matches(input);
			string result;
			if(!matches.o())
			{
				result = input;
			}
			else
			{
				result = matches.J(replacement);
			}
			return result;
		}
	}
}
