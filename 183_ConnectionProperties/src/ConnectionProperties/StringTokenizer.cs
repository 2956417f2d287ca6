using System;

namespace ConnectionProperties
{
	/// <summary>
	/// Splits a string on delimiter chars, optionally returning delimiters or keeping quoted
	/// sections whole.
	/// </summary>
	internal sealed class StringTokenizer : TokenEnumerator
	{
		/// @~english 
		/// <summary> initialize a StringTokenizer for parse.
		/// </summary>
		internal StringTokenizer()
		{
			Reset();
		}

		public void SetSkipDelimiters(bool value)
		{
			autotrimremovespace = value;
		}

		/// @~english 
		/// <summary> reset StringTokenizer 
		/// 
		/// 
		/// </summary>
		public void Reset()
		{
			this.sData = "";
			iPosition = 0;
			for_hasmorefind_ = -1;
			offset = false;
			this.length = 0;
			// Default delimiters are space, tab, newline, carriage return and form feed.
			this.sSplitChars = " \t\n\r\u000C";
			bReturnDelimiters = false;
			autotrimremovespace = true;
			processtoken = false;
		}

		/// @~english 
		/// <summary> reset StringTokenizer with data
		///  
		/// 
		/// @param psData
		/// @param psSplitChars
		/// </summary>
		public void Restart(string psData, string psSplitChars)
		{
			iPosition = 0;
			for_hasmorefind_ = -1;
			offset = false;
			this.sData = psData;
			this.length = this.sData.Length;
			this.sSplitChars = psSplitChars;
			bReturnDelimiters = false;
			// Must follow the split-char update, because charm prunes every delimiter test.
			resetMaxSplitChar();
		}

		/// <summary>
		/// Returns the next substring.
		/// </summary>
		/// <returns>substring</returns>
		public string NextToken()
		{
			string o = ReadToken();
			return o;
		}

		// get Max char value from all splits.	
		private void resetMaxSplitChar()
		{
			if (this.sSplitChars == null)
			{
				charm = '\0';
				return;
			}
			char tmp = '\0';
			for (int i = 0; i < this.sSplitChars.Length; i++)
			{
				char ch = this.sSplitChars[i];
				if (tmp < ch)
				{
					tmp = ch;
				}
			}
			charm = tmp;
		}

		/// @~english 
		/// <summary> init a StringTokenizer for parse.
		/// @param psData			the intend-to-parse string
		/// @param psSplitChars	SplitChars
		/// @param pbReturnDelimiters returnDelimiters		
		/// @see		StringTokenizer
		/// </summary>
		internal StringTokenizer(string psData, string psSplitChars, bool pbReturnDelimiters)
		{
			iPosition = 0;
			for_hasmorefind_ = -1;
			this.offset = false;
			this.sData = psData;
			this.length = psData.Length;
			this.sSplitChars = psSplitChars;
			bReturnDelimiters = pbReturnDelimiters;
			resetMaxSplitChar();
			autotrimremovespace = true;
			processtoken = false;
		}

		/// @~english 
		/// <summary> init a StringTokenizer for parse
		/// @param psData			the intend-to-parse string
		/// @param psSplitChars	SplitChars
		/// @see		StringTokenizer
		/// </summary>
		internal StringTokenizer(string psData, string psSplitChars) : this(psData, psSplitChars, false)
		{
		}

		// find first does not belong to pattern 
		private int SkipDelimiters(int iStart)
		{
			if (sSplitChars == null)
			{
				sSplitChars = "";
			}
			int tmp = iStart;
			if (autotrimremovespace)
			{
				// When delimiters are returned as tokens, none are skipped.
				while (!bReturnDelimiters && tmp < length)
				{
					char ch = sData[tmp];
					// charm is the largest delimiter, so any char above it skips the IndexOf scan.
					if (ch <= charm && sSplitChars.IndexOf(ch) >= 0)
					{
						tmp++;
						continue;
					}
					break;
				}
			}
			return tmp;
		}

