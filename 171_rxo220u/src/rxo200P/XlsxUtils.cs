/*
 * Static helpers for A1-style references and cell formats. They turn cell references into row and
 * column numbers, turn column letters into numbers and back, and split "A1:C5" ranges into four
 * bounds. They also unquote sheet names, classify number formats as date, number or text, and
 * recognise error literals.
 */
using System;

namespace rxo200P
{
    internal sealed class XlsxUtils
    {
        /// <summary>
        /// The private constructor prevents instances, so the class is used only through its static
        /// members.
        /// </summary>
        private XlsxUtils()
        {
        }

        /// <summary>
        /// Letters build the column in base 26 and digits build the row in base 10, in any order,
        /// while '$' is ignored and anything else throws. For example, "$B$12" gives row 12 and
        /// column 2, and "AA3" gives column 27. Empty text gives row 0 and column 0, and letters
        /// alone give row 0.
        /// </summary>
        public static int[] ParseCellReference(string reference)
        {
            int column = 0;
            int row = 0;
            for (int i = 0; i < reference.Length; i++)
            {
                char ch = reference[i];
                if ((ch >= 'a') && (ch <= 'z'))
                {
                    column = (column * 26) + ((ch - 'a') + 1);
                }
                else if ((ch >= 'A') && (ch <= 'Z'))
                {
                    column = (column * 26) + ((ch - 'A') + 1);
                }
                else if ((ch >= '0') && (ch <= '9'))
                {
                    row = (row * 10) + (ch - '0');
                }
                else if (ch != '$')
                {
                    throw new Exception("Invalid Range: " + reference + ".");
                }
            }
            int[] result = new int[2];
            result[0] = row;
            result[1] = column;
            return result;
        }

        /// <summary>
        /// Stops at the first non-letter, so "AB12" gives 1 * 26 + 2 = 28. Empty text, or text
        /// starting with a digit, gives 0.
        /// </summary>
        public static int ColumnNumber(string text)
        {
            int index = 0;
            int length = text.Length;
            int number = 0;
            while (index < length)
            {
                char ch = text[index++];
                if ((ch >= 'a') && (ch <= 'z'))
                {
                    number = (number * 26) + ((ch - 'a') + 1);
                }
                else if ((ch >= 'A') && (ch <= 'Z'))
                {
                    number = (number * 26) + ((ch - 'A') + 1);
                }
                else
                {
                    break;
                }
            }
            return number;
        }

        /// <summary>
        /// Same base-26 conversion as the string overload, over chars from start up to but not
        /// including end.
        /// </summary>
        public static int ColumnNumber(char[] chars, int start, int end)
        {
            int index = start;
            int number = 0;
            while (index < end)
            {
                char ch = chars[index++];
                if ((ch >= 'a') && (ch <= 'z'))
                {
                    number = (number * 26) + ((ch - 'a') + 1);
                }
                else if ((ch >= 'A') && (ch <= 'Z'))
                {
                    number = (number * 26) + ((ch - 'A') + 1);
                }
                else
                {
                    break;
                }
            }
            return number;
        }

