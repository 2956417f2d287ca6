/*
 * Wraps a regex pattern and options built from integer flag bits, then matches it against input
 * and passes the input and all its matches to OcP.
 */
using System.Text.RegularExpressions;
namespace djo160a
{
internal sealed class Ocq
{
public Ocq(string expression):this(expression,0) {}
private System.Text.RegularExpressions.RegexOptions options = RegexOptions.None;
private string pattern = "";
public Ocq(string expression,int flags)
{
options = System.Text.RegularExpressions.RegexOptions.None;
// Bit 1 selects Singleline, and bit 2 selects Multiline only when bit 1 is clear, so flags 3 gives
// Singleline alone.
bool notSet = !((flags & 1) == 1);
if(!notSet)
{
options |= System.Text.RegularExpressions.RegexOptions.Singleline;
}
else
{
notSet = !((flags & 2) == 2);
if(!notSet)
{
options |= System.Text.RegularExpressions.RegexOptions.Multiline;
}
}
// Bit 4 adds IgnoreCase whatever the other bits are.
notSet = !((flags & 4) == 4);
if(!notSet)
{
options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
}
options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
pattern = expression;
}
public OcP g(string input)
{
OcP result = new OcP(input, System.Text.RegularExpressions.Regex.Matches(input,pattern,options));
return result;
}
}
}
