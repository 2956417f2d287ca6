/*
 * Wraps a regex pattern with options built from a small bit-flag integer and hands all matches in
 * the input to a MatchSet; the static Replace builds one with flag 0 and picks its output from
 * that MatchSet.
 */
using System;
using System.Text.RegularExpressions;

namespace App.Pairs 
{
	internal sealed class RegexReplacer
	{
		private const int SingleLineFlag = 1;

		private const int MultiLineFlag = 2;

		private const int IgnoreCaseFlag = 4;


		public RegexReplacer( string re )
			: this( re, 0 )
		{
			;
		}


		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;


		private String pattern = "";


		public RegexReplacer( string re, int flag )
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Singleline wins over Multiline: flag 3 yields only Singleline, and flag 6 yields
			// Multiline plus IgnoreCase.
			if(( flag & SingleLineFlag ) == SingleLineFlag )
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else if(( flag & MultiLineFlag ) == MultiLineFlag )
			{
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}


			if(( flag & IgnoreCaseFlag ) == IgnoreCaseFlag )
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}


			// Set for every flag value, so IgnoreCase matching does not depend on the current
			// culture.
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;


			// The pattern is only stored, so an invalid one throws when Match runs, not here.
			pattern = re;
		}


		public MatchSet Match( string input )
		{
			MatchSet match = new MatchSet( input, System.Text.RegularExpressions.Regex.Matches(input,pattern,options) );
			return match;
		}


		public static String Replace( string input, string reg, string replace )
		{
			// Flag 0 leaves only CultureInvariant set.
			RegexReplacer regex = new RegexReplacer( reg, 0 );
			MatchSet matcher = regex.Match( input );
			String output;
			if(!matcher.f())
			{
				output = input;
			}
			else
			{
				output = matcher.V( replace );
			}
			return output;
		}
	}
}
