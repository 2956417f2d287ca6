/*
 * Wraps a regex pattern with options built from integer bit flags, and passes each input with all
 * its matches to a new wBT.
 */
namespace cx160H;

using System.Text.RegularExpressions;

internal sealed class wBE
{
    public wBE(string pattern) : this(pattern, 0)
    {

    }

    // Regex flags: RegexOptions
    private RegexOptions options = RegexOptions.None;

    // The regex pattern
    private string regexPattern = @"";

    public wBE(string pattern, int flags)
    {
        options = RegexOptions.None;

        // Bit 1 takes priority over bit 2, so flags 3 give Singleline without Multiline.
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

        // Added for every flags value, including 0.
        options |= RegexOptions.CultureInvariant;
        regexPattern = pattern;
    }

    public wBT c(string input)
    {
        wBT result = new wBT(input, Regex.Matches(input, regexPattern, options));
        return result;
    }
}
