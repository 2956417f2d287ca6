/*
 * Implements SQL-style scalar functions as formatters. Most of them check the argument count, turn
 * numeric text into values through the Util parsers, compute, and return the result as a string,
 * and many return null when their text argument is null. A failed parse goes to a Util thrower,
 * and each thrower always raises the formatter exception, so code after a failed parse is never
 * reached. Len, Ltrim, Month, Replace and Rtrim forward their single text argument to one static
 * helper instance per class. Round builds its output format with a fresh Replicate. Every
 * formatter also returns a fixed Info descriptor string that documents its signature.
 */
using System;
using System.Runtime.CompilerServices;
using System.Transactions;
using System.Text;
using System.Data.Common;
using System.Text.RegularExpressions;
using MelmeTro;

/// <summary>
/// Each Info method in this file concatenates string literals into the same descriptor on every
/// call, with a title, a namespace prefix, one element per input and an output type; no state is
/// read or kept.
/// </summary>
internal class Left : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='LEFT ( character_expression , integer_expression )' desc='Returns the specified number of characters counting from the left of the specified string.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='character_expression' desc='The character expression.' required='true' />" +
                        "<input name='integer_expression' desc='The positive integer that specifies how many characters will be returned counting from the left of character_expression.' required='true' />" +
                        "<output desc='The substring.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Takes exactly two arguments, the text and the count. A null text returns null before the
    /// count is looked at, so LEFT(null, "x") gives null rather than an error.
    /// </summary>
    public override string Format(string[] arg)
    {
        string str;
        int length;
        string value;
        if (arg.Length != 2){
            throw RSBUtils.Exception("left", "Two parameters are required.");
        }
        if (arg[0] == null){
            value = null;
        }else{
            str = arg[0];
            // -1 is the sentinel for a count that fails to parse, including null or non-numeric
            // text, so the negative check below reports both cases with the same error.
            length = -1;
            try{
                length = int.Parse(arg[1]);
            }catch (Exception){
            }
            if (length < 0){
                throw RSBUtils.Exception("left", "The count value requires a positive number.");
            }
            // Math.Min clamps the count to the text length: LEFT("hello", "2") gives "he",
            // LEFT("hello", "10") gives the whole "hello", and a count of 0 gives "".
            value = str.Substring(0, Math.Min(str.Length, length));
        }
        return value;
    }
}

internal class Len : SqlFormatter, MelmeTro.RSBFormatter
{
   
    public string Info()
    {
        string result = "<rsb:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='string_expression' desc='The string expression.' req='true'/>" +
                        "<output desc='The number of characters of the specified string expression.' xs:type='int'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly one argument is accepted, and the shared static helper computes the result from it
    /// with an empty option array. The null handling is whatever that helper does.
    /// </summary>
    public override string Format(string[] arg)
    {
        string value;
        if (arg.Length != 1){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "You must set one parameter.");
        }
        value =  lengthparse.Format(arg[0], new string[0]);
        return value;
    }
    /// <summary>
    /// Created once for the type and shared by every Len instance and call.
    /// </summary>
    private static TRIM_PADDING lengthparse = new TRIM_PADDING();
}

