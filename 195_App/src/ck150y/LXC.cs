/*
 * Translates integer flag bits into regex options, then matches the stored pattern against each
 * input passed to b, wrapping the input and its matches in an LXq.
 */
namespace ck150y
{
	internal sealed class LXC
	{
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
		public LXC(string pattern) : this(pattern, 0)
		{
			// This constructor is intentionally empty.
		}

		public LXC(string pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 wins over bit 2, so flags 3 yields Singleline only and never Multiline.
			if ((flags & 1) == 1)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}

			if ((flags & 4) == 4)
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}

			// CultureInvariant is added whatever the flags, so case-insensitive matching ignores
			// the current culture.
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public LXq b(string input)
		{
			var result = new LXq(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
			return result;
		}
	}
}
