/*
 * Parses a spreadsheet cell or range into start and end row numbers and column indexes, and
 * converts between zero-based column indexes and letter names. Input can be in A1 form ("B7",
 * "A1:C4") or R1C1 form ("R2C3"). The string constructor upper-cases the text, ParseRange splits
 * it at the colon, and ParseCell fills the start or end side through the setters, which keep each
 * column index and its name in step. FormatRange always writes A1 form, so R1C1 input comes out
 * converted.
 */
using System;

using MelmeTro;

namespace App.Models
{
	internal class CellRange
	{
		/// <summary>
		/// Lookup table for column letters; a letter's position in the array is its zero-based
		/// column index.
		/// </summary>
		private static char[] letters = {'A','B','C','D','E','F','G','H','I','J','K','L','M','N','O','P','Q','R','S','T','U','V','W','X','Y','Z'};
		private int startRow;
		private int endRow;
		private int startColumn;
		private string startColumnName;
		private int endColumn;
		private string endColumnName;
		
		public CellRange()
		{
		}
		
		public CellRange(string range)
		{
			// Parsing only recognizes the characters A–Z, so lower-case input would otherwise not
			// be read as column letters.
			ParseRange(range.ToUpper());
		}
		
		private void ParseRange(string range)
		{
			// A colon counts only when something follows it; "A1:" falls through to the else
			// branch and throws.
			bool hasColon = range.IndexOf(":") > -1 && range.IndexOf(":") != range.Length - 1;
			
			if (hasColon)
			{
				ParseCell(StringSplitter.e(range, 0, range.IndexOf(":")), true);
				ParseCell(StringSplitter.e(range, range.IndexOf(":")+1, range.Length), false);
			}
			else
			{
				hasColon = range.IndexOf(":") == range.Length - 1;
				
				if (hasColon)
				{
					throw ErrorFactory.i("GoogleSheets Exception", "The range format was invalid. Use the format A1:C4 to specify a range.", new object[]{});
				}
				
				// With no colon only the start cell is set; the end row and column keep their
				// defaults (0 and null).
				ParseCell(range, true);
			}
		}
		
		/// <summary>
		/// isStart chooses whether the start or the end fields are written; both branches parse the
		/// same way.
		/// </summary>
		private void ParseCell(string cell, bool isStart)
		{
			string part;
			int position;
			bool check = isStart;
			
			if (check)
			{
				check = IsRowColumnFormat(cell);
				
				if (!check)
				{
					part = "";
					position = 0;
					
					// A1 form: the leading letters are the column name and the rest is the row, so
					// "B7" gives column name B (index 1) and row 7.
					while (position < cell.Length && cell[position] >= 'A' && cell[position] <= 'Z')
					{
						part = part + cell[position];
						position++;
					}
					
					SetStartRow(ValidationHelper.Nf(StringSplitter.g(cell, position), 0));
					SetStartColumnName(part);
				}
				else
				{
					// R1C1 form: skip the R, read digits as the row, skip the C, then read digits
					// as the one-based column and store it zero-based, so "R2C3" gives row 2 and
					// column C (index 2).
					cell = StringSplitter.g(cell, 1);
					part = "";
					position = 0;
					
					while (position < cell.Length && cell[position] >= '0' && cell[position] <= '9')
					{
						part = part + cell[position];
						position++;
					}
					
					SetStartRow(ValidationHelper.Nf(part, 0));
					position++;
					part = "";
					
					while (position < cell.Length && cell[position] >= '0' && cell[position] <= '9')
					{
						part = part + cell[position];
						position++;
					}
					
					SetStartColumn(ValidationHelper.Nf(part, 0) - 1);
				}
			}
			else
			{
				check = IsRowColumnFormat(cell);
				
				if (!check)
				{
					part = "";
					position = 0;
					
					while (position < cell.Length && cell[position] >= 'A' && cell[position] <= 'Z')
					{
						part = part + cell[position];
						position++;
					}
					
					SetEndRow(ValidationHelper.Nf(StringSplitter.g(cell, position), 0));
					SetEndColumnName(part);
				}
				else
				{
					cell = StringSplitter.g(cell, 1);
					part = "";
					position = 0;
					
					while (position < cell.Length && cell[position] >= '0' && cell[position] <= '9')
					{
						part = part + cell[position];
						position++;
					}
					
					SetEndRow(ValidationHelper.Nf(part, 0));
					position++;
					part = "";
					
					while (position < cell.Length && cell[position] >= '0' && cell[position] <= '9')
					{
						part = part + cell[position];
						position++;
					}
					
					SetEndColumn(ValidationHelper.Nf(part, 0) - 1);
				}
			}
			
		}
		