internal class Log : SqlFormatter, RSBFormatter
{
    public string Info()
    {
        string result = "<rsb:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'>" +
                        "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                        "<input name='float_expression' desc='The float expression.' required='true' />" +
                        "<input name='base' desc='The optional integer argument that sets the base for the logarithm.'/>" +
                        "<output desc='The natural logarithm.' xs:type='double'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Needs at least one argument. A second argument is the base, and any further arguments are
    /// ignored.
    /// </summary>
    public override string Format(string[] arg)
    {
        double[] theArgs;
        double value;
        double @base;
        string retVal;
        if (arg.Length < 1){
            throw RSBUtils.Exception("LOG", "At least one parameter is required.");
        }

        // A single-slot buffer that Util.ParseDouble fills on success. It is reused for the base,
        // so slot 0 must be copied into value before the second parse overwrites it.
        theArgs = new double[1];
        // Util.NotANumber always throws, so control passes this point only when the text parsed.
        // The same pattern guards every numeric formatter below.
        if (! Util.ParseDouble(arg[0], theArgs)){
            Util.NotANumber("LOG", arg[0]);
        }
        value = theArgs[0];
        // Without a second argument the base is e, so the result is the natural logarithm.
        @base = Math.E;
        if (arg.Length > 1){
            if (! Util.ParseDouble(arg[1], theArgs)){
                Util.NotANumber("LOG", arg[1]);
            }
            @base = theArgs[0];
        }
        // Uses the change-of-base rule ln(value) / ln(base): LOG("8", "2") gives 2.0794… /
        // 0.6931…, which is 3 up to floating-point error. A base of 1 divides by ln(1) = 0 and
        // gives infinity or NaN instead of an exception. Concatenating with "" formats the double
        // in the current culture.
        retVal = "" + (Math.Log(value) / Math.Log(@base));
        return retVal;
    }

}

internal class Log10 : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'>" +
                          "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                          "<input name='float_expression' desc='The expression of type float.' required='true' />" +
                          "<output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/>" +
                          "</rsb:info>";
        return result;
    }
    
    public override string Format(string[] arg)
    {
        double[] theArgs;
        string result;

        // Checks only that at least one argument is present, and any after the first are ignored.
        if (arg.Length < 1){
            throw RSBUtils.Exception("LOG10", "You must set one parameter.");
        }

        theArgs = new double[1];
        if (! Util.ParseDouble(arg[0], theArgs)){
            Util.NotANumber("LOG10", arg[0]);
        }
        // Math.Log10 gives negative infinity for 0 and NaN for negative input. Those values come
        // back as text rather than as an error.
        result =  "" + Math.Log10(theArgs[0]);
        return result;
    }
    
}

internal class Lower : SqlFormatter, MelmeTro.RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='character_expression' desc='The character expression.' required='true' />" +
                        "<output desc='The string in lowercase.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly one argument. A null argument passes through as null, and ToLower applies the
    /// current culture's casing rules.
    /// </summary>
    public override string Format(string[] arg)
    {
        string lower;
        if (arg.Length != 1){
            throw RSBUtils.Exception("lower", "You must set one parameter.");
        }
        if (arg[0] == null){
            lower = null;
        }else{
            lower = arg[0].ToLower();
        }
        return lower;
    }

}

internal class Ltrim : SqlFormatter, MelmeTro.RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'>" +
                        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='character_expression' desc='The character expression.' req='true'/>" +
                        "<output desc='The character expression with leading blanks removed.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly one argument, forwarded to the shared static helper with an empty option array. The
    /// result is returned as that helper gives it.
    /// </summary>
    public override string Format(string[] arg)
    {
        string s;
        if (arg.Length != 1){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "You must set one parameter.");
        }
        s =  spaceparse.Format(arg[0], new string[0]);
        return s;
    }
    private static LEFT_SPACES spaceparse = new LEFT_SPACES();
}

/// <summary>
/// Static helpers shared by the formatters. It has three parsers that report through a one-slot
/// array, seeded random values, rounding and truncation at a digit position, angle conversion, and
/// throwers that raise the formatter exception.
/// </summary>
internal class Util
{
    /// <summary>
    /// The one-element array acts as an out slot. On success result[0] receives the value and true
    /// is returned. On any failure, including null text, the exception is swallowed, the slot keeps
    /// its old contents and false is returned. Parsing follows the current culture.
    /// </summary>
    public static bool ParseDouble(string value, double[] result)
    {
        bool parsed = false;
        try{
            result[0] = double.Parse(value);
            parsed = true;
        }catch (Exception){
        }
        return parsed;
    }

    /// <summary>
    /// Same contract as ParseDouble but for Int32, so "3.5" or text beyond the Int32 range returns
    /// false.
    /// </summary>
    public static bool ParseInteger(string value, int[] result)
    {
        bool parsed = false;
        try{
            result[0] = int.Parse(value);
            parsed = true;
        }catch (Exception){
        }
        return parsed;
    }

    /// <summary>
    /// Same contract as ParseDouble but for a single-precision float.
    /// </summary>
    public static bool ParseFloat(string value, float[] result)
    {
        bool parsed = false;
        try{
            result[0] = float.Parse(value);
            parsed = true;
        }catch (Exception){
        }
        return parsed;
    }

