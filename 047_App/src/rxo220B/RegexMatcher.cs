/*
 * Builds RegexOptions from flag bits once, then applies the stored pattern to each input given to
 * Matches.
 */
using System.Text.RegularExpressions;
namespace rxo220B
{
	internal sealed class RegexMatcher
	{
		RegexOptions regexOptions = RegexOptions.None;
		string pattern = "";
		public RegexMatcher(string input) : this(input, 0)
		{
		}
		public RegexMatcher(string input, int options)
		{
			regexOptions = RegexOptions.None;
			// Bit 2 counts only when bit 1 is clear, so options 3 yields Singleline alone.
			if ((options & 1) == 1)
			{
				regexOptions |= RegexOptions.Singleline;
			}
			else
			{
				if ((options & 2) == 2)
				{
					regexOptions |= RegexOptions.Multiline;
				}
			}
			if ((options & 4) == 4)
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}
			regexOptions |= RegexOptions.CultureInvariant;
			pattern = input;
		}
		public oZm Matches(string input)
		{
			// Each call reruns the pattern, and the input and its matches go together into oZm.
			oZm o = new oZm(input, Regex.Matches(input, pattern, regexOptions));
			return o;
		}
	}
}
