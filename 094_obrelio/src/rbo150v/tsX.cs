/*
 * Stores a pattern with flag bits turned into RegexOptions at construction, then x matches input
 * against them and wraps the input and its matches in a tsR.
 */
using System;
using System.Text.RegularExpressions;

namespace rbo150v
{
internal sealed class tsX
{
    public tsX(String pattern) : this(pattern, 0)
    {
    }
    RegexOptions options = RegexOptions.None;
    String regexPattern = "";
    public tsX(String pattern, int flags)
        {
        options = RegexOptions.None;
        // Bit 2 gives Multiline only when bit 1 is clear, so flags 3 yields Singleline alone.
        if ((flags & 1) == 1) { options = options | RegexOptions.Singleline; } else if ((flags & 2) == 2) {options|= RegexOptions.Multiline; }
        if ((flags & 4) == 4) options = options | RegexOptions.IgnoreCase;
        // Culture-invariant matching is always added, whatever the flags.
        options |= RegexOptions.CultureInvariant;
        regexPattern = pattern;
    }

    public tsR x(string input)
    {
    tsR result = new tsR(input, Regex.Matches(input, regexPattern, options));
        return result;
    }
}

}
