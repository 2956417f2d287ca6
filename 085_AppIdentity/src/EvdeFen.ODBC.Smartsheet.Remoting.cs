/*
 * Wraps .NET regular expressions: a pattern and bit flags become RegexOptions, matching yields a
 * MatchSet, and ReplaceMatch replaces only when something matched.
 */
using System;
using System.Text.RegularExpressions;

namespace App.Identity
{
	
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern)
			: this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		/// <summary>
		/// Bit 1 gives Singleline, and bit 2 gives Multiline only when bit 1 is clear. Bit 4 adds
		/// IgnoreCase, and CultureInvariant is always added. For example, flags 3 gives Singleline
		/// without Multiline.
		/// </summary>
		public RegexMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			bool notSet = !((flags & 1) == 1);
			if (!notSet)
			{
				options |= RegexOptions.Singleline;
			}
			else
			{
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
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchSet Matches(string input)
		{
			MatchSet matchSet = new MatchSet(input, Regex.Matches(input, pattern, options));
			return matchSet;
		}

		public static string ReplaceMatch(string input, string pattern, string replacement)
		{
			RegexMatcher matcher = new RegexMatcher(pattern, 0);
			MatchSet matchSet = matcher.Matches(input);
			string result;
			bool hasMatches = matchSet.HasMatches();
			// With no match, the input string is returned unchanged.
			if (!hasMatches)
			{
				result = input;
			}
			else
			{
				result = matchSet.Replace(replacement);
			}
			return result;
		}
	}
}
