/*
 * Turns an integer flag set into regex options and runs the stored pattern over a source string,
 * returning the source and its matches in a MatchResult.
 */
using System.Text.RegularExpressions;

namespace App.Files
{
	internal sealed class RegexSearcher
	{
		public RegexSearcher( string sPattern ) : this( sPattern , 0 ){}
		private RegexOptions options = RegexOptions.None;
		private string pattern = "";
		public RegexSearcher( string sPattern , int iOption )
		{
			this.options = RegexOptions.None;
			// Bit 1 (Singleline) wins over bit 2, so iOption 3 yields Singleline without
			// Multiline, while bit 4 adds IgnoreCase independently.
			if(1==(iOption&1))
				options |= RegexOptions.Singleline;
			else if(2==(iOption&2))
				options |= RegexOptions.Multiline;
			if(4==(iOption&4))
				options |= RegexOptions.IgnoreCase;
			this.options |= RegexOptions.CultureInvariant;

			pattern = sPattern;
		}
		public MatchResult FindMatches( string sSource )
		{ 
			MatchResult result = new MatchResult( sSource , Regex.Matches( sSource , pattern , options ) );
			return result;
		}
		// end class
	}
}