		// find end of a quoted section
		private int SkipQuoted(int iIndex)
		{
			char ch2 = sData[iIndex];
			iIndex++;
			while (iIndex < length)
			{
				char c = sData[iIndex];
				// A backslash skips the next char, so an escaped quote does not close the section.
				if (c == '\\')
				{
					iIndex++;
				}
				else if (c == ch2)
				{
					iIndex++;
					break;
				}
				iIndex++;
			}
			return iIndex;
		}

		// keep key feature with "
		private int FindTokenEnd(int iStart)
		{
			int tmp = iStart;
			char ch;
			while (tmp < length)
			{
				ch = sData[tmp];
				if (processtoken && (ch == '"' || ch == '\''))
				{
					tmp = SkipQuoted(tmp);
					// An unterminated quote runs to the end of the data and makes the rest one
					// token.
					if (tmp >= length)
					{
						break;
					}
					continue;
				}
				if (ch <= charm && sSplitChars.IndexOf(ch) >= 0)
				{
					break;
				}
				tmp++;
			}

			if (bReturnDelimiters)
			{
				// A token that would be empty, because the start sits on a delimiter, becomes that
				// one delimiter.
				if (iStart == tmp)
				{
					ch = sData[tmp];
					if (ch <= charm && sSplitChars.IndexOf(ch) >= 0)
					{
						tmp++;
					}
				}
			}
			return tmp;
		}

		///<summary>Tests if there are more tokens available from this tokenizer's string. 
		///</summary>
		///<returns></returns>
		public bool HasMoreTokens()
		{
			// Caches the token start so the next ReadToken does not rescan the delimiters.
			for_hasmorefind_ = SkipDelimiters(iPosition);
			bool returnValue = for_hasmorefind_ < length;
			return returnValue;
		}

		/// @~english 
		/// <summary>
		/// Returns the next token from this string tokenizer. 
		///  
		/// </summary>
		public string ReadToken()
		{
			iPosition = (for_hasmorefind_ < 0 || offset) ? SkipDelimiters(iPosition) : for_hasmorefind_;

			if (offset)
			{
				offset = false;
			}
			for_hasmorefind_ = -1;

			if (iPosition >= length)
			{
				// Past the end this returns "" instead of throwing.
				return "";
			}

			int st = iPosition;
			iPosition = FindTokenEnd(iPosition);
			if (!autotrimremovespace)
			{
				// Without skipping, the cursor also steps over the delimiter that ended the token,
				// which is excluded from the result.
				iPosition++;
				string cutLast = StringUtil.wt(sData, st, iPosition - 1);
				return cutLast;
			}
			else
			{
				string returnValue = StringUtil.wt(sData, st, iPosition);
				return returnValue;
			}
		}

		///<summary>
		///Returns true if there are more elements in the enumeration.
		///</summary>
		///<returns>true if there are more elements in the enumeration.</returns>
		public override bool HasMoreElements()
		{
			bool returnValue = HasMoreTokens();
			return returnValue;
		}

		///<summary>
		///Returns the next element in the enumeration.
		///</summary>
		///<returns>the next element in the enumeration.</returns>
		public override object NextElement()
		{
			object returnValue = ReadToken();
			return returnValue;
		}
		
		public void SetHandleQuotes(bool processtoken)
		{
			this.processtoken = processtoken;
		}

		// ***************************** attributes *****************************
		// the intend-to-parse string
		private string sData;

		// split chars
		private string sSplitChars;

		// record current split position,from 0 to length
		private int iPosition = 0;

		// true: search the next token start again instead of using for_hasmorefind_.
		private bool offset = false;

		// data length
		private int length;

		// true: skip delimiters before a token
		private bool autotrimremovespace = true;

		// true: return delimiters as tokens
		private bool bReturnDelimiters = false;

		// record  SkipDelimiters(iPosition), assert next() be sure that value is valid.
		private int for_hasmorefind_;

		// remember max from chSplits ,reduce comparing algo..
		private char charm;
		 
		// keep feature with ', ",
		private bool processtoken = false;
	}
}
