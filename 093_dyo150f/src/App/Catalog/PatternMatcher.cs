/*
 * Converts flag bits into regex options once, then matches the stored pattern against inputs,
 * wrapping results in RegexMatchResult.
 */
using System.Data.Common;
using App.Catalog;
namespace App.Catalog
{
internal sealed class PatternMatcher
{
public PatternMatcher(string pattern) : this(pattern, 0)
{
}
private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
private string pattern = "";
public PatternMatcher(string pattern, int flags)
{
options = System.Text.RegularExpressions.RegexOptions.None;
bool flagMissing = !((flags & 1) == 1);
if (!flagMissing)
{
this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
}
else
{
// Bit 2 is checked only when bit 1 is clear, so flags 3 yields Singleline without Multiline.
flagMissing = !((flags & 2) == 2);
if (!flagMissing)
{
this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
}
}
// Bit 4 is tested independently: flags 5 gives Singleline plus IgnoreCase.
flagMissing = !((flags & 4) == 4);
if (!flagMissing)
{
this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
}
// Added for every flags value, including 0.
this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
this.pattern = pattern;
}
public RegexMatchResult FindMatches(string input)
{
RegexMatchResult result = new RegexMatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
return result;
}
}
}
