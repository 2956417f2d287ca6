/*
 * Turns a pattern and bit flags into regex options, then matches input strings and wraps the input
 * with its matches in a MatchSet.
 */
using System.Text.RegularExpressions;
namespace AdoOperations{
internal sealed class PatternMatcher{
public PatternMatcher(string pattern) :this (pattern, 0) {
}
RegexOptions options = RegexOptions.None;
string patternText = "";
public PatternMatcher(string pattern, int flags) {
   options =RegexOptions.None;
   // Flags 3 gives only Singleline, since Multiline is checked only when bit 1 is clear.
   if ((flags & 1) == 1) {
      options |= RegexOptions.Singleline;
   }
   else if ((flags & 2) == 2) {
      options |= RegexOptions.Multiline;
   }
   if ((flags & 4) == 4) {
      options |= RegexOptions.IgnoreCase;
   }
   // Added for every flag value, including 0.
   options |= RegexOptions.CultureInvariant;
   patternText = pattern;
}
public MatchSet FindMatches ( string input ) {
   MatchSet matchSet = new MatchSet ( input,Regex.Matches ( input,patternText,options ) );
   return matchSet;
}
}
}
