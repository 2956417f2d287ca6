/*
 * Wraps .NET regex matching: the constructor turns a bit-flag integer into RegexOptions and stores
 * the pattern, Match runs that pattern over an input and wraps the results in an Xhc, and the
 * static Replace builds a matcher with no flags and returns either the input itself or the value
 * of t on those matches, depending on I.
 */
using System.Text.RegularExpressions;

namespace rro150c
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 (Singleline) takes precedence, and bit 2 (Multiline) is checked only when bit
			// 1 is clear, so flags 3 gives Singleline alone.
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
			// CultureInvariant is added for every flag value, including 0.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public Xhc Match(string input)
		{
			// The pattern is parsed on each call, so an invalid pattern throws ArgumentException
			// here and not in the constructor.
			Xhc result = new Xhc(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}

		public static string Replace(string input, string pattern, string replacement)
		{
			// Flags 0 gives a case-sensitive match with only CultureInvariant set.
			PatternMatcher matcher = new PatternMatcher(pattern, 0);
			Xhc matches = matcher.Match(input);
			bool flag = !matches.I();
			string result;
			if (flag)
			{
				result = input;
			}
			else
			{
				result = matches.t(replacement);
			}
			return result;
		}
	}
}
