/*
 * Turns option bits into RegexOptions and runs a stored pattern over input text, wrapping each
 * call's matches, together with that input, in a MatchSet.
 */
namespace Labels {
	/// <summary>
	/// Bit 1 selects Singleline, and only when it is absent does bit 2 select Multiline; bit 4 adds
	/// IgnoreCase, and CultureInvariant is always added. For example, flags 3 yields Singleline
	/// only, and flags 6 yields Multiline plus IgnoreCase.
	/// </summary>
	internal sealed class RegexMatcher {public RegexMatcher(string pattern):this(pattern, 0) {}private System.Text.RegularExpressions.RegexOptions options=System.Text.RegularExpressions.RegexOptions.None;private string pattern="";public RegexMatcher(string pattern,int flags) {options=System.Text.RegularExpressions.RegexOptions.None;bool notSet=!((flags&1)==1);if(!notSet) {options|=System.Text.RegularExpressions.RegexOptions.Singleline;}else {notSet=!((flags&2)==2);if(!notSet) {options|=System.Text.RegularExpressions.RegexOptions.Multiline;}}notSet=!((flags&4)==4);if(!notSet) {options|=System.Text.RegularExpressions.RegexOptions.IgnoreCase;}options|=System.Text.RegularExpressions.RegexOptions.CultureInvariant;this.pattern=pattern;}public MatchSet FindMatches(string input) {MatchSet result=new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));return result;}} 
}