    /// <summary>
    /// Seeds from the clock, so two calls in the same millisecond return the same value.
    /// </summary>
    public static double RandomDouble()
    {
        return RandomDouble(SystemClock.CurrentTimeMillis());
    }

    public static double RandomDouble(long seed)
    {
        // The long seed is cast to int, which in the default unchecked context keeps only the low
        // 32 bits. A new Random for each call means an equal seed always yields an equal first
        // value, which is what makes RAND(seed) repeatable.
        Random random = new Random((int) seed);
        return random.NextDouble();
    }

    /// <summary>
    /// Scales by 10^digits, rounds with the half-away-from-zero Round below, then scales back. With
    /// digits 1, 2.25 becomes 22.5, rounds to 23 and returns 2.3. With digits -1, 65 becomes 6.5,
    /// rounds to 7 and returns 70. Results carry ordinary binary floating-point error.
    /// </summary>
    public static double Round(int digits, double value)
    {
        double factor;
        double rounded;
        if (digits == 0){
            rounded = Round(value);
        }else if (digits > 0){
            factor = Math.Pow(10, digits);
            rounded = Round(value * factor) / factor;
        }else{
            factor = Math.Pow(10, Math.Abs(digits));
            rounded = Round(value / factor) * factor;
        }
        return rounded;
    }

    public static double Round(double value)
    {
        // Rounds the magnitude and then restores the sign, so halves move away from zero: 2.5
        // gives 3 and -2.5 gives -3. Math.Round's default would give 2 for 2.5.
        int sign = value < 0 ? -1 : 1;
        value = Math.Abs(value);
        return sign * Math.Floor(value + 0.5);
    }

    public static double Ceiling(double value)
    {
        return Math.Ceiling(value);
    }

    /// <summary>
    /// Truncates toward zero. With digits 1, -1.25 gives -1.2; with digits -1, 57 gives 50.
    /// </summary>
    public static double Floor(int digits, double value)
    {
        double factor;
        double floored;
        if (digits == 0){
            floored = Math.Truncate(value);
        }else if (digits > 0){
            factor = Math.Pow(10, digits);
            floored = Math.Truncate(value * factor) / factor;
        }else{
            factor = Math.Pow(10, Math.Abs(digits));
            floored = Math.Truncate(value / factor) * factor;
        }
        return floored;
    }

    public static double RadiansToDegrees(double radians)
    {
        return radians * 57.29577951308232;
    }

    public static double DegreesToRadians(double degrees)
    {
        return degrees * 0.017453292519943295;
    }

    /// <summary>
    /// Each Not… helper is declared void but always throws, putting the offending value into the
    /// {0} slot of its message. Callers therefore need no return after calling one.
    /// </summary>
    public static void NotAFloat(string name, string value)
    {
        throw RSBUtils.Exception(name, "Unable to cast [{0}] to a float.", new object[] {value});
    }

    public static void NotAnInteger(string name, string value)
    {
        throw RSBUtils.Exception(name, "Unable to cast [{0}] to an integer.", new object[] {value});
    }

    public static void NotANumber(string name, string value)
    {
        throw RSBUtils.Exception(name, "Unable to cast [{0}] to number.", new object[] {value});
    }

    public static void NotAPositiveNumber(string name, string value)
    {
        throw RSBUtils.Exception(name, "This argument requires a positive number. Provided: [{0}].", new object[] {value});
    }

    /// <summary>
    /// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
    /// </summary>
    public static long ToLong(double value)
    {
        return (long) value;
    }
}

internal class Month : SqlFormatter, MelmeTro.RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'>" +
                        "<ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='date' desc='The datetime string.' req=true/>" +
                        "<output desc='The integer that represents the month of the specified date.' xs:type='int'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly one argument, forwarded unchanged to the shared static helper with an empty option
    /// array. How the date text is read and which month value comes back are decided there.
    /// </summary>
    public override string Format(string[] arg)
    {
        string value;

        if (arg.Length != 1){
            throw RSBUtils.Exception("MONTH", "You must set one parameter.");
        }

        value =  dateparse.Format(arg[0], new string[0]);

        return value;
    }
    
    private static MONTH_PART dateparse = new MONTH_PART();
}

