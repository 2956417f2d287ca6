/*
 * Builds regex options from integer flags and matches the stored pattern against input, passing
 * the input and all matches to ggn.
 */
using System.Text.RegularExpressions;
namespace eo160G
{
	internal sealed class ggE
	{
		public ggE(string pattern):this(pattern, 0)
		{
			
		}
		private RegexOptions options = RegexOptions.None;
		
		private string regexPattern = "";
		public ggE(string pattern, int flags)
		{
			options = RegexOptions.None;
			bool notSet = !((flags & 1) == 1);
			if (!notSet)
			{
				options |= RegexOptions.Singleline;
			}
			else
			{
				// Multiline is only checked when bit 1 is clear, so flags 3 yield Singleline
				// alone.
				notSet = !((flags & 2) == 2);
				if (!notSet)
				{
					options |= RegexOptions.Multiline;
				}
			}
			notSet = !((flags & 4) == 4);
			if (!notSet)
			{
				options |= RegexOptions.IgnoreCase;
			}
			// Applied whatever the flags.
			options |= RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}
		public ggn G(string input)
		{
			ggn result = new ggn(input, Regex.Matches(input, regexPattern, options));
			return result;
		}
	}
}
