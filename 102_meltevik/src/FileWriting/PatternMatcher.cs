/*
 * Turns integer flag bits into RegexOptions once at construction, then runs the stored pattern
 * against each input and wraps the results with that input.
 */
using System;
using System.Text.RegularExpressions;
namespace FileWriting {
// Holds a regex pattern and its options for matching input strings.
internal sealed class PatternMatcher
{
    public PatternMatcher(string pattern) : this(pattern, 0) {}
    
    private RegexOptions options = RegexOptions.None;
    private string pattern = "";
    public PatternMatcher(string pattern, int flags)
    {
        this.options = RegexOptions.None;
        // Bit 1 selects Singleline and skips the Multiline check, so flags 3 gives Singleline
        // only.
        bool notSet = !((Convert.ToInt32(flags) & 1) == 1);
        if (!notSet)
            this.options |= RegexOptions.Singleline;
        else
        {
            notSet = !((Convert.ToInt32(flags) & 2) == 2);
            if (!notSet)
                this.options |= RegexOptions.Multiline;
        }
        // Bit 4 adds IgnoreCase on its own; CultureInvariant is added whatever the flags.
        notSet = !((Convert.ToInt32(flags) & 4) == 4);
        if (!notSet)
            this.options |= RegexOptions.IgnoreCase;
        this.options |= RegexOptions.CultureInvariant;
        this.pattern = pattern;
    }
    
    // Parameters:
    //   input:
    //     The string to search for a match.
    public PatternMatches Matches(string input)
    {
        // An invalid pattern throws here on each call, not in the constructor.
        PatternMatches matches = new PatternMatches(input, Regex.Matches(input, this.pattern, this.options));
        return matches;
    }
}
} // namespace