internal class NChar : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='integer_expression' desc='The integer from 0 through 255. ' req=true/>" +
                        "<output desc='The Unicode character corresponding to the specified integer code.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly one argument, read as an integer character code.
    /// </summary>
    public override string Format(string[] arg)
    {
        int intValue;
        string value;
        if (arg.Length != 1){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "You must set one parameter.");
        }
        // A null argument returns a one-character string holding U+0000, not null.
        if (arg[0] == null){
            value  = "" + '\0';
        }else{
            // -1 marks a parse failure, so text that does not parse takes the out-of-range branch
            // and returns null instead of throwing.
            intValue = -1;
            try{
                intValue = int.Parse(arg[0]);
            }catch (Exception){
            }
            // Accepts the whole UTF-16 code unit range from 0 to 65535, not only the 0 to 255
            // given in Info. For example, "65" gives "A", while -1 or 70000 give null.
            if (intValue < 0  ||  intValue > 65535){
                value = null;
            }else{
                value = "" + (char)intValue;
            }
        }
        return value;
    }
    
}

internal class PatIndex : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/>" +
                        "<input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/>" +
                        "<output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Has no argument-count check: arg[0] is the pattern and arg[1] the text to search. The result
    /// is a 1-based position as a string, "0" when there is no match, and null for a null or empty
    /// pattern.
    /// </summary>
    public override string Format(string[] arg)
    {
        string pattern;
        bool startsWithWildCard;
        bool endsWithWildCard;
        StringBuilder newPattern;

        if (arg[0] == null  ||  arg[0].Length <= 0){
            return null;
        }
        pattern = arg[0];
        startsWithWildCard = false;
        endsWithWildCard = false;
        if (pattern.StartsWith("%") == true){
            startsWithWildCard = true;
        }
        if (pattern.EndsWith("%") == true){
            endsWithWildCard = true;
        }
        // The '%' marks decide the anchoring. A trailing '%' alone anchors the match to the start
        // of the text. A pattern that is just "%" or "%%" becomes empty and matches at position 1.
        // A pattern with no '%' at either end returns "0" at once and is never searched.
        if (startsWithWildCard  &&  endsWithWildCard){
            pattern = pattern.Length > 1 ? pattern.Substring(1, pattern.Length - 2) : "";
        }else if (! startsWithWildCard  &&  endsWithWildCard){
            pattern = pattern.Substring(0, pattern.Length - 1);
        }else if (startsWithWildCard  &&  ! endsWithWildCard){
            // A leading '%' alone is dropped and the match is anchored at the end of the text.
            pattern = pattern.Substring(1);
        }else{
            return "0";
        }
        newPattern = new StringBuilder();
        // inSet records that the loop is inside "[...]". After a '[', every character, '_'
        // included, is copied unchanged until the closing ']' is copied and the flag clears.
        bool inSet = false;
        for (int i = 0; i < pattern.Length; i++){
            char c = pattern[i];
            // Each '_' becomes ".", which matches exactly one character. A "[...]" set is copied
            // as it is; every other character is escaped so it matches literally.
            if (inSet){
                newPattern.Append(c);
                inSet = c != ']';
            }else if (c == '['){
                newPattern.Append(c);
                inSet = true;
            }else if (c == '_'){
                newPattern.Append(".");
            }else{
                newPattern.Append(Regex.Escape(c.ToString()));
            }
        }
        pattern = newPattern.ToString();
        // Worked example: "%ab_%" strips to "ab_", converts to "ab.", gets no anchors, and against
        // "xxab1" matches at zero-based index 2.
        if (! startsWithWildCard){
            pattern = "^" + pattern;
        }
        if (! endsWithWildCard){
            pattern = pattern + "$";
        }
        // RegexOptions.Singleline lets '.' match a newline too, so a '_' stands for any single
        // character.
        Regex regex = new Regex(pattern, RegexOptions.Singleline);
        Match match = regex.Match(arg[1]);
        if (match.Success){
            // Regex indexes are zero-based, so adding 1 gives the SQL position: "3" in the example
            // above.
            return "" + (match.Index + 1);
        }else{
            return "0";
        }
    }
}

internal class PI : SqlFormatter, RSBFormatter
{

