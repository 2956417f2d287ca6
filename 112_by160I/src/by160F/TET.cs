/*
 * Holds a regex pattern and options built from a flag bit mask, then finds all matches of that
 * pattern in a given input string and wraps them in a TEp. The constructor only sets the options,
 * and each call to i runs the search.
 */
namespace by160F
{
    internal sealed class TET
    {
        public TET(string pattern)
            : this(pattern, 0) {}
        System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        string regexPattern = "";
        public TET(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 takes precedence over bit 2, so flags 3 gives Singleline without Multiline.
            if ((flags & 1) == 1)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }

            if ((flags & 4) == 4)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }

            // CultureInvariant is always added, so case-insensitive matching does not depend on
            // the current culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        public TEp i(string input)
        {
            // The pattern is first parsed here, not in the constructor, so an invalid pattern
            // throws only when i is called.
            TEp result = new TEp(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, options));
            return result;
        }
    }
}
