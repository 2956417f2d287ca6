/*
 * Converts between spreadsheet cell notation and numbers, and sorts number-format strings into
 * type codes. Column letters are read as a base-26 number with digits 1 to 26 (A=1, Z=26, AA=27):
 * ParseCellAddress, ColumnLettersToNumber and ParseColumnLetters read them, and
 * NumberToColumnLetters writes them. ParseAreaBounds and FormatRange build ranges on top of these.
 * The two classifiers walk tokens from WYV and return fixed integer codes. QuoteSheetName and
 * UnquoteSheetName are inverses for single-quoted sheet names. Every member is static, and the
 * private constructor prevents instances.
 */
using System;

namespace ExcelCore.Internal
{
	/// <summary>
	/// The utils for Excel.
	/// </summary>
	internal sealed class ReferenceUtils
	{
		/// <summary>
		/// Token kinds compared with each token's k field: text tokens are inspected, and the end
		/// kind stops the loop.
		/// </summary>
		private const int TokenText = 3;
		private const int TokenEnd = 4;

		private ReferenceUtils()
		{
		}

		/// <summary>
		/// Parses a cell reference such as "B3" or "$B$3" into its row number and column number.
		/// </summary>
		/// <param name="reference">for example, parameter is "c2", then will return 2,3 </param>
		/// <returns>An array holding the row number and the column number.</returns>
		public static int[] ParseCellAddress(string reference)
		{
            // Letters and digits build column and row independently, so their order does not
            // matter and case is ignored. For "$C$12", C gives column 3, and 1 then 2 give row 12,
            // returning {12, 3}. An empty string returns {0, 0}.
            int column = 0;
            int row = 0;
            int index = 0;
            while (index < reference.Length)
            {
                char ch = reference[index];
                if (ch >= 'a' && ch <= 'z')
                {
                    int digit = (ch - 'a' + 1);
                    column = (column * 26) + digit;
                }
                else if (ch >= 'A' && ch <= 'Z')
                {
                    int digit = (ch - 'A' + 1);
                    column = (column * 26) + digit;
                }
                else if (ch >= '0' && ch <= '9')
                {
                    int digit = (ch - '0');
                    row = (row * 10) + digit;
                }
                else if (ch == '$')
                {
                    // ignore "$"
                }
                else
                {
                    // Any character other than a letter, digit or '$' aborts the whole parse.
                    throw new Exception("Invalid Range: " + reference + ".");
                }
                index++;
            }
            return new int[] { row, column };
		}


		/// <summary>
		/// Reads leading letters only and stops at the first non-letter, so "AB12" gives 1*26+2 =
		/// 28. An empty string gives 0.
		/// </summary>
		public static int ColumnLettersToNumber(string colStr)
		{
			int i = 0;
			int len = colStr.Length;
			char o = '\0';
			int result = 0;
			while (i < len)
			{
                o = colStr[i++];
				if (o >= 'a' && o <= 'z')
					result = (result * 26) + o - 'a' + 1;
				else if (o >= 'A' && o <= 'Z')
					result = (result * 26) + o - 'A' + 1;
				else
					break;
			}
			return result;
		}

		/// <summary>
		/// Works like ColumnLettersToNumber over values from fromOffset up to, but not including,
		/// toOffset.
		/// </summary>
		public static int ParseColumnLetters(char[] values,int fromOffset,int toOffset)
		{
			int i = fromOffset;
			char o = '\0';
			int result = 0;
			while (i < toOffset)
			{
				o = values[i++];
				if (o >= 'a' && o <= 'z')
					result = (result * 26) + o - 'a' + 1;
				else if (o >= 'A' && o <= 'Z')
					result = (result * 26) + o - 'A' + 1;
				else
					break;
			}
			return result;
		}