    public string Info()
    {
        string result = "<rsb:info title='PI ( )' desc='Returns the constant value of pi.'>" +
                          "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                          "<output desc='The constant value of pi.' xs:type='double'/>" +
                          "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Accepts no arguments and returns the fixed literal, formatted by string concatenation in the
    /// current culture.
    /// </summary>
    public override string Format(string[] arg)
    {
        string value;
        if (arg.Length != 0){
            throw RSBUtils.Exception("LOG", "No parameters are accepted.");
        }else{
            value = "" + 3.1415926535897931;
        }
        
        return value;
    }
}

internal class Power : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'>" +
                        "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                        "<input name='float_expression' desc='The float expression.' required='true' />" +
                        "<input name='y' desc='The power to raise float_expression to.' required='true' />" +
                        "<output desc='The value of the specified expression raised to the specified power.' xs:type='double'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly two arguments, the base and then the exponent, both parsed as doubles.
    /// </summary>
    public override string Format(string[] arg)
    {
        double[] theArgs;
        double value;
        double p;
        string valueStr;
        if (arg.Length != 2){
            throw RSBUtils.Exception("POWER", "Two parameters are required.");
        }
        // The buffer is shared between the two parses, so the base is copied out of slot 0 before
        // the exponent is parsed into it.
        theArgs = new double[1];
        if (! Util.ParseDouble(arg[0], theArgs)){
            Util.NotANumber("POWER", arg[0]);
        }
        value = theArgs[0];
        if (! Util.ParseDouble(arg[1], theArgs)){
            Util.NotANumber("POWER", arg[1]);
        }
        p = theArgs[0];
        // Math.Pow gives NaN for a negative base with a fractional exponent, such as POWER("-8",
        // "0.5"), and that NaN is returned as text.
        valueStr =  "" + Math.Pow(value, p);
        return valueStr;
    }
}

internal class QuoteName : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' />" +
                        "<input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' />" +
                        "<output desc='The quoted string.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Takes one or two arguments: the name and an optional quote character. The result is the name
    /// wrapped in delimiters, with any closing delimiter inside it doubled.
    /// </summary>
    public override string Format(string[] arg)
    {
        string str;
        char quoteChar;
        StringBuilder value;
        int index;
        char c;
        string value2;
        if (arg.Length < 1){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "At least one parameter is required.");
        }else if (arg.Length > 2){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "You must set two parameters.");
        }
        // A null, empty or over-128-character name returns null, which matches the limit stated in
        // Info.
        if (arg[0] == null  ||  arg[0].Length == 0  ||  arg[0].Length > 128){
            value2 = null;
        }else{
            str = arg[0];
            // Only the first character of the second argument is used. When that argument is
            // missing, null or empty, brackets are the default.
            if (arg.Length <= 1  ||  arg[1] == null  ||  arg[1].Length == 0){
                quoteChar = ']';
            }else{
                quoteChar = arg[1][0];
            }
            // Both '[' and ']' choose bracket quoting, with ']' as the closing and doubled
            // character and '[' written as the opener. Any other character opens and closes the
            // name itself.
            if (quoteChar == '['){
                quoteChar = ']';
            }
            value = new StringBuilder();
            if (quoteChar == ']'){
                value.Append('[');
            }else{
                value.Append(quoteChar);
            }
            // Every occurrence of the closing character is doubled so that it cannot end the
            // identifier early. "a]b" gives "[a]]b]", and with "'" as the quote, "O'Neil" gives
            // "'O''Neil'". A '[' inside a bracket-quoted name is copied once.
            for (int index1 = 0; index1 < str.Length; index1++){
                index = index1;
                c = str[index];
                if (c == quoteChar){
                    value.Append(c).Append(c);
                }else{
                    value.Append(c);
                }
            }
            value.Append(quoteChar);
            value2 = value.ToString();
        }
        return value2;
    }

}

internal class Radians : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'>" +
                        "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                        "<input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' />" +
                        "<output desc='The angle in radians.' xs:type='double'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Needs at least one argument, and later ones are ignored. Util.DegreesToRadians multiplies by
    /// a fixed factor, and the result is formatted in the current culture.
    /// </summary>
    public override string Format(string[] arg)
    {
        double[] theArgs;
        double d;
        string value;
        if (arg.Length < 1){
            throw RSBUtils.Exception("RADIANS", "You must set one parameter.");
        }
        theArgs = new double[1];
        if (! Util.ParseDouble(arg[0], theArgs)){
            Util.NotANumber("RADIANS", arg[0]);
        }
        d = Util.DegreesToRadians(theArgs[0]);
        value =  "" + d;
        return value;
    }
    
}

