/*
 * Turns bit flags into regex options and keeps a pattern; MatchAll runs Regex.Matches with them
 * and pairs the result with the input in a MatchSet, which ReplaceIfMatch queries using default
 * flags.
 */
using System;
using System.Text.RegularExpressions;

namespace FileOutput {
internal sealed class PatternMatcher {
	public PatternMatcher(String pattern) : this(pattern, 0) {}
	private RegexOptions options = RegexOptions.None;
	private String pattern = "";
	public PatternMatcher(String pattern, int flags) {
		options = RegexOptions.None;
		// Bit 1 takes precedence over bit 2, so flags 3 gives Singleline only and never Multiline.
		Boolean switchVar1 = (flags & 1) == 1;
		if (switchVar1) {
			options |= RegexOptions.Singleline;
		} else {
			switchVar1 = (flags & 2) == 2;
			if (switchVar1) {
				options |= RegexOptions.Multiline;
			}
		}
		// Bit 4 adds IgnoreCase on its own, and CultureInvariant is added whatever the flags.
		switchVar1 = (flags & 4) == 4;
		if (switchVar1) {
			options |= RegexOptions.IgnoreCase;
		}
		options |= RegexOptions.CultureInvariant;
		this.pattern = pattern;
	}
	public MatchSet MatchAll(String input) {
		MatchSet matchSet = new MatchSet(input, Regex.Matches(input, pattern, options));
		return matchSet;
	}
	public static	String ReplaceIfMatch(String input, String pattern, String replacement) {
		PatternMatcher matcher  = new PatternMatcher(pattern, 0);
		MatchSet matches = matcher.MatchAll(input);
		String switchStr2;
		Boolean switchVar2 = matches.u();
		// When u() is false, the input comes back unchanged.
		if (!switchVar2) {
			switchStr2 = input;
		} else {
			switchStr2 = matches.w(replacement);
		}
		return switchStr2;
	}
}
}
