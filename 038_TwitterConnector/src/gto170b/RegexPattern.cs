/*
 * Builds RegexOptions from integer flag bits and runs the stored pattern over input, wrapping the
 * matches with the input in a JyO.
 */
using System;
using System.Text.RegularExpressions;

namespace gto170b {
	internal sealed class RegexPattern
	{
		public RegexPattern(String pattern) : this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private String patternText = String.Empty;

		public RegexPattern(String pattern, Int32 flags)
		{
			options = RegexOptions.None;
			// Bit 1 (Singleline) overrides bit 2, so flags 3 yields Singleline only, while flags 6
			// yields Multiline and IgnoreCase.
			if ((flags & 1) == 1)
			{
				options = options | RegexOptions.Singleline;
			}
			else
			{
				if ((flags & 2) == 2)
				{
					options = options | RegexOptions.Multiline;
				}
			}

			if ((flags & 4) == 4)
			{
				options = options | RegexOptions.IgnoreCase;
			}

			// Added for every flag value, including 0.
			options = options | RegexOptions.CultureInvariant;
			patternText = pattern;
		}

		public JyO Matches(String input)
		{
			JyO result = new JyO(input, Regex.Matches(input, patternText, options));
			return result;
		}
	}
}
