/*
 * Turns a pattern string and integer flag bits into .NET regex options, then matches the pattern
 * against a given text and passes the text and its matches to Hwi.
 */
using System;
using System.Text.RegularExpressions;

namespace soltabex
{
	internal sealed class RegexPattern
	{
		private const int RE_DOT_MATCH_ALL = 1;
		private const int RE_MULTI_LINE = 2;
		private const int RE_IGNORECASE = 4;

		public RegexPattern( string re ) : this(re,0) { }

		private RegexOptions options = RegexOptions.None;
		private String pattern = "";
		public RegexPattern( string re, int flags )
		{
			options = RegexOptions.None;
			// Bit 1 takes precedence over bit 2, so flags 3 give Singleline without Multiline.
			if( ( flags & RE_DOT_MATCH_ALL ) == RE_DOT_MATCH_ALL )	options |= RegexOptions.Singleline;
			else if( ( flags & RE_MULTI_LINE ) == RE_MULTI_LINE )	options |= RegexOptions.Multiline;
			if( ( flags & RE_IGNORECASE ) == RE_IGNORECASE )		options |= RegexOptions.IgnoreCase;
			options |= RegexOptions.CultureInvariant;


			pattern = re;
		}

		public Hwi match( string intext )
		{
			Hwi obj = new Hwi( intext, System.Text.RegularExpressions.Regex.Matches(intext,pattern,options));
			return obj;
		}

	}
}