		/// <summary>
		/// Stand for the Data Format.
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public static int ClassifyNumberFormat(string format)
		{
            bool hasNumber = false;
            bool hasDate = false;
			try
			{
				// "General" in any case, or an empty format, returns -99 before tokenizing. A null
				// format throws inside the try, is caught, and ends as 16.
				if (format.ToLower().Equals("general") || format.ToLower().Equals(""))
					return -99;

                WYV tokenizer = new WYV(format);
                WYX token;
                while ((token = tokenizer.V()).k != TokenEnd)
                {
					if (token.k == TokenText)
					{
                        // Only a text token's first character, or the whole token found in WYV.dqo
                        // or WYV.dqn, sets a flag. The number test runs first, so a token counts
                        // as either number or date, not both.
                        char dat = token.G[0];
						if ("#0?%,.Ee".IndexOf(dat)>=0 || Char.IsDigit(dat) ||
							ContainsToken(token.G,WYV.dqo))
							hasNumber=true;
						else if ("ymdhsYMDHS".IndexOf(dat)>=0 ||
							ContainsToken(token.G,WYV.dqn))
							hasDate=true;
					}
				}
			}
			catch (Exception)
			{
			}
			// A date flag wins over a number flag, so a format with both returns 6. An exception
			// mid-loop keeps whatever flags were already set.
			if (hasDate)
				return 6; //date
			if (hasNumber)
				return 8; //number
			return 16;//other
		}

		public static int ClassifyDateTimeFormat(string format)
		{
			bool hasNumber = false;
			bool hasDate = false;
			bool hasTime = false;

			try
			{
				if (format.ToLower().Equals("general") || format.ToLower().Equals(""))
					return -99;

                WYV tokenizer = new WYV(format);
                WYX token;


                while ((token = tokenizer.V()).k != TokenEnd)
                {
                    if (token.k == TokenText)
                    { //only visit text fragment.
                        char dat = token.G[0];
                        if ("#0?%,.Ee".IndexOf(dat) >= 0 || Char.IsDigit(dat) || ContainsToken(token.G, WYV.dqo))
                            hasNumber = true;
                        else
                        { // check include the date/time fragment
                            // Unlike ClassifyNumberFormat, 'm' and 'M' are in neither set here, so
                            // a token starting with m sets no flag unless it is listed in WYV.dqn.
                            if ("ydYD".IndexOf(dat) >= 0 || ContainsToken(token.G, WYV.dqn))
                                hasDate = true;
                            if ("hsHS".IndexOf(dat) >= 0)
                                hasTime = true;
                        }
                    }
                }
            }
			catch (Exception)
			{
			}
			// Both date and time give 6, date alone gives 5, time alone gives 17, and number is
			// checked only when neither is present.
			if (hasDate && hasTime)
				return 6; //date
			if (hasDate)
				return 5; //date
			if (hasTime)
				return 17;//time
			if(hasNumber)
				return 8; //number
			return 16;//other
		}

		public static string NumberToColumnLetters(int colNum)
		{
            StringJoiner builder = new StringJoiner();
			while (colNum > 0)
			{
				// A remainder of 0 stands for Z. For 52, the remainder 0 becomes 26 ('Z') and
				// colNum becomes 1, which then gives 'A', so the result is "AZ". Zero or negative
				// input gives an empty string.
				int tmp = colNum%26;
				tmp = (tmp==0) ? 26 : tmp;
				colNum = (colNum - tmp)/26;
				builder.No(0,""+(char)(tmp+'A'-1));
			}
			return builder.ToString();
		}

		public static int[] ParseAreaBounds(string refStr)
		{
            string[] parts = PlatformUtil.bE(refStr, ":");
            // Any address that is absent stays at row 1, column 1.
            int[] start = new int[] { 1, 1 };
            int[] end = new int[] { 1, 1 };
			if (parts.Length > 0)
				start = ReferenceUtils.ParseCellAddress(parts[0]);
			if (parts.Length > 1)
				end = ReferenceUtils.ParseCellAddress(parts[1]);
			// When neither address carried digits, both rows become 1, so column-only ranges cover
			// row 1.
			if (start[0] == 0 && end[0] == 0)
			{
				start[0] = 1;
				end[0] = 1;
			}
			// The order changes from (row, column) pairs to start column, end column, start row,
			// end row. For example, start {3,2} and end {7,4} return {2,4,3,7}.
			return new int[] { start[1], end[1], start[0], end[0] };
		}

