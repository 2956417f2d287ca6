using System;

namespace Ldap.Scripts {

internal sealed class PatternMatcher
{ 	// encapsulate RegEx comparison and process
 	// constructor for default (case sensitive) compares
	///<summary>
	///Initializes <c>Ldap.Scripts.PatternMatcher</c> internal class with a case sensitive search pattern
	///</summary>
	///<param name="searchPattern">
	///search pattern
	///</param>

    public PatternMatcher(string searchPattern)
      : this(searchPattern, 0)
    {
    }
    private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
    private string pattern = "";
    // constructor for specified option compares
	///<summary>
	///Initializes <c>Ldap.Scripts.PatternMatcher</c> internal class with search pattern and options
	///</summary>
	///<param name="searchPattern">
	///search pattern
	///</param>
	///<param name="flags">
	///search options: 1 single line, 2 multi line, 4 ignore case
	///</param>

    public PatternMatcher(string searchPattern, int flags)
    {
      options = System.Text.RegularExpressions.RegexOptions.None; // clear all bits
      // Bit 1 wins over bit 2: flags 3 gives Singleline only, so Multiline applies only when bit 1
      // is clear.
      if ((flags & 1) == 1)
        options |= System.Text.RegularExpressions.RegexOptions.Singleline;
      else if ((flags & 2) == 2)
        options |= System.Text.RegularExpressions.RegexOptions.Multiline;
      if ((flags & 4) == 4)
        options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
      // CultureInvariant is always added, so IgnoreCase compares do not depend on the current
      // culture.
      options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
      // The pattern is kept as text and parsed only in FindMatches, so an invalid pattern throws
      // there, not here.
      pattern = searchPattern;
    }
    // match
	///<summary>
	///Finds all matches of the pattern in the input
	///</summary>
	///<param name="input">
	///String to search
	///</param>
	///<returns>
	///The matches found within <c>input</c>
	///</returns>

    public MatchSet FindMatches(string input)
    {
      // Regex.Matches throws ArgumentNullException when input or pattern is null.
      MatchSet matches = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
      return matches;
    }
	///<summary>
	///Replaces the matches of a pattern with the given text
	///</summary>
	///<param name="input">
	///String where the matches are replaced
	///</param>
	///<param name="searchPattern">
	///Pattern to search for
	///</param>
	///<param name="replacement">
	///Replacement text
	///</param>
	///<returns>
	///The replaced string, or <c>input</c> when nothing matches
	///</returns>

	public static string ReplaceMatches(string input, string searchPattern, string replacement) 
	{
		// Always uses the default case-sensitive options; no flags can be passed here.
		PatternMatcher matcher = new PatternMatcher(searchPattern); MatchSet matches = matcher.FindMatches(input);
		return matches.b() ? matches.U(replacement) : input;
	}
}
}
