using System.Text.RegularExpressions;
namespace aldetor
{
    //Expression about "reg", and the string included in a specific number as a group
    internal sealed class LeA
	{
        public LeA(string a) : this(a, 0)
        {
        }

		private RegexOptions options = RegexOptions.None;
		private string pattern = @"";
		public LeA(string a, int c)
		{
			this.options = RegexOptions.None;
			// Bit 1 takes precedence: with c = 3, bit 2 is skipped and only Singleline is set.
			if ((c & 1) == 1)
			{
				this.options |= RegexOptions.Singleline;
			}
			else if ((c & 2) == 2)
			{
				this.options |= RegexOptions.Multiline;
			}
			if ((c & 4) == 4)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
            // Set for every c, so case-insensitive matching ignores the current culture.
            this.options |= RegexOptions.CultureInvariant;
			this.pattern = a;
		}

        // based on regex(string1, regex-related pattern) to get a full result, including all of group mapper;

		public Lez S(string a)
		{
		    Lez result = new Lez(a, Regex.Matches(a, pattern, this.options));
			return result;
		}
	}
}
