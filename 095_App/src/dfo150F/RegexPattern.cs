/*
 * Turns the flag bits into .NET RegexOptions once and stores the pattern text, then runs that
 * pattern over the input on each Match call and passes the input and its match collection to aji.
 */
using System;

namespace dfo150F {
	internal sealed class RegexPattern
	{
		public const int SingleLine = 1;
		public const int MultiLine = 2;
		public const int IgnoreCase = 4;

		public RegexPattern(string pattern) : this(pattern, 0) {}

		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string patternText = "";
		/// <summary>
		/// Constructs a regular expression from the specified String.
		/// <p>flags is a combination of SingleLine, MultiLine, and IgnoreCase.</p>
		/// </summary>
		public RegexPattern(string pattern, int flags) {
			this.options = System.Text.RegularExpressions.RegexOptions.None; // RegexOptions.None = 0x0000
			// SingleLine wins over MultiLine: flags 3 yields only Singleline.
			if ((flags & SingleLine) == SingleLine) {
				this.options |= System.Text.RegularExpressions.RegexOptions.Singleline; // RegexOptions.Singleline = 0x0010
			} else {
				if ((flags & MultiLine) == MultiLine) {
					this.options |= System.Text.RegularExpressions.RegexOptions.Multiline; // RegexOptions.Multiline = 0x0002
				}
			}

			if ((flags & IgnoreCase) == IgnoreCase) {
				this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase; // RegexOptions.IgnoreCase = 0x0001
			}
			// Added for every flag combination, so IgnoreCase matching does not depend on the
			// current culture.
			this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.patternText = pattern;
		}

		public aji Match(string input)
		{
			// The pattern is only parsed here, so an invalid pattern throws ArgumentException from
			// Match, not from the constructor.
			aji result = new aji(input, System.Text.RegularExpressions.Regex.Matches(input, this.patternText, this.options));
			return result;
		}
	}

}
