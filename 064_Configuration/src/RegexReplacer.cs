using System;
using System.Text.RegularExpressions;

namespace Configuration
{
	/// <summary>
	/// Wrapper around some Regex Classes - used to streamline regular expression operations.
	/// </summary>
	internal sealed class RegexReplacer
	{
		/// <summary>
		/// Bit flags combined by OR, e.g. options 5 means single-line plus ignore-case.
		/// </summary>
		private const int SingleLineMode = 1;
		private const int MultiLineMode = 2;
		private const int IgnoreCase = 4;

		/// <summary>
		/// Initialize Regular Expression with Pattern to find.
		/// </summary>
		/// <param name="pattern">Regular Expression Pattern Used to Find string.</param>
		public RegexReplacer( string pattern ): this( pattern, 0x00 )
		{
		}

		/// <summary>
		/// Initialize Regular Expression with Pattern to find.
		/// </summary>
		/// <param name="pattern">Regular Expression Pattern Used to Find string.</param>
		/// <param name="options">Regular Expression Options.</param>
		public RegexReplacer( string pattern, int options )
		{
			this.regexOptions = RegexOptions.None;

			// If both mode bits are set, only Singleline is applied, because the else-if skips
			// Multiline.
			if ( ( options & SingleLineMode ) == SingleLineMode )
			{
				this.regexOptions |= RegexOptions.Singleline;
			}
			else if ( ( options & MultiLineMode ) == MultiLineMode )
			{
				this.regexOptions |= RegexOptions.Multiline;
			}

			if ( ( options & IgnoreCase ) == IgnoreCase )
			{
				this.regexOptions |= RegexOptions.IgnoreCase;
			}

			// Always added, so ignore-case matching does not depend on the current culture.
			this.regexOptions |= RegexOptions.CultureInvariant;

			this.regexPattern = pattern;
		}

		private RegexOptions regexOptions = RegexOptions.None;
		private string regexPattern = "";

		/// <summary>
		/// Finds distinct locations for values in the string argument that match the Pattern specified 
		/// in the constructor.
		/// </summary>
		/// <param name="input">String to Scan for Matches.</param>
		/// <returns>Instance of MatchSet.</returns>
		public MatchSet Match( string input )
		{
			// The pattern is only parsed here, so an invalid pattern throws here and not in the
			// constructor.
			MatchSet val = new MatchSet( input, Regex.Matches( input, this.regexPattern, this.regexOptions ) );

			return val;
		}

		/// <summary>
		/// Utility Function to Find String in Source and Replace With a new String Value.
		/// </summary>
		/// <param name="pSource">Source String.</param>
		/// <param name="pFind">String to Find.</param>
		/// <param name="pReplace">String to Replace With.</param>
		/// <returns>Converted String.</returns>
		public static string Replace( string pSource, string pFind, string pReplace )
		{
			// Options 0 means Replace is always case-sensitive and uses neither line mode.
			RegexReplacer rex = new RegexReplacer( pFind, 0 );
			MatchSet matches = rex.Match( pSource );

			string result;
			// With no match, the source instance itself is returned.
			if ( !matches.hasMatches() )
			{
				result = pSource;
			}
			else
			{
				result = matches.replaceWithPattern( pReplace );
			}

		  return result;
		}
	}
}
