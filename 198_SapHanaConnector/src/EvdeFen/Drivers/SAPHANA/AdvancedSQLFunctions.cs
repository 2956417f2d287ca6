/*
 * Implements SAP HANA scalar SQL functions as classes derived from SAPHANAFunction, each passing
 * its SQL name, result SqlType and minimum and maximum argument counts to the base constructor.
 * Each Invoke receives the connection and the evaluated argument array, calls checkArgsNull first,
 * and then usually checks for null arguments through the base helpers. It converts values with
 * DataConvertUtils and returns a plain .NET value, a CDDateTime, or null, or it throws
 * SAPHANAException on invalid input. Apart from the static settings in TO_DAYS and TRIM, the
 * classes keep no state, and only SYSDATETIME calls another function class.
 */
using System;

namespace EvdeFen.Drivers.SAPHANA {
    class SOUNDEX : SAPHANAFunction {
        public SOUNDEX() : base("SOUNDEX", SqlType.VARCHAR, 1, 1) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            // checkArgsNull runs before any element is read, so args[0] below can be indexed
            // directly.
            checkArgsNull(args);
            // https://en.wikipedia.org/wiki/Soundex
            // you should follow char by char rule learned in elementary school

            if (args[0] == null) {
                // A null input yields the all-zero code rather than SQL NULL, the same as an empty
                // string.
                return "0000";
            }

            // null and empty string can both be passed as null to the procedure call,
            // so we need to check null and empty by ourselves manually.
            if ((args[0] is String) && ((String)args[0]).Length == 0) {
                return "0000";
            }

            // The input is converted to a string, so non-string arguments are coded from their
            // text form.
            string strInput = DataConvertUtils.ToString(args[0], null);

            // Upper-casing makes the case labels below match lowercase letters too; the first
            // character is kept even if it is not a letter.
            strInput = strInput.ToUpper();

            // The first letter is kept as it is. Only the letters after it are mapped to digits,
            // and vowels and other unmapped characters are skipped. Adjacent equal digits are
            // merged (H and W do not separate them) and the first letter's own digit is dropped.
            string soundEX = "" + strInput[0];

