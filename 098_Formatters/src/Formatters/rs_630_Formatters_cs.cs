/*
 * Implements a set of string formatters: each one takes an attribute value and positional string
 * parameters and returns a transformed string. They cover arithmetic, comparison, path joining,
 * random text, hashing, SQL escaping and markup stripping. Classes with code pair Describe, which
 * returns fixed markup listing their inputs and output, with Evaluate, which does the work. Most
 * override Evaluate from FormatterBase or ValueFormatterBase, while PrintFormatter receives the
 * whole array of values. Missing required parameters and wrapped failures surface as
 * ConfigException, and optional parameters fall back to fixed defaults. The random formatters
 * share static generators across instances, and SqlEscapeFormatter sets an instance field in
 * Evaluate that its EscapeChar helper then reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Formatters
{
    internal class MonthFormatter : FormatterBase, IFormatter
    {
        /// <summary>
        /// Returns fixed markup, and the title text includes whatever HttpUtil.pL(this) yields for
        /// this instance.
        /// </summary>
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'>" + "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" + "<output desc='The number representation of the month of the year.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            try
            {
                // Stays null when no parameter is given, so HttpUtil.j then receives null as the
                // format. Only parameters[0] is read and any further parameters are ignored.
                string inputFormat = null;
                if (parameters != null && parameters.Length > 0)
                {
                    inputFormat = parameters[0];
                }

                ValueNormalizer date = HttpUtil.j(value, ValueNormalizer.m(), inputFormat);
                return HttpUtil.Tj(date.F());
            }
            catch (Exception ex)
            {
                // Any exception from the HttpUtil or ValueNormalizer calls is rethrown as a
                // ConfigException built from HttpUtil.pL(this) and HttpUtil.pI(ex). Callers
                // therefore see a single exception type.
                throw new ConfigException(HttpUtil.pL(this), HttpUtil.pI(ex));
            }
        }
    }

    internal class MultiplyFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'>" + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" + "<input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/>" + "<output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            double number = HttpUtil.m(value, 0D);
            // The factor is 2 unless a first parameter is given. The same 2 is passed to
            // HttpUtil.m as the second argument for parameters[0], while the attribute value gets
            // 0 there.
            double factor = 2D;
            if (parameters != null && parameters.Length > 0)
            {
                factor = HttpUtil.m(parameters[0], 2D);
            }

            // The product is taken in double arithmetic before HttpUtil.Ta produces the returned
            // string.
            return HttpUtil.Ta(number * factor);
        }
    }

    internal class NotEqualsFormatter : FormatterBase, IFormatter
    {
        /// <summary>
        /// The title hard-codes notequals, unlike the formatters that insert HttpUtil.pL(this).
        /// </summary>
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | notequals(value[, notequals][, equals])]' desc='Compares the attribute value with the first parameter value. Returns true (or notequals) if they are not equal and false (or equals) if they are.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='value' desc='The string to compare with the attribute value.' required='true' />" + "<input name='notequals'    desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'true' />" + "<input name='equals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'false' />" + "<output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            // At least one parameter is needed because parameters[0] is the comparison target.
            // Missing result strings fall back to "true" and "false".
            if (parameters.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
            }

            string notEqualsResult = (parameters != null && parameters.Length > 1) ? parameters[1] : "true";
            string equalsResult = (parameters != null && parameters.Length > 2) ? parameters[2] : "false";
            // String.Equals is ordinal and case-sensitive, so "A" and "a" count as not equal.
            // Example: value "x" with parameters ("y", "diff", "same") returns "diff", since
            // position 1 holds the not-equal result and position 2 the equal result.
            return (value.Equals(parameters[0]) ? equalsResult : notEqualsResult);
        }
    }

    internal class NoWhitespaceFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<output desc='The string without the space.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            // The pattern \s+ matches any run of whitespace, including tabs and line breaks, so "a
            // b\tc\n" becomes "abc".
            string result = System.Text.RegularExpressions.Regex.Replace(value, "\\s+", "", (System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline));
            return result;
        }
    }

    internal class OrFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'>" + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" + "<input name='value' desc='The boolean value to compare by.' required='true' />" + "<output desc='The binary OR of the two inputs.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            // Only parameters[0] serves as the second operand; any extra parameters are ignored.
            if (parameters.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must provide at least one parameter.");
            }

            // The operands are checked in order, and the first one for which HttpUtil.C returns
            // true ends evaluation with "true". An exception from HttpUtil.C is swallowed, so that
            // operand counts as not true and checking moves on.
            try
            {
                if (HttpUtil.C(value, false))
                {
                    return "true";
                }
            }
            catch (System.Exception)
            {
            }

            try
            {
                if (HttpUtil.C(parameters[0], false))
                {
                    return "true";
                }
            }
            catch (System.Exception)
            {
            }

            // Reached only when neither operand gave true, including the case where both calls
            // threw.
            return "false";
        }
    }

    internal class PathCombineFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | pathcombine(path)]' desc='Combines two path strings.'>" + "<ns prefix='Path'           name='http://www.formatters.example/formatters/path' />" + "<input name='path' desc='The path to be combined with the path represented by the attribute value.' required='true'/>" + "<output desc='The combined path.' /></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            if (parameters.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
            }

            string combined = value;
            string path = parameters[0];
            // A path beginning with '/' is returned as is and the attribute value is discarded.
            // This check runs before the '~' branch, so "/x" with value "~/a" gives "/x".
            if (path.StartsWith("/"))
            {
                return path;
            }
            else if (combined.StartsWith("~"))
            {
                // Trailing slashes are removed first, so each appended segment adds exactly one
                // '/' before it.
                combined = TrimTrailing(combined, '/');
                string[] segments = StringUtil.P(path, "/");
                for (int i = 0; i < segments.Length; i++)
                {
                    // A ".." segment cuts combined at its last '/', dropping the final segment
                    // instead of appending "..". Any other segment text, "." included, is appended
                    // after a '/'.
                    if (segments[i].Equals(".."))
                    {
                        combined = StringUtil.Q(combined, 0, combined.LastIndexOf('/'));
                    }
                    else
                    {
                        combined = combined + "/" + segments[i];
                    }
                }

                // Keeps a directory-style path's trailing '/' in the result, since the segment
                // loop only ever adds '/' before a segment.
                if (path.EndsWith("/") && !combined.EndsWith("/"))
                {
                    combined += "/";
                }
            }
            else
            {
                // Any other value is joined with path by HttpUtil.I and then normalized by
                // Path.GetFullPath. That call resolves "." and ".." and makes a relative result
                // absolute against the process's current directory.
                combined = HttpUtil.I(combined, path);
                combined = System.IO.Path.GetFullPath(combined);
            }

            return combined;
        }

        /// <summary>
        /// Walks text backwards from its last character and shortens result by one character for
        /// each match of trailing, stopping at the first other character. For "~/a//" with '/',
        /// that is two shortenings. Text made only of the trailing character is shortened once per
        /// character.
        /// </summary>
        private string TrimTrailing(string text, char trailing)
        {
            string result = text;
            for (int i = text.Length - 1; i >= 0; i--)
            {
                if (text[i] == trailing)
                {
                    result = StringUtil.Q(result, 0, result.Length - 1);
                }
                else
                {
                    break;
                }
            }

            return result;
        }
    }

    internal class PercentageFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/>" + "<output desc='The original value formated as a percentage.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            // Two decimals is the default. When a parameter is given, the value from HttpUtil.P
            // with fallback 2 replaces it.
            int decimals = 2;
            if (parameters != null && parameters.Length > 0)
            {
                decimals = HttpUtil.P(parameters[0], 2);
            }

            double number = HttpUtil.m(value, 0D);
            // A CultureInfo created with new has a writable NumberFormat, so PercentDecimalDigits
            // can be changed here without touching shared culture data. Output follows en-US
            // regardless of the thread culture.
            System.Globalization.NumberFormatInfo format = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
            // A negative count leaves the en-US default digits in place. A count above 99 makes
            // the PercentDecimalDigits setter throw ArgumentOutOfRangeException.
            if (decimals >= 0)
            {
                format.PercentDecimalDigits = decimals;
            }

            // The "P" format multiplies by 100, so 0.1234 with two decimals prints 12.34 followed
            // by the culture's percent sign.
            string result = number.ToString("P", format);
            return result;
        }
    }

    internal class PlatformFormatter : ValueFormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='platform' desc='Returns various aspects of the current runtime.'>" + "<input name='detail' desc='The information sought about the platform. If detail is not specified, Java or .NET is returned.'  values='osname, osversion, version, username'/>" + "<output desc='The platform information.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            string result = "";
            // With no parameters, or with a first parameter for which HttpUtil.To is true, the
            // result is ".net".
            if (parameters.Length < 1)
            {
                result = ".net";
                return result;
            }

            string detail = parameters[0];
            if (HttpUtil.To(detail))
            {
                result = ".net";
                return result;
            }

            // Lowercasing makes detail names case-insensitive, so "OSName" matches "osname".
            // Besides the four names listed in Describe, "majorversion" is also accepted.
            detail = detail.ToLower();

            // version and majorversion come from Environment.Version, the runtime version, while
            // osversion and osname come from Environment.OSVersion. Any unrecognized detail falls
            // back to ".net".
            if (detail.Equals("version"))
            {
                result = Environment.Version.ToString();
            }
            else if (detail.Equals("osversion"))
            {
                result = Environment.OSVersion.Version.ToString();
            }
            else if (detail.Equals("osname"))
            {
                result = Environment.OSVersion.Platform.ToString();
            }
            else if (detail.Equals("username"))
            {
                // Environment.UserName is the name of the account the current process runs under.
                result = Environment.UserName;
            }
            else if (detail.Equals("majorversion"))
            {
                result = Environment.Version.Major.ToString();
            }
            else
            {
                result = ".net";
            }

            return result;
        }
    }

    /// <summary>
    /// Receives the whole array of attribute values rather than one string, and implements
    /// IFormatter directly with no base class.
    /// </summary>
    internal class PrintFormatter : IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/>" + "<output desc='The concatenated values.'/></rsb:info>";
            return info;
        }

        public string Evaluate(string[] values, string[] parameters)
        {
            // A null or empty values array is rejected with a ConfigException, so the join below
            // always has at least one value.
            if (values == null || values.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "Attribute value is required.");
            }

            string delimiter = ",";
            if (parameters != null && parameters.Length > 0)
            {
                delimiter = parameters[0];
            }

            string result = "";
            // The delimiter goes only between values and never after the last. ("a","b","c") with
            // "|" gives "a|b|c", a single value comes back unchanged, and an empty delimiter
            // concatenates directly.
            for (int i = 0; i < values.Length; i++)
            {
                result += (values[i] + (i == values.Length - 1 ? "" : delimiter));
            }

            return result;
        }
    }

    internal class RandomIntegerFormatter : ValueFormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'>" + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" + "<input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' />" + "<output desc='A random integer between 0 and the specified value.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            int max = 100;
            if (parameters != null && parameters.Length > 0)
            {
                max = HttpUtil.P(parameters[0], 100);
            }

            // Random.Next(0, max) excludes max, so the default yields 0 to 99. A max of 0 yields
            // 0, and a negative max makes Next throw ArgumentOutOfRangeException.
            return HttpUtil.Tj(random.Next(0, max));
        }

        /// <summary>
        /// One static generator is shared by every instance, including RandomIntegerAliasFormatter.
        /// Repeated calls therefore continue one sequence instead of creating a new generator each
        /// time.
        /// </summary>
        private static System.Random random = new System.Random();
    }

    /// <summary>
    /// Adds no members and behaves exactly like RandomIntegerFormatter, including use of its static
    /// generator.
    /// </summary>
    internal class RandomIntegerAliasFormatter : RandomIntegerFormatter
    {
    }

    internal class RandomTextFormatter : ValueFormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'>" + "<ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc />" + "<input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/>" + "<output desc='The random text.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            int count = 8;
            // The count is read only when exactly one parameter is given. With none or several, or
            // when HttpUtil.P throws, count stays 8.
            if (!(parameters.Length != 1))
            {
                try
                {
                    count = HttpUtil.P(parameters[0], 8);
                }
                catch (System.Exception)
                {
                }
            }

            string text = "";
            // The character class depends on position: even i gives a digit, odd i divisible by 3
            // an uppercase letter, and other odd i a lowercase letter. For count 8 the pattern is
            // digit, lower, digit, upper, digit, lower, digit, lower. A count of 0 or less returns
            // "".
            for (int i = 0; i < count; i++)
            {
                if ((i % 2) == 0)
                {
                    text += ((char)(48 + random.Next(10)));
                }
                else if ((i % 3) == 0)
                {
                    text += ((char)(65 + random.Next(26)));
                }
                else
                {
                    text += ((char)(97 + random.Next(26)));
                }
            }

            return text;
        }

        /// <summary>
        /// Static, so all instances draw from one sequence; this generator is separate from the one
        /// in RandomIntegerFormatter.
        /// </summary>
        private static System.Random random = new System.Random();
    }

    internal class FileSizeFormatter2 : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "()]' desc='Returns a readable, formatted size.'>" + "  <input name='bytes' desc='The optional size in bytes.'/>" + "  <output desc='The formatted size.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            string result = "";
            try
            {
                // Double.Parse reads the number with the current culture's separators. Any parse
                // or formatting failure is rethrown as a ConfigException tagged "GetFileSize" that
                // carries the message.
                double size = Double.Parse(value);
                // The thresholds are the powers of 1024 (2^30, 2^20, 2^10), checked from largest
                // to smallest with the first match winning: 1536 gives 1.5 KB and 3221225472 gives
                // 3 GB.
                if (size >= 1073741824)
                {
                    // The ##.## pattern prints at most two decimals and drops trailing zeros, so
                    // 1.50 appears as 1.5 and 3.00 as 3.
                    result = String.Format("{0:##.##}", size / 1073741824) + " GB";
                }
                else if (size >= 1048576)
                {
                    result = String.Format("{0:##.##}", size / 1048576) + " MB";
                }
                else if (size >= 1024)
                {
                    result = String.Format("{0:##.##}", size / 1024) + " KB";
                }
                else
                {
                    result = String.Format("{0:##}", size) + " Bytes";
                }
            }
            catch (System.Exception ex)
            {
                throw new ConfigException("GetFileSize", ex.Message);
            }

            return result;
        }
    }

    /// <summary>
    /// Adds no members; all behavior comes from MatchFormatter.
    /// </summary>
    internal class FirstStubFormatter : MatchFormatter
    {
    }

    /// <summary>
    /// Adds no members; all behavior comes from MatchFormatter.
    /// </summary>
    internal class SecondStubFormatter : MatchFormatter
    {
    }

    internal class RegexReplaceFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='search'        desc='The regular expression to search with.'   required=true />" + "<input name='replacewith'   desc='The text to replace the match with.'      required=true />" + "<input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' />" + "<output                     desc='The regex replaced string.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            // search and replacewith are mandatory, while startat is optional and defaults to 0.
            if (parameters.Length < 2)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must provide both the search string and the replacement text to regexreplace.");
            }

            // A value for which HttpUtil.To is true is returned unchanged, before any pattern is
            // compiled.
            if (HttpUtil.To(value))
            {
                return value;
            }

            int startAt = 0;

            if (parameters.Length > 2)
            {
                startAt = HttpUtil.P(parameters[2], 0);
            }

            // An empty search pattern returns the replacement text alone and discards the
            // attribute value.
            if (parameters[0] == "")
            {
                return parameters[1];
            }

            string head = StringUtil.Q(value, 0, startAt); // beginning of string that doesn't need to be processed
            // Only this tail from startAt onward is matched. The head goes back in front
            // unchanged, so no match can begin before startAt.
            string tail = StringUtil.N(value, startAt);

            // The pattern is compiled on every call. Multiline makes ^ and $ match at each line
            // inside the tail, and the replacement may use group references such as $1.
            var regex = new System.Text.RegularExpressions.Regex(parameters[0], System.Text.RegularExpressions.RegexOptions.Multiline);
            tail = regex.Replace(tail, parameters[1]);
            return head + tail;
        }
    }

    internal class RemoveFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='index' desc='The position to begin deleting the characters.' required='true' />" + "<input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  />" + "<output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            if (parameters.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
            }

            if (HttpUtil.To(value))
            {
                // An empty-like value becomes "" here, whereas RegexReplaceFormatter and
                // ReplaceFormatter return such a value as given.
                return "";
            }

            // Negative indexes are clamped to 0, and an index at or past the end returns the value
            // untouched.
            int index = System.Math.Max((HttpUtil.P(parameters[0], 0)), 0);

            if (index >= value.Length)
            {
                return value;
            }

            // Without a count, the value's length is used, which removes everything from index to
            // the end.
            int count = (parameters.Length > 1) ? HttpUtil.P(parameters[1], value.Length) : (value.Length);
            if (count <= 0)
            {
                return value;
            }

            // The count is capped at the characters left after index, so String.Remove stays
            // within the string. "abcdef" with index 2 and count 10 removes min(10, 4) = 4
            // characters and gives "ab".
            return value.Remove(index, System.Math.Min(count, (value.Length - index)));
        }
    }

    internal class ReplaceFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='oldvalue' desc='The string to be replaced.' required='true' />" + "<input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' />" + "<input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' />" + "<output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            if (parameters.Length < 2)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
            }

            if (HttpUtil.To(value))
            {
                return value;
            }

            // When ishex is true, parameters[0] is overwritten in the caller's array with the
            // single character it encodes: "2C" gives code 44, which is ",".
            if (parameters.Length > 2 && "true".Equals(parameters[2].ToLower()))
            {
                parameters[0] = HexToChar(parameters[0]);
            }

            // An empty search string returns newvalue alone rather than the attribute value.
            if (parameters[0] == "")
            {
                return parameters[1];
            }

            value = HttpUtil.Lc(value, parameters[0], parameters[1]);
            return value;
        }

        /// <summary>
        /// Convert.ToInt32 with base 16 accepts upper or lower case digits and throws
        /// FormatException on other text. Convert.ToChar throws OverflowException for codes above
        /// 0xFFFF.
        /// </summary>
        private string HexToChar(string hex)
        {
            int code = System.Convert.ToInt32(hex, 16);
            string result = System.Convert.ToChar(code).ToString();
            return result;
        }
    }

    internal class RFindFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='substring' desc='The string to search for in the original value.' required='true' />" + "<input name='startindex' desc='The optional index at which to start the search.' />" + "<output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            if (parameters.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
            }

            // startIndex defaults to the last character and is clamped into 0..Length-1, so an
            // index past the end searches the whole string. For "a.b.c" and "." with no start, the
            // search starts at 4 and returns 3; with start 2 it returns 1.
            int startIndex = (parameters.Length > 1) ? HttpUtil.P(parameters[1], (value.Length - 1)) : (value.Length - 1);
            startIndex = System.Math.Min(startIndex, (value.Length - 1));
            startIndex = System.Math.Max(startIndex, 0);
            return HttpUtil.Tj(value.LastIndexOf(parameters[0], startIndex));
        }
    }

    internal class RJustifyFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='width'     desc='The total width of the output string.' required='true'/>" + "<input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' />" + "<output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            if (parameters.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set at least one parameter.");
            }

            char padChar = ' ';
            if (parameters.Length > 1)
            {
                // Only the first character of the second parameter is used as padding.
                padChar = parameters[1][0];
            }

            int width = HttpUtil.P(parameters[0], 0);
            // Padding is added only when width exceeds the current length: "42" with width 5 and
            // "0" gives "00042". A width at or below the length, including HttpUtil.P's fallback
            // 0, returns the value unchanged.
            if (value.Length < width)
            {
                int padCount = width - value.Length;
                string padding = "";
                for (int i = 0; i < padCount; i++)
                {
                    padding += padChar;
                }

                return padding + value;
            }

            return value;
        }
    }

    /// <summary>
    /// Adds no members; all behavior comes from RootDirectoryFormatter.
    /// </summary>
    internal class ThirdStubFormatter : RootDirectoryFormatter
    {
    }

    internal class RSplitFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' />" + "<input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' />" + "<output desc='The requested token.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            if (parameters.Length < 2)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set two paramters.");
            }

            // Index 0, or a value for which HttpUtil.To is true, yields an empty string before any
            // tokens are produced.
            int index = HttpUtil.P(parameters[1], 1);
            if (index == 0 || HttpUtil.To(value))
            {
                return "";
            }

            // A delimiter for which HttpUtil.To is true is replaced by a single space.
            string delimiter = HttpUtil.To(parameters[0]) ? " " : (parameters[0]);
            string[] tokens = HttpUtil.X(value, false, delimiter);
            int count = tokens.Length;
            // Positive indexes count from the right starting at 1, and negative ones count from
            // the left starting at -1. With tokens a, b, c: 1 gives c, 3 gives a, -1 gives a, -3
            // gives c, and 4 or -4 gives "".
            if (index >= 1 && index <= count)
            {
                index = count - index;
            }
            else if (index < 0 && count + index >= 0)
            {
                index = -1 - index;
            }
            else
            {
                return "";
            }

            return tokens[index];
        }
    }

    internal class SubstringFormatter2 : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' />" + "<input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/>" + "<output desc='The substring.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            if (parameters.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
            }

            int index = HttpUtil.P(parameters[0], 0);
            int length = (parameters.Length > 1) ? HttpUtil.P(parameters[1], -1) : -1;
            // The index is measured from the right. A negative index, or one at or past the
            // length, leaves the value unchanged.
            if (index >= 0 && value.Length > index)
            {
                if (length < 0)
                {
                    // Without a length, StringUtil.Q receives 0 and Length - index; for a
                    // 6-character value and index 2, those are 0 and 4.
                    value = StringUtil.Q(value, 0, value.Length - index);
                }
                else
                {
                    // length becomes an end offset from the right, capped at the value's length.
                    // For 6 characters with index 2 and length 3, it becomes min(6, 5) = 5, so
                    // StringUtil.Q receives 1 and 4.
                    length = System.Math.Min(value.Length, index + length);
                    value = StringUtil.Q(value, (value.Length - length), (value.Length - index));
                }
            }

            return value;
        }
    }

    internal class S3LinkFormatter : ValueFormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'>" + "<ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc />" + "<input name=sharedkey   desc='The shared key used to access Amazon.' required=true />" + "<input name=accesskey   desc='The access key used to access Amazon.' required=true />" + "<input name=bucket      desc='The bucket used to access Amazon.' required=true />" + "<input name=path        desc='The path within the bucket for your Amazon account.' required=true />" + "<output desc='The link required for S3.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            // Four parameters are required, in this order: shared key, access key, bucket and
            // path.
            if (parameters.Length < 4)
            {
                throw new ConfigException("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
            }

            return ("s3://" + parameters[2] + ".s3.amazonaws.com/" + parameters[3] + "?SharedKey=" + parameters[0] + "&AccessKey=" + parameters[1]);
        }
    }

    internal class Sha1HashFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | sha1hash([converttobase64])]' desc='Computes the SHA-1 hash of the attribute value.'>" + "<input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' />" + "<ns prefix=Miscellaneous    name=http://www.formatters.example/formatters/misc />" + "<output desc='The base 64 encoded SHA1 hash.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            string sd;
            sd = value;
            System.Security.Cryptography.HashAlgorithm ha = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            // The value is hashed as UTF-8 bytes, which yields a 20-byte SHA-1 digest.
            byte[] encryptedSD = ha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(sd));
            // Base64 is the default. Only a first parameter for which HttpUtil.C, with fallback
            // true, returns false sends the digest through HttpUtil.Yh and HttpUtil.pK instead.
            if (parameters.Length > 0 && !HttpUtil.C(parameters[0], true))
            {
                return (HttpUtil.pK(HttpUtil.Yh(encryptedSD, true)));
            }

            // Base64 of 20 bytes is 28 characters, ending in a single '='.
            return (System.Convert.ToBase64String(encryptedSD));
        }
    }

    /// <summary>
    /// Adds no members; all behavior comes from LeftSplitFormatter.
    /// </summary>
    internal class FourthStubFormatter : LeftSplitFormatter
    {
    }

    internal class SqlEscapeFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' />" + "<output desc='An SQL-escaped version of the attribute value.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            bool quoted = true;
            // dbType is instance state that is reset on every call and read later by EscapeChar,
            // so it has to be set here before the loop runs. Only "sqlite", in any case, selects
            // 1.
            dbType = 0;
            if (parameters != null && parameters.Length > 0)
            {
                if (parameters[0].ToLower().Equals("sqlite"))
                {
                    dbType = 1;
                }
            }

            // A second parameter of "false" drops the quotes around literal runs but keeps the
            // concatenation operators.
            if (parameters != null && parameters.Length > 1)
            {
                if (parameters[1].ToLower().Equals("false"))
                {
                    quoted = false;
                }
            }

            // Empty input gives an empty quoted literal '' or, when unquoted, an empty string.
            if (value.Length == 0)
            {
                return (quoted ? "''" : "");
            }

            string concatOperator = "";
            // SQL joins pieces with + and SQLite with ||.
            switch (dbType)
            {
                case 0:
                    concatOperator = "+";
                    break;
                case 1:
                    concatOperator = "||";
                    break;
            }

            string result = "";
            bool inQuote = false;
            // Ordinary characters collect into quoted runs. Each tab, line feed, carriage return,
            // quote or semicolon closes the current run and becomes its own escaped term, joined
            // by the operator. For SQL, it's becomes 'it' + CHAR(39) + 's'.
            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case '\'':
                    case ';':
                        if (inQuote)
                        {
                            // Closing a run writes the quote followed by a space, so the operator
                            // appended next is separated from the literal.
                            result += (quoted ? "' " : " ");
                            inQuote = false;
                        }

                        if (result.Length > 0)
                        {
                            result = result + concatOperator + " ";
                        }

                        result = result + EscapeChar(ch) + " ";
                        break;
                    default:
                        if (!inQuote)
                        {
                            if (result.Length > 0)
                            {
                                result = result + concatOperator + " ";
                            }

                            if (quoted)
                            {
                                result = result + "'";
                            }

                            inQuote = true;
                        }

                        result = result + ch;
                        break;
                }
            }

            // Closes the final run when the value ended inside one; when it ended on an escaped
            // character, the result already ends with that term.
            if (inQuote && quoted)
            {
                result += "'";
            }

            return result;
        }

        /// <summary>
        /// For SQL this builds CHAR with the decimal code, which is 39 for a quote. For SQLite it
        /// builds a hex blob literal, which is x'27' for a quote. The byte cast keeps only the low
        /// 8 bits of the code, and all five escaped characters fit within that.
        /// </summary>
        private string EscapeChar(char ch)
        {
            int type = this.dbType;
            switch (type)
            {
                case 0:
                    return (("CHAR(" + ((int)ch)) + ")");
                case 1:
                    byte code = (byte)(((int)ch));
                    return (("x'" + HexDigits[((code >> 4) & 15)] + HexDigits[(code & 15)]) + "'");
            }

            return "";
        }

        private int dbType = 0;
        /// <summary>
        /// Lookup table for the two hex digits of the SQLite literal, used high nibble first.
        /// </summary>
        private static char[] HexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
    }

    internal class SquareRootFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "()]' desc='Returns the square root of the numeric attribute value.'>" + "<ns prefix=Math             name=http://www.formatters.example/formatters/math />" + "<output desc='The square root of the attribute value.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            // Math.Sqrt returns NaN for a negative input and infinity for positive infinity. The
            // result of HttpUtil.m for the value is rooted as a double.
            string result = HttpUtil.Ta(System.Math.Sqrt(HttpUtil.m(value, 0D)));
            return result;
        }
    }

    internal class StartsWithFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute values starts with the specified parameter, false (or iffalse) otherwise.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<input name='substring' desc='The string expected at the begining.' required='true' />" + "<input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' />" + "<input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' />" + "<output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            // The substring is required, while iftrue and iffalse fall back to "true" and "false".
            if (parameters.Length < 1)
            {
                throw new ConfigException(HttpUtil.pL(this), "You must set one parameter.");
            }

            string ifTrue = (parameters != null && parameters.Length > 1) ? parameters[1] : "true";
            string ifFalse = (parameters != null && parameters.Length > 2) ? parameters[2] : "false";
            // String.StartsWith(string) compares using the current culture. An empty substring
            // always matches and gives ifTrue.
            return (value.StartsWith(parameters[0]) ? ifTrue : ifFalse);
        }
    }

    internal class StripHtmlFormatter : FormatterBase, IFormatter
    {
        public String Describe()
        {
            string info = "<rsb:info title='[rss:attr | " + HttpUtil.pL(this) + "()]' desc='Returns the string with any HTML markup removed.'>" + "<ns prefix=String         name=http://www.formatters.example/formatters/string />" + "<output desc='Returns the original string with any HTML markup removed.'/></rsb:info>";
            return info;
        }

        public override string Evaluate(string value, string[] parameters)
        {
            string originalValue = value;
            // An empty value skips the scan and is returned as is.
            if (value.Length > 0)
            {
                int firstIndex = originalValue.IndexOf('<');
                // The search for '>' begins at the first '<', so an earlier '>', as in "a>b<c>",
                // is kept as text. An unmatched '<' stays in the output.
                int lastIndex = firstIndex >= 0 ? originalValue.IndexOf('>', firstIndex) : -1;
                // Each pass removes everything from the first '<' through the next '>' after it.
                // "a<b>c</b>" becomes "ac". The loop stops once no '>' follows the first '<'.
                while (firstIndex >= 0 && lastIndex > 0 && lastIndex > firstIndex)
                {
                    originalValue = StringUtil.Q(originalValue, 0, firstIndex) + StringUtil.N(originalValue, lastIndex + 1);
                    firstIndex = originalValue.IndexOf('<');
                    lastIndex = firstIndex >= 0 ? originalValue.IndexOf('>', firstIndex) : -1;
                }
            }

            return originalValue;
        }
    }
}
