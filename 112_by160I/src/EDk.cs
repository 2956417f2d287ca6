/*
 * Maps bit flags to regex options and hands every match of the stored pattern in an input, with
 * that input, to an EDD.
 */
using System.Text.RegularExpressions;

#pragma warning disable 219
namespace by160I
{
	internal sealed class EDk
	{
		private RegexOptions options = RegexOptions.None;
		private string pattern = "";
		public EDk(string regexPattern) : this(regexPattern, 0)
		{
		}
			
		public EDk(string regexPattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 wins over bit 2: flags 3 yields Singleline only.
			if ((flags & 1) == 1)
			{
				options |= RegexOptions.Singleline;
			}
			else
			{
				if ((flags & 2) == 2)
				{
					options |= RegexOptions.Multiline;
				}
			}
			if ((flags & 4) == 4)
			{
				options |= RegexOptions.IgnoreCase;
			}
			// Always added, whatever the flags.
			options |= RegexOptions.CultureInvariant;
			pattern = regexPattern;
		}

		public EDD c(string input)
		{
			EDD result = new EDD(input, Regex.Matches(input, pattern, options));
			return result;
		}
	}
}
