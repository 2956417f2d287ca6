/*
 * Stores a pattern with .NET regex options built from integer flag bits, then matches it against
 * an input and hands the input and its matches to vKd.
 */
namespace weldano {
internal sealed class RegexMatcher
{
    public RegexMatcher(string pattern) : this(pattern, 0)
    {
    }

    private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
    private string pattern = "";
    public RegexMatcher(string pattern, int flags)
    {
        this.options = System.Text.RegularExpressions.RegexOptions.None;
        // Bit 1 selects Singleline, and bit 2 is checked only when bit 1 is clear, so flags 3 give
        // Singleline without Multiline.
        bool notSet = !((flags & 1) == 1);
        if (!notSet)
        {
            this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
        }
        else
        {
            notSet = !((flags & 2) == 2);
            if (!notSet)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
        }
        // Bit 4 adds IgnoreCase on its own, so flags 5 give Singleline plus IgnoreCase.
        notSet = !((flags & 4) == 4);
        if (!notSet)
        {
            this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
        }
        // CultureInvariant is added for every flag value, including 0.
        this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
        this.pattern = pattern;
    }

    public vKd FindMatches(string input)
    {
        vKd result = new vKd(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
        return result;
    }
}
}
