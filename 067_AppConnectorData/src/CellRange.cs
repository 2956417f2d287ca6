/*
 * Parses a spreadsheet range such as "B2:D10" or "R2C3:R10C5" into start and end rows and columns.
 * Each column is kept both as a zero-based index and as a letter name, and the range can be
 * written back as A1 text. The constructor uppercases the text, FormRange splits it at the colon,
 * and ConstructEnd parses each side in one of two formats. The static helpers convert between
 * letter names and zero-based indexes, and each column setter calls one of them so that index and
 * name stay in step.
 */
using System;

namespace App.Connector.Data
{
    class CellRange
    {
        private int startRow = 0;
        private int startColumn = 0;
        private int endRow = 0;
		private string startColName;
		private int endColumn = 0;
        private string endColName;
        /// <summary>
        /// The position in this array is the zero-based value of a letter, so 'A' is 0 and 'Z' is
        /// 25; both conversions below depend on this order.
        /// </summary>
        static char[] columnLetters = {'A','B','C','D','E','F','G',
                                                    'H','I','J','K','L',
                                                    'M','N','O','P','Q',
                                                    'R','S','T','U','V',
                                                    'W','X','Y','Z'};

        public CellRange()
        {
        }

        /// <summary>
        /// Uppercasing first lets lowercase input like "b2:c4" parse, because the letter scans
        /// below accept only 'A' to 'Z'. A null range fails here at ToUpper.
        /// </summary>
        public CellRange(string range)
        {
       
            FormRange(range.ToUpper());
        }
        /// <summary>
        /// With a colon, the text before it sets the start and the text after it sets the end.
        /// Without a colon only the start is set, and the end fields keep their defaults.
        /// </summary>
        private void FormRange(string range)
        {
            if (range.IndexOf(":") > -1 && range.IndexOf(":") != range.Length)
            {
                ConstructEnd(range.Substring(0, range.IndexOf(":")), true);
                ConstructEnd(range.Substring(range.IndexOf(":") + 1), false);
            }
            else
            {
                if (range.IndexOf(":") == range.Length)
			    {
				    throw ErrorFactory.GetException("GoogleSheets Exception", "The range format was invalid. Use the format A1:C4 to specify a range.");
		      }
                ConstructEnd(range, true);
            }
        }
        /// <summary>
        /// In A1 form the leading letters are the column name and the rest is the row, so "AB12"
        /// gives column "AB" (index 27) and row 12. In R/C form the 'R' is dropped and the digits
        /// up to the next non-digit are the row. One character is then skipped for the 'C', and the
        /// digits after it are a one-based column, so "R3C2" gives row 3 and column index 1, name
        /// "B".
        /// </summary>
        private void ConstructEnd(string range, bool isStartRange)
        {

            if (isStartRange)
            {
                if (!IsRowColumnFormat(range))
                {

                    string numericValue = "";
                    int i = 0;
                    for (; (i < range.Length) && (range[i] >= 'A' && range[i] <= 'Z'); i++)
                    {
                        numericValue = numericValue + range[i];
                    }
                    SetStartRow(StringSplitter.GetIntValue(range.Substring(i), 0));
                    SetStartColumn(numericValue);
                }
                else
                {
                    range = range.Substring(1);

                    string numericValue = "";
                    int i = 0;

                    for (; (i < range.Length) && (range[i] >= '0' && range[i] <= '9'); i++)
                    {
                        numericValue = numericValue + range[i];
                    }

                    SetStartRow(StringSplitter.GetIntValue(numericValue, 0));

                    i++;
                    numericValue = "";
                    for (; (i < range.Length) && (range[i] >= '0' && range[i] <= '9'); i++)
                    {
                        numericValue = numericValue + range[i];
                    }

                    // Subtracting 1 turns the one-based C number into the zero-based index the
                    // setters expect.
                    SetStartColumn(StringSplitter.GetIntValue(numericValue, 0) - 1);
                }
            }
            else
            {
                if (!IsRowColumnFormat(range))
                {
                    string numericValue = "";
                    int i = 0;
                    for (; (i < range.Length) && (range[i] >= 'A' && range[i] <= 'Z'); i++)
                    {
                        numericValue = numericValue + range[i];
                    }
                    SetEndRow(StringSplitter.GetIntValue(range.Substring(i), 0));
                    SetEndColumn(numericValue);

                }
                else
                {
                    range = range.Substring(1);

                    string numericValue = "";
                    int i = 0;

                    for (; (i < range.Length) && (range[i] >= '0' && range[i] <= '9'); i++)
                    {
                        numericValue = numericValue + range[i];
                    }

                    SetEndRow(StringSplitter.GetIntValue(numericValue, 0));

                    i++;
                    numericValue = "";
                    for (; (i < range.Length) && (range[i] >= '0' && range[i] <= '9'); i++)
                    {
                        numericValue = numericValue + range[i];
                    }

                    SetEndColumn(StringSplitter.GetIntValue(numericValue, 0) - 1);

                }

            }
        }