internal class Rand : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'>" +
                        "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                        "<input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' />" +
                        "<output desc='The random number generated.' xs:type='double'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// With no arguments the seed comes from the clock. With a first argument, that integer is the
    /// seed, so the same value always returns the same double. Arguments after the first are
    /// ignored.
    /// </summary>
    public override string Format(string[] arg)
    {
        int[] theArgs;
        string value;
        if (arg.Length == 0){
            value =  "" + Util.RandomDouble();
        }else{
            theArgs = new int[1];
            if (! Util.ParseInteger(arg[0], theArgs)){
                 Util.NotAnInteger("RAND", arg[0]);
            }
            value =  "" + Util.RandomDouble(theArgs[0]);
        }
        
        return value;
    }
    
}

internal class Replace : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' />" +
                        "<input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/>" +
                        "<input name='string_replacement' desc='The replacement string.' req='true'/>" +
                        "<output desc='The new string.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Rejects a null array or any count other than three. If the text, pattern or replacement is
    /// null, the result is null.
    /// </summary>
    public override string Format(string[] arg)
    {
        string value;
        if (arg == null  ||  arg.Length != 3){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "You must set three parameters.");
        }

        if (arg[0] == null  ||  arg[1] == null  ||  arg[2] == null){
            value = null;
        }else{
            // The shared helper receives the text, with the pattern and replacement as its two
            // options in that order. How the matching works is decided inside that helper.
            value =  replaceAll.Format(arg[0], new string[] {arg[1], arg[2]});
        }
        
        return value;
    }

    private static ReplaceWords replaceAll = new ReplaceWords();
}

internal class Replicate : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='string_expression' desc='The string to replicate.' req='true' />" +
                        "<input name='integer_expression' desc='The repeat count.' req='true' />" +
                        "<output desc='The replicated string.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly two arguments: the text and the repeat count.
    /// </summary>
    public override string Format(string[] arg)
    {
        int repeat;
        StringBuilder retVal;
        string str;
        string value;
        if (arg.Length != 2){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "You must set two parameters.");
        }
        // A null text returns "" rather than null, and the count is not parsed in that case. A
        // count that parses but is below 1 returns null instead.
        if (arg[0] == null){
            value = "";
        }else{
            repeat = 0;
            try{
                // Unlike Left and Right, this method throws here as soon as the count fails to
                // parse instead of using a sentinel value.
                repeat = int.Parse(arg[1]);
            }catch (Exception){
                throw RSBUtils.Exception("replicate", "You must provide a positive number for the repeat count.");
            }
            if (repeat < 1){
                value = null;
            }else{
                retVal = new StringBuilder();
                str = arg[0];
                // Appends the text repeat times, so ("ab", "3") gives "ababab". Round depends on
                // this with ("0", digits) to build its run of decimal zeros.
                while (repeat > 0){
                    retVal.Append(str);
                    repeat -= 1;
                }
                value = retVal.ToString();
            }
        }
        return value;
    }

}

internal class Reverse : SqlFormatter, RSBFormatter
{
   
    public string Info()
    {
        string result = "<rsb:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='string_expression' desc='The string.' required='true' />" +
                        "<output desc='The reversed string.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly one argument, and null passes through. The method reverses the UTF-16 code units in
    /// a char array, so "abc" gives "cba".
    /// </summary>
    public override string Format(string[] arg)
    {
        char[] chars;
        string str;
        if (arg.Length != 1){
            throw RSBUtils.Exception("reverse", "You must set one parameter.");
        }
        if (arg[0] == null){
            str = null;
        }else{
            chars = arg[0].ToCharArray();
            Array.Reverse(chars);
            str = new string(chars);
        }
        
        return str;
    }

}

internal class Right : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='RIGHT ( character_expression , integer_expression )' desc='Returns the right part of the string with the specified number of characters.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='character_expression' desc='The character expression.' required='true' />" +
                        "<input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' />" +
                        "<output desc='The substring.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly two arguments. A null text returns null before the count is parsed, and a count that
    /// fails to parse becomes -1 and then throws below.
    /// </summary>
    public override string Format(string[] arg)
    {
        string str;
        int length;
        if (arg.Length != 2){
            throw RSBUtils.Exception("left", "You must set two parameters.");
        }
        if (arg[0] == null){
            return null;
        }
        str = arg[0];
        length = -1;
        try{
            length = int.Parse(arg[1]);
        }catch (Exception){
        }
        if (length < 0){
            throw RSBUtils.Exception("right", "You must provide a positive number for the characters to count.");
        }
        // The start index is the length minus the count, clamped at 0. "hello" with 3 starts at 2
        // and gives "llo". With 10 it starts at 0 and gives the whole text. With 0 it starts at 5
        // and gives "".
        return str.Substring(Math.Max(0, str.Length - length));
    }

}

