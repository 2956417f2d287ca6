/*
 * Builds RegexOptions from an integer of bit flags, keeps them with a pattern, and wraps the
 * matches of that pattern in an input into a MatchSet. The static helper builds a replacer with no
 * flags and returns either the input unchanged or what the MatchSet gives for the replacement.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace App.Session
{
    internal sealed class RegexReplacer
    {
		public RegexReplacer(string pattern) : this(pattern, 0)
		{
		}

		public RegexReplacer(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 (Singleline) wins over bit 2 (Multiline): flags 3 yields Singleline only,
			// flags 6 yields Multiline with IgnoreCase.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				flag = ((flags & 2) == 2);
				if (flag)
				{
					this.options |= RegexOptions.Multiline;
				}
			}
			flag = ((flags & 4) == 4);
			if (flag)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchSet GetMatches(string input)
		{
			// The pattern is first parsed here, so an invalid pattern throws ArgumentException on
			// this call rather than in the constructor.
			MatchSet result = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}

		public static string ReplaceIfMatch(string input, string pattern, string replacement)
		{
			// Flags 0 leaves only CultureInvariant set.
			RegexReplacer replacer = new RegexReplacer(pattern, 0);
			MatchSet matches = replacer.GetMatches(input);
			string result;
			bool flag = !matches.i();
			if (flag)
			{
				result = input;
			}
			else
			{
				result = matches.Q(replacement);
			}
			return result;
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
	}
}
