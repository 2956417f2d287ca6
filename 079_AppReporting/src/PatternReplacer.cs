/*
 * Wraps .NET regular expressions: an integer flag set picks the RegexOptions, Matches hands the
 * stored pattern's matches to RecordReader, and the static Replace returns the input unchanged
 * unless RecordReader reports success.
 */
using System;
using System.Text.RegularExpressions;

namespace App.Reporting
{
	internal sealed class PatternReplacer
	{
		#region Class Methods

		public PatternReplacer( string pattern ) : this( pattern, 0 ) { }

		private RegexOptions _options = RegexOptions.None;
		private string _patternKernel = "";

		public PatternReplacer( string pattern, int options )
		{
			_options = RegexOptions.None;
			// Bit 1 takes precedence over bit 2, so with options 3 only Singleline is set and
			// Multiline is not.
			if ( ( options & 1 ) == 1 )
			{
				_options = _options | RegexOptions.Singleline;
			}
			else if ( ( options & 2 ) == 2 )
			{
				_options = _options | RegexOptions.Multiline;
			}
			if ( ( options & 4 ) == 4 )
			{
				_options = _options | RegexOptions.IgnoreCase;
			}
			// CultureInvariant is added for every flag value, so IgnoreCase does not depend on the
			// current culture.
			_options = _options | RegexOptions.CultureInvariant;
			_patternKernel = pattern;
		}

		public RecordReader Matches( string input )
		{
            MatchCollection mc = Regex.Matches(input, _patternKernel, _options);
            RecordReader wm = new RecordReader(input, mc);
			return wm;
		}

		public static string Replace( string input, string pattern, string replacement )
		{
			PatternReplacer wr = new PatternReplacer( pattern, 0 );
			RecordReader wm = wr.Matches( input);
			string retval;
			if ( wm.Success() == false )
			{
				retval = input;
			}
			else
			{
				retval = wm.Replace( replacement );
			}
			return retval;
		}
		#endregion Class Methods


	}
}
