using System;

namespace dxo200P
{
	/// <summary>
	/// Wildcard matcher: '*' any run, '?' one char, '[..]' sets and ranges, '\\' escapes the next
	/// char.
	/// </summary>
	sealed class WildcardMatcher
	{
        public WildcardMatcher()
        {
        }
		
		/// <summary> Returns true if a string matches a given mask (e.g. *.c), comparing case-sensitively. </summary>
		public static bool p(string text, string mask)
		{
			// Null text or mask throws, since ToCharArray is called on both.
			return MatchesChars(text.ToCharArray(), 0, mask.ToCharArray(), 0);
		}
		
		/// <summary> Returns true if a string matches a given mask (e.g. *.c) or false if it does not match. </summary>
		public static bool MatchesWithCase(string text, string mask, bool ignoreCase)
		{
			return MatchAt(text.ToCharArray(), 0, mask.ToCharArray(), 0, ignoreCase);
		}
		
		/// <summary> Returns true if a string matches a given mask (e.g. *.c) or false if it does not match. </summary>
		public static bool MatchesChars(char[] text, int textIndex, char[] mask, int maskIndex)
		{
			return MatchAt(text, textIndex, mask, maskIndex, false);
		}
		
		/// <summary> Returns true if a string matches a given mask (e.g. *.c) or false if it does not match. </summary>
		public static bool MatchAt(char[] text, int textIndex, char[] mask, int maskIndex, bool ignoreCase)
		{
			while (true)
			{
				// Mask used up: a match only if the text is used up too.
				if (mask.Length == maskIndex)
					return text.Length == textIndex;
				
				// Empty text can still match when the remaining mask starts with '*'.
				if (text.Length == textIndex && mask[maskIndex] != '*')
					return false;
				
				if (mask[maskIndex] == '*')
				{
					maskIndex++;
					// A trailing '*' matches any remainder.
					if (mask.Length == maskIndex)
						return true;
					// Tries each possible length for the '*' run, shortest first, by recursing on
					// the rest of the mask.
					for (; true; textIndex++)
					{
						if (MatchAt(text, textIndex, mask, maskIndex, ignoreCase))
							return true;
						if (text.Length == textIndex)
							return false;
					}
				}
				
				if (mask[maskIndex] == '?')
				{
					maskIndex++;
					textIndex++;
				}
				else if (mask[maskIndex] == '[')
				{
					maskIndex++;
					while (true)
					{
						if (mask.Length == maskIndex || mask[maskIndex] == ']')
							return false;
						
						// Set members compare case-sensitively even when ignoreCase is true.
						if (mask[maskIndex] == text[textIndex])
							break;
						
						if (maskIndex + 1 < mask.Length && mask[maskIndex + 1] == '-')
						{
							if (mask.Length <= maskIndex + 2)
								return false;
							
							char rangeEnd = mask[maskIndex + 2];
							
							if (mask[maskIndex] <= text[textIndex] && rangeEnd >= text[textIndex])
								break;
							
							// Ranges match in either order, so "z-a" accepts the same chars as
							// "a-z".
							if (mask[maskIndex] >= text[textIndex] && rangeEnd <= text[textIndex])
								break;
							
							maskIndex += 2;
						}
						maskIndex++;
					}
					
					while (true)
					{
						if (mask.Length == maskIndex)
						{
							// An unclosed set steps back so the increment below lands on the mask
							// end.
							maskIndex--;
							break;
						}
						if (mask[maskIndex] == ']')
							break;
						maskIndex++;
					}
					maskIndex++;
					textIndex++;
				}
				else
				{
					if (mask[maskIndex] == '\\')
					{
						maskIndex++;
						// A trailing backslash cannot match anything.
						if (mask.Length == maskIndex)
							return false;
					}
					
					char maskChar = mask[maskIndex];
					
					char textChar = text[textIndex];
					
					if (ignoreCase)
					{
						maskChar = System.Char.ToUpper(maskChar);
						textChar = System.Char.ToUpper(textChar);
					}
					
					if (maskChar != textChar)
						return false;
					
					maskIndex++;
					textIndex++;
				}
			}
		}
	}
}