internal class Round : SqlFormatter, RSBFormatter
{
   
    public string Info()
    {
        string result = "<rsb:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' desc='Returns the numeric value rounded to the specified length or precision.'>" +
                        "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                        "<input name='numeric_expression' desc='The expression of a numeric data type.' required='true' />" +
                        "<input name='length' desc='The precision to round the numeric expression to.' required='true' />" +
                        "<input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' />" +
                        "<output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Takes two or three arguments: the value text, the length, and an optional mode flag. A null
    /// value returns null before anything is parsed.
    /// </summary>
    public override string Format(string[] arg)
    {
        int num2;
        int digits;
        double[] theArgs;
        int[] ints;
        bool function;
        int[] i;
        double num;
        string str;
        if (arg.Length < 2){
            throw RSBUtils.Exception("ROUND", "You must set at least two parameters.");
        }else if (arg.Length > 3){
            throw RSBUtils.Exception("ROUND", "You can set at most three parameters.");
        }
        if (arg[0] == null){
            return null;
        }
        // The decimal count comes from the text, as everything after the first '.'. So "12.345"
        // gives digits 3, and "7" gives 0.
        num2 = arg[0].IndexOf('.');
        digits = 0;
        if (num2 > -1){
            digits = arg[0].Substring(num2 + 1).Length;
        }
        theArgs = new double[1];
        if (! Util.ParseDouble(arg[0], theArgs)){
            Util.NotANumber("ROUND", arg[0]);
        }
        ints = new int[1];
        // The length must parse as an integer. A negative length rounds or truncates to the left
        // of the decimal point.
        if (! Util.ParseInteger(arg[1], ints)){
            Util.NotAnInteger("ROUND", arg[1]);
        }
        function = false;
        i = new int[1];
        if (arg.Length > 2){
            if (! Util.ParseInteger(arg[2], i)){
                Util.NotAnInteger("ROUND", arg[2]);
            }
            if (i[0] != 0){
                function = true;
            }
        }
        // Rounds the parsed value at the input's own precision before the requested length is
        // applied. ROUND("123.456", "1") stays at 123.456, then rounds to 1 digit as 123.5, and
        // prints as "123.500". ROUND("57", "-1", "1") has digits 0, Floor(-1, 57) gives 50, and it
        // prints as "50".
        num = Util.Round(digits, theArgs[0]);
        // Any nonzero third argument truncates toward zero through Util.Floor instead of rounding
        // half away from zero.
        if (function){
            num = Util.Floor(ints[0], num);
        }else{
            num = Util.Round(ints[0], num);
        }
        // The "0" placeholder always prints the integer digit, so 0.5 does not come out as ".5".
        str = "0";
        // Keeps as many decimals as the input text had, whatever length was requested.
        // ROUND("2.5", 0) gives format "0.0" and result "3.0".
        if (digits > 0){
            // Replicate returns `digits` zeros, for example "000" for 3, which turns the format
            // into "0.000".
            str += "." + new Replicate().Format(new string[] {"0", "" + digits});
        }
        // The custom format rounds the display to the chosen decimals and uses the current
        // culture's decimal separator.
        return num.ToString(str);
    }

}

internal class Rtrim : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'>" +
                        "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='character_expression' desc='The character expression.' req='true'/>" +
                        "<output desc='The character expression with no trailing blanks.'/>" +
                        "</rsb:info>";
        return result;
    }
    
    public override string Format(string[] arg)
    {
        string value;
        if (arg.Length != 1){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "You must set one parameter.");
        }
        // Exactly one argument, forwarded to the shared static helper with an empty option array.
        // The result is returned as that helper gives it.
        value =  rightpadding.Format(arg[0], new string[0]);
        return value;
    }

    private static RIGHT_SPACES rightpadding = new RIGHT_SPACES();
}