            Char charCurrent;
            string prev = "";
            for (int i = 0; i < strInput.Length; i++) {
                // Stops once the first letter plus three digits are collected. For "ROBERT" the
                // code is complete as "R163" after the final T.
                if (soundEX.Length >= 4) {
                    break;
                }
                charCurrent = strInput[i];
                // len is the length before this character's digit is appended, so Substring(len)
                // below yields just that digit, or "" when the character has no mapping.
                int len = soundEX.Length;
                switch (charCurrent) {
                    case 'B':
                    case 'F':
                    case 'P':
                    case 'V':
                        soundEX = soundEX + '1'; break;
                    case 'C':
                    case 'G':
                    case 'J':
                    case 'K':
                    case 'Q':
                    case 'S':
                    case 'X':
                    case 'Z':
                        soundEX = soundEX + '2'; break;
                    case 'D':
                    case 'T':
                        soundEX = soundEX + 3; break;
                    case 'L':
                        soundEX = soundEX + 4; break;
                    case 'M':
                    case 'N':
                        soundEX = soundEX + 5; break;
                    case 'R':
                        soundEX = soundEX + 6; break;
                }
                string digit = soundEX.Substring(len);
                // A digit is dropped when it comes from the first letter (R in "ROBERT" gives 6,
                // which is removed) or repeats the previous digit.
                if (digit.Length > 0 && (i == 0 || digit == prev)) {
                    soundEX = soundEX.Substring(0, len);
                }
                // A vowel stores "" in prev, so equal digits around it are both kept; H and W
                // leave prev as it is. In "ASHCRAFT" the C repeats the S digit across the H, so
                // the result is "A261".
                if (charCurrent != 'H' && charCurrent != 'W') {
                    prev = digit;
                }
            }
            // Short codes are padded on the right, so "A" becomes "A000".
            while (soundEX.Length < 4) {
                soundEX = soundEX + '0';
            }
            return soundEX;
        }
    }
    class SPACE : SAPHANAFunction {
        public SPACE() : base("SPACE", SqlType.VARCHAR, 1, 1) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (HasAnyParameterNull(args)) {
                return null;
            }
            int iLength = 0;
            // The count defaults to 0; zero or a negative count leaves the loop unrun and returns
            // an empty string. A count of 3 yields three spaces.
            iLength = DataConvertUtils.ToInt(args[0], 0);
            String retStr = "";
            while (iLength > 0) {
                retStr = retStr + " ";
                iLength--;
            }
            return retStr;
        }
    }
    class SPLIT : SAPHANAFunction {
        public SPLIT() : base("SPLIT", SqlType.VARCHAR, 3, 3) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (HasAnyParameterNull(args)) {
                return null;
            }
            String strParameter = DataConvertUtils.ToString(args[0], null);
            // Only the first character of the delimiter is used for splitting.
            String strDelimiter = DataConvertUtils.ToString(args[1], null);
            // delimiter must be single character
            if (StringUtils.isEmpty(strDelimiter)) {
                return null;
            }
            // The position is 1-based and defaults to 1 when the value cannot be taken from the
            // argument.
            int iPosition = DataConvertUtils.ToInt(args[2], 1);

            String[] strList = StringUtils.Split(strParameter, strDelimiter[0]);
            // Positive positions count from the front, so 2 on "a,b,c" gives index 1, "b".
            // Negative positions count from the back, so -1 gives -1 + 3 = 2, "c". Position 0
            // becomes -1 and returns null.
            if (iPosition >= 0) {
                iPosition--;
            } else {
                iPosition = iPosition + strList.Length ;
            }
            if (iPosition < 0 || iPosition >= strList.Length) {
                return null;
            }
            return strList[iPosition];
        }
    }
    class SQRT : SAPHANAFunction {
        public SQRT() : base("SQRT", SqlType.DOUBLE, 1, 1) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (HasAnyParameterNull(args)) {
                return null;
            }
            double d = DataConvertUtils.ToDouble(args[0], 0);
            // Math.Sqrt returns NaN for negative input, and the result goes through the base
            // NegativeZero helper.
            return NegativeZero(Math.Sqrt(d));
        }
    }
    class SQUARE : SAPHANAFunction {
        public SQUARE() : base("SQUARE", SqlType.DOUBLE, 1, 1) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (HasAnyParameterNull(args)) {
                return null;
            }
            double d = DataConvertUtils.ToDouble(args[0], 0);
            // The square is returned directly, without the NegativeZero step used by SQRT and TAN.
            return d * d;
        }
    }
    class STARTSWITH : SAPHANAFunction {
        public STARTSWITH() : base("STARTSWITH", SqlType.INT, 2, 2) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (HasAnyParameterNull(args)) {
                // A null argument yields 0, not null, so the result is always an int flag.
                return 0;
            }
            String strInput = DataConvertUtils.ToString(args[0], "").ToUpper();
            String strKeyword = DataConvertUtils.ToString(args[1], "").ToUpper();

            // Both sides are upper-cased, so the match ignores case, and an empty keyword always
            // gives 1.
            return strInput.StartsWith(strKeyword) ? 1 : 0;
        }
    }
    class STR : SAPHANAFunction {
        public STR() : base("STR", SqlType.VARCHAR, 1, 3) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            double d = 0.0;
            checkArgsNull(args);
            try {
                // Any conversion failure of the value is reported as a single SAPHANAException.
                d = DataConvertUtils.ToDouble(args[0], 0);
            } catch (Exception) {
                throw new SAPHANAException("Function", "You must provide a number to convert.");
            }

            // The default total width is 10 characters, including the sign and the decimal point.
            int iLength = 10;
            if (args.Length > 1) {
                iLength = DataConvertUtils.ToInt(args[1], 0);
                if (iLength < 0) {
                    throw new SAPHANAException("Function", "You must specify a positive number for the length.");
                }
            }
            // A width of 0 returns null instead of an empty string.
            if (iLength == 0) {
                return null;
            }

            // -1 means no decimals were requested, so only the integer part is returned. STR(2.7)
            // gives "2", because Math.Floor is applied without rounding.
            int iDecimal = -1;
            if (args.Length > 2) {
                iDecimal = DataConvertUtils.ToInt(args[2], 0);
                if (iDecimal < 0) {
                    throw new SAPHANAException("Function", "You must provide a positive number for the decimal parameter.");
                }
                // The maximum double precision accuracy is 16.
                if (iDecimal > 16) {
                    // The decimal count is capped at 16.
                    iDecimal = 16;
                }
            }

            String strSign = "";
            if (d < 0) {
                strSign = "-";
                d = Math.Abs(d);
                // The minus sign uses one character of the width, and the digits are formatted
                // from the absolute value.
                iLength--;
            }

            // A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
            // the length leaves less room) carries into the integer part. Only the fraction is
            // rounded: Math.Round on the whole number misrounds values such as 123.45 at one place.
            int iShown = Math.Min(iDecimal, iLength - convertToString(convertToLong(Math.Floor(d))).Length - 1);
            // Math.Round with a double takes at most 15 digits, which is why the count is capped
            // at 15 here.
            if (iShown > 0 && trimLongDouble(Math.Min(iShown, 15), d % 1) >= 1.0) {
                d = Math.Floor(d) + 1.0;
            }
            long integerPart = convertToLong(Math.Floor(d));
            String integerPartString = convertToString(integerPart);
            // An integer part wider than the space left is replaced by asterisks: 12345 with width
            // 3 gives "***". For a negative value the sign has already used one position, so
            // -12345 gives "**".
            if (integerPartString.Length > iLength) {
                String asterisk = "";
                while (iLength-- > 0) {
                    asterisk = asterisk + "*";
                }
                return asterisk;
            }

            integerPartString = convertToString(integerPart);
            // the part length of the portion before the dot and the minus sign 
            iLength = iLength - integerPartString.Length;
            if (iDecimal <= 0) {
                return strSign + integerPartString;
            }
            // With one character or less left there is no room for a dot and a digit, so 123.4
            // with width 4 gives "123".
            if (iLength <= 1) {
                return strSign + integerPartString;
            }

            iLength--;
            integerPartString = integerPartString + ".";
            // The fraction is taken again from d, which is 0 after a carry, so 9.96 at one decimal
            // finishes as "10.0".
            double dDecimal = d % 1;

            // the dDecimal portion might contain too many digits, so we round it to the precision shown.
            dDecimal = trimLongDouble(Math.Min(iLength, iDecimal), dDecimal);

            int iPrecision = (int)(Math.Min(iLength, iDecimal));
            // Adding 1 before scaling keeps leading zeros. A fraction of 0.05 at two places gives
            // round(1.05*100) = 105, and Substring(1, 2) keeps "05".
            return strSign + integerPartString + convertToString(convertToLong(Math.Round((dDecimal + 1) * Math.Pow(10.0d, iPrecision)))).Substring(1, iPrecision);
        }

        static private long convertToLong(double data) {
            return (long)data;
        }

        static private String convertToString(long data) {
            return "" + data;
        }

        static private double trimLongDouble(int iDecimal, double input) {
            return Math.Round(input, iDecimal);
        }
    }
    class STRTODATE : SAPHANAFunction {
        public STRTODATE() : base("STRTODATE", SqlType.DATETIME, 2, 2) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);

            // Unlike most functions here, a null date string throws instead of returning null.
            if (IsNull(args[0])) {
                throw new SAPHANAException("Function", "Convert String to Date fail.");
            }
            String dateString = DataConvertUtils.ToString(args[0], "");
            String format = DataConvertUtils.ToString(args[1], "");
            try {
                // Every parse failure of ParseByFormat is reported as the same conversion error.
                CDDateTime ret = CDDateTime.ParseByFormat(dateString, format);
                return ret;
            } catch (Exception) {
                throw new SAPHANAException("Function", "Convert String to Date fail.");
            }
        }
    }
    class STUFF : SAPHANAFunction {
        public STUFF() : base("STUFF", SqlType.VARCHAR, 4, 4) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            // Only a null source returns null early; the other arguments are converted and checked
            // below.
            if (IsNull(args[0])) {
                return null;
            }
            String srcString = DataConvertUtils.ToString(args[0], null);
            String insertString = DataConvertUtils.ToString(args[3], null);

            int insertPosition;
            try {
                // The 1-based start is changed to a 0-based index. Each failed conversion gets its
                // own error message.
                insertPosition = DataConvertUtils.ToInt(args[1], 0) - 1;
            } catch (Exception e) {
                throw new SAPHANAException("Function", "You must specify an integer for the start position.");
            }
            int length;
            try {
                length = DataConvertUtils.ToInt(args[2], 0);
            } catch (Exception e) {
                throw new SAPHANAException("Function", "You must specify an integer for the length.");
            }

            // A start before the first character or past the last one, or a negative length,
            // returns null rather than throwing.
            if (insertPosition < 0 || insertPosition >= srcString.Length || length < 0) {
                return null;
            }

            // The result is the part before the start, then the inserted text, then the source
            // from the index start+length, capped at the source length so that deleting past the
            // end does not go out of range.
            return
                StringUtils.Slice(srcString, 0, insertPosition) +
                insertString +
                StringUtils.Right(
                    srcString, System.Math.Min(srcString.Length, insertPosition + length)
                );
        }
    }
    class SUBSTRING : SAPHANAFunction {
        public SUBSTRING() : base("SUBSTRING", SqlType.VARCHAR, 2, 3) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (IsNull(args[0])) {
                return null;
            }

            String input = DataConvertUtils.ToString(args[0], null);
            int start = -1;
            // The 1-based start is changed to 0-based, and anything below 1, including 0, starts
            // at the first character.
            start = DataConvertUtils.ToInt(args[1], 0) - 1;
            if (start < 0) {
                start = 0;
            }

            // A start past the end returns an empty string, not null.
            if (start >= input.Length) {
                return "";
            }

            // Without a length argument the rest of the string is taken.
            int len = input.Length - start;
            if (args.Length > 2) {
                len = DataConvertUtils.ToInt(args[2], 0);
            }

            if (len < 0) {
                throw new SAPHANAException("Function", "You must specify a positive number for the length.");
            }

            // The end index is capped at the input length. SUBSTRING("hello", 2, 3) slices from
            // index 1 to min(5, 4) = 4.
            return StringUtils.Slice(input, start, System.Math.Min(input.Length, start + len));
        }
    }
    class SYSDATETIME : SAPHANAFunction {
        public SYSDATETIME() : base("SYSDATETIME", SqlType.DATETIME, 0, 0) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            // A new CURRENT_TIMESTAMP is built for each call and given the same connection and
            // arguments, so both functions return the same value.
            CURRENT_TIMESTAMP f = new CURRENT_TIMESTAMP();
            return f.Invoke(conn, args);
        }
    }
    class SYSUTCDATETIME : SAPHANAFunction {
        public SYSUTCDATETIME() : base("SYSUTCDATETIME", SqlType.DATETIME, 0, 0) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            // The current moment is returned as the UTC value of CDDateTime.Now.
            return CDDateTime.Now.UTCDateTime;
        }
    }
    class TAN : SAPHANAFunction {
        public TAN() : base("TAN", SqlType.DOUBLE, 1, 1) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (HasAnyParameterNull(args)) {
                return null;
            }
            double d = DataConvertUtils.ToDouble(args[0], 0);
            // Math.Tan takes its argument in radians.
            return NegativeZero(Math.Tan(d));
        }
    }
    class TIMEFROMPARTS : SAPHANAFunction {
        /// <summary>
        /// The time is returned as text, not as a time value.
        /// </summary>
        public TIMEFROMPARTS() : base("TIMEFROMPARTS", SqlType.VARCHAR, 5, 5) {
        }

        public override object Invoke(SAPHANAConnection conn, object[] args) {
            checkArgsNull(args);
            int hour, minute, second, fraction, precision;

            try {
                // Each part has its own conversion error message, and the range checks run only
                // after all five parts are converted.
                hour = DataConvertUtils.ToInt(args[0], 0);
            } catch (Exception e) {
                throw new SAPHANAException("Function", "Hour is not a valid value.");
            }

            try {
                minute = DataConvertUtils.ToInt(args[1], 0);
            } catch (Exception e) {
                throw new SAPHANAException("Function", "Minutes is not a valid value.");
            }

            try {
                second = DataConvertUtils.ToInt(args[2], 0);
            } catch (Exception e) {
                throw new SAPHANAException("Function", "Seconds is not a valid value.");
            }

            try {
                fraction = DataConvertUtils.ToInt(args[3], 0);
            } catch (Exception e) {
                throw new SAPHANAException("Function", "Fraction is not valid.");
            }

            try {
                precision = DataConvertUtils.ToInt(args[4], 0);
            } catch (Exception e) {
                throw new SAPHANAException("Function", "Precision parameter is not valid.");
            }

            if (!(hour >= 0 && hour <= 23)) {
                throw new SAPHANAException("Function", "Value of hour does not fall into the valid range.");
            }

            if (!(minute >= 0 && minute <= 59)) {
                throw new SAPHANAException("Function", "Value of minute does not fall into the valid range.");
            }

            if (!(second >= 0 && second <= 59)) {
                throw new SAPHANAException("Function", "Value of seconds does not fall into the valid range.");
            }

            if (!(precision >= 0 && precision <= 7)) {
                throw new SAPHANAException("Function", "Value of precision does not fall into the valid range.");
            }

            // The parts are joined without zero padding, so (9, 5, 3, 12, 4) gives "9:5:3.1200".
            String retString = "" + hour + ":" + minute + ":" + second;
            String fractionString = "" + fraction;

            // The fraction digits are padded with zeros on the right up to the precision, so 12 at
            // precision 4 becomes "1200". Extra digits are cut off, so 12345 at precision 3
            // becomes "123". Precision 0 drops the fraction.
            if (fractionString.Length < precision) {
                int zeroCount = precision - fractionString.Length;
                while (zeroCount > 0) {
                    fractionString = fractionString + '0';
                    zeroCount--;
                }
            } else if (precision <= 0) {
                fractionString = "";
            } else {
                fractionString = StringUtils.Slice(fractionString, 0, precision);
            }

            if (fractionString.Length > 0) {
                retString = retString + '.' + fractionString;
            }
            return retString;
        }
    }
    class TOSTRING : SAPHANAFunction {
        public TOSTRING() : base("TOSTRING", SqlType.VARCHAR, 1, 1) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            // A missing argument gives an empty string; otherwise a null value also converts to
            // "".
            if (args == null || args.Length < 1) {
                return "";
            }

            return DataConvertUtils.ToString(args[0], "");
        }
    }
    class TO_DAYS : SAPHANAFunction {
        public TO_DAYS() : base("TO_DAYS", SqlType.INT, 1, 1) { }

        /// <summary>
        /// This reference date, shared by all instances, is the zero point of the day count.
        /// </summary>
        private static CDDateTime baseDate = new CDDateTime(1582, 10, 15, 0, 0, 0);
        /// <summary>
        /// This offset is added to the day difference, so the reference date itself maps to 578101
        /// and the next day maps to 578102.
        /// </summary>
        private static int baseInt = 578101;

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            CDDateTime input = DataConvertUtils.ToDate(args[0], null);
            if (input == null) {
                return null;
            }
            // DateDiff is computed once for the check and again for the result; a negative
            // difference falls through to the exception.
            if (input.DateDiff(DatePart.DAY, baseDate) >= 0) {
                return (int)input.DateDiff(DatePart.DAY, baseDate) + baseInt;
            }
            throw new SAPHANAException("Function", "The parameter '" + input.ToString() + "' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.");
        }
    }
    class TRIM : SAPHANAFunction {
        public TRIM() : base("TRIM", SqlType.VARCHAR, 1, 3) { }

        /// <summary>
        /// These constants are the trim modes chosen from the first argument, and the mode names
        /// are matched without regard to case.
        /// </summary>
        private static int LEADING = 0;
        private static int TRAILING = 1;
        private static int BOTH = 2;

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);

            String trimChars = null;
            // A single space is the default set of characters to remove, used when no set is given
            // or when the given set is null.
            String input = " ";
            int type = BOTH;          // prototypical value to be safe

            String options = DataConvertUtils.ToString(args[0], null);
            if (StringUtils.equalsIgnoreCase("LEADING", options)) {
                type = LEADING;
            } else if (StringUtils.equalsIgnoreCase("TRAILING", options)) {
                type = TRAILING;
            } else if (StringUtils.equalsIgnoreCase("BOTH", options)) {
                type = BOTH;
            } else {
                throw new SAPHANAException("Function", "The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.");
            }

            // With two arguments, the second is the text and spaces are removed. With three, the
            // second is the set of characters and the third is the text, so TRIM('BOTH', 'xy',
            // 'xxabcyy') gives "abc".
            if (args.Length == 2) {
                trimChars = DataConvertUtils.ToString(args[1], null);
            } else if (args.Length == 3) {
                input = DataConvertUtils.ToString(args[1], null);
                trimChars = DataConvertUtils.ToString(args[2], null);
            }

            // A null or empty text, or a call with only the mode argument, yields an empty string.
            if (StringUtils.isEmpty(trimChars)) {
                return "";
            }

            if (type == LEADING) {
                return input == null ? leftTrim(" ", trimChars) : leftTrim(input, trimChars);
            } else if (type == TRAILING) {
                return input == null ? rightTrim(" ", trimChars) : rightTrim(input, trimChars);
            } else {
                return input == null ? doTrim(" ", trimChars) : doTrim(input, trimChars);
            }
        }

        /**
         * Trim both the left and right part of a string, removing every
         * character that occurs in the given character set.
         * 
         * @param source
         *            the characters to remove
         * @param trimChars
         *            the string waiting for trim
         * @return result of trimming
         */
        private static string doTrim(String source, String trimChars) {
            // Each character of the text is looked up by a linear scan of this set.
            char[] charSet = source.ToCharArray();
            int beginIndex = 0;
            int endIndex = trimChars.Length;
            bool moreTrim = true;

            // The front index moves forward while the character is in the set. For set "xy" and
            // text "xxabcyy" it stops at 2.
            while (beginIndex < endIndex && moreTrim) {
                moreTrim = false;
                for (int index = 0; index < charSet.Length; index++) {
                    if (trimChars[beginIndex] == charSet[index]) {
                        moreTrim = true;
                        beginIndex++;
                        break;
                    }
                }
            }

            moreTrim = true;
            // The end index then moves back while the character before it is in the set, stopping
            // at 5 in that example. It never goes past beginIndex, so text made up only of set
            // characters becomes empty.
            while (beginIndex < endIndex && moreTrim) {
                moreTrim = false;
                for (int index = 0; index < charSet.Length; index++) {
                    if (trimChars[endIndex - 1] == charSet[index]) {
                        moreTrim = true;
                        endIndex--;
                        break;
                    }
                }
            }
            // If nothing was removed, the original string is returned unchanged.
            return (beginIndex > 0 || endIndex < trimChars.Length) ? StringUtils.Slice(trimChars, beginIndex, endIndex) : trimChars;
        }

        /**
         * Trim the left part of the input string.
         * @see doTrim
         */
        private static string leftTrim(String source, String trimChars) {
            char[] charSet = source.ToCharArray();
            int beginIndex = 0;
            int endIndex = trimChars.Length;
            bool moreTrim = true;

            while (beginIndex < endIndex && moreTrim) {
                moreTrim = false;
                for (int index = 0; index < charSet.Length; index++) {
                    if (trimChars[beginIndex] == charSet[index]) {
                        moreTrim = true;
                        beginIndex++;
                        break;
                    }
                }
            }

            // Only the front index moves, so the slice always runs to the end of the text.
            return beginIndex > 0 ? StringUtils.Slice(trimChars, beginIndex, endIndex) : trimChars;
        }

        /**
         * Trim the right part of the input string.
         * 
         * @see doTrim
         */
        private static string rightTrim(String source, String trimChars) {
            char[] charSet = source.ToCharArray();
            int beginIndex = 0;
            int endIndex = trimChars.Length;
            bool moreTrim = true;

            while (beginIndex < endIndex && moreTrim) {
                moreTrim = false;
                for (int index = 0; index < charSet.Length; index++) {
                    if (trimChars[endIndex - 1] == charSet[index]) {
                        moreTrim = true;
                        endIndex--;
                        break;
                    }
                }
            }
            // Only the end index moves; beginIndex stays 0.
            return endIndex < trimChars.Length ? StringUtils.Slice(trimChars, beginIndex, endIndex) : trimChars;
        }
    }
    class TRUNC : SAPHANAFunction {
        public TRUNC() : base("TRUNC", SqlType.DECIMAL, 1, 2) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (IsNull(args[0])) {
                return null;
            }

            // The digit count defaults to 0, which truncates to an integer.
            int quantity = 0;

            if (args.Length > 1) {
                quantity = DataConvertUtils.ToInt(args[1], 0);
            }

            // Each supported numeric type and strings are converted to decimal, and any other type
            // throws.
            decimal inputVal;
            if (args[0] is decimal) {
                inputVal = (decimal)args[0];
            } else if (args[0] is string) {
                // When TryParse fails it sets inputVal to 0, so text that is not a number returns
                // 0 at the zero check below.
                decimal.TryParse((string)args[0], out inputVal);
            } else if (args[0] is double) {
                inputVal = new decimal((double)args[0]);
            } else if (args[0] is float) {
                inputVal = new decimal((float)args[0]);
            } else if (args[0] is Int64) {
                inputVal = new decimal((Int64)args[0]);
            } else if (args[0] is Int32) {
                inputVal = new decimal((Int32)args[0]);
            } else if (args[0] is Int16) {
                inputVal = new decimal((Int16)args[0]);
            } else {
                throw new SAPHANAException("Function", "Invalid date-part string.");
            }

            if (inputVal == 0) {
                return inputVal;
            }

            if (quantity == 0) {
                return decimal.Truncate(inputVal);
            }

            // The integer and fraction parts are truncated separately, each toward zero.
            decimal ipv = decimal.Truncate(inputVal);
            decimal fpv = inputVal - ipv;

            if (quantity > 0) {
                int q = (int)Math.Pow(10, quantity);
                // Positive counts keep that many fraction digits: 123.4567 with 2 gives
                // truncate(45.67)/100 = 0.45, so the result is 123.45. For -1.239 the result is
                // -1.23.
                fpv = decimal.Truncate(fpv * q) / q;
            } else if (quantity < 0) {
                fpv = new decimal(0);
                int q = (int)Math.Pow(10, -quantity);
                // Negative counts drop the fraction and zero out integer digits: 123.4567 with -2
                // gives truncate(1.23)*100 = 100.
                ipv = decimal.Truncate(ipv / q) * q;
            }

            return ipv + fpv;
        }
    }
    class UNICODE : SAPHANAFunction {
        public UNICODE() : base("UNICODE", SqlType.INT, 1, 1) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            // A null argument yields 0 rather than null.
            if (AnyParameterNull(args)) {
                return 0;
            } else {
                // This returns the UTF-16 code unit of the first character, not a full code point
                // for surrogate pairs.
                // An empty string has no first character, so it yields null.
                String text = DataConvertUtils.ToString(args[0], null);
                return text.Length > 0 ? (Object)(int)text[0] : null;
            }
        }
    }
    class UPPER : SAPHANAFunction {
        public UPPER() : base("UPPER", SqlType.VARCHAR, 1, 1) { }

        public override Object Invoke(SAPHANAConnection conn, Object[] args) {
            checkArgsNull(args);
            if (HasAnyParameterNull(args)) {
                return null;
            }

            // ToUpper with no arguments uses the current culture's casing rules.
            string input = DataConvertUtils.ToString(args[0], "");

            return input.ToUpper();
        }
    }
}
