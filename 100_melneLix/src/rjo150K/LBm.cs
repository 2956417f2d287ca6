/*
 * Stores a regex pattern with options derived from bit flags, then matches it against input text,
 * wrapping the input and every match in an LBf.
 */
using System;
using System.Text.RegularExpressions;

namespace rjo150K{
	internal sealed class LBm
	{
        public LBm( string expression )
            : this( expression, 0 ) {
        }

		private RegexOptions options = RegexOptions.None;
		private String pattern = "";
		public LBm(String expression, int flags) {
			options = RegexOptions.None;
			// Bit 1 wins over bit 2: flags 3 yields Singleline without Multiline.
			if ((flags & 1) == 1) options |= RegexOptions.Singleline;
			else if ((flags & 2) == 2) options |= RegexOptions.Multiline;
			if ((flags & 4) == 4) options |= RegexOptions.IgnoreCase;
			options |= RegexOptions.CultureInvariant;
			pattern = expression;
        }

        public LBf w ( String input ) {
			LBf result = new LBf(input, Regex.Matches(input, pattern, options));
			return result;
        }
	}
}
