/*
 * Stores a regex pattern with options built from bit flags, then runs it over an input and wraps
 * every match in PatternMatches.
 */
using System.Text.RegularExpressions;

namespace Annotations
{
internal sealed class PatternMatcher
{
public PatternMatcher(string pattern) : this(pattern, 0)
{
}

private RegexOptions options = RegexOptions.None;
private string regexPattern = "";

public PatternMatcher(string pattern, int flags)
{
options = RegexOptions.None;
// Bit 1 wins over bit 2: flags 3 gives Singleline only, because the else skips the Multiline
// check.
if (((flags & 1) == 1)) { options |= RegexOptions.Singleline; }
else if (((flags & 2) == 2)) { options |= RegexOptions.Multiline; }
if (((flags & 4) == 4)) { options |= RegexOptions.IgnoreCase; }
options |= RegexOptions.CultureInvariant;
regexPattern = pattern;
}

public PatternMatches FindMatches(string input)
{
// An invalid pattern throws here, not in the constructor, which only stores it.
PatternMatches matches = new PatternMatches(input, Regex.Matches(input, regexPattern, options));
return matches;
}
}
}
