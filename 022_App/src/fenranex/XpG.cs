/*
 * Builds regex options from bit flags and applies the stored pattern to input strings, passing
 * each input and its match collection to Xpr.
 */
using System.Text.RegularExpressions;


namespace fenranex

{


	internal sealed class XpG

	{

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public XpG(string pattern)

			: this(pattern, 0)

		{

		}

		public XpG(string pattern, int flags)

		{

			options = RegexOptions.None;

			// Bit 1 takes precedence over bit 2, so flags 3 yields Singleline without Multiline.
			if ((flags & 1) == 1)

			{

				options |= RegexOptions.Singleline;

			}

			else if ((flags & 2) == 2)

			{

				options |= RegexOptions.Multiline;

			}

			if ((flags & 4) == 4)

			{

				options |= RegexOptions.IgnoreCase;

			}

			// Culture-invariant matching is always added, whatever the flags.
			options |= RegexOptions.CultureInvariant;

			this.pattern = pattern;

		}

		public Xpr g(string input)

		{

			var result = new Xpr(input, Regex.Matches(input, pattern, options));

			return result;

		}	// method

	}	// class


}
