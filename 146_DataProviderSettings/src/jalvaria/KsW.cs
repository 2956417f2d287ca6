/*
 * Builds regex options from integer flag bits, then matches input strings against the stored
 * pattern and hands the input and its match collection to KsH.
 */
using System.Text.RegularExpressions;
namespace jalvaria
{
    sealed class KsW
    {
        RegexOptions options = RegexOptions.None;
        string pattern = "";
        public KsW(string pattern) : this(pattern, 0)
        {
        }
        public KsW(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2: flags 3 yields Singleline only, because Multiline is checked
            // only when bit 1 is clear.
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
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public KsH w(string input)
        {
            // The pattern is not parsed in the constructor; each call passes it to the static
            // Regex.Matches.
            KsH result = new KsH(input, Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
