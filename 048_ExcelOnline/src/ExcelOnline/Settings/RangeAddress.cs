/*
 * Parses an A1-style or RC-style cell range into start and end rows and columns, and renders it
 * back either as plain text or as a Range(address=...) formula. The string constructor upper-cases
 * the text and looks for the first colon. It then parses each side into the start or end fields.
 * Each column setter stores the value it is given and derives the other form: letters from an
 * index, or an index from letters. The static converters between letters and numbers are also used
 * by RangeReadCommand to name cells.
 */
namespace ExcelOnline.Settings
{
	internal class RangeAddress
	{
		private int startRow;

		private int endRow;

		/// <summary>
		/// Column data is kept in pairs: an index and its letters, and each setter writes both
		/// fields of its pair together.
		/// </summary>
		private int startColumnIndex;

		private string startColumnLetters;

		private int endColumnIndex;

		private string endColumnLetters;

		public RangeAddress()
		{
		}

		public RangeAddress(string xurl)
		{
			ParseRange(xurl.ToUpper());
		}

		private void ParseRange(string xurl)
		{
			// When a colon is present and is not the last character, the text before it is parsed
			// as the start cell and the text after it as the end cell. A trailing colon, as in
			// B2:, throws the invalid-range error.
			if (xurl.IndexOf(":") > -1 && xurl.IndexOf(":") != xurl.Length - 1)
			{
				ParseCell(NameUtil.o(xurl, 0, xurl.IndexOf(":")), true);
				ParseCell(NameUtil.o(xurl, xurl.IndexOf(":") + 1, xurl.Length), false);
			}
			else if (xurl.IndexOf(":") > -1 && xurl.IndexOf(":") == xurl.Length - 1)
			{
				throw ErrorMessages.CreateError("ExcelOnline Exception", "The range format was invalid. Use the format A1:C4 to specify a range.");
			}
			else
			{
				// With no colon only the start fields are set, so the end row and end column index
				// stay 0 and the end letters stay null.
				ParseCell(xurl, true);
			}
		}

		private void ParseCell(string xurls, bool start)
		{
			string column;
			int i;
			if (start)
			{
				// A1 form: the leading run of A–Z characters becomes the column letters, so C12
				// gives letters C and index 3. The text from position i onward is handed to
				// ValueHelper.IN for the row.
				if (!(IsRowColumnNotation(xurls)))
				{
					column = "";
					i = 0;
					while (i < xurls.Length && xurls[i] >= 'A' && !(xurls[i] > 'Z'))
					{
						column = column + xurls[i];
						i++;
					}
					SetStartRow(ValueHelper.IN(NameUtil.G(xurls, i), 0));
					SetStartColumnLetters(column);
				}
				else
				{
					// RC form: the first character is dropped, the next run of digits is the row,
					// one character is skipped, and the following digits are the column index, so
					// R3C5 gives row 3 and index 5.
					xurls = NameUtil.G(xurls, 1);
					column = "";
					i = 0;
					while (i < xurls.Length && xurls[i] >= '0' && !(xurls[i] > '9'))
					{
						column = column + xurls[i];
						i++;
					}
					SetStartRow(ValueHelper.IN(column, 0));
					// Skips the single separator between the row digits and the column digits,
					// which is C in R3C5.
					i++;
					column = "";
					while (i < xurls.Length && xurls[i] >= '0' && !(xurls[i] > '9'))
					{
						column = column + xurls[i];
						i++;
					}
					SetStartColumnIndex(ValueHelper.IN(column, 0));
				}
			}
			else if (!(IsRowColumnNotation(xurls)))
			{
				column = "";
				i = 0;
				while (i < xurls.Length && xurls[i] >= 'A' && !(xurls[i] > 'Z'))
				{
					column = column + xurls[i];
					i++;
				}
				SetEndRow(ValueHelper.IN(NameUtil.G(xurls, i), 0));
				SetEndColumnLetters(column);
			}
			else
			{
				xurls = NameUtil.G(xurls, 1);
				column = "";
				i = 0;
				while (i < xurls.Length && xurls[i] >= '0' && !(xurls[i] > '9'))
				{
					column = column + xurls[i];
					i++;
				}
				SetEndRow(ValueHelper.IN(column, 0));
				i++;
				column = "";
				while (i < xurls.Length && xurls[i] >= '0' && !(xurls[i] > '9'))
				{
					column = column + xurls[i];
					i++;
				}
				SetEndColumnIndex(ValueHelper.IN(column, 0));
			}
		}

