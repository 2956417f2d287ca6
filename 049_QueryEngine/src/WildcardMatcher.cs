/*
 * Matches text against a pattern in which * spans any run, ? matches any one character, <...>
 * matches one character from a set or an a-z style range, and any other character matches itself.
 * IsMatch lower-cases both sides first, while MatchPattern is case sensitive. For *, MatchPattern
 * tries each split point by recursing on the remaining substrings.
 */
using System;

namespace QueryEngine {
	internal class WildcardMatcher {
		public WildcardMatcher() {
		}

		internal static char NegationChar = '^';
		internal static char RangeOpenChar = '<';
		internal static char RangeCloseChar = '>';

		public static bool IsMatch(string s, string s1) {
			return MatchPattern(s.ToLower(), s1.ToLower());
		}

		public static bool MatchPattern(string text, string pattern) {
			int patternIndex = 0;
			int textIndex = 0;
			while (true) {
				if (pattern.Length == patternIndex) {
					return text.Length == textIndex;
				}

				// Once the text is used up, only a * can still match, as an empty run.
				if (text.Length == textIndex && pattern[patternIndex] != '*') {
					return false;
				}

				if (pattern[patternIndex] == '*') {
					patternIndex++;
					if (pattern.Length == patternIndex) {
						return true;
					}

					while (true) {
						if (MatchPattern(text.Substring(textIndex), pattern.Substring(patternIndex))) {
							return true;
						}

						if (text.Length == textIndex) {
							return false;
						}

						textIndex++;
					}
				} else if (pattern[patternIndex] == '?') {
					patternIndex++;
					textIndex++;
				} else if (pattern[patternIndex] == RangeOpenChar) {
					patternIndex++;
					while (true) {
						// Reaching > or the end of the pattern without a hit fails the whole
						// match.
						if (pattern.Length == patternIndex || pattern[patternIndex] == RangeCloseChar) {
							return false;
						}

						char low = pattern[patternIndex];
						if (low == text[textIndex]) {
							break;
						}

						if (patternIndex + 1 < pattern.Length && pattern[patternIndex + 1] == '-') {
							if (pattern.Length <= patternIndex + 2) {
								return false;
							}

							char high = pattern[patternIndex + 2];
							// Range bounds may come in either order: for the text b, both a-c and
							// c-a match.
							if ((low <= text[textIndex] && high >= text[textIndex]) || (low >= text[textIndex] && high <= text[textIndex])) {
								break;
							}

							patternIndex += 2;
						}

						patternIndex++;
					}

					while (patternIndex < pattern.Length && pattern[patternIndex] != RangeCloseChar) {
						patternIndex++;
					}

					// For an unclosed set, the index steps back one so that the next increment
					// lands on the end of the pattern.
					if (pattern.Length == patternIndex) {
						patternIndex--;
					}

					patternIndex++;
					textIndex++;
				} else {
					if (pattern[patternIndex] != text[textIndex]) {
						return false;
					}

					patternIndex++;
					textIndex++;
				}
			}
		}
	}
}