        /// <summary>
        /// Returns "date", "n" or "s". "General", in any case, returns "s" at once. Otherwise the
        /// format is tokenised and each token whose v is 3 is checked. A date token anywhere
        /// outweighs number tokens. Any exception, including one from a null format, is swallowed
        /// and the flags found so far decide the result, so a null format gives "s".
        /// </summary>
        public static string GetFormatType(string format)
        {
            bool isNumber = false;
            bool isDate = false;
            try
            {
                if (format.ToLower().Equals("general"))
                {
                    return "s";
                }
                WXM tokenizer = new WXM(format);
                WXT token;
                while ((token = tokenizer.r()).v != 4)
                {
                    if (token.v == 3)
                    {
                        char first = token.u[0];
                        // A token counts as numeric if it starts with one of these characters or a
                        // digit, or if it is listed in WXM.H. Only a token that is not numeric is
                        // tested for date characters or for WXM.f.
                        if (("#0?%,.Ee".IndexOf(first) >= 0) || char.IsDigit(first) || ContainsToken(token.u, WXM.H))
                        {
                            isNumber = true;
                        }
                        else if (("ymdhsYMDHS".IndexOf(first) >= 0) || ContainsToken(token.u, WXM.f))
                        {
                            isDate = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            if (isDate)
            {
                return "date";
            }
            if (isNumber)
            {
                return "n";
            }
            return "s";
        }

        private static bool ContainsToken(string token, string[] tokens)
        {
            for (int i = 0; i < tokens.Length; i++)
            {
                if (tokens[i].Equals(token))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Bijective base 26, where a remainder of 0 means 'Z'. For 28, the remainder 2 gives "B"
        /// and (28 - 2) / 26 = 1 puts "A" in front, giving "AB". For 52, the remainder 0 becomes 26
        /// ("Z") and (52 - 26) / 26 = 1 gives "AZ". Zero or a negative number gives an empty
        /// string.
        /// </summary>
        public static string ColumnName(int number)
        {
            iPT builder = new iPT();
            while (number > 0)
            {
                int remainder = number % 26;
                remainder = (remainder != 0) ? remainder : 26;
                number = (number - remainder) / 26;
                builder.Px(0, ((char)(('A' + remainder) - 1)).ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns start column, end column, start row and end row. "B2:D5" gives 2, 4, 2, 5. A
        /// single cell leaves the end at 1 and 1, so "C3" gives 3, 1, 3, 1. For a columns-only
        /// range such as "A:C", both rows parse as 0 and are set to 1.
        /// </summary>
        public static int[] ParseRange(string range)
        {
            string[] parts = iRP.X(range, ":");
            int[] start = new int[2];
            start[0] = 1;
            start[1] = 1;
            int[] end = new int[2];
            end[0] = 1;
            end[1] = 1;
            if (parts.Length > 0)
            {
                start = ParseCellReference(parts[0]);
            }
            if (parts.Length > 1)
            {
                end = ParseCellReference(parts[1]);
            }
            if ((start[0] == 0) && (end[0] == 0))
            {
                start[0] = 1;
                end[0] = 1;
            }
            int[] result = new int[4];
            result[0] = start[1];
            result[1] = end[1];
            result[2] = start[0];
            result[3] = end[0];
            return result;
        }

        /// <summary>
        /// Removes the surrounding quotes from a sheet name and turns each doubled quote inside
        /// into one. "'O''Brien'" becomes O'Brien. A name without quotes is returned unchanged, and
        /// null is returned as it is.
        /// </summary>
        public static string UnquoteSheetName(string name)
        {
            if (name == null)
            {
                return name;
            }
            iPT builder = new iPT();
            char[] chars = name.ToCharArray();
            bool pendingQuote = false;
            bool quoted = false;
            for (int i = 0; i < chars.Length; i++)
            {
                char ch = chars[i];
                if (ch == '\'')
                {
                    // A quote at the first character opens the quoted form and is not copied.
                    if (i == 0)
                    {
                        quoted = true;
                    }
                    else if (i == (chars.Length - 1))
                    {
                        if (quoted)
                        {
                            quoted = false;
                        }
                        else
                        {
                            string source = "core.XlsxUtils";
                            string message = "Invalid Sheet Name \"{0}\". The sheet name does not start with \"'\".";
                            string[] args = new string[1];
                            args[0] = name;
                            throw new HB(source, LF.De(message, args));
                        }
                    }
                    else
                    {
                        // An interior quote is allowed only in a quoted name, so "Bob's" throws.
                        // Inside one, the first quote of a pair is held back and the second is
                        // written.
                        if (!quoted)
                        {
                            string source = "core.XlsxUtils";
                            string message = "Invalid Sheet Name \"{0}\". The sheet name should quota with \"'\".";
                            string[] args = new string[1];
                            args[0] = name;
                            throw new HB(source, LF.De(message, args));
                        }
                        if (pendingQuote)
                        {
                            builder.bz(ch);
                            pendingQuote = false;
                        }
                        else
                        {
                            pendingQuote = true;
                        }
                    }
                }
                else
                {
                    // A lone interior quote followed by any other character is rejected.
                    if (pendingQuote)
                    {
                        string source = "core.XlsxUtils";
                        string message = "Invalid Sheet Name \"{0}\". The sheet name should use \"''\" instead of \"'\".";
                        string[] args = new string[1];
                        args[0] = name;
                        throw new HB(source, LF.De(message, args));
                    }
                    builder.bz(ch);
                }
            }
            // The name opened with a quote but never closed, as in "'Sheet" or a lone "'".
            if (quoted)
            {
                string source = "core.XlsxUtils";
                string message = "Invalid Sheet Name \"{0}\". The sheet name does not end with \"'\".";
                string[] args = new string[1];
                args[0] = name;
                throw new HB(source, LF.De(message, args));
            }
            return builder.ToString();
        }

        public static bool IsErrorValue(string type, string value)
        {
            // When LF.Sk(type) returns false, the value is compared with each entry of ErrorValues
            // by exact, case-sensitive equality.
            if (!LF.Sk(type))
            {
                string[] errors = ErrorValues;
                for (int i = 0; i < errors.Length; i++)
                {
                    if (errors[i].Equals(value))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static string[] ErrorValues = new string[]
        {
          "#DIV/0!", "#N/A", "#NAME?", "#NULL!", "#NUM!", "#REF!", "#VALUE!", "#CIRCULARREF!"
        };
    }
}