internal class Sign : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'>" +
                        "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                        "<input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' />" +
                        "<output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/>" +
                        "</rsb:info>";
        return result;
    }
    
    public override string Format(string[] arg)
    {
        double[] theArgs;
        string value;
        if (arg.Length != 1){
            throw RSBUtils.Exception("SIGN", "You must set one parameter.");
        }
        theArgs = new double[1];
        if (! Util.ParseDouble(arg[0], theArgs)){
            Util.NotANumber("SIGN", arg[0]);
        }
        // Negative zero compares equal to 0 and gives "0". Once parsing succeeds, the result is
        // always one of "0", "-1" or "1".
        if (theArgs[0] == 0){
            value = "0";
        }else if (theArgs[0] < 0){
            value = "-1";
        }else{
            value = "1";
        }
        return value;
    }
}

internal class Sin : SqlFormatter, RSBFormatter
{
   
    public string Info()
    {
        string result = "<rsb:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'>" +
                        "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />" +
                        "<input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' />" +
                        "<output desc='The trigonometric sine.' xs:type='double'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly one argument, read as an angle in radians. The sine is formatted in the current
    /// culture.
    /// </summary>
    public override string Format(string[] arg)
    {
        double[] theArgs;
        string value;
        if (arg.Length != 1){
            throw RSBUtils.Exception("SIN", "You must set one parameter.");
        }
        theArgs = new double[1];
        if (! Util.ParseDouble(arg[0], theArgs)){
            Util.NotANumber("SIN", arg[0]);
        }
        value =  "" + Math.Sin(theArgs[0]);
        return value;
    }
    
}

internal class SmallDateTimeFromParts : SqlFormatter, RSBFormatter
{
    
    public string Info()
    {
        string result = "<rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'>" +
                        "<ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />" +
                        "<input name='year' desc='The integer expression specifying the year.' req='true'/>" +
                        "<input name='month' desc='The integer expression specifying the month.' req='true'/>" +
                        "<input name='day' desc='The integer expression specifying the day.' req='true'/>" +
                        "<input name='hour' desc='The integer expression specifying the hour.' req='true'/>" +
                        "<input name='minute' desc='The integer expression specifying the minute.' req='true'/>" +
                        "<output desc='The datetime value for the specified date and time.' xs:type='datetime'/>" +
                        "</rsb:info>";
        return result;
    }
    
    /// <summary>
    /// Exactly five integer parts. Each is parsed on its own, so the error message names the part
    /// that failed.
    /// </summary>
    public override string Format(string[] arg)
    {
        int year;
        Exception ex;
        int month;
        int day;
        int hour;
        int minutes;
        string value;
        if (arg.Length != 5){
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "You must set five parameters.");
        }
        try{
            year = int.Parse(arg[0]);
        }catch (Exception e){
            ex = e;
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "Year is not a valid value.");
        }
        try{
            month = int.Parse(arg[1]);
        }catch (Exception e){
            ex = e;
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "Month is not a valid value.");
        }
        try{
            day = int.Parse(arg[2]);
        }catch (Exception e){
            ex = e;
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "Day is not a valid value.");
        }
        try{
            hour = int.Parse(arg[3]);
        }catch (Exception e){
            ex = e;
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "Hour is not a valid value.");
        }
        try{
            minutes = int.Parse(arg[4]);
        }catch (Exception e){
            ex = e;
            throw RSBUtils.Exception(RSBUtils.CurrentFormatterName(this), "Minutes is not a valid value.");
        }
        // Seconds are fixed at 0. The DateTime constructor rejects impossible combinations, such
        // as month 13 or day 31 in a 30-day month, with an ArgumentOutOfRangeException that is not
        // wrapped like the parse errors. The output is zero-padded with a 24-hour clock, so 9:05
        // prints as "09:05:00", and ':' is written as the current culture's time separator.
        value =  new DateTime(year, month, day, hour, minutes, 0).ToString("yyyy-MM-dd HH:mm:ss");
        return value;
    }
}
