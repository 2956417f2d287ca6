namespace QueryEngine
{
	using System;
	
	internal sealed class WildcardMatcher 
	{
		/**
	  	 * Compare filename with a wilde mask.
	  	 * @param filename
	  	 * @param wilde
	  	 * @return It matches: TRUE, not, FALSE
	  	 */
		public static bool Matches(string filename, string wilde) 
		{
			return MatchesChars(filename.ToCharArray(), 0, wilde.ToCharArray(), 0);
		}
		public static bool MatchesWithCase(string filename, string wilde, bool caseinsensitive) 
		{
			return MatchCore(filename.ToCharArray(), 0, wilde.ToCharArray(), 0, caseinsensitive);
		}

		public static bool MatchesChars(char[] filename, int filenameIndex, char[] wilde, int wildeIndex) 
		{
			return MatchCore(filename, filenameIndex, wilde, wildeIndex, false);
		}

		/// <summary>
		///Returns TRUE if filename (destiny) is LIKE the mask wilde (source).
		/// </summary>
		/// <param name="filename">string to search.</param>
		/// <param name="filenameIndex">index of filname begin</param>
		/// <param name="wilde">mask, could have wilde chars (*?), [] sets and ranges and \ escapes.</param>
		/// <param name="wildeIndex">index of wilde begin</param>
		/// <param name="caseinsensitive">if true the search is case insensitive.</param>
		/// <returns>true for LIKE and false for UNLIKE</returns>
		/// <example>("shanipuli","shan*uli",false) returns TRUE</example>
		/// <example>("shanipuli","?hanipul?",false) returns TRUE</example>
		public static bool MatchCore(
			char[] filename, int filenameIndex, 
			char[] wilde, int wildeIndex, 
			bool caseinsensitive
			) 
		{
			// Loops over the mask; only '*' recurses, trying each possible suffix of the name.
			while (true)
			{
				if (wilde.Length == wildeIndex) 
				{
					return (filename.Length == filenameIndex);
				} 
				// Once the name is used up, only '*' can still match, because it may match zero
				// characters.
				if (filename.Length == filenameIndex && wilde[wildeIndex] != '*')
				{
					return false;
				} 
				if (wilde[wildeIndex] == '*') 
				{
					wildeIndex++;
					if (wilde.Length == wildeIndex) 
					{
						return true;
					} 
					while (true)
					{
						if (MatchCore(filename, filenameIndex, wilde, wildeIndex, caseinsensitive)) 
						{
							return true;
						} 
						if (filename.Length == filenameIndex) 
						{
							return false;
						}
						filenameIndex++;
					}
				} 
				if (wilde[wildeIndex] == '?') 
				{
					wildeIndex++;
					filenameIndex++;
				} 
				else 
				{
					if (wilde[wildeIndex] == '[') 
					{
						wildeIndex++;
						while (true)
						{
							// Inside a set, reaching ']' without a hit means no member matched, so
							// the whole match fails.
							if (wilde.Length == wildeIndex || wilde[wildeIndex] == ']') 
							{
								return false;
							}
							// Set members and ranges compare case-sensitively even when
							// caseinsensitive is true.
							if (wilde[wildeIndex] == filename[filenameIndex]) 
							{
								break;
							}
							if (wildeIndex + 1 < wilde.Length && wilde[wildeIndex + 1] == '-') 
							{
								if (wilde.Length <= wildeIndex + 2) 
								{
									return false;
								}
								char c = wilde[wildeIndex + 2];
								if (wilde[wildeIndex] <= filename[filenameIndex]
									&& c >= filename[filenameIndex]) 
								{
									break;
								}
								// Ranges are accepted in either order, so [z-a] matches like
								// [a-z].
								if (wilde[wildeIndex] >= filename[filenameIndex]
									&& c <= filename[filenameIndex]) 
								{
									break;
								}
								wildeIndex += 2;
							}
							wildeIndex++;
						}
						// Skips the rest of the set after a hit so the mask resumes after ']'.
						while (wilde.Length == wildeIndex || wilde[wildeIndex] != ']') 
						{
							if (wilde.Length == wildeIndex) 
							{
								wildeIndex--;
								break;
							}
							wildeIndex++;
						}
						wildeIndex++;
						filenameIndex++;
					} 
					else 
					{
						// A backslash makes the next mask character literal; a trailing backslash
						// never matches.
						if (wilde[wildeIndex] == '\\') 
						{
							wildeIndex++;
							if (wilde.Length == wildeIndex) 
							{
								return false;
							}
						}
						char maskChar = wilde[wildeIndex];
						char nameChar = filename[filenameIndex];
						if (caseinsensitive) 
						{
							maskChar = char.ToUpper(maskChar, System.Globalization.CultureInfo.InvariantCulture);
							nameChar = char.ToUpper(nameChar, System.Globalization.CultureInfo.InvariantCulture);
						}
						if (maskChar != nameChar) 
						{
							return false;
						}
						wildeIndex++;
						filenameIndex++;
					}
				}
			}
		}
    }
}
