/*
 * Turns an integer bit mask into regex engine options and runs the stored pattern against input
 * text, wrapping the source and its matches in an MbG.
 */
using System.Text.RegularExpressions;

namespace cos160A
{
	/// <summary>
	/// Compiles a regular expression pattern and produces resulting MbG.
	/// </summary>
	sealed internal class RegexMatcher
	{
		private const int SingleLineFlag = 1;
		private const int MultilineFlag = 2;
		private const int CaseInsensitiveFlag = 4;

		public RegexMatcher(string pattern) : this(pattern, 0) {}

		public RegexMatcher(string pattern, int options)
		{
			_engineOptions = RegexOptions.None;
			bool b;
			// Bit 1 overrides bit 2. For example, options 3 gives Singleline without Multiline,
			// because Multiline is tested only in the else branch.
			b = ((options & SingleLineFlag) == SingleLineFlag);
			if (b) _engineOptions |= RegexOptions.Singleline;
			else
			{
				b = ((options & MultilineFlag) == MultilineFlag);
				if (b) _engineOptions |= RegexOptions.Multiline;
			}
			b = ((options & CaseInsensitiveFlag) == CaseInsensitiveFlag);
			if (b) _engineOptions |= RegexOptions.IgnoreCase;
			// This is added whatever the mask, so case-insensitive matching under bit 4 does not
			// depend on the current culture.
			_engineOptions |= RegexOptions.CultureInvariant;
            _pattern = pattern;
		}

		private RegexOptions _engineOptions = RegexOptions.None;
        private string _pattern = "";

		public MbG GetMatches(string src)
		{
            MbG ff;
            ff = new MbG(src, Regex.Matches(src, _pattern, _engineOptions));
			return ff;
		}
	}
}
