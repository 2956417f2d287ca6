/*
 * Maps integer flag bits to regex options once at construction, then each Match call runs the
 * stored pattern over its input and wraps the input with every match found.
 */
using System.Text.RegularExpressions;

namespace rfo150J {
internal sealed class PatternMatcher {
    public PatternMatcher(string pattern) : this(pattern, 0) {}

    private RegexOptions options = RegexOptions.None;
    private string pattern = "";

    public PatternMatcher(string pattern, int flags)
    {
        options = RegexOptions.None;

        // Bit 1 selects Singleline and, when it is set, bit 2 is never checked, so flags 3 yields
        // Singleline only.
        bool set = ((flags & 1) == 1);
        if (set) options |= RegexOptions.Singleline;
        else {
            set = ((flags & 2) == 2);
            if (set) options |= RegexOptions.Multiline;
        }

        set = ((flags & 4) == 4);
        if (set) options |= RegexOptions.IgnoreCase;
        // Added whatever the flags.
        options |= RegexOptions.CultureInvariant;
        this.pattern = pattern;
    }

    public qCN Match(string input)
    {
        qCN result = new qCN(input, Regex.Matches(input, pattern, options));
        return result;
    }

} // class PatternMatcher

} // namespace rfo150J
