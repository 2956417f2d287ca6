using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Glob matching: '*' matches any run, '?' matches one char, '[...]' matches a set or range,
	/// and '\' escapes the next char.
	/// </summary>
	internal sealed class WildcardMatcher
	{
		/// @~english 
		/// <summary> check String if matched with wild string
		///  
		/// @param psData
		/// @param psWild
		/// @return
		/// </summary>
		public static bool Matches(string psData, string psWild)
		{
			return MatchesChars(psData.ToCharArray(), 0, psWild.ToCharArray(), 0);
		}

		/// @~english 
		/// <summary> check String if matched with wild string,optional parameter for uppercase matched
		///  
		/// @param psData
		/// @param psWild
		/// @return boolean
		/// </summary>
		public static bool MatchesWithCase(string psData, string psWild, bool ignorecase)
		{
			return MatchAt(psData.ToCharArray(), 0, psWild.ToCharArray(), 0, ignorecase);
		}

		/// @~english 
		/// <summary> package for wild char array
		///  
		/// @param abData
		/// @param iData
		/// @param abWild
		/// @param iWild
		/// @return boolean
		/// </summary>
		public static bool MatchesChars(char[] abData, int iData, char[] abWild, int iWild)
		{
			return MatchAt(abData, iData, abWild, iWild, false);
		}

		/// @~english 
		/// <summary> check char array if matched with wild char array
		///  
		/// @param abData
		/// @param abWild
		/// @return
		/// </summary>
		public static bool MatchAt(char[] abData, int iData, char[] abWild, int iWild, bool ignorecase)
		{
			while (true)
			{
				if (abWild.Length == iWild)
				{
					// The pattern is used up, so the match holds only when the data is used up
					// too.
					return abData.Length == iData ? true : false;
				}

				if ((abData.Length == iData) && (abWild[iWild] != '*'))
				{
					return false;
				}

				if (abWild[iWild] == '*')
				{
					iWild++;
					if (abWild.Length == iWild)
					{
						return true;
					}
					// Backtracking tries every data position after '*'. Patterns with many stars
					// can take long on long data.
					while (true)
					{
						if (MatchAt(abData, iData, abWild, iWild, ignorecase))
						{
							return true;
						}
						if (abData.Length == iData)
						{
							return false;
						}
						iData++;
					}
				}
				else if (abWild[iWild] == '?')
				{
					iWild++;
					// '?' takes any single char. An empty remainder was already rejected above.
					iData++;
				}
				else if (abWild[iWild] == '[')
				{
					iWild++;
					while (true)
					{
						// no char of the set matched, or invalid expression
						if (abWild.Length == iWild || abWild[iWild] == ']')
						{
							return false;
						}

						if (abWild[iWild] == abData[iData])
						{
							break;
						}
						if (iWild + 1 < abWild.Length && abWild[iWild + 1] == '-')
						{
							if (abWild.Length <= iWild + 2)
							{
								return false;
							}
							char end = abWild[iWild + 2];
							if (abWild[iWild] <= abData[iData] && end >= abData[iData])
							{
								break;
							}
							// for back compatible
							if (abWild[iWild] >= abData[iData] && end <= abData[iData])
							{
								break;
							}
							iWild += 2;
						}
						iWild++;
					}
					// After a hit, skips to the closing ']'. With no closing bracket it stays on
					// the last char so the increment below ends the pattern.
					while (abWild.Length == iWild || abWild[iWild] != ']')
					{
						if (abWild.Length == iWild)
						{
							iWild--;
							break;
						}
						iWild++;
					}
					iWild++;
					iData++;
				}
				else
				{
					if (abWild[iWild] == '\\')
					{
						iWild++;
						if (abWild.Length == iWild)
						{
							// invalid expression
							return false;
						}
					}
					char chWild = abWild[iWild];
					char chData = abData[iData];
					if (ignorecase)
					{
						// Case folding is invariant and does not apply inside '[...]' sets.
						chWild = char.ToUpper(chWild, System.Globalization.CultureInfo.InvariantCulture);
						chData = char.ToUpper(chData, System.Globalization.CultureInfo.InvariantCulture);
					}
					if (chWild != chData)
					{
						return false;
					}
					iWild++;
					iData++;
				}
			}
		}
	}
}