        /// <summary>
        /// Returns true only when all the letters in the text, joined together, are exactly "RC";
        /// digits and other characters are ignored. So "R3C2" counts as R/C form and "B2" does not.
        /// </summary>
        private bool IsRowColumnFormat(string range)
        {
            string tmpStr = "";

            for (int i = 0; i < range.Length; i++)
            {
                if (range[i] >= 'A' && range[i] <= 'Z')
                    tmpStr = tmpStr + range[i];
            }

            if (StringHelper.AreEqualIgnoreCase(tmpStr, "RC"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Reads the name as a base-26 number with digits 1 to 26, then subtracts 1 to get a
        /// zero-based index. "B" gives 2 - 1 = 1, "AA" gives 1*26 + 1 - 1 = 26, and "AZ" gives 26 +
        /// 26 - 1 = 51.
        /// </summary>
        public static int ColumnNameToNumber(string colName)
        {
            colName = colName.ToUpper();
            int colNameLen = colName.Length;
            int numericalValue = 0;

            for (int chNum = 0; chNum < colName.Length; chNum++)
            {
                numericalValue += (ConvertCharToIndex(colName[chNum]) + 1) * (int)Math.Pow(26, (colNameLen - (chNum + 1)));
            }

            return numericalValue - 1;
        }

        /// <summary>
        /// A character outside 'A' to 'Z' finds no match and returns 0, the same value as 'A'.
        /// </summary>
        private static int ConvertCharToIndex(char col)
        {

            for (int i = 0; i < columnLetters.Length; i++)
            {
                if (col == columnLetters[i])
                {
                    return i;
                }
            }
            return 0;
        }

        private static string ConvertNumericTo1Char(int divideVal)
        {
            string returnValue = "" + columnLetters[divideVal];
            return returnValue;
        }
        /// <summary>
        /// Inverse of ColumnNameToNumber. Each pass takes the lowest letter from the remainder,
        /// then divides and subtracts 1, because the names have no zero digit. For 26 the loop
        /// emits "A" and leaves 26/26 - 1 = 0, which adds another "A" to give "AA"; for 51 it emits
        /// "Z" and leaves 0, giving "AZ". The input must be zero or more, since a negative value
        /// fails on the array index.
        /// </summary>
        public static string IndexToColumnName(int divideVal)
        {

            string returnVal = "";

            while (divideVal >= 26)
            {
                returnVal = ConvertNumericTo1Char(divideVal % 26) + returnVal;
                divideVal = (int)divideVal / 26 - 1;
            }

            returnVal = ConvertNumericTo1Char(divideVal % 26) + returnVal;
            return returnVal;
        }

        public int GetStartRow()
        {
            int intReturn = startRow;
            return intReturn;
        }

        public int GetEndRow()
        {
            int intReturn = endRow;
            return intReturn;
        }

        public string GetStartColumnName()
        {
            string strReturn = startColName;
            return strReturn;
        }

        public string GetEndColumnName()
        {
            string strReturn = endColName;
            return strReturn;
        }

        public void SetStartRow(int newValue)
        {
            this.startRow = newValue;

        }

        public void SetEndRow(int newValue)
        {
            this.endRow = newValue;
        }

        /// <summary>
        /// Both column setters update the index and the name together, so GetStartColumnName and
        /// ToRangeString agree whichever form was set.
        /// </summary>
        public void SetStartColumn(int newValue)
        {
            this.startColumn = newValue;
            this.startColName = IndexToColumnName(newValue);
        }
       
        public void SetStartColumn(string newValue)
        {
            this.startColName = newValue;
            this.startColumn = ColumnNameToNumber(newValue);
           
        }
        public void SetEndColumn(int newValue)
        {
            this.endColumn = newValue;
            this.endColName = IndexToColumnName(newValue);
            
        }

        public void SetEndColumn(string newValue)
        {
            this.endColName = newValue;
            this.endColumn = ColumnNameToNumber(newValue);
            
        }

        /// <summary>
        /// Always writes A1 form, even when the input was R/C form, so "R3C2:R5C4" comes back as
        /// "B3:D5".
        /// </summary>
        public string ToRangeString()
        {
            string range = this.GetStartColumnName() + GetStartRow() + ":" + this.GetEndColumnName() + GetEndRow();
            return range;
        }
    }
}
