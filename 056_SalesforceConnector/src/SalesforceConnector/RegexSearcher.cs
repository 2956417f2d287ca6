/*
 * Turns an integer bit mask into regex options and runs the stored pattern over input text,
 * returning the matches inside a SearchResult. The two-argument constructor fixes both options and
 * pattern before any Search call.
 */
namespace SalesforceConnector
{
	////////////////////////////////////////
	// RegexSearcher
	////////////////////////////////////////
	internal sealed class RegexSearcher
	{
		internal static byte[] ScratchBytes;
		public RegexSearcher(string pattern) : this(pattern, 0)
		{
		}
		private System.Text.RegularExpressions.RegexOptions options = 
			System.Text.RegularExpressions.RegexOptions.None;
		private string searchPattern = "";
		/// <summary>
		/// Bit 1 selects Singleline and excludes bit 2 (Multiline); bit 4 adds IgnoreCase;
		/// CultureInvariant is always added, so flags 7 yields Singleline, IgnoreCase and
		/// CultureInvariant.
		/// </summary>
		public RegexSearcher(string pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			bool notSet = !((flags & 1) == 1);
			if (!notSet)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				notSet = !((flags & 2) == 2);
				if (!notSet)
				{
					options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			notSet = !((flags & 4) == 4);
			if (!notSet)
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			searchPattern = pattern;
		}
		/// <summary>
		/// The static Regex.Matches is called with the stored pattern and options on each call.
		/// </summary>
		public SearchResult Search(string input)
		{
			SearchResult result = new SearchResult(input, System.Text.RegularExpressions.Regex.Matches(input, searchPattern, 
				options));
			return result;
		}
	}
}
