/*
 * Turns integer flag bits into .NET RegexOptions and stores a pattern. Matches runs that pattern
 * against input and wraps the result in a RegexMatchSet. The static Replace builds an instance
 * with no flags, matches once, and passes the replacement to that set.
 */
using System;
using System.Text.RegularExpressions;

namespace App.DateFunctions {
	// Regex shortcut class
	// Regex Class With Built-in Extended Flags
	internal sealed class PatternReplacer {
		// Flags
		private const int DotAll = 1;
		private const int MultiLine = 2;
		private const int IgnoreCase = 4;

		// Fields
		private RegexOptions options = RegexOptions.None;
		private string regexPattern = "";

		// Constructors
		public PatternReplacer( string pattern ) : this( pattern, 0 ) { }
		public PatternReplacer( string pattern, int flags ) {
			options = RegexOptions.None;
			// DotAll and MultiLine exclude each other: flags 3 sets only Singleline, because the
			// else-if skips Multiline.
			if ( ( flags & DotAll ) == DotAll ) {
				options |= RegexOptions.Singleline;
			} else if ( ( flags & MultiLine ) == MultiLine ) {
				options |= RegexOptions.Multiline;
			}

			if ( ( flags & IgnoreCase ) == IgnoreCase ) {
				options |= RegexOptions.IgnoreCase;
			}
			// CultureInvariant is added for every flag value, including 0, so IgnoreCase ignores
			// the current culture.
			options |= RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}

		public RegexMatchSet Matches( string input ) {
			RegexMatchSet search = new RegexMatchSet( input, Regex.Matches( input, regexPattern, options ) );
			return search;
		}

		// Replace
		public static string Replace( string source, string pattern, string replacement ) {
			PatternReplacer re = new PatternReplacer( pattern, 0 );
			RegexMatchSet search = re.Matches( source );
			// The source comes back unchanged when k() is false; S runs only otherwise.
			if ( !search.k() ) {
				return source;
			} else {
				return search.S( replacement );
			}
		}
	}
}