		/// <summary>
		/// Collects every A–Z character in the text and compares the result with RC through
		/// NameUtil.k. R3C5 collects RC, while B2 collects only B.
		/// </summary>
		private bool IsRowColumnNotation(string s)
		{
			string column = "";
			int i = 0;
			while (i < s.Length)
			{
				if (s[i] >= 'A' && s[i] <= 'Z')
				{
					column = column + s[i];
				}
				i++;
			}

            return NameUtil.k(column, "RC");
		}

	    /// <summary>
	    /// Reads the letters as base-26 digits with A=1, so A gives 1, Z gives 26 and AB gives
	    /// 1*26+2=28.
	    /// </summary>
	    public static int ColumnLettersToIndex(string name)
	    {
	        name = name.ToUpper();

	        int number = 0;
	        for (int i = 0; i < name.Length; i++)
	        {
	            number *= 26;
	            number += (name[i] - 64);
	        }

	        return number;
	    }

	    /// <summary>
	    /// Treats the number as 0-based by adding one before converting, so 0 gives A, 25 gives Z
	    /// and 26 gives AA.
	    /// </summary>
	    public static string ColumnIndexToLetters(int number)
	    {
	        string s = ToColumnLetters(number + 1);
	        return s;
	    }

	    /// <summary>
	    /// Bijective base 26 with no zero digit: a remainder of 0 stands for Z and takes one from
	    /// the next place. For 52 this produces Z, then 52/26-1=1 produces A. A columnNumber of 0
	    /// or less never enters the loop.
	    /// </summary>
	    public static string ToColumnLetters(int columnNumber)
        {
            TextWriter name = new TextWriter();
            while (columnNumber > 0)
            {
                int currentLetterNumber = (columnNumber) % 26;
                if (currentLetterNumber == 0)
                {
                    name.Us("Z");
                    columnNumber = (columnNumber / 26) - 1;
                }
                else {
                    name.Us((char) ((currentLetterNumber - 1) + 'A'));
                    columnNumber = (columnNumber / 26);
                }
            }
            string ss = name.q().ToString();
            return ss;
        }


		public int GetStartRow()
		{
			int value = this.startRow;
			return value;
		}

		public int GetEndRow()
		{
			int value = this.endRow;
			return value;
		}

		public int GetStartColumnIndex()
		{
			int value = this.startColumnIndex;
			return value;
		}

		public string GetStartColumnLetters()
		{
			string value = this.startColumnLetters;
			return value;
		}

		public int GetEndColumnIndex()
		{
			int value = this.endColumnIndex;
			return value;
		}

		public string GetEndColumnLetters()
		{
			string value = this.endColumnLetters;
			return value;
		}

		public void SetStartRow(int rows)
		{
			this.startRow = rows;
		}

		public void SetEndRow(int columns)
		{
			this.endRow = columns;
		}

		public void SetStartColumnIndex(int columnNumber)
		{
			this.startColumnIndex = columnNumber;
			this.startColumnLetters = ColumnIndexToLetters(columnNumber);
		}

		public void SetStartColumnLetters(string columnName)
		{
			this.startColumnLetters = columnName;
			this.startColumnIndex = ColumnLettersToIndex(columnName);
		}

		public void SetEndColumnIndex(int columnNumber)
		{
			this.endColumnIndex = columnNumber;
			this.endColumnLetters = ColumnIndexToLetters(columnNumber);
		}

		public void SetEndColumnLetters(string columnName)
		{
			this.endColumnLetters = columnName;
			this.endColumnIndex = ColumnLettersToIndex(columnName);
		}

		public string ToRangeString()
		{
			string excelRangeUrl;
			object @object = (this.GetStartColumnLetters());
			object[] objects = new object[5];
			objects[0] = @object;
			objects[1] = (this.GetStartRow());
			objects[2] = ":";
			objects[3] = (this.GetEndColumnLetters());
			objects[4] = (this.GetEndRow());
			excelRangeUrl = string.Concat(objects);
			return excelRangeUrl;
		}

		/// <summary>
		/// Builds the same text as ToRangeString with the letters lower-cased inside
		/// Range(address='...'), so B2:D10 becomes Range(address='b2:d10'). If the end letters are
		/// null, as after parsing text with no colon, ToLower throws NullReferenceException.
		/// </summary>
		public string ToExcelRangeFormula()
		{
			string v;
		    object[] objects = new object[7];
		    objects[0] = "Range(address='";
		    objects[1] = this.GetStartColumnLetters().ToLower();
		    objects[2] = this.GetStartRow();
		    objects[3] = ":";
		    objects[4] = GetEndColumnLetters().ToLower();
		    objects[5] = GetEndRow();
		    objects[6] = "')";
		    v = string.Concat(objects);
			return v;
		}
	}
}
