/*
 * Matches text against a glob-style pattern: '*' spans any run, '?' one character, '[...]' a set
 * with ranges, and '\' makes the next character literal. Match walks both arrays in a loop and
 * recurses only at '*', trying each text position after it. ignoreCase affects only plain
 * characters, not sets or ranges.
 */
using System;

namespace rjo150g
{
	internal sealed class WildcardMatcher
	{
		public static bool IsMatch(string text, string pattern, bool ignoreCase)
		{
			return WildcardMatcher.Match(text.ToCharArray(), 0, pattern.ToCharArray(), 0, ignoreCase);
		}

		public static bool Match(char[] text, int textIndex, char[] pattern, int patternIndex, bool ignoreCase)
		{
			while (true)
			{
				if (pattern.Length == patternIndex)
				{
					return text.Length == textIndex;
				}
				// Only '*' can match at the end of the text, so '?' and sets always need a
				// character.
				if (text.Length == textIndex && pattern[patternIndex] != '*')
				{
					return false;
				}
				if (pattern[patternIndex] == '*')
				{
					patternIndex++;
					// A trailing '*' matches whatever text is left.
					if (pattern.Length == patternIndex)
					{
						return true;
					}
					while (true)
					{
						if (WildcardMatcher.Match(text, textIndex, pattern, patternIndex, ignoreCase))
						{
							return true;
						}
						if (text.Length == textIndex)
						{
							return false;
						}
						textIndex++;
					}
				}
				if (pattern[patternIndex] == '?')
				{
					patternIndex++;
					textIndex++;
				}
				else if (pattern[patternIndex] == '[')
				{
					patternIndex++;
					while (true)
					{
						// The length test runs before the ']' test, so an unclosed '[' at the
						// end of the pattern fails instead of reading past the array.
						if (pattern.Length == patternIndex || pattern[patternIndex] == ']')
						{
							return false;
						}
						if (pattern[patternIndex] == text[textIndex])
						{
							break;
						}
						if (patternIndex + 1 < pattern.Length && pattern[patternIndex + 1] == '-')
						{
							if (pattern.Length <= patternIndex + 2)
							{
								return false;
							}
							char rangeEnd = pattern[patternIndex + 2];
							// Ranges work in either order: for 'b', both "[a-c]" and "[c-a]"
							// match.
							if (pattern[patternIndex] <= text[textIndex] && rangeEnd >= text[textIndex])
							{
								break;
							}
							if (pattern[patternIndex] >= text[textIndex] && rangeEnd <= text[textIndex])
							{
								break;
							}
							patternIndex += 2;
						}
						patternIndex++;
					}
					// After a match, this skips to the closing ']'; if there is none, the index
					// ends at the pattern length, so the next pass compares it with the text
					// length.
					while (pattern.Length == patternIndex || pattern[patternIndex] != ']')
					{
						if (pattern.Length == patternIndex)
						{
							patternIndex--;
							break;
						}
						patternIndex++;
					}
					patternIndex++;
					textIndex++;
				}
				else
				{
					if (pattern[patternIndex] == '\\')
					{
						patternIndex++;
						if (pattern.Length == patternIndex)
						{
							// A lone trailing backslash never matches.
							return false;
						}
					}
					char patternChar = pattern[patternIndex];
					char textChar = text[textIndex];
					if (ignoreCase)
					{
						patternChar = char.ToUpper(patternChar);
						textChar = char.ToUpper(textChar);
					}
					if (patternChar != textChar)
					{
						return false;
					}
					patternIndex++;
					textIndex++;
				}
			}
		}
	}
}
