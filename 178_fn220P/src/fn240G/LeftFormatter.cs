/*
 * Implements SQL-style scalar functions such as LEFT, LOG, PATINDEX, QUOTENAME, ROUND and
 * SMALLDATETIMEFROMPARTS. Each takes its arguments as strings and returns its result as a string.
 * Each function class pairs a Gy method with a yX override. Gy returns fixed rsb:info markup that
 * describes the function's title, inputs and output. yX checks the arguments, converts them from
 * text, computes the value and formats it back to text. Errors are thrown as the value Mvc.J
 * returns for a function name and a message. The numeric functions share SqlMathHelper for
 * parsing, rounding and conversion errors, while LEN, LTRIM, RTRIM, MONTH and REPLACE hand their
 * argument to a static helper instance kept per class.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;
using System.Management;
using BrisaRo;


using System.Transactions;
using System.Text.RegularExpressions;


namespace fn240G {
    internal class LeftFormatter : MqJ, MqK {
        /// <summary>
        /// Builds its markup by concatenating literal pieces onto an empty string and uses no
        /// arguments or state, so every call returns the same text; each Gy in the other function
        /// classes works the same way.
        /// </summary>
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'LEFT ( character_expression , integer_expression )\' desc=\'R" + "eturns the specified number of characters counting from the left of the specified string.\'><ns prefix=SqlString         name=http://schemas.example/formatters/string /><input name=\'character_expression\' desc=\'The character " + "expression.\' required=\'true\' /><input name=\'integer_expression\' desc=\'The positive int" + "eger that specifies how many characters will be returned counting from the left of character_" + "expression.\' required=\'true\' /><output desc=\'The substring.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// LEFT takes exactly two arguments, the text and a count. A null text returns null without
        /// the count being parsed.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 2)) {
                throw Mvc.J("left", "Two parameters are required.");
            }
            string result;
            if ((args[0] == null)) {
                result = null;
            } else {
                string text = args[0];
                // Starting at -1 sends an unparsable count into the negative-count error below, so
                // "abc" and "-3" fail with the same message.
                int count = (-1);
                try {
                    count = int.Parse(args[1]);
                }
                catch ( System.Exception ) {
                }
                if ((count < 0)) {
                    throw Mvc.J("left", "The count value requires a positive number.");
                }
                // Math.Min caps the count at the text length, so "hello" with 10 passes positions
                // 0 and 5 to gEF.J, and a count of 0 passes 0 and 0.
                result = gEF.J(text, 0, Math.Min(text.Length, count));
            }
            return result;
        }

        public LeftFormatter() {
        }
    }

    internal class LenFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'LEN(string_expression)\' desc=\'Returns the number of characters " + "of the specified string expression.\'><ns prefix=SqlString         name=http://schemas.example/formatters/string /><input name=\'string_expression\' desc=\'The string expr" + "ession.\' req=\'true\'/><output desc=\'The number of characters of the specified string exp" + "ression.\' xs:type=\'int\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// LEN needs exactly one argument; that value, null included, is handed unchanged to the
        /// shared lengthFormatter.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J(Pi.JI(this), "You must set one parameter.");
            }
            string result = lengthFormatter.Cf(args[0]);
            return result;
        }

        public LenFormatter() {
        }

        /// <summary>
        /// One gvS instance is created when the type is initialised and is shared by every
        /// LenFormatter and every call.
        /// </summary>
        private static gvS lengthFormatter = new gvS();
    }

    internal class LogFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'LOG ( float_expression [, base ] )\' desc=\'Returns the natural logar" + "ithm of the specified float expression.\'><ns prefix=SqlMath        name=http://schemas.example" + "/formatters/string /><input name=\'float_expression\' desc=\'The float expression.\' required=" + "\'true\' /><input name=\'base\' desc=\'The optional integer argument that sets the base for the logar" + "ithm.\'/><output desc=\'The natural logarithm.\' xs:type=\'double\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// LOG uses the change-of-base rule, Math.Log(value) / Math.Log(base), and arguments after
        /// the second are ignored.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length < 1)) {
                throw Mvc.J("LOG", "At least one parameter is required.");
            }
            // The one-element array is TryParseDouble's output slot and is reused for the base, so
            // the value must be copied out before the second parse overwrites it.
            double[] parsed = new double[1];
            if ((!SqlMathHelper.TryParseDouble(args[0], parsed))) {
                SqlMathHelper.ThrowNotNumber("LOG", args[0]);
            }
            double value = parsed[0];
            // The default base is e, and Math.Log(e) is 1, so with one argument the division
            // leaves the natural logarithm. Example: LOG(8, 2) is 2.0794 / 0.6931, about 3.
            double logBase = 2.718281828459045D;
            if ((1 < args.Length)) {
                if ((!SqlMathHelper.TryParseDouble(args[1], parsed))) {
                    SqlMathHelper.ThrowNotNumber("LOG", args[1]);
                }
                logBase = parsed[0];
            }
            // No domain check is made, so the IEEE results of Math.Log flow through; for example,
            // a value of 0 gives -Infinity before the division. string.Concat formats the double
            // with its default ToString, which follows the current culture.
            string result = string.Concat(( Math.Log(value) / Math.Log(logBase) ));
            return result;
        }

        public LogFormatter() {
        }
    }

    internal class Log10Formatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'LOG10 ( float_expression )\' desc=\'Returns the base-10 logarithm o" + "f the specified float expression.\'><ns prefix=SqlMath        name=http://schemas.example" + "/formatters/string /><input name=\'float_expression\' desc=\'The expression of type float.\' req" + "uired=\'true\' /><output desc=\'The base 10 logarithm of the specified float expression.\' xs:ty" + "pe=\'double\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// Only a minimum of one argument is checked, so any further arguments are ignored;
        /// LOG10(1000) gives 3.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length < 1)) {
                throw Mvc.J("LOG10", "You must set one parameter.");
            }
            double[] parsed = new double[1];
            if ((!SqlMathHelper.TryParseDouble(args[0], parsed))) {
                SqlMathHelper.ThrowNotNumber("LOG10", args[0]);
            }
            string result = string.Concat(Math.Log10(parsed[0]));
            return result;
        }

        public Log10Formatter() {
        }
    }

    internal class LowerFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'LOWER ( character_expression )\' desc=\'Returns the character express" + "ion with the uppercase character data converted to lowercase.\'><ns prefix=SqlString         " + "name=http://schemas.example/formatters/string /><input name=\'character_expression\' desc=\'The cha" + "racter expression.\' required=\'true\' /><output desc=\'The string in lowercase.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// LOWER takes exactly one argument. A null argument passes through as null; otherwise
        /// ToLower applies the current culture's casing rules.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J("lower", "You must set one parameter.");
            }
            string result;
            if ((args[0] == null)) {
                result = null;
            } else {
                result = args[0].ToLower();
            }
            return result;
        }

        public LowerFormatter() {
        }
    }

    internal class LTrimFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'LTRIM(character_expression)\' desc=\'Returns the character expressio" + "n with leading blanks removed.\'><ns prefix=String         name=http://schemas.example/formatters/string /><input name=\'character_expression\' desc=\'The character " + "expression.\' req=\'true\'/><output desc=\'The character expression with leading blanks removed.\'" + "/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// LTRIM needs exactly one argument, which is handed unchanged, null included, to the
        /// shared ltrimFormatter.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J(Pi.JI(this), "You must set one parameter.");
            }
            string result = ltrimFormatter.Cf(args[0]);
            return result;
        }

        public LTrimFormatter() {
        }

        /// <summary>
        /// A single gKz instance shared by every LTrimFormatter and every call.
        /// </summary>
        private static gKz ltrimFormatter = new gKz();
    }

    /// <summary>
    /// Stateless static helpers for the numeric function classes. They cover parsing that reports
    /// failure instead of throwing, random numbers, rounding and truncating to a digit count, angle
    /// conversion, and the raising of conversion errors.
    /// </summary>
    internal class SqlMathHelper {
        /// <summary>
        /// On success, writes the parsed value into result[0] and returns true. Any exception from
        /// double.Parse, including one for null or malformed text, is swallowed; in that case it
        /// returns false and leaves result[0] untouched. The array acts as an out parameter, so
        /// callers must pass one with at least one element, and parsing follows the current
        /// culture's number format.
        /// </summary>
        public static bool TryParseDouble(string text, double[] result) {
            bool parsed = false;
            try {
                result[0] = double.Parse(text);
                parsed = true;
            }
            catch ( System.Exception ) {
            }
            bool success = parsed;
            return success;
        }

        /// <summary>
        /// Works like TryParseDouble, but for int: overflow, or a fractional string such as "2.5",
        /// makes it return false.
        /// </summary>
        public static bool TryParseInt(string text, int[] result) {
            bool parsed = false;
            try {
                result[0] = int.Parse(text);
                parsed = true;
            }
            catch ( System.Exception ) {
            }
            bool success = parsed;
            return success;
        }

        /// <summary>
        /// Works like TryParseDouble, using float.Parse instead.
        /// </summary>
        public static bool TryParseFloat(string text, float[] result) {
            bool parsed = false;
            try {
                result[0] = float.Parse(text);
                parsed = true;
            }
            catch ( System.Exception ) {
            }
            bool success = parsed;
            return success;
        }

        /// <summary>
        /// Seeds with the value of gbD.i() and returns the first double from a new generator.
        /// </summary>
        public static double NextRandom() {
            double value = SqlMathHelper.NextRandom(gbD.i());
            return value;
        }

        /// <summary>
        /// The long seed is cast to int, so only its low 32 bits reach System.Random. Because a new
        /// generator is built on each call, the same seed gives the same value in [0, 1) on every
        /// call.
        /// </summary>
        public static double NextRandom(long seed) {
            System.Random random = new System.Random(((int) seed));
            double value = random.NextDouble();
            return value;
        }

        /// <summary>
        /// Rounds to digits places after the point, or, for negative digits, to a power of ten
        /// before it: the value is scaled, rounded half away from zero, then scaled back. Example:
        /// digits 1 with 1.25 gives 12.5, then 13, then 1.3; digits -2 with 1250 gives 12.5, then
        /// 13, then 1300.
        /// </summary>
        public static double RoundTo(int digits, double value) {
            double rounded;
            if ((0 == digits)) {
                rounded = SqlMathHelper.RoundHalfAwayFromZero(value);
            } else {
                double factor;
                if ((0 < digits)) {
                    // Positive digits scale up by 10^digits, so the wanted decimals sit before the
                    // point while rounding.
                    factor = Math.Pow(10D, ((double) digits));
                    rounded = ( SqlMathHelper.RoundHalfAwayFromZero(( value * factor )) / factor );
                } else {
                    // Negative digits scale down by 10^|digits| instead and multiply back
                    // afterwards, which zeroes the places before the point.
                    factor = Math.Pow(10D, ((double) Math.Abs(digits)));
                    rounded = ( SqlMathHelper.RoundHalfAwayFromZero(( value / factor )) * factor );
                }
            }
            return rounded;
        }

        /// <summary>
        /// Rounds the magnitude with Floor(x + 0.5) and then restores the sign, so halves move away
        /// from zero: 2.5 gives 3 and -2.5 gives -3, where Math.Round's default would give 2 and
        /// -2.
        /// </summary>
        public static double RoundHalfAwayFromZero(double value) {
            int sign = value < 0 ? -1 : 1;
            value = Math.Abs(value);
            double rounded = ( ( (double) (sign) ) * Math.Floor(( value + 0.5D )) );
            return rounded;
        }

        public static double Ceiling(double value) {
            // Smallest integer not below the value, so -1.5 gives -1 and 1.2 gives 2.
            double result = Math.Ceiling(value);
            return result;
        }

        /// <summary>
        /// Math.Truncate goes toward zero. For example, digits 1 and -1.55 gives truncate(-15.5) =
        /// -15, so the result is -1.5.
        /// </summary>
        public static double FloorTo(int digits, double value) {
            // Uses the same scaling as RoundTo but truncates instead of rounding. Negative digits
            // clear the places before the point: digits -2 with 1299 gives truncate(12.99) = 12,
            // and then 1200.
            double truncated;
            if ((0 == digits)) {
                truncated = Math.Truncate(value);
            } else {
                double factor;
                if ((0 < digits)) {
                    factor = Math.Pow(10D, ((double) digits));
                    truncated = ( Math.Truncate(( value * factor )) / factor );
                } else {
                    factor = Math.Pow(10D, ((double) Math.Abs(digits)));
                    truncated = ( Math.Truncate(( value / factor )) * factor );
                }
            }
            return truncated;
        }

        public static double ToDegrees(double radians) {
            // 57.29577951308232 is 180/π, so π radians gives 180 degrees.
            double degrees = ( ( (double) (radians) ) * ( (double) (57.29577951308232D) ) );
            return degrees;
        }

        public static double ToRadians(double degrees) {
            // 0.017453292519943295 is π/180, so 180 degrees gives π radians.
            double radians = ( ( (double) (degrees) ) * ( (double) (0.017453292519943295D) ) );
            return radians;
        }

        /// <summary>
        /// Each Throw helper always throws the value Mvc.J builds from the function name, a message
        /// with a {0} slot and the offending text. After a failed TryParse, callers go on to read
        /// the parse array, which holds because control never returns from these helpers.
        /// </summary>
        public static void ThrowNotFloat(string function, string value) {
            throw Mvc.J(function, "Unable to cast [{0}] to a float.", new object[] {
                        value});
        }

        public static void ThrowNotInteger(string function, string value) {
            throw Mvc.J(function, "Unable to cast [{0}] to an integer.", new object[] {
                        value});
        }

        public static void ThrowNotNumber(string function, string value) {
            throw Mvc.J(function, "Unable to cast [{0}] to number.", new object[] {
                        value});
        }

        public static void ThrowNotPositive(string function, string value) {
            throw Mvc.J(function, "This argument requires a positive number. Provided: [{0}].", new object[] {
                        value});
        }

        public static long ToLong(double value) {
            // The cast truncates toward zero, so -2.7 gives -2.
            long result = ( (long) (value) );
            return result;
        }

        public SqlMathHelper() {
        }
    }

    internal class MonthFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'MONTH(date)\' desc=\'Returns the integer that represents the month o" + "f the specified date.\'><ns prefix=String         name=http://schemas.example/formatters/string /><input name=\'date\' desc=\'The datetime string.\' req=true/><output desc=" + "\'The integer that represents the month of the specified date.\' xs:type=\'int\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// MONTH needs exactly one argument, which is handed unchanged to the shared
        /// monthFormatter.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J("MONTH", "You must set one parameter.");
            }
            string result = monthFormatter.Cf(args[0]);
            return result;
        }

        public MonthFormatter() {
        }

        /// <summary>
        /// A single guz instance shared by every MonthFormatter and every call.
        /// </summary>
        private static guz monthFormatter = new guz();
    }

    internal class NCharFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'NCHAR(integer_expression)\' desc=\'Returns the Unicode character with" + " the specified integer code as defined by the Unicode standard.\'><ns prefix=SqlString         name=http://schemas.example/formatters/string /><input name=\'integer_expres" + "sion\' desc=\'The integer from 0 through 255. \' req=true/><output desc=\'The Unicode character corr" + "esponding to the specified integer code.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// NCHAR takes exactly one argument. A null argument gives a one-character string holding
        /// code 0. An unparsable argument leaves the code at -1 and falls into the out-of-range
        /// branch, so it returns null instead of throwing.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J(Pi.JI(this), "You must set one parameter.");
            }
            string result;
            if ((args[0] == null)) {
                result = ( "" + ( (char) (0) ) );
            } else {
                int code = (-1);
                try {
                    code = int.Parse(args[0]);
                }
                catch ( System.Exception ) {
                }
                // Accepts the full 16-bit range 0 to 65535 that a char holds, so "65" gives "A";
                // codes outside that range return null.
                if (( 0 > code || 65535 < code )) {
                    result = null;
                } else {
                    result = ( "" + ( (char) (code) ) );
                }
            }
            return result;
        }

        public NCharFormatter() {
        }
    }

    internal class PatIndexFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'PATINDEX(pattern, expression)\' desc=\'Returns the starting position" + " of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not fo" + "und.\'><ns prefix=SqlString         name=http://schemas.example/formatters/string /><input name=\'pattern\' desc=\'The character expression that contains the sequence to be " + "found. The wild-card character % can be used only at the start or end of the expression.\' req=" + "\'true\'/><input name=\'expression\' desc=\'The expression, typically a column, to search for the p" + "attern.\' req=\'true\'/><output desc=\'The starting position of the first occurrence of the patt" + "ern in the expression.\' xs:type=\'int\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// PATINDEX turns the SQL pattern into a .NET regex and returns the 1-based position of the
        /// first match, or "0". A null or empty pattern yields null.
        /// </summary>
        public override string yX(string[] args) {
            string result;
            if (( null == args[0] || 0 == args[0].Length )) {
                result = null;
            } else {
                string pattern = args[0];
                bool leadingWildcard = false;
                bool trailingWildcard = false;
                // A % counts as a wildcard only at either end; a % anywhere else is escaped by the
                // loop below and matched literally.
                if ((pattern.StartsWith("%"))) {
                    leadingWildcard = true;
                }
                if ((pattern.EndsWith("%"))) {
                    trailingWildcard = true;
                }
                // With % at both ends, gEF.J receives positions 1 and Length - 1 and no anchor is
                // added. With only a leading %, a $ is appended so the match must reach the end of
                // the expression; with only a trailing %, a ^ is prepended so the match must begin
                // at the start.
                if (leadingWildcard && trailingWildcard) {
                    pattern = gEF.J(pattern, 1, pattern.Length - 1);
                } else if (leadingWildcard && !trailingWildcard) {
                    pattern = ( pattern.Substring(1) + "$" );
                } else if (!leadingWildcard && trailingWildcard) {
                    pattern = ( "^" + pattern.Substring(0, pattern.Length - 1) );
                } else {
                    // A pattern without % at either end returns "0" without searching the
                    // expression.
                    return "0";
                }
                gEc builder = new gEc();
                // inSet is true inside a [...] set; the set's characters, including ranges and the
                // closing ], are copied unescaped.
                bool inSet = false;
                for (int i = 0; i < pattern.Length; i++) {
                    char chr = pattern[i];
                    if ((inSet)) {
                        builder.dd(chr);
                        inSet = chr != ']';
                    } else if ((chr == '_')) {
                        // Each _ becomes ".". The added anchors and "[...]" sets are copied as they
                        // are, and other characters are escaped. For example, "%a.b_" becomes
                        // "a.b_$" and then "a\.b.$".
                        builder.dd(".");
                    } else if ((chr == '[' || (i == 0 && !leadingWildcard)
                            || (i == pattern.Length - 1 && !trailingWildcard))) {
                        // Copies unescaped an opening [ and, when an anchor was added, the ^ at
                        // index 0 or the $ at the last index; only [ turns inSet on. Example:
                        // "[a-c]%" becomes "^[a-c]" and stays "^[a-c]" as a regex.
                        builder.dd(chr);
                        inSet = chr == '[';
                    } else {
                        // Regex.Escape makes metacharacters such as . or + match literally.
                        builder.dd(Regex.Escape(chr.ToString()));
                    }
                }
                pattern = builder.ToString();
                // Singleline lets "." also match newlines, so the "." from an underscore can match
                // a line break.
                Regex regex = new Regex(pattern, RegexOptions.Singleline);
                // The regex runs against the second argument. match.Index is 0-based, so "%lo%" in
                // "hello" matches at 3 and returns "4".
                Match match = regex.Match(args[1]);
                if (match.Success) {
                    result = ( "" + ( match.Index + 1 ) );
                } else {
                    result = "0";
                }
            }
            return result;
        }

        public PatIndexFormatter() {
        }
    }

    internal class PiFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'PI ( )\' desc=\'Returns the constant value of pi.\'><ns prefix=SqlMa" + "th        name=http://schemas.example/formatters/string /><output desc=\'The constant value of" + " pi.\' xs:type=\'double\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// Rejects any argument; the constant is formatted through string.Concat, which uses the
        /// current culture.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length > 0)) {
                throw Mvc.J("PI", "No parameters are accepted.");
            }
            string result = string.Concat(3.141592653589793D);
            return result;
        }

        public PiFormatter() {
        }
    }

    internal class PowerFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'POWER ( float_expression , y )\' desc=\'Returns the value of the sp" + "ecified expression raised to the specified power.\'><ns prefix=SqlMath        name=http" + "://schemas.example/formatters/string /><input name=\'float_expression\' desc=\'The float express" + "ion.\' required=\'true\' /><input name=\'y\' desc=\'The power to raise float_expression to.\' required=\'" + "true\' /><output desc=\'The value of the specified expression raised to the specified pow" + "er.\' xs:type=\'double\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// POWER takes exactly two numeric arguments. The shared parse array is copied into value
        /// before the exponent parse overwrites it. Math.Pow gives IEEE results, such as NaN for a
        /// negative base with a fractional exponent, rather than an error; POWER(2, 10) gives 1024.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 2)) {
                throw Mvc.J("POWER", "Two parameters are required.");
            }
            double[] parsed = new double[1];
            
            if ((!SqlMathHelper.TryParseDouble(args[0], parsed))) {
                SqlMathHelper.ThrowNotNumber("POWER", args[0]);
            }
            double value = parsed[0];
            if ((!SqlMathHelper.TryParseDouble(args[1], parsed))) {
                SqlMathHelper.ThrowNotNumber("POWER", args[1]);
            }
            double exponent = parsed[0];
            string result = string.Concat(Math.Pow(value, exponent));
            return result;
        }

        public PowerFormatter() {
        }
    }

    internal class QuoteNameFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'QUOTENAME(character_string [, quote_character])\' desc=\'Retur" + "ns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specifi" + "ed Unicode string.\'><ns prefix=SqlString         name=http://schemas.example/formatters/s" + "tring /><input name=\'character_string\' desc=\'The string of Unicode character data. The string" + " is limited to 128 characters. Inputs greater than 128 characters return null.\' req=\'true\' /><" + "input name=\'quote_character\' desc=\'The optional single character to be used as the delimiter. Ca" + "n be a single quotation mark, a left or right bracket, or a double quotation mark. If quote" + "_character is not specified brackets are used.\' /><output desc=\'The quoted string.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// QUOTENAME accepts one or two arguments. A null, empty or over-128-character name yields
        /// null.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length < 1)) {
                throw Mvc.J(Pi.JI(this), "At least one parameter is required.");
            }
            if ((args.Length > 2)) {
                throw Mvc.J(Pi.JI(this), "You must set two parameters.");
            }
            string result;
            if (( (null == args[0] || 0 == args[0].Length) || 128 < args[0].Length )) {
                result = null;
            } else {
                string name = args[0];
                char quote;
                // Only the first character of the second argument is used; a missing, null or
                // empty second argument selects brackets.
                if ((2 > args.Length || null == args[1] || 0 == args[1].Length)) {
                    quote = ']';
                } else {
                    quote = args[1][0];
                }
                // Both [ and ] mean bracket quoting. From here quote holds the closing ], which is
                // also the character doubled inside the name.
                if ((quote == '[')) {
                    quote = ']';
                }
                gEc builder = new gEc();
                // Brackets open with [ and close with ]; any other quote character is written on
                // both sides.
                if ((quote == ']')) {
                    builder.dd('[');
                } else {
                    builder.dd(quote);
                }
                for (int i = 0; i < name.Length; i++) {
                    char chr = name[i];
                    // Doubling the closing delimiter lets it appear inside the name: a]b gives
                    // [a]]b], and with a double quote as delimiter a"b gives "a""b".
                    if ((chr == quote)) {
                        builder.dd(chr).dd(chr);
                    } else {
                        builder.dd(chr);
                    }
                }
                builder.dd(quote);
                result = builder.ToString();
            }
            return result;
        }

        public QuoteNameFormatter() {
        }
    }

    internal class RadiansFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'RADIANS ( float_expression )\' desc=\'Returns the angle in radians o" + "f the angle in degrees.\'><ns prefix=SqlMath        name=http://schemas.example/format" + "ters/string /><input name=\'float_expression\' desc=\'The degrees of the angle as a float expressi" + "on.\' required=\'true\' /><output desc=\'The angle in radians.\' xs:type=\'double\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// Only a minimum of one argument is checked; RADIANS(180) gives π through ToRadians.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length < 1)) {
                throw Mvc.J("RADIANS", "You must set one parameter.");
            }
            double[] parsed = new double[1];
            if ((!SqlMathHelper.TryParseDouble(args[0], parsed))) {
                SqlMathHelper.ThrowNotNumber("RADIANS", args[0]);
            }
            string result = string.Concat(SqlMathHelper.ToRadians(parsed[0]));
            return result;
        }

        public RadiansFormatter() {
        }
    }

    internal class RandFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'RAND ( [ integer_seed ] )\' desc=\'Returns a pseudorandom float val" + "ue from 0 through 1, exclusive.\'><ns prefix=SqlMath        name=http://schemas.example/form" + "atters/string /><input name=\'seed\' desc=\'The optional integer expression that specifies the seed" + " value. If seed is not specified, a seed value at random will be assigned.\' /><output desc=" + "\'The random number generated.\' xs:type=\'double\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// With no arguments, the seed comes from gbD.i(). Otherwise the first argument must parse
        /// as an int, and the same seed gives the same value on every call; further arguments are
        /// ignored.
        /// </summary>
        public override string yX(string[] args) {
            string result;
            if ((0 == args.Length)) {
                result = string.Concat(SqlMathHelper.NextRandom());
            } else {
                int[] seed = new int[1];
                if ((!SqlMathHelper.TryParseInt(args[0], seed))) {
                    SqlMathHelper.ThrowNotInteger("RAND", args[0]);
                }
                result = string.Concat(SqlMathHelper.NextRandom(seed[0]));
            }
            return result;
        }

        public RandFormatter() {
        }
    }

    internal class ReplaceFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'REPLACE(string_expression, string_pattern, string_replacemen" + "t)\' desc=\'Replaces all occurrences of a string with another string.\'><ns prefix=SqlString         name=http://schemas.example/formatters/string /><input name=\'string_e" + "xpression\' desc=\'The string expression to be searched. Can be a character or binary data type" + ".\' req=\'true\' /><input name=\'string_pattern\' desc=\'The substring to be found. Cannot be an empty" + " string.\' req=\'true\'/><input name=\'string_replacement\' desc=\'The replacement string.\' req=\'true\'/><" + "output desc=\'The new string.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// Rejects a null argument array as well as any count other than three. Any null argument
        /// makes the result null. Otherwise the text goes to replaceFormatter.Cf, with the pattern
        /// and replacement passed as a two-element array.
        /// </summary>
        public override string yX(string[] args) {
            if (( null == args || ( (args.Length != 3) ) )) {
                throw Mvc.J(Pi.JI(this), "You must set three parameters.");
            }
            string result;
            if (( null == args[0] || null == args[1] || null == args[2] )) {
                result = null;
            } else {
                result = ReplaceFormatter.replaceFormatter.Cf(args[0], new string[] {
                            args[1],
                            args[2]});
            }
            return result;
        }

        public ReplaceFormatter() {
        }

        /// <summary>
        /// A single gJF instance shared by every ReplaceFormatter and every call.
        /// </summary>
        private static gJF replaceFormatter = new gJF();
    }

    internal class ReplicateFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'REPLICATE ( string_expression ,integer_expression ) \' desc=\'Repe" + "ats the string value the specified number of times.\'><ns prefix=SqlString         name=http://schemas.example/formatters/string /><input name=\'string_expression\' desc" + "=\'The string to replicate.\' req=\'true\' /><input name=\'integer_expression\' desc=\'The repeat c" + "ount.\' req=\'true\' /><output desc=\'The replicated string.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// A null text gives an empty string, not null. The count must parse as an int or an error
        /// is thrown, and a count below 1 gives null.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 2)) {
                throw Mvc.J(Pi.JI(this), "You must set two parameters.");
            }
            string result;
            if ((args[0] == null)) {
                result = "";
            } else {
                int count = 0;
                try {
                    count = int.Parse(args[1]);
                }
                catch ( System.Exception ) {
                    throw Mvc.J("replicate", "You must provide a positive number for the repeat count.");
                }
                if ( ( ( count < 1 ) ) ) {
                    result = null;
                } else {
                    gEc builder = new gEc();
                    string text = args[0];
                    // The post-decrement runs the body exactly count times, so "ab" with 3 passes
                    // "ab" to builder.dd three times.
                    while ((count-- > 0)) {
                        builder.dd(text);
                    }
                    result = builder.ToString();
                }
            }
            return result;
        }

        public ReplicateFormatter() {
        }
    }

    internal class ReverseFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'REVERSE ( string_expression )\' desc=\'Returns the reverse order of" + " the string expression.\'><ns prefix=SqlString         name=http://schemas.example/forma" + "tters/string /><input name=\'string_expression\' desc=\'The string.\' required=\'true\' /><output d" + "esc=\'The reversed string.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// REVERSE takes exactly one argument. A null argument passes through as null; otherwise
        /// the text seeds a gEc, and the string of its q() result is returned.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J("reverse", "You must set one parameter.");
            }
            string result;
            if ((args[0] == null)) {
                result = null;
            } else {
                gEc builder = new gEc(args[0]);
                result = builder.q().ToString();
            }
            return result;
        }

        public ReverseFormatter() {
        }
    }

    internal class RightFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'RIGHT ( character_expression , integer_expression )\' desc=\'Returns" + " the right part of the string with the specified number of characters.\'><ns prefix=SqlStr" + "ing         name=http://schemas.example/formatters/string /><input name=\'character_expressio" + "n\' desc=\'The character expression.\' required=\'true\' /><input name=\'integer_expression\' desc=\'T" + "he positive integer that specifies how many characters of the character expression will b" + "e returned.\' required=\'true\' /><output desc=\'The substring.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// RIGHT handles its arguments like LEFT: a null text gives null, and an unparsable count
        /// keeps the -1 default and so reaches the error.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 2)) {
                throw Mvc.J("right", "You must set two parameters.");
            }
            string result;
            if ((args[0] == null)) {
                result = null;
            } else {
                string text = args[0];
                int count = (-1);
                try {
                    count = int.Parse(args[1]);
                }
                catch ( System.Exception ) {
                }
                if ((count < 0)) {
                    throw Mvc.J("right", "You must provide a positive number for the characters to count.");
                }
                // The start is Math.Max(0, length - count): "hello" with 3 passes positions 2 and
                // 5, and a count above the length clamps the start to 0.
                result = gEF.J(text, Math.Max(0, ( text.Length - count )), text.Length);
            }
            return result;
        }

        public RightFormatter() {
        }
    }

    internal class RoundFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'ROUND ( numeric_expression , integer_length [ ,function ] )\' des" + "c=\'Returns the numeric value rounded to the specified length or precision.\'><ns prefix=S" + "qlMath        name=http://schemas.example/formatters/string /><input name=\'numeric_expression" + "\' desc=\'The expression of a numeric data type.\' required=\'true\' /><input name=\'length\' desc=\'T" + "he precision to round the numeric expression to.\' required=\'true\' /><input name=\'function\' desc" + "=\'The optional type of operation to perform. When the function parameter is omitted or" + " has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is" + " specified, numeric_expression is truncated.\' /><output desc=\'The absolute (positive) value of" + " the specified numeric expression.\' xs:type=\'double\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// ROUND rounds, or truncates, to length digits and prints the result with as many decimals
        /// as the input text had. Example: "2.75" with 1 gives 2.8, printed "2.80"; with a non-zero
        /// third argument it gives 2.7, printed "2.70".
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length < 2)) {
                throw Mvc.J("ROUND", "You must set at least two parameters.");
            }
            if ((args.Length > 3)) {
                throw Mvc.J("ROUND", "You can set at most three parameters.");
            }
            // A null value returns null before any other argument is parsed.
            if ((args[0] == null)) {
                return null;
            }
            // decimals counts every character after the first '.', so "1.250" gives 3 and text
            // without a '.' gives 0.
            int dotIndex = args[0].IndexOf('.');
            int decimals = 0;
            if ((dotIndex > (-1))) {
                decimals = args[0].Substring(( dotIndex + 1 )).Length;
            }
            double[] value = new double[1];
            if ((!SqlMathHelper.TryParseDouble(args[0], value))) {
                SqlMathHelper.ThrowNotNumber("ROUND", args[0]);
            }
            int[] length = new int[1];
            if ((!SqlMathHelper.TryParseInt(args[1], length))) {
                SqlMathHelper.ThrowNotInteger("ROUND", args[1]);
            }
            bool truncate = false;
            int[] function = new int[1];
            if ((2 < args.Length)) {
                if ((!SqlMathHelper.TryParseInt(args[2], function))) {
                    SqlMathHelper.ThrowNotInteger("ROUND", args[2]);
                }
                if ((0 != function[0])) {
                    truncate = true;
                }
            }
            // The value is first rounded to its own decimal count and then to length. Example:
            // "1234" with -2 has decimals 0, and RoundTo(-2) gives 1200, printed "1200".
            double rounded = SqlMathHelper.RoundTo(decimals, value[0]);
            // A non-zero third argument truncates toward zero instead of rounding.
            if ((truncate)) {
                rounded = SqlMathHelper.FloorTo(length[0], rounded);
            } else {
                rounded = SqlMathHelper.RoundTo(length[0], rounded);
            }
            // "0" always prints the integer digit, so 0.5 gives "0.5" and not ".5".
            string format = "0";
            if ((0 < decimals)) {
                // REPLICATE supplies decimals zeros, so decimals 2 builds the format "0.00";
                // decimals is at least 1 on this path, so its count below 1 branch is never taken.
                format = ( format + ( "." + new ReplicateFormatter().yX(new string[] {
                                    "0",
                                    string.Concat(decimals)})) );
            }
            // A custom numeric format pads or rounds to exactly that many places, using the
            // current culture's decimal separator.
            string result = rounded.ToString(format);
            return result;
        }

        public RoundFormatter() {
        }
    }

    internal class RTrimFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'RTRIM(character_expression)\' desc=\'Returns the character expressi" + "on after it removes trailing blanks.\'><ns prefix=SqlString         name=http://schemas.example" + "/formatters/string /><input name=\'character_expression\' desc=\'The character expression.\' r" + "eq=\'true\'/><output desc=\'The character expression with no trailing blanks.\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// RTRIM needs exactly one argument, which is handed unchanged to the shared
        /// rtrimFormatter.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J(Pi.JI(this), "You must set one parameter.");
            }
            string result = RTrimFormatter.rtrimFormatter.Cf(args[0]);
            return result;
        }

        public RTrimFormatter() {
        }

        /// <summary>
        /// A single gKX instance shared by every RTrimFormatter and every call.
        /// </summary>
        private static gKX rtrimFormatter = new gKX();
    }

    internal class SignFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'SIGN ( numeric_expression )\' desc=\'Returns the positive sign (1)" + ", 0, or negative sign (-1) of the specified expression.\'><ns prefix=SqlMath        name=h" + "ttp://schemas.example/formatters/string /><input name=\'numeric_expression\' desc=\'The expres" + "sion of an indeterminate data type except for the bit data type.\' required=\'true\' /><output " + "desc=\'The positive sign (1) , 0, or negative sign (-1).\' xs:type=\'int\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// SIGN takes exactly one numeric argument and returns "0", "-1" or "1" as text; -0.0
        /// compares equal to 0, so it gives "0".
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J("SIGN", "You must set one parameter.");
            }
            double[] parsed = new double[1];
            if ((!SqlMathHelper.TryParseDouble(args[0], parsed))) {
                SqlMathHelper.ThrowNotNumber("SIGN", args[0]);
            }
            string result;
            if ((parsed[0] == 0)) {
                result = "0";
            } else {
                if ((parsed[0] < 0)) {
                    result = "-1";
                } else {
                    result = "1";
                }
            }
            return result;
        }

        public SignFormatter() {
        }
    }

    internal class SinFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'SIN ( float_expression )\' desc=\'Returns the trigonometric sine of" + " the angle in radians.\'><ns prefix=SqlMath        name=http://schemas.example/formatters" + "/string /><input name=\'float_expression\' desc=\'The float expression specifying the angle in" + " radians.\' required=\'true\' /><output desc=\'The trigonometric sine.\' xs:type=\'double\'/></rsb:" + "info>" + "");
            return info;
        }

        /// <summary>
        /// The angle is in radians, so SIN of 0 gives 0, and degrees must pass through RADIANS
        /// first.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 1)) {
                throw Mvc.J("SIN", "You must set one parameter.");
            }
            double[] parsed = new double[1];
            if ((!SqlMathHelper.TryParseDouble(args[0], parsed))) {
                SqlMathHelper.ThrowNotNumber("SIN", args[0]);
            }
            string result = string.Concat(Math.Sin(parsed[0]));
            return result;
        }

        public SinFormatter() {
        }
    }

    internal class SmallDateTimeFromPartsFormatter : MqJ, MqK {
        public string Gy() {
            string info = "";
            info = ( info + "<rsb:info title=\'SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, " + "integer_hour, integer_minute)\' desc=\'Returns the datetime value for the specified date and" + " time.\'><ns prefix=SqlDate         name=http://schemas.example/formatters/string /><inp" + "ut name=\'year\' desc=\'The integer expression specifying the year.\' req=\'true\'/><input name=\'" + "month\' desc=\'The integer expression specifying the month.\' req=\'true\'/><input name=\'day\' desc" + "=\'The integer expression specifying the day.\' req=\'true\'/><input name=\'hour\' desc=\'The integer" + " expression specifying the hour.\' req=\'true\'/><input name=\'minute\' desc=\'The integer expression" + " specifying the minute.\' req=\'true\'/><output desc=\'The datetime value for the specified dat" + "e and time.\' xs:type=\'datetime\'/></rsb:info>" + "");
            return info;
        }

        /// <summary>
        /// SMALLDATETIMEFROMPARTS takes exactly five integer arguments: year, month, day, hour and
        /// minute. Each is parsed in its own try block, so the error names the part that failed; no
        /// range check is made here.
        /// </summary>
        public override string yX(string[] args) {
            if ((args.Length != 5)) {
                throw Mvc.J(Pi.JI(this), "You must set five parameters.");
            }
            int year;
            try {
                year = int.Parse(args[0]);
            }
            catch ( System.Exception ) {
                throw Mvc.J(Pi.JI(this), "Year is not a valid value.");
            }
            int month;
            try {
                month = int.Parse(args[1]);
            }
            catch ( System.Exception ) {
                throw Mvc.J(Pi.JI(this), "Month is not a valid value.");
            }
            int day;
            try {
                day = int.Parse(args[2]);
            }
            catch ( System.Exception ) {
                throw Mvc.J(Pi.JI(this), "Day is not a valid value.");
            }
            int hour;
            try {
                hour = int.Parse(args[3]);
            }
            catch ( System.Exception ) {
                throw Mvc.J(Pi.JI(this), "Hour is not a valid value.");
            }
            int minute;
            try {
                minute = int.Parse(args[4]);
            }
            catch ( System.Exception ) {
                throw Mvc.J(Pi.JI(this), "Minutes is not a valid value.");
            }
            // Seconds are fixed at 0. The parts go to the bu constructor, and its hG call receives
            // the format "yyyy-MM-dd HH:mm:ss".
            string result = new bu(year, month, day, hour, minute, 0).hG("yyyy-MM-dd HH:mm:ss");
            return result;
        }

        public SmallDateTimeFromPartsFormatter() {
        }
    }
}
