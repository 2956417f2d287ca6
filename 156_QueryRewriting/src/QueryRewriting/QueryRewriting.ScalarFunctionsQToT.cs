/*
 * Implements named scalar functions for query evaluation, each a ScalarFunctionBase subclass whose
 * Invoke validates the argument array, converts values through the shared
 * ScalarFunctionBase.Converter and returns a computed value. Most of them return null when a
 * required argument is null or default. Most report bad input by throwing exceptions built by
 * ErrorFactory2 under the "Function" category. The classes keep no state of their own. SYSDATETIME
 * hands its context on to DateTimeNowFunction, and apart from that only REPLICATE and STARTSWITH
 * read the context. Each constructor passes a name and three numbers to the base, and the last two
 * match the fewest and most arguments its Invoke reads.
 */
#pragma warning disable 1591

namespace QueryRewriting
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    
    
    /// <summary>
    /// Wraps a string in a delimiter pair and doubles each closing delimiter inside it, so the
    /// result can be read back as a single quoted name.
    /// </summary>
    internal class QuoteNameFunction : ScalarFunctionBase
    {
        
        public QuoteNameFunction() : 
                base("QUOTENAME", 16, 1, 2)
        {
        }
        
        /// <summary>
        /// Returns null rather than throwing when the input or the delimiter is unusable, so
        /// callers get null for bad input on this path.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            // The first argument must be non-null and convert to a string of 1 to 128 characters,
            // and anything else yields null. For example, an empty string or a 129-character
            // string both return null.
            bool valid = !this.IsNullOrDefault(args[0]) 
                        && ScalarFunctionBase.Converter.ConvertToString(args[0], null).Length > 0 
                        && ScalarFunctionBase.Converter.ConvertToString(args[0], null).Length <= 128;
            if (!valid)
            {
                return null;
            }
            string value = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            char close;
            // Only the first character of the second argument counts, so "[]" and "[" pick the
            // same pair. A missing, null or empty second argument falls back to square brackets.
            if (args.Length > 1 
                        && !this.IsNullOrDefault(args[1]) 
                        && ScalarFunctionBase.Converter.ConvertToString(args[1], null).Length > 0)
            {
                close = ScalarFunctionBase.Converter.ConvertToString(args[1], null)[0];
            }
            else
            {
                close = ']';
            }
            char open;
            // Either half of a bracket pair selects the whole pair, so ')' and '(' both give "("
            // and ")". The three quote characters use the same character on both sides. Any other
            // character makes the function return null.
            switch (close)
            {
                case '[':
                case ']':
                    open = '[';
                    close = ']';
                    break;
                case '<':
                case '>':
                    open = '<';
                    close = '>';
                    break;
                case '(':
                case ')':
                    open = '(';
                    close = ')';
                    break;
                case '{':
                case '}':
                    open = '{';
                    close = '}';
                    break;
                case '\'':
                case '"':
                case '`':
                    open = close;
                    break;
                default:
                    return null;
            }
            TextBuilder builder = new TextBuilder();
            builder.Append(open);
            // Only the closing delimiter is doubled, and the opening one is copied as it is. With
            // ')' the input "(x)" traces to '(' then '(' 'x' '))' then ')', giving "((x)))". With
            // '"' the input a"b gives "a""b".
            foreach (char c in value)
            {
                if (c == close)
                {
                    builder.Append(c).Append(c);
                }
                else
                {
                    builder.Append(c);
                }
            }
            builder.Append(close);
            return builder.ToString();
        }
    }
    
    internal class RadiansFunction : ScalarFunctionBase
    {
        
        public RadiansFunction() : 
                base("RADIANS", 8, 1, 1)
        {
        }
        
        /// <summary>
        /// Scales degrees by pi/180, so 180 gives Math.PI and 90 gives about 1.5708.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            double value = ScalarFunctionBase.Converter.ConvertToDouble(args[0], 0);
            return value * (Math.PI / 180);
        }
    }
    
    /// <summary>
    /// Returns a double in [0, 1) from a newly created System.Random on every call, so successive
    /// calls do not continue one sequence.
    /// </summary>
    internal class RandFunction : ScalarFunctionBase
    {
        
        public RandFunction() : 
                base("RAND", 8, 0, 1)
        {
        }
        
        /// <summary>
        /// With no argument the seed is the current millisecond count. With an argument the seed is
        /// that integer, so equal seeds give equal results within one runtime.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (args.Length == 0)
            {
                return this.NextRandom();
            }
            int seed = ScalarFunctionBase.Converter.ConvertToInt32(args[0], 0);
            return this.NextRandom(seed);
        }
        
        /// <summary>
        /// Reports the function as not aggregate.
        /// </summary>
        public override bool IsAggregate()
        {
            return false;
        }
        
        private double NextRandom()
        {
            return this.NextRandom(ArrayCopier.CurrentMillis());
        }
        
        private double NextRandom(long seed)
        {
            // In the default unchecked context the cast keeps only the low 32 bits of the long
            // seed. Two millisecond counts that share those bits give the same value.
            Random random = new Random((int)seed);
            return random.NextDouble();
        }
    }
    
    /// <summary>
    /// Regex-based replace that takes up to six arguments: source, pattern, replacement, start
    /// position, occurrence and match options.
    /// </summary>
    internal class RegexpReplaceFunction : ScalarFunctionBase
    {
        
        public RegexpReplaceFunction() : 
                base("REGEXP_REPLACE", 16, 2, 6)
        {
        }
        
        /// <summary>
        /// The prefix before the start position is copied unchanged. Matches are then found in the
        /// rest, and either every match or only the chosen one is replaced, with the text between
        /// matches kept as it is.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            // The source goes through StringUtil2.Normalize before matching, so the text that is
            // searched and returned is the normalized form.
            string source = StringUtil2.Normalize(ScalarFunctionBase.Converter.ConvertToString(args[0], null));
            string pattern = ScalarFunctionBase.Converter.ConvertToString(args[1], null);
            // An empty or null source or pattern returns null before any optional argument is
            // read.
            if (StringUtil2.IsNullOrEmpty(source) || StringUtil2.IsNullOrEmpty(pattern))
            {
                return null;
            }
            // Defaults are an empty replacement (matches are deleted), position 1 (search from the
            // start), occurrence 0 (replace every match) and no regex options.
            string replacement = "";
            int position = 1;
            int occurrence = 0;
            RegexOptions options = RegexOptions.None;
            int count = args.Length;
            if (count > 2 && !this.IsNullOrDefault(args[2]))
            {
                // The replacement is rewritten into .NET substitution syntax before it is used,
                // because match.Result expands '$' sequences.
                replacement = this.ConvertReplacement(ScalarFunctionBase.Converter.ConvertToString(args[2], ""));
            }
            if (count > 3 && !this.IsNullOrDefault(args[3]))
            {
                position = ScalarFunctionBase.Converter.ConvertToInt32(args[3], 1);
            }
            if (count > 4 && !this.IsNullOrDefault(args[4]))
            {
                occurrence = ScalarFunctionBase.Converter.ConvertToInt32(args[4], 0);
            }
            if (count > 5 && !this.IsNullOrDefault(args[5]))
            {
                options = this.ParseMatchOptions(ScalarFunctionBase.Converter.ConvertToString(args[5], "c"));
            }
            TextBuilder result = new TextBuilder();
            // Valid positions run from 1 to the source length plus one. For a 5-character source,
            // 6 is accepted and leaves nothing to search, while 0 or 7 throws.
            if (position < 1 || position - 1 > source.Length)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Position is out of range for the expression.", new object[0]), new object[0]);
            }
            // After the cut, match indexes are relative to the shortened source, which is why
            // 'last' starts at 0 below.
            if (position > 1)
            {
                result.AppendSubstring(source, 0, position - 1);
                source = StringHelper.SubstringFrom(source, position - 1);
            }
            // The pattern is compiled on every call, and an invalid pattern throws from the Regex
            // constructor.
            Regex regex = new Regex(pattern, options);
            MatchCollection matches = regex.Matches(source);
            int matchNumber = 0;
            int last = 0;
            // matchNumber counts every match, including ones that are not replaced. For "aXbXc"
            // with pattern "X", replacement "-" and occurrence 2, the first match copies "a" and
            // "X", the second copies "b" and "-" and breaks, and the tail "c" gives "aXb-c".
            foreach (Match match in matches)
            {
                matchNumber++;
                result.Append(source.Substring(last, match.Index - last));
                // Occurrence 0 replaces every match. An occurrence above the match count, or a
                // negative one, replaces nothing and returns the text unchanged.
                if (occurrence == 0 || matchNumber == occurrence)
                {
                    // Result expands substitutions such as "$1" against this match's groups.
                    result.Append(match.Result(replacement));
                    last = match.Index + match.Length;
                    if (occurrence > 0)
                    {
                        break;
                    }
                }
                else
                {
                    result.Append(match.Value);
                    last = match.Index + match.Length;
                }
            }
            // Appends whatever follows the last copied match, or the whole searched text when
            // there were no matches.
            result.Append(source.Substring(last));
            return result.ToString();
        }
        
        /// <summary>
        /// Turns backslash-style replacement text into .NET substitution syntax. Backslash-digit
        /// becomes a "$" group reference, "\n", "\r" and "\t" become control characters, and a
        /// literal '$' is doubled so match.Result treats it as text. For example, x\1$ becomes
        /// "x$1$$".
        /// </summary>
        private string ConvertReplacement(string text)
        {
            if (StringUtil2.IsNullOrEmpty(text))
            {
                return text;
            }
            TextBuilder builder = new TextBuilder();
            int length = text.Length;
            for (int i = 0; i < length; i++)
            {
                char c = text[i];
                // Raw characters U+0001 to U+0009 become "$1" to "$9", because '0' plus the code
                // point yields the digit character. A raw tab is U+0009, so it becomes "$9".
                if (c >= '\x0001' && c <= '\t')
                {
                    builder.Append('$').Append((char)('0' + c));
                }
                else if (c == '\\' && i + 1 < length)
                {
                    char next = text[i + 1];
                    // Advances past the escaped character so it is not processed again on the next
                    // pass.
                    i++;
                    if (next >= '0' && next <= '9')
                    {
                        builder.Append('$').Append(next);
                    }
                    else if (next == '\\')
                    {
                        // A doubled backslash collapses to one literal backslash.
                        builder.Append("\\");
                    }
                    else if (next == 'n')
                    {
                        builder.Append('\n');
                    }
                    else if (next == 'r')
                    {
                        builder.Append('\r');
                    }
                    else if (next == 't')
                    {
                        builder.Append('\t');
                    }
                    else
                    {
                        // An unknown escape keeps both the backslash and the character, so "\q"
                        // stays "\q".
                        builder.Append("\\").Append(next);
                    }
                }
                else if (c == '$')
                {
                    builder.Append("$$");
                }
                else
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }
        
        /// <summary>
        /// Maps each option letter to RegexOptions. 'c' adds nothing, so it cannot clear an 'i'
        /// given earlier in the same string. 'n' maps to Singleline, which lets '.' match newlines.
        /// Any other letter throws and names the offending character.
        /// </summary>
        private RegexOptions ParseMatchOptions(string text)
        {
            RegexOptions options = RegexOptions.None;
            if (text == null)
            {
                return options;
            }
            foreach (char c in text)
            {
                switch (c)
                {
                    case 'c':
                        break;
                    case 'i':
                        options |= RegexOptions.IgnoreCase;
                        break;
                    case 'm':
                        options |= RegexOptions.Multiline;
                        break;
                    case 'n':
                        options |= RegexOptions.Singleline;
                        break;
                    case 'x':
                        options |= RegexOptions.IgnorePatternWhitespace;
                        break;
                    default:
                        string category = "Function";
                        string message = "Invalid match type character: \'{0}\'. Valid characters are \'c\', \'i\', \'m\', \'n\', \'x\'.";
                        object[] formatArgs = new object[1];
                        formatArgs[0] = c.ToString();
                        throw ErrorFactory2.CreateException(category, ErrorFactory2.FormatMessage(message, formatArgs), new object[0]);
                }
            }
            return options;
        }
    }
    
    /// <summary>
    /// Replaces every occurrence of the search string. Null in any of the three arguments, or an
    /// empty source text, returns null.
    /// </summary>
    internal class ReplaceFunction : ScalarFunctionBase
    {
        
        public ReplaceFunction() : 
                base("REPLACE", 16, 3, 3)
        {
        }
        
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]) || this.IsNullOrDefault(args[1]) || this.IsNullOrDefault(args[2]))
            {
                return null;
            }
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            if (StringUtil2.IsNullOrEmpty(text))
            {
                return null;
            }
            string search = ScalarFunctionBase.Converter.ConvertToString(args[1], null);
            // An empty search string returns the replacement text itself instead of the source, so
            // REPLACE("abc", "", "x") gives "x".
            if (StringUtil2.IsNullOrEmpty(search))
            {
                return ScalarFunctionBase.Converter.ConvertToString(args[2], null);
            }
            return StringUtil2.ReplaceAll(text, search, ScalarFunctionBase.Converter.ConvertToString(args[2], null));
        }
    }
    
    /// <summary>
    /// Repeats a string a given number of times, with the count limited by the context setting
    /// "defaultcolumnsize".
    /// </summary>
    internal class ReplicateFunction : ScalarFunctionBase
    {
        
        public ReplicateFunction() : 
                base("REPLICATE", 16, 2, 2)
        {
        }
        
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            // A null or default string returns an empty string rather than null, unlike most
            // functions here.
            if (this.IsNullOrDefault(args[0]))
            {
                return "";
            }
            int count = ScalarFunctionBase.Converter.ConvertToInt32(args[1], 0);
            // The setting must hold a boxed int for this unboxing cast to succeed.
            int maxSize = (int)context.GetSetting("defaultcolumnsize");
            // The limit is compared with the repeat count, not with the length of the result. With
            // a limit of 100, "abc" repeated 100 times passes and yields 300 characters.
            if (count > maxSize)
            {
                string category = "Function";
                string message = "The count ({0}) is greater than the max column size ({1}).";
                object[] formatArgs = new object[2];
                formatArgs[0] = count.ToString();
                formatArgs[1] = maxSize.ToString();
                throw ErrorFactory2.CreateException(category, ErrorFactory2.FormatMessage(message, formatArgs), new object[0]);
            }
            // This check runs after the limit check, so zero or a negative count returns null only
            // when it did not already throw.
            if (count < 1)
            {
                return null;
            }
            TextBuilder builder = new TextBuilder();
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            while (count > 0)
            {
                builder.Append(text);
                count--;
            }
            return builder.ToString();
        }
    }
    
    internal class ReverseFunction : ScalarFunctionBase
    {
        
        public ReverseFunction() : 
                base("REVERSE", 16, 1, 1)
        {
        }
        
        /// <summary>
        /// Copies the converted string into a TextBuilder and returns its reversed text, or null
        /// for null input.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            TextBuilder builder = new TextBuilder(ScalarFunctionBase.Converter.ConvertToString(args[0], null));
            return builder.Reverse().ToString();
        }
    }
    
    internal class RightFunction : ScalarFunctionBase
    {
        
        public RightFunction() : 
                base("RIGHT", 16, 2, 2)
        {
        }
        
        /// <summary>
        /// Returns the last count characters. A count larger than the string returns the whole
        /// string: "abc" with 5 gives a start of max(0, -2) = 0 and so "abc". A count of 0 gives an
        /// empty string.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]) || this.IsNullOrDefault(args[1]))
            {
                return null;
            }
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            int count = ScalarFunctionBase.Converter.ConvertToInt32(args[1], 0);
            // A negative count throws instead of returning null.
            if (count < 0)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("You must provide a positive number for the characters to count.", new object[0]), new object[0]);
            }
            // For "abcdef" with count 2 the range is 4 to 6, which gives "ef".
            return StringHelper.SubstringRange(text, Math.Max(0, text.Length - count), text.Length);
        }
    }
    
    /// <summary>
    /// Rounds half away from zero or truncates a number to a given count of decimal places.
    /// Negative counts act on digits left of the point.
    /// </summary>
    internal class RoundFunction : ScalarFunctionBase
    {
        
        public RoundFunction() : 
                base("ROUND", 8, 1, 3)
        {
        }
        
        /// <summary>
        /// Arguments are the value, the digit count (0 when absent) and a flag where any nonzero
        /// value selects truncation.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            // The scale is the number of characters after the first '.' in the text form. The
            // value is first rounded to its own scale, unless the text uses exponent notation, then
            // to the requested digits. For "2.345" the scale is 3.
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            int dotIndex = text.IndexOf('.');
            int scale = 0;
            if (dotIndex > -1)
            {
                scale = StringHelper.SubstringFrom(text, dotIndex + 1).Length;
            }
            // The numeric value is converted separately from the text used to measure the scale.
            double value = ScalarFunctionBase.Converter.ConvertToDouble(args[0], 0);
            int digits = 0;
            if (args.Length > 1)
            {
                digits = ScalarFunctionBase.Converter.ConvertToInt32(args[1], 0);
            }
            bool truncate = false;
            if (args.Length > 2)
            {
                int function = ScalarFunctionBase.Converter.ConvertToInt32(args[2], 0);
                if (function != 0)
                {
                    truncate = true;
                }
            }
            // The requested digits are then applied to this pre-rounded value. ROUND(2.5) gives 3
            // and ROUND(-2.5) gives -3. ROUND(2.789, 1, 1) truncates to 2.7.
            double result = text.IndexOfAny(new char[] { 'E', 'e' }) > -1 ? value : this.RoundToDigits(scale, value);
            if (truncate)
            {
                result = this.TruncateToDigits(digits, result);
            }
            else
            {
                result = this.RoundToDigits(digits, result);
            }
            return result;
        }
        
        /// <summary>
        /// Zero digits rounds to a whole number. Positive digits scale up by 10^digits, round and
        /// scale back. Negative digits scale down, so ROUND(1234, -2) gives 12.34, then 12, then
        /// 1200.
        /// </summary>
        private double RoundToDigits(int digits, double value)
        {
            if (digits == 0)
            {
                return this.RoundHalfAwayFromZero(value);
            }
            double factor = Math.Pow(10, digits);
            if (digits > 0)
            {
                return this.RoundHalfAwayFromZero(value * factor) / factor;
            }
            double scaled = value * factor;
            // A non-negative scaled value in [0.5, 1) throws instead of rounding up. ROUND(60, -2)
            // scales to 0.6 and throws, while ROUND(40, -2) scales to 0.4 and returns 0. A
            // negative value such as -60 scales to -0.6 and returns -100.
            if (scaled < 1 && scaled >= 0.5)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Precision parameter is not valid.", new object[0]), new object[0]);
            }
            return this.RoundHalfAwayFromZero(scaled) / factor;
        }
        
        /// <summary>
        /// Works on the absolute value and reapplies the sign, so halves move away from zero: 2.5
        /// gives 3 and -2.5 gives -3, whereas Math.Round's default would give 2 and -2.
        /// </summary>
        private double RoundHalfAwayFromZero(double value)
        {
            int sign = value < 0 ? -1 : 1;
            value = Math.Abs(value);
            return sign * Math.Floor(value + 0.5);
        }
        
        /// <summary>
        /// Truncates toward zero by flooring the absolute value. 2.789 with 1 digit gives
        /// floor(27.89) / 10 = 2.7, -2.789 gives -2.7, and 157 with -1 gives floor(15.7) * 10 =
        /// 150.
        /// </summary>
        private double TruncateToDigits(int digits, double value)
        {
            int sign = value < 0 ? -1 : 1;
            value = Math.Abs(value);
            double factor;
            if (digits == 0)
            {
                return sign * Math.Floor(value);
            }
            if (digits > 0)
            {
                factor = Math.Pow(10, digits);
                return sign * Math.Floor(value * factor) / factor;
            }
            factor = Math.Pow(10, Math.Abs(digits));
            return sign * Math.Floor(value / factor) * factor;
        }
    }
    
    internal class RightTrimFunction : ScalarFunctionBase
    {
        
        public RightTrimFunction() : 
                base("RTRIM", 16, 1, 1)
        {
        }
        
        /// <summary>
        /// No null check comes before the call, so null handling is left to the converter and
        /// StringUtil2.TrimEnd.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            return StringUtil2.TrimEnd(ScalarFunctionBase.Converter.ConvertToString(args[0], null));
        }
    }
    
    internal class SecondFunction : ScalarFunctionBase
    {
        
        public SecondFunction() : 
                base("SECOND", 11, 1, 1)
        {
        }
        
        /// <summary>
        /// Returns the seconds part of the argument converted to a DateValue, or null for a null or
        /// default argument.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            DateValue date = ScalarFunctionBase.Converter.ConvertToDate(args[0], new DateValue());
            return date.GetSecond();
        }
    }
    
    internal class SignFunction : ScalarFunctionBase
    {
        
        public SignFunction() : 
                base("SIGN", 11, 1, 1)
        {
        }
        
        /// <summary>
        /// Returns the int -1, 0 or 1 rather than a double. NaN fails both comparisons and falls
        /// through to 1.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            double value = ScalarFunctionBase.Converter.ConvertToDouble(args[0], 1);
            if (value == 0)
            {
                return 0;
            }
            if (value < 0)
            {
                return -1;
            }
            return 1;
        }
    }
    
    internal class SinFunction : ScalarFunctionBase
    {
        
        public SinFunction() : 
                base("SIN", 8, 1, 1)
        {
        }
        
        /// <summary>
        /// Math.Sin takes the angle in radians, so degree values must go through RADIANS first.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            double value = ScalarFunctionBase.Converter.ConvertToDouble(args[0], 0);
            return Math.Sin(value);
        }
    }
    
    internal class SmallDateTimeFromPartsFunction : ScalarFunctionBase
    {
        
        public SmallDateTimeFromPartsFunction() : 
                base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
        {
        }
        
        /// <summary>
        /// Builds a DateValue from year, month, day, hour and minute, with seconds fixed at 0.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            int year;
            int month;
            int day;
            int hour;
            int minute;
            // Each conversion is wrapped on its own so that a conversion failure produces a
            // message naming the part that failed.
            try
            {
                year = ScalarFunctionBase.Converter.ConvertToInt32(args[0], 0);
            }
            catch (Exception)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                month = ScalarFunctionBase.Converter.ConvertToInt32(args[1], 0);
            }
            catch (Exception)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                day = ScalarFunctionBase.Converter.ConvertToInt32(args[2], 0);
            }
            catch (Exception)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                hour = ScalarFunctionBase.Converter.ConvertToInt32(args[3], 0);
            }
            catch (Exception)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                minute = ScalarFunctionBase.Converter.ConvertToInt32(args[4], 0);
            }
            catch (Exception)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
            }
            // The range checks run only after all five values have converted. Day is checked only
            // against 1 to 31, not against the length of the month.
            if (year < 0)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
            }
            if (month < 1 || month > 12)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
            }
            if (day < 1 || day > 31)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
            }
            if (hour < 0 || hour > 23)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
            }
            if (minute < 0 || minute > 59)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
            }
            return new DateValue(year, month, day, hour, minute, 0);
        }
    }
    
    internal class SoundexFunction : ScalarFunctionBase
    {
        
        public SoundexFunction() : 
                base("SOUNDEX", 16, 1, 1)
        {
        }
        
        /// <summary>
        /// Encodes a name as a letter followed by three digits, padding with zeros, so names that
        /// sound alike compare equal.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            // Null or an empty string gives "0000". Other non-string values go through the
            // converter.
            if (args[0] == null)
            {
                return "0000";
            }
            if (args[0] is string && ((string)args[0]).Length == 0)
            {
                return "0000";
            }
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            // ToUpper uses the current culture, and the first character is kept as it is even if
            // it is not a letter.
            text = text.ToUpper();
            string code = text[0].ToString();
            string prev = "";
            // The loop stops as soon as the code reaches four characters, so later letters are
            // never looked at.
            for (int i = 0; i < text.Length && code.Length < 4; i++)
            {
                // Characters outside these groups, such as vowels, H, W and Y, add nothing.
                // Adjacent equal codes are merged (H and W do not separate them), and the first
                // letter's own code is dropped. For example, "Robert" gives R, 1, 6, 3, which is
                // "R163".
                int len = code.Length;
                switch (text[i])
                {
                    case 'B':
                    case 'F':
                    case 'P':
                    case 'V':
                        code = code + '1';
                        break;
                    case 'C':
                    case 'G':
                    case 'J':
                    case 'K':
                    case 'Q':
                    case 'S':
                    case 'X':
                    case 'Z':
                        code = code + '2';
                        break;
                    case 'D':
                    case 'T':
                        code = code + '3';
                        break;
                    case 'L':
                        code = code + '4';
                        break;
                    case 'M':
                    case 'N':
                        code = code + '5';
                        break;
                    case 'R':
                        code = code + '6';
                        break;
                }
                // digit holds the single character appended on this pass, or is empty when the
                // letter has no code.
                string digit = code.Substring(len);
                // The first letter's code is dropped because the letter itself is already in the
                // code. A code equal to the previous letter's is dropped as a duplicate.
                if (digit.Length > 0 && (i == 0 || digit == prev))
                {
                    code = code.Substring(0, len);
                }
                // Vowels and Y set prev to empty, so equal codes separated by them are both kept.
                // "Tymczak" traces to T, M=5, C=2, Z dropped, A resets, K=2, which gives "T522".
                if (text[i] != 'H' && text[i] != 'W')
                {
                    prev = digit;
                }
            }
            // Short results are padded, so "Lee" gives "L000".
            while (code.Length < 4)
            {
                code = code + '0';
            }
            return code;
        }
    }
    
    internal class SpaceFunction : ScalarFunctionBase
    {
        
        public SpaceFunction() : 
                base("SPACE", 16, 1, 1)
        {
        }
        
        /// <summary>
        /// Returns count spaces, where zero or a negative count gives an empty string. The string
        /// is built by repeated concatenation.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            int count = ScalarFunctionBase.Converter.ConvertToInt32(args[0], 0);
            string spaces = "";
            while (count > 0)
            {
                spaces = spaces + ' ';
                count--;
            }
            return spaces;
        }
    }
    
    internal class SplitFunction : ScalarFunctionBase
    {
        
        public SplitFunction() : 
                base("SPLIT", 16, 3, 3)
        {
        }
        
        /// <summary>
        /// Splits the text and returns one part by a 1-based index. Negative indexes count from the
        /// end.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]) || this.IsNullOrDefault(args[1]) || this.IsNullOrDefault(args[2]))
            {
                return null;
            }
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            string separator = ScalarFunctionBase.Converter.ConvertToString(args[1], null);
            // Only the first character of the separator is used, so ",;" splits on ',' alone.
            if (StringUtil2.IsNullOrEmpty(separator))
            {
                return null;
            }
            int index = ScalarFunctionBase.Converter.ConvertToInt32(args[2], 1);
            string[] parts = StringUtil2.Split(text, separator[0]);
            // Positive indexes are 1-based and negative ones count back from the end. With three
            // parts, 2 gives the second, -1 gives the third, and 0 or -4 fall outside and give
            // null.
            if (index >= 0)
            {
                index--;
            }
            else
            {
                index += parts.Length;
            }
            if (index < 0 || index >= parts.Length)
            {
                return null;
            }
            return parts[index];
        }
    }
    
    internal class SqrtFunction : ScalarFunctionBase
    {
        
        public SqrtFunction() : 
                base("SQRT", 8, 1, 1)
        {
        }
        
        /// <summary>
        /// Math.Sqrt returns NaN for a negative input, and its result passes through FiniteOrNull
        /// as TAN's does.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            double value = ScalarFunctionBase.Converter.ConvertToDouble(args[0], 0);
            return this.FiniteOrNull(Math.Sqrt(value));
        }
    }
    
    internal class SquareFunction : ScalarFunctionBase
    {
        
        public SquareFunction() : 
                base("SQUARE", 8, 1, 1)
        {
        }
        
        /// <summary>
        /// Unlike SQRT and TAN, the product is returned without passing through FiniteOrNull, so a
        /// large enough input gives positive infinity.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            double value = ScalarFunctionBase.Converter.ConvertToDouble(args[0], 0);
            return value * value;
        }
    }
    
    internal class StartsWithFunction : ScalarFunctionBase
    {
        
        public StartsWithFunction() : 
                base("STARTSWITH", 11, 2, 2)
        {
        }
        
        /// <summary>
        /// Returns the int 1 or 0 rather than a boolean, and a null or default argument gives 0.
        /// The comparison follows the current culture, with case sensitivity taken from the
        /// context.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]) || this.IsNullOrDefault(args[1]))
            {
                return 0;
            }
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], "");
            string prefix = ScalarFunctionBase.Converter.ConvertToString(args[1], "");
            if (context.IsCaseSensitive())
            {
                return text.StartsWith(prefix, StringComparison.CurrentCulture) ? 1 : 0;
            }
            return text.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase) ? 1 : 0;
        }
    }
    
    internal class StrFunction : ScalarFunctionBase
    {
        
        public StrFunction() : 
                base("STR", 16, 1, 3)
        {
        }
        
        /// <summary>
        /// Formats a number as text within a given total length (10 by default) with an optional
        /// count of decimals. An integer part that cannot fit returns asterisks, one per available
        /// position.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            double value = 0;
            this.ValidateArguments(args);
            try
            {
                value = ScalarFunctionBase.Converter.ConvertToDouble(args[0], 0);
            }
            catch (Exception)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("You must provide a number to convert.", new object[0]), new object[0]);
            }
            // length counts every output character, including the sign and the decimal point.
            int length = 10;
            if (args.Length > 1)
            {
                length = ScalarFunctionBase.Converter.ConvertToInt32(args[1], 0);
                if (length < 0)
                {
                    throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("You must specify a positive number for the length.", new object[0]), new object[0]);
                }
            }
            if (length == 0)
            {
                return null;
            }
            // -1 marks "no decimals requested". Decimals above 16 are capped at 16.
            int decimals = -1;
            if (args.Length > 2)
            {
                decimals = ScalarFunctionBase.Converter.ConvertToInt32(args[2], 0);
                if (decimals < 0)
                {
                    throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("You must provide a positive number for the decimal parameter.", new object[0]), new object[0]);
                }
                if (decimals > 16)
                {
                    decimals = 16;
                }
            }
            string sign = "";
            if (value < 0)
            {
                sign = "-";
                value = Math.Abs(value);
                // A minus sign uses one position of the length.
                length--;
            }
            // A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
            // the length leaves less room) carries into the integer part. Only the fraction is
            // rounded: Math.Round on the whole number misrounds values such as 123.45 at one place.
            int shown = Math.Min(decimals, length - this.ToText(this.ToLong(Math.Floor(value))).Length - 1);
            // Math.Round accepts at most 15 decimal places, hence the Math.Min. STR(9.996, 10, 2)
            // rounds 0.996 to 1.0, so the value becomes 10 and later prints as "10.00".
            if (shown > 0 && this.RoundTo(Math.Min(shown, 15), value % 1) >= 1.0)
            {
                value = Math.Floor(value) + 1.0;
            }
            long integerPart = this.ToLong(Math.Floor(value));
            string text = "";
            // Too wide an integer part returns only asterisks, and the sign is dropped: STR(-1234,
            // 4) leaves 3 positions after the sign and returns "***".
            if (this.ToText(integerPart).Length > length)
            {
                while (length-- > 0)
                {
                    text += "*";
                }
                return text;
            }
            text = this.ToText(integerPart);
            length -= text.Length;
            // Without decimals only the floored integer part is returned, unpadded, so STR(2.7)
            // gives "2".
            if (decimals <= 0)
            {
                return sign + text;
            }
            // With one position or none left there is no room for both the point and a digit, so
            // the integer part is returned alone.
            if (length <= 1)
            {
                return sign + text;
            }
            length--;
            text += ".";
            double fraction = value % 1;
            int digits = Math.Min(length, decimals);
            fraction = this.RoundTo(digits, fraction);
            // Adding 1 before scaling keeps leading zeros, which Substring(1) then strips. A
            // fraction of 0.05 at 2 digits gives 105, which becomes "05". STR(3.14159, 6, 2) gives
            // "3.14".
            return sign + text + this.ToText(this.ToLong(Math.Round((fraction + 1) * Math.Pow(10, digits)))).Substring(1, digits);
        }
        
        /// <summary>
        /// The cast truncates toward zero, and callers floor the value first.
        /// </summary>
        private long ToLong(double value)
        {
            return (long)value;
        }
        
        private string ToText(long value)
        {
            return value.ToString();
        }
        
        /// <summary>
        /// Math.Round with no MidpointRounding argument rounds midpoints to even.
        /// </summary>
        private double RoundTo(int decimals, double value)
        {
            return Math.Round(value, decimals);
        }
    }
    
    internal class StringCompareFunction : ScalarFunctionBase
    {
        
        public StringCompareFunction() : 
                base("STRING_COMPARE", 11, 2, 3)
        {
        }
        
        /// <summary>
        /// Compares two strings as text, with an optional third argument that selects a
        /// case-insensitive compare.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            bool ignoreCase = false;
            if (args.Length > 2)
            {
                // The third argument is converted to string before parsing as a boolean.
                ignoreCase = StringUtil2.ParseBoolean(ScalarFunctionBase.Converter.ConvertToString(args[2], null), false);
            }
            bool firstNull = this.IsNullOrDefault(args[0]);
            bool secondNull = this.IsNullOrDefault(args[1]);
            // Null or default values sort after non-null ones: a null first argument gives 1, a
            // null second gives -1, and two nulls are equal.
            if (firstNull && !secondNull)
            {
                return 1;
            }
            if (!firstNull && secondNull)
            {
                return -1;
            }
            if (firstNull && secondNull)
            {
                return 0;
            }
            return StringUtil2.Compare(ScalarFunctionBase.Converter.ConvertToString(args[0], ""), 
                    ScalarFunctionBase.Converter.ConvertToString(args[1], ""), ignoreCase);
        }
    }
    
    internal class StrToDateFunction : ScalarFunctionBase
    {
        
        public StrToDateFunction() : 
                base("STRTODATE", 6, 2, 2)
        {
        }
        
        /// <summary>
        /// Parses text with the given format. Any parse exception is swallowed and returns null
        /// instead of an error.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], "");
            string format = ScalarFunctionBase.Converter.ConvertToString(args[1], "");
            try
            {
                return DateValue.Parse(text, format);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    
    internal class StuffFunction : ScalarFunctionBase
    {
        
        public StuffFunction() : 
                base("STUFF", 16, 4, 4)
        {
        }
        
        /// <summary>
        /// Deletes length characters at a 1-based start and inserts the fourth argument there.
        /// STUFF("abcdef", 2, 3, "XY") keeps "a", inserts "XY" and resumes at index 4, which gives
        /// "aXYef".
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            string insert = ScalarFunctionBase.Converter.ConvertToString(args[3], null);
            int start;
            int length;
            try
            {
                start = ScalarFunctionBase.Converter.ConvertToInt32(args[1], 0) - 1;
            }
            catch (Exception)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("You must specify an integer for the start position.", new object[0]), new object[0]);
            }
            try
            {
                length = ScalarFunctionBase.Converter.ConvertToInt32(args[2], 0);
            }
            catch (Exception)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("You must specify an integer for the length.", new object[0]), new object[0]);
            }
            // A start outside the string or a negative length returns null instead of throwing. A
            // length running past the end is clamped by the Math.Min below.
            if (start < 0 || start >= text.Length || length < 0)
            {
                return null;
            }
            return StringHelper.SubstringRange(text, 0, start) + insert 
                        + StringHelper.SubstringFrom(text, Math.Min(text.Length, start + length));
        }
    }
    
    internal class SubstringFunction : ScalarFunctionBase
    {
        
        public SubstringFunction() : 
                base("SUBSTRING", 16, 2, 3)
        {
        }
        
        /// <summary>
        /// Takes a 1-based start and an optional length, where the default is everything to the
        /// end. SUBSTRING("abcdef", 3) gives "cdef".
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            string text = ScalarFunctionBase.Converter.ConvertToString(args[0], null);
            int start = ScalarFunctionBase.Converter.ConvertToInt32(args[1], 0) - 1;
            // A start below 1 is clamped to the first character without shortening the length, so
            // SUBSTRING("abc", 0, 2) gives "ab".
            if (start < 0)
            {
                start = 0;
            }
            // The start is checked before the length, so a start past the end returns "" even when
            // the length is negative.
            if (start >= text.Length)
            {
                return "";
            }
            int length = text.Length - start;
            if (args.Length > 2)
            {
                length = ScalarFunctionBase.Converter.ConvertToInt32(args[2], 0);
            }
            if (length < 0)
            {
                throw ErrorFactory2.CreateException("Function", ErrorFactory2.FormatMessage("You must specify a positive number for the length.", new object[0]), new object[0]);
            }
            return StringHelper.SubstringRange(text, start, Math.Min(text.Length, start + length));
        }
    }
    
    internal class SysDateTimeFunction : ScalarFunctionBase
    {
        
        public SysDateTimeFunction() : 
                base("SYSDATETIME", 6, 0, 0)
        {
        }
        
        /// <summary>
        /// Hands the same context and arguments to a new DateTimeNowFunction and returns its
        /// result.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            DateTimeNowFunction now = new DateTimeNowFunction();
            return now.Invoke(context, args);
        }
    }
    
    internal class SysUtcDateTimeFunction : ScalarFunctionBase
    {
        
        public SysUtcDateTimeFunction() : 
                base("SYSUTCDATETIME", 6, 0, 0)
        {
        }
        
        /// <summary>
        /// Takes DateValue.Now() and converts it to universal time.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            return DateValue.Now().ToUniversalTime();
        }
    }
    
    internal class TanFunction : ScalarFunctionBase
    {
        
        public TanFunction() : 
                base("TAN", 8, 1, 1)
        {
        }
        
        /// <summary>
        /// Math.Tan takes radians, and the result passes through FiniteOrNull.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]))
            {
                return null;
            }
            double value = ScalarFunctionBase.Converter.ConvertToDouble(args[0], 0);
            return this.FiniteOrNull(Math.Tan(value));
        }
    }
    
    internal class TextDecodeFunction : ScalarFunctionBase
    {
        
        public TextDecodeFunction() : 
                base("TEXT_DECODE", 16, 2, 2)
        {
        }
        
        /// <summary>
        /// Decodes a byte array into a string with the character set named by the second argument.
        /// A null or default argument gives the int 0, not null.
        /// </summary>
        public override object Invoke(ProviderContext context, object[] args)
        {
            this.ValidateArguments(args);
            if (this.IsNullOrDefault(args[0]) || this.IsNullOrDefault(args[1]))
            {
                return 0;
            }
            // Type errors are reported through ExceptionConverter.WrapRecord with an error record,
            // not through ErrorFactory2 like the other functions.
            if (!(args[0] is byte[]))
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithCode(327684).WithMessage("TEXT_DECODE requires a binary array as the first input.").Complete());
            }
            if (!(args[1] is string))
            {
                throw ExceptionConverter.WrapRecord(new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithCode(327684).WithMessage("TEXT_DECODE requires a Charset name as the second input.").Complete());
            }
            // Encoding.GetEncoding throws an ArgumentException when the name is not a known
            // encoding.
            Encoding encoding = Encoding.GetEncoding((string)args[1]);
            return encoding.GetString((byte[])args[0]);
        }
    }
}
