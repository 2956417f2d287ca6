/*
 * Turns an integer bit mask into .NET regex options, keeps them with a pattern, and runs that
 * pattern over input strings, passing the input and its match collection to AGn.
 */
namespace dlo150H
{
    internal sealed class RegexSearcher
    {
		public RegexSearcher(string pattern) : this(pattern, 0)
		{
		}
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		public RegexSearcher(string pattern, int flags)
		{
		    this.options = System.Text.RegularExpressions.RegexOptions.None;
		    bool notSet = !((flags & 1) == 1);
			if (!notSet)
			{
			    this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
            else
			{
			    // Bit 2 is checked only when bit 1 is clear, so flags 3 yields Singleline without
			    // Multiline.
			    notSet = !((flags & 2) == 2);
				if (!notSet)
				{
				    this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
		    notSet = !((flags & 4) == 4);
			if (!notSet)
			{
			    this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
            // Added for every flags value, including 0.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		public AGn Match(string input)
		{
			AGn result = new AGn(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
			return result;
		}
    }
}
