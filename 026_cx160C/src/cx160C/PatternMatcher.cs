/*
 * Turns an integer flag mask into regex options and runs the stored pattern over input, passing
 * the input and all its matches to QdL.
 */
namespace cx160C;
using System.Text.RegularExpressions;

internal sealed class PatternMatcher
{
    private RegexOptions options = RegexOptions.None;
    private string pattern = "";
    
    public PatternMatcher(string pattern)
        : this(pattern, 0)
    {
    }
    
    public PatternMatcher(string pattern, int flags)
    {
        this.options = RegexOptions.None;
        // Bit 2 (Multiline) is read only when bit 1 is clear, so flags 3 gives Singleline alone.
        bool notSet = !((flags & 1) == 1);
        if (!notSet)
        {
            this.options |= RegexOptions.Singleline;
        }
        else 
        {
            notSet = !((flags & 2) == 2);
            if (!notSet)
            {
                this.options |= RegexOptions.Multiline;
            }
        }
        
        // Bit 4 adds IgnoreCase regardless of the other bits; for example, flags 5 gives
        // Singleline and IgnoreCase.
        notSet = !((flags & 4) == 4);
        if (!notSet)
        {
            this.options |= RegexOptions.IgnoreCase;
        }
        
        // CultureInvariant is added for every flag value, including 0.
        this.options |= RegexOptions.CultureInvariant;
        this.pattern = pattern;
    }
    
    public QdL Match(string input)
    {
        QdL result = new QdL(input, Regex.Matches(input, this.pattern, this.options));
        return result;
    }
}
