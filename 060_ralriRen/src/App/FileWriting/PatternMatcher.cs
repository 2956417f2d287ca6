/*
 * Wraps a regular expression built from a pattern and integer flag bits, runs it over input text
 * into a MatchSet, and offers a static replace that builds a matcher with flags 0 and returns the
 * input unchanged when c() reports false.
 */
using System.Text.RegularExpressions;

namespace App.FileWriting
{
internal sealed class PatternMatcher
{

    public PatternMatcher(string pattern) : this(pattern, 0)
    {
    }
    private RegexOptions options = RegexOptions.None;
    private string expression = "";
    public PatternMatcher(string pattern, int flags)
    {
        options = RegexOptions.None;
        bool notSet = !((flags & 1) == 1);
        if ( !notSet)
        {
            options |= RegexOptions.Singleline;
        }
        else
        {
            // Bit 2 is read only when bit 1 is clear, so flags 3 yield Singleline alone, not
            // Singleline plus Multiline.
            notSet = !((flags & 2) == 2);
            if ( !notSet)
            {
                options |= RegexOptions.Multiline;
            }
        }
        notSet = !((flags & 4) == 4);
        if ( !notSet)
        {
            options |= RegexOptions.IgnoreCase;
        }
        // CultureInvariant is added for every flags value, including 0.
        options |= RegexOptions.CultureInvariant;
        expression = pattern;
    }
    
    public MatchSet FindMatches(string input)
    {
        MatchSet matches = new MatchSet(input, Regex.Matches(input, expression, options));
        return matches;
    }
    
    public static string ReplaceMatches(string input, string pattern, string replacement)
    {
        PatternMatcher matcher = new PatternMatcher(pattern, 0);
        MatchSet matches = matcher.FindMatches(input);
        string result;
        bool found = matches.c();
        if ( !found)
        {
            result = input;
        }
        else
        {
            result = matches.A(replacement);
        }
        return result;
    }
}
}