		public static string UnquoteSheetName(string sheetName)
		{
			if (sheetName == null)
				return sheetName;
			StringJoiner result = new StringJoiner();
			char[] arr = sheetName.ToCharArray();
			bool convert = false;
			bool start = false;
			// For "'It''s'", the first quote opens, the doubled pair becomes one quote, and the
			// last quote closes, giving "It's". A name with no quotes is returned unchanged.
			for (int i = 0; i < arr.Length; i++)
			{
				char c = arr[i];
				if (c == '\'')
				{//if it is the quotation char.
					if (i == 0)
					{
						start = true;
						continue;
					}
					else if (i == arr.Length - 1)
					{
						if (!start)
							throw new DataProviderException("core.XlsxUtils", PlatformUtil.rr("Invalid Sheet Name \"{0}\". The sheet name does not start with \"'\".", sheetName));
						start = false;
						continue;
					}
					else
					{
						// Inner quotes are allowed only after an opening quote. The first quote of
						// a pair sets convert, and the second appends a single quote.
						if (!start)
							throw new DataProviderException("core.XlsxUtils", PlatformUtil.rr("Invalid Sheet Name \"{0}\". The sheet name should quota with \"'\".", sheetName));
						if (convert)
						{
							result.Mg(c);
							convert = false;
							continue;
						}
						else
						{
							convert = true;
							continue;
						}
					}
				}
				else if (convert)
					throw new DataProviderException("core.XlsxUtils", PlatformUtil.rr("Invalid Sheet Name \"{0}\". The sheet name should use \"''\" instead of \"'\".", sheetName));

				result.Mg(c);
			}
			// An opening quote with no quote at the last position is rejected. A lone "'" is
			// rejected here too.
			if (start)
				throw new DataProviderException("core.XlsxUtils", PlatformUtil.rr("Invalid Sheet Name \"{0}\". The sheet name does not end with \"'\".", sheetName));
			return result.ToString();
		}

		public static string QuoteSheetName(string sheetName)
		{
			if (sheetName == null)
				return sheetName;
			StringJoiner result = new StringJoiner();
			char[] arr = sheetName.ToCharArray();
			result.Mg('\'');
			for (int i = 0; i < arr.Length; i++)
			{
				char c = arr[i];
				// Each quote is doubled inside the surrounding quotes, so It's becomes 'It''s',
				// which UnquoteSheetName turns back into It's.
				if (c == '\'')
					result.Mg('\'');
				result.Mg(c);
			}
			result.Mg('\'');
			return result.ToString();
		}

		public static bool IsErrorValue(string rangeRef, string originRef)
		{
			// originRef is compared only when PlatformUtil.YF(rangeRef) returns false, and it must
			// match an entry in ErrorValues exactly, including case.
			if (!PlatformUtil.YF(rangeRef))
			{
				for (int i = 0; i < ReferenceUtils.ErrorValues.Length; i++)
				{
					if (ReferenceUtils.ErrorValues[i].Equals(originRef))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// whether a range reference from BeginColumn/BeginRow to EndColumn/EndRow means effectively.
		/// </summary>
		/// <param name="rwr"></param>
		/// <returns></returns>
		public static bool HasNonUnitSpan(WYd rwr)
		{
			// Returns false for null or when H, R, j and a are all 1; any other combination
			// returns true.
			if (rwr == null || (rwr.H == 1 && rwr.R == 1 && rwr.j == 1 && rwr.a == 1))
				return false;
			return true;
		}
		/// <summary>
		/// Get the range reference string
		/// </summary>
		/// <param name="rwr"></param>
		/// <returns></returns>
		public static string FormatRange(WYd rwr)
		{
            StringJoiner builder = new StringJoiner();
			// H and R become column letters, so H=2 gives "B"; PlatformUtil.Wz of j and a follows
			// each one, around a single colon.
			builder.Mg(NumberToColumnLetters(rwr.H)).Mg(PlatformUtil.Wz(rwr.j));
			builder.Mg(":");
			builder.Mg(NumberToColumnLetters(rwr.R)).Mg(PlatformUtil.Wz(rwr.a));
			return builder.ToString();
		}

		public static string[] ErrorValues = new string[] {
													  "#DIV/0!",
													  "#N/A",
													  "#NAME?",
													  "#NULL!",
													  "#NUM!",
													  "#REF!",
													  "#VALUE!",
													  "#CIRCULARREF!"
												  };

		/// <summary>
		/// Matches the whole token against each entry with exact, case-sensitive equality; a
		/// partial match does not count.
		/// </summary>
		private static bool ContainsToken(string date, string[] chars)
		{
			for (int i = 0; i < chars.Length; i++)
			{
				String c = chars[i];
				if (c.Equals(date))
					return true;
			}
			return false;
		}

	}
}
