/*
 * Turns integer flags into RegexOptions and runs the pattern against an input to produce a
 * RegexMatcher.
 */
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Security.Cryptography;


namespace rxo220u
{
	internal sealed class RegexPattern
	{
	    private RegexOptions					options					= RegexOptions.None;
		private string 							pattern					= "";
		
		public RegexPattern(string pattern) 
			:
			this(pattern, 0)
		{
	    }
	    
	    

	    /// <summary>
	    /// Bit 1 selects Singleline, and bit 2 adds Multiline only when bit 1 is clear, so flags 3
	    /// gives Singleline alone. Bit 4 adds IgnoreCase. CultureInvariant is always added.
	    /// </summary>
	    public RegexPattern(string pattern, int flags)
	    {
			options	= RegexOptions.None;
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
			options |= RegexOptions.CultureInvariant;
			this.pattern	= pattern;
		}
	    
	    
	    
		/// <summary>
		/// The pattern is parsed here and not in the constructor, so an invalid pattern makes
		/// Regex.Matches throw ArgumentException at this point.
		/// </summary>
		public RegexMatcher Matcher(string input)
		{
			return new RegexMatcher(input, Regex.Matches(input, pattern, options));
		}
	}
}
