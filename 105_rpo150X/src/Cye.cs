/*
 * Turns integer flag bits into RegexOptions once in the constructor; each N call then matches the
 * stored pattern against its input and passes the input and matches to Cyq.
 */
using System.Text.RegularExpressions;

namespace rpo150X
{
    internal sealed class Cye
    {
        public Cye(string pattern) : this(pattern, 0)
        {
        }

        RegexOptions options = RegexOptions.None;
        string regexPattern = "";

        public Cye(string pattern, int flags)
        {
            // Bit 2 is checked only when bit 1 is clear, so flags 3 gives Singleline without
            // Multiline; bit 4 adds IgnoreCase on its own.
            options = RegexOptions.None; bool isSet = ((flags & 1) == 1); if (isSet) { options |= RegexOptions.Singleline; } else
            { { isSet = ((flags & 2) == 2); if (isSet) { options |= RegexOptions.Multiline; } } }
            { { isSet = ((flags & 4) == 4); if (isSet) { options |= RegexOptions.IgnoreCase; } } }
            options |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        public Cyq N(string input)
        {
            Cyq result = new Cyq(input, Regex.Matches(input, regexPattern, options));

            return result;
        }
    }
}