		/// <summary>
		/// Collects every A–Z letter in the cell and treats the cell as R1C1 only when those
		/// letters match "RC" under StringSplitter.B, as in "R10C4"; any other letters mean A1
		/// form.
		/// </summary>
		private bool IsRowColumnFormat(string cell)
		{
			var cellLetters = "";
			var index = 0;
			
			while (index < cell.Length)
			{
				var check = cell[index] < 'A' || cell[index] > 'Z';
				
				if (!check)
				{
					cellLetters = cellLetters + cell[index];
				}
				
				index++;
			}
			
			bool result = StringSplitter.B(cellLetters, "RC");
			
			return result;
		}
		
		/// <summary>
		/// Reads the letters as a base-26 number with A as 1 and subtracts one, so "C" is 2 and
		/// "BC" is 2*26+3-1 = 54.
		/// </summary>
		public static int ColumnNameToIndex(string name)
		{
			name = name.ToUpper();
			var length = name.Length;
			var total = 0;
			var index = 0;
			
			while (index < name.Length)
			{
				// Each letter adds (its alphabet position + 1) times 26 raised to its distance
				// from the right end.
				total = total + (int)((LetterIndex(name[index]) + 1) * Math.Pow(26,(length - (index + 1))));
				index++;
			}
			
			int result = total - 1;
			return result;
		}
		
		/// <summary>
		/// Returns the zero-based position in letters; a character outside A–Z also yields 0, the
		/// same as A.
		/// </summary>
		private static int LetterIndex(char letter)
		{
			var index = 0;
			
			while (index < letters.Length)
			{
				bool check = !(letter == letters[index]);
				
				if (!check)
				{
					var found = index;
					return found;
				}
				
				index++;
			}
			
			var notFound = 0;
			return notFound;
		}
		
		private static string LetterAt(int index)
		{
			var result = String.Concat(letters[index]);
			return result;
		}
		
		/// <summary>
		/// This is the inverse of ColumnNameToIndex: 28 gives "AC", and 26 gives "AA".
		/// </summary>
		public static string ColumnIndexToName(int index)
		{
			var name = "";
			
			// Each step takes the lowest letter and subtracts one after dividing, because names
			// have no zero digit: 701 gives Z, then 701/26-1 = 25 gives Z again, so "ZZ".
			while (index >= 26)
			{
				name = LetterAt(index % 26) + name;
				index = index / 26 - 1;
			}
			
			name = LetterAt(index % 26) + name;
			var result = name;
			return result;
		}
		
		public int GetStartRow()
		{
			int result = startRow;
			return result;
		}
		
		public int GetEndRow()
		{
			int result = endRow;
			return result;
		}
		
		public string GetStartColumnName()
		{
			string result = startColumnName;
			return result;
		}
		
		public string GetEndColumnName()
		{
			string result = endColumnName;
			return result;
		}
		
		public void SetStartRow(int row)
		{
			startRow = row;
		}
		
		public void SetEndRow(int row)
		{
			endRow = row;
		}
		
		public void SetStartColumn(int column)
		{
			startColumn = column;
			startColumnName = ColumnIndexToName(column);
		}
		
		public void SetStartColumnName(string name)
		{
			startColumnName = name;
			startColumn = ColumnNameToIndex(name);
		}
		
		public void SetEndColumn(int column)
		{
			endColumn = column;
			endColumnName = ColumnIndexToName(column);
		}
		
		public void SetEndColumnName(string name)
		{
			endColumnName = name;
			endColumn = ColumnNameToIndex(name);
		}
		
		public string FormatRange()
		{
			// For input "R2C3:R5C4" this yields "C2:D5".
			string result = GetStartColumnName() + GetStartRow() + ":" + GetEndColumnName() + GetEndRow();
			return result;
		}
	}
}
