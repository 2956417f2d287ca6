/*
 * Wraps a regular expression pattern, turns integer flags into RegexOptions, and runs it over
 * input strings, handing the input and its matches to a TUs object.
 */
using System.Text.RegularExpressions;

namespace quatedor
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string pattern) : this(pattern, 0)
        {
        }
        RegexOptions options = RegexOptions.None;
        string expression = "";
        public RegexMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 selects Singleline; bit 2 adds Multiline only when bit 1 is clear, so flags 3
            // yields Singleline alone.
            bool flagClear = !((flags & 1) == 1);
            if (!flagClear)
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                flagClear = !((flags & 2) == 2);
                if (!flagClear)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            flagClear = !((flags & 4) == 4);
            if (!flagClear)
            {
                options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flag value.
            options |= RegexOptions.CultureInvariant;
            expression = pattern;
        }
        public TUs Matches(string input)
        {
            TUs result = new TUs(input, Regex.Matches(input, expression, options));
            return result;
        }
    }
}
