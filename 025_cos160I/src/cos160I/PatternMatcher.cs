using System;
using System.Text.RegularExpressions;

namespace cos160I
{
	/// <summary>
	/// Matches a regular expression pattern against text.
	/// </summary>
	internal sealed class PatternMatcher
	{

        #region Implementation Data

        private RegexOptions options = RegexOptions.None;
		private String pattern = "";

		#endregion

		#region Constructors


		public PatternMatcher (string reg) : this (reg, 0) 
        {
		}

		public PatternMatcher (string reg, int opts) 
		{
		
			options=RegexOptions.None;
			// Bit 1 wins over bit 2, so opts 3 gives Singleline only and opts 6 gives Multiline
			// with IgnoreCase.
			if ((opts & 1)==1)
			{
				options |= RegexOptions.Singleline;
			}
			else if ((opts & 2)==2)
			{
				options |= RegexOptions.Multiline;
			}
			if ((opts & 4)==4)
			{
				options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			pattern=reg;
		}


        #endregion


		#region Matching

		/// <summary>
		/// Wraps the Regex.Matches () Method's functionality.
		/// </summary>
		/// <param name="text">The text to be matched.</param>
		/// <returns>All sub-strings of text matching the regular expression pattern.</returns>
		public RegexMatchSet Matches (string text)
		{
			// An invalid pattern surfaces only here, as an ArgumentException, because the
			// constructor never parses it.
			RegexMatchSet mo=new RegexMatchSet(text,Regex.Matches(text,pattern,options));
			return mo;
		}

		#endregion
	}
}
