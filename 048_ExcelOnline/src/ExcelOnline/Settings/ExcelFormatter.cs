/*
 * Turns numeric cell text into display text for a fixed set of spreadsheet number format codes,
 * and sorts format codes into broad kinds. FormatValue is the main path. It parses the value with
 * invariant culture and strips a leading minus sign. It then compares the exact format code
 * against literal strings for each format type name, adding the sign, parentheses or nothing back
 * itself, and returns the value unchanged when nothing matches. Date codes go to FormatDate, which
 * turns the serial into a DateTime through TryConvertToDate, SerialToDate and FromOADate. Fraction
 * codes go through FindFraction and SearchNumerator, which share one-element arrays for the best
 * result so far. GetFormatType instead runs the nested FormatTokenizer over a code and sets flags
 * from the tokens it reads.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace ExcelOnline.Settings
{
    /// <summary>
    /// The formatting members are static and keep no state between calls; the static arrays are
    /// only read, and only the nested FormatTokenizer holds per-instance state.
    /// </summary>
    internal sealed class ExcelFormatter
    {
        /// <summary>
        /// One lexical unit read by FormatTokenizer: Kind tells which reader produced it and Text
        /// holds what that reader returned.
        /// </summary>
        public sealed class FormatToken
        {
            /// <summary>
            /// The tokenizer sets 1 for bracketed text and 2 for backslash escapes, quoted text and
            /// the space that replaces an underscore pair. It sets 3 for format characters, digit
            /// runs, star pairs and AM/PM or exponent markers, and 4 only through Empty.
            /// </summary>
            public int Kind;

            public string Text;

            public FormatToken(int kind, string text)
            {
                this.Kind = kind;
                this.Text = text;
            }

            /// <summary>
            /// Shared Kind 4 instance with empty text. GetFormatType stops reading at Kind 4, so
            /// every read that produces nothing (empty quotes, empty brackets, a trailing
            /// backslash, star or underscore) ends that loop just like the real end of input does.
            /// </summary>
            public static ExcelFormatter.FormatToken Empty = new ExcelFormatter.FormatToken(4, "");
        }

        /// <summary>
        /// Reads a format code left to right, one token per ReadToken call. The only moving state
        /// is position, and every reader advances it past exactly what it consumed, so tokens never
        /// overlap.
        /// </summary>
        public sealed class FormatTokenizer
        {
            /// <summary>
            /// format must not be null, because ToCharArray is called on it directly; reading
            /// starts at index 0 with no token yet.
            /// </summary>
            public FormatTokenizer(string format)
            {
                this.chars = format.ToCharArray();
                this.position = 0;
                this.current = ExcelFormatter.FormatToken.Empty;
            }

            /// <summary>
            /// Picks a reader from the first unread character: backslash, quote, bracket,
            /// underscore, star, digit, or else a marker or a single character. Example: for 'h:mm
            /// AM/PM' successive calls give 'h', ':', 'm', 'm', ' ', 'AM/PM' and then Empty.
            /// </summary>
            public ExcelFormatter.FormatToken ReadToken()
            {
                ExcelFormatter.FormatToken result;
                // Returning Empty at the end is how callers detect that the input is used up;
                // current is reset so it never keeps a stale token.
                if (this.IsAtEnd())
                {
                    this.current = ExcelFormatter.FormatToken.Empty;
                    result = ExcelFormatter.FormatToken.Empty;
                }
                else
                {
                    char c = this.Peek();
                    this.current = ExcelFormatter.FormatToken.Empty;
                    // A backslash makes the following character a Kind 2 token. A backslash as the
                    // last character is consumed and yields Empty.
                    if (c == '\\')
                    {
                        this.Next();
                        if (!this.IsAtEnd())
                        {
                            this.current = new ExcelFormatter.FormatToken(2, this.Next().ToString());
                        }
                    }
                    else if (c == '"')
                    {
                        // The opening quote is consumed here, so ReadQuotedText starts on the
                        // first character inside the quotes.
                        this.Next();
                        this.current = this.ReadQuotedText();
                    }
                    else if (c == '[')
                    {
                        // The opening bracket is consumed here, so ReadBracketedText starts just
                        // inside it.
                        this.Next();
                        this.current = this.ReadBracketedText();
                    }
                    else if (c == '_')
                    {
                        // An underscore and the character after it are both consumed and replaced
                        // by a single space of Kind 2; for example '_)' becomes ' '. An underscore
                        // at the very end yields Empty.
                        this.Next();
                        if (!this.IsAtEnd())
                        {
                            this.Next();
                            this.current = new ExcelFormatter.FormatToken(2, " ");
                        }
                    }
                    else if (c == '*')
                    {
                        // A star is joined with the following character into one two-character
                        // Kind 3 token; for example '* ' stays '* '. A trailing star yields Empty.
                        this.Next();
                        if (!this.IsAtEnd())
                        {
                            this.current = new ExcelFormatter.FormatToken(3, c + this.Next().ToString());
                        }
                    }
                    else if (char.IsDigit(c))
                    {
                        // A run of digits is read as one token, so '00' is a single Kind 3 token
                        // rather than two.
                        this.current = this.ReadDigits();
                    }
                    else
                    {
                        // Markers are tried before single characters so that 'AM/PM' or 'E+' stays
                        // whole. ReadDateMarker only looks ahead and does not move, so position is
                        // advanced here by the marker's length.
                        this.current = this.ReadDateMarker();
                        if (this.current.Kind == 3)
                        {
                            this.position += this.current.Text.Length;
                        }
                        else
                        {
                            // Anything else, such as '#', ',', '.', '%' or a letter, becomes a
                            // one-character Kind 3 token.
                            this.Next();
                            this.current = new ExcelFormatter.FormatToken(3, c.ToString());
                        }
                    }
                    result = this.current;
                }
                return result;
            }

            /// <summary>
            /// Looks ahead from position without moving it. The AM/PM list is checked first, and
            /// within each list the longer markers come first, so at 'e-05' it returns 'e-' rather
            /// than 'e'. The whole code is rebuilt as a string for every comparison.
            /// </summary>
            public ExcelFormatter.FormatToken ReadDateMarker()
            {
                for (int i = 0; i < this.ampmMarkers.Length; i++)
                {
                    string marker = this.ampmMarkers[i];
                    if (this.position < this.chars.Length && ExcelFormatter.CharsToString(this.chars).Substring(this.position).StartsWith(marker))
                    {
                        return new ExcelFormatter.FormatToken(3, marker);
                    }
                }
                // Reached only when no AM/PM marker matched at this position.
                for (int i = 0; i < this.exponentMarkers.Length; i++)
                {
                    string marker = this.exponentMarkers[i];
                    if (this.position < this.chars.Length && ExcelFormatter.CharsToString(this.chars).Substring(this.position).StartsWith(marker))
                    {
                        return new ExcelFormatter.FormatToken(3, marker);
                    }
                }
                return ExcelFormatter.FormatToken.Empty;
            }

            /// <summary>
            /// Each character before the closing quote is handed to builder.Us. The closing quote
            /// is consumed but not passed on, and an unclosed quote runs to the end of input. The
            /// result is Kind 2 when builder.A() is above zero; otherwise it is Empty, which also
            /// ends GetFormatType's loop.
            /// </summary>
            public ExcelFormatter.FormatToken ReadQuotedText()
            {
                TextWriter builder = new TextWriter();
                while (!this.IsAtEnd())
                {
                    char c = this.Next();
                    if (c == '"')
                    {
                        break;
                    }
                    builder.Us(c);
                }
                return (builder.A() > 0) ? new ExcelFormatter.FormatToken(2, builder.ToString()) : ExcelFormatter.FormatToken.Empty;
            }

            /// <summary>
            /// Every reader checks this before calling Next, because Next throws once position has
            /// reached the end.
            /// </summary>
            public bool IsAtEnd()
            {
                return this.position >= this.chars.Length;
            }

            /// <summary>
            /// Consumes a run of digits. On the first non-digit it steps back one place, so that
            /// character is read by the next ReadToken call. Example: at '00%' it returns '00' and
            /// leaves position on '%'.
            /// </summary>
            public ExcelFormatter.FormatToken ReadDigits()
            {
                TextWriter builder = new TextWriter();
                while (!this.IsAtEnd())
                {
                    char c = this.Next();
                    if (!char.IsDigit(c))
                    {
                        // Undoes the Next that read the non-digit.
                        this.MoveBack();
                        break;
                    }
                    builder.Us(c);
                }
                return (builder.A() > 0) ? new ExcelFormatter.FormatToken(3, builder.ToString()) : ExcelFormatter.FormatToken.Empty;
            }

            /// <summary>
            /// Characters up to ']' are handed to builder.Us; the ']' itself is consumed but not
            /// passed on, and an unclosed bracket runs to the end of input. The result is Kind 1
            /// when builder.A() is above zero, otherwise Empty.
            /// </summary>
            public ExcelFormatter.FormatToken ReadBracketedText()
            {
                TextWriter builder = new TextWriter();
                while (!this.IsAtEnd())
                {
                    char c = this.Next();
                    if (c == ']')
                    {
                        break;
                    }
                    builder.Us(c);
                }
                return (builder.A() > 0) ? new ExcelFormatter.FormatToken(1, builder.ToString()) : ExcelFormatter.FormatToken.Empty;
            }

            /// <summary>
            /// Returns the character at position and then advances it by one. It throws when
            /// already at the end; GetFormatType catches that exception and keeps the flags it has
            /// already set.
            /// </summary>
            private char Next()
            {
                if (this.IsAtEnd())
                {
                    throw new Exception("End of input text was reached.");
                }
                char[] array = this.chars;
                int index = this.position;
                this.position = index + 1;
                return array[index];
            }

            /// <summary>
            /// Has no bounds check of its own; ReadToken calls it only after IsAtEnd returned
            /// false.
            /// </summary>
            private char Peek()
            {
                return this.chars[this.position];
            }

            /// <summary>
            /// ReadDigits is the only caller, and it calls this only after a successful Next, so
            /// position cannot drop below zero here.
            /// </summary>
            public void MoveBack()
            {
                this.position--;
            }

            /// <summary>
            /// Characters of the format code as passed to the constructor; they are never changed
            /// afterwards.
            /// </summary>
            private char[] chars;

            /// <summary>
            /// Index of the next character to read; a value equal to chars.Length means the input
            /// is used up.
            /// </summary>
            private int position;

            /// <summary>
            /// Last token produced by ReadToken; it is reset to Empty at the start of every call
            /// before any reader runs.
            /// </summary>
            private ExcelFormatter.FormatToken current;

            /// <summary>
            /// Upper-case and lower-case forms are listed separately because matching compares the
            /// text exactly as written in the code.
            /// </summary>
            private string[] ampmMarkers = new string[]
            {
                "AM/PM",
                "am/pm",
                "A/P",
                "a/p"
            };

            /// <summary>
            /// The two-character forms come before 'E' and 'e' so that 'E+' is read whole rather
            /// than as 'E' followed by '+'.
            /// </summary>
            private string[] exponentMarkers = new string[]
            {
                "E+",
                "E-",
                "e+",
                "e-",
                "E",
                "e"
            };
        }

        /// <summary>
        /// FormatValue compares its formatType argument against these strings with ordinal Equals,
        /// so callers must pass exactly these spellings. TextType, UnknownType and NoneType match
        /// none of its type checks, so such values reach only the type-independent codes ('', '0',
        /// '@', '0%', '0.00E+00', '##0.0E+0').
        /// </summary>
        public static class FormatTypeNames
        {
            public static readonly string NumberType = "Number";

            public static readonly string CurrencyType = "Currency";

            public static readonly string DateTimeType = "Date&Time";

            public static readonly string PercentageType = "Percentage";

            public static readonly string FractionType = "Fraction";

            public static readonly string SpecialType = "Special";

            public static readonly string TextType = "Text";

            public static readonly string UnknownType = "Unknown";

            public static readonly string NoneType = "none";
        }

        /// <summary>
        /// Checks happen in a fixed order: non-numeric text returns at once, then the '', '0' and
        /// '@' codes, then the blocks for each type. Codes are compared as whole strings, including
        /// those spelled with '&amp;quot;' and '&amp;lt;' entities, so an unlisted variant falls
        /// through to the final return. After the sign step, the numeric branches work on the
        /// magnitude and add any sign back themselves.
        /// </summary>
        public static string FormatValue(string formatType, string formatCode, string value, bool date1904)
        {
            double number;
            // The numeric test uses invariant culture with NumberStyles.Any, so thousands
            // separators such as '1,234.5' are accepted.
            if (!ExcelFormatter.IsNumeric(value))
            {
                return value;
            }
            string formatted = "";
            // The return value is not checked, because IsNumeric has just accepted the same text
            // with the same settings.
            double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
            // An empty code gives the number's default ToString in the current culture. '0' first
            // rounds half away from zero, so 2.5 gives '3' and -2.5 gives '-3'; at this point
            // number still carries its sign.
            if (formatCode.Equals("") || formatCode.Equals("0"))
            {
                return formatCode.Equals("0") ? Math.Round(number, MidpointRounding.AwayFromZero).ToString() : number.ToString();
            }
            // '@' returns the text exactly as given; non-numeric text has already returned above.
            if (formatCode.Equals("@"))
            {
                return value;
            }
            bool positive = true;
            // From here on number holds the magnitude and positive records the sign. Example:
            // '-12.5' gives positive false and number 12.5.
            if (value[0] == '-')
            {
                positive = false;
                // value is replaced by its unsigned text, which the fraction block, the date block
                // and the final return all use.
                value = value.Substring(1);
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
            }
            if (formatType.Equals(ExcelFormatter.FormatTypeNames.NumberType))
            {
                int[] style = new int[1];
                int[] decimals = new int[1];
                // Matches '0.' followed by 1 to 30 zeros, together with its red and parenthesized
                // variants. decimals receives the count of zeros, and style tells how negatives
                // are shown.
                if (ExcelFormatter.TryParseDecimalPattern(formatCode, style, decimals))
                {
                    // zeros becomes a .NET custom format with exactly decimals[0] places; for
                    // example, 3 decimals gives '0.000'.
                    string zeros = "0.";
                    for (int i = 0; i < decimals[0]; i++)
                    {
                        zeros += "0";
                    }
                    // RoundTo rounds half up before formatting, and the custom format then pads to
                    // the fixed width. Example: 1.2345 with '0.000' becomes 1.235, shown with the
                    // current culture's decimal separator.
                    number = ExcelFormatter.RoundTo(number, decimals[0]);
                    formatted = string.Format("{0:" + zeros + "}", number);
                    // Style 0 adds '-', style 1 (the red variant) shows no sign, and styles 2 and
                    // 3 wrap negatives in parentheses.
                    if (style[0] == 0)
                    {
                        return positive ? formatted : ("-" + formatted);
                    }
                    if (style[0] == 1)
                    {
                        return formatted;
                    }
                    return positive ? formatted : ("(" + formatted + ")");
                }
                else if (formatCode.Equals("#,##0") || formatCode.Equals("#,##0_);(#,##0)"))
                {
                    // Example: 1234.5 rounds to 1235 and shows as '1,235' where the culture groups
                    // with ','. A negative shows '-1,235' for '#,##0' and '(1,235)' for the
                    // parenthesized code.
                    number = ExcelFormatter.RoundTo(number, 0);
                    // "{0:N0}" uses the current culture's group separator and no decimal places.
                    formatted = string.Format("{0:N0}", number);
                    if (formatCode.Equals("#,##0"))
                    {
                        return positive ? formatted : ("-" + formatted);
                    }
                    return positive ? formatted : ("(" + formatted + ")");
                }
                else if (formatCode.Equals("#,##0.00") || formatCode.Equals("#,##0.00;[Red]#,##0.00") || formatCode.Equals("#,##0.00_);(#,##0.00)") || formatCode.Equals("#,##0.00_);[Red](#,##0.00)") || formatCode.Equals("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)"))
                {
                    // '{0:N}' uses the current culture's NumberDecimalDigits and group separator.
                    // RoundTo is not applied first, so .NET's own rounding decides the last digit.
                    formatted = string.Format("{0:N}", number);
                    if (formatCode.Equals("#,##0.00"))
                    {
                        return positive ? formatted : ("-" + formatted);
                    }
                    // The red variant returns the magnitude with no sign; the remaining codes in
                    // this group wrap negatives in parentheses.
                    if (formatCode.Equals("#,##0.00;[Red]#,##0.00"))
                    {
                        return formatted;
                    }
                    return positive ? formatted : ("(" + formatted + ")");
                }
                else if (formatCode.Equals("###.#"))
                {
                    // Rounds to one place and uses general format, adding a trailing point when
                    // the result has no '.'. Example: 3.96 rounds to 4 and shows '4.', while 3.14
                    // shows '3.1'.
                    number = ExcelFormatter.RoundTo(number, 1);
                    formatted = string.Format("{0:G}", number);
                    if (!formatted.Contains("."))
                    {
                        formatted += ".";
                    }
                    return positive ? formatted : ("-" + formatted);
                }
            }
            if (formatType.Equals(ExcelFormatter.FormatTypeNames.CurrencyType))
            {
                int[] style = new int[1];
                int[] decimals = new int[1];
                // Matches the quoted-dollar pattern with no decimals or with 1 to 30 zeros after
                // the point. style is 1 for the parenthesized forms and 0 for the plain and red
                // ones.
                if (ExcelFormatter.TryParseCurrencyPattern(formatCode, style, decimals))
                {
                    number = ExcelFormatter.RoundTo(number, decimals[0]);
                    // 'N' followed by the decimal count gives grouped digits with exactly that
                    // many places. Example: 1234.567 with 2 decimals rounds to 1234.57 and shows
                    // '$1,234.57'.
                    formatted = string.Format("{0:N" + decimals[0] + "}", number);
                    // Style 1 shows negatives as '($x)'. Style 0, including its red variant, shows
                    // them as '-$x'.
                    if (style[0] == 1)
                    {
                        return positive ? ("$" + formatted) : ("($" + formatted + ")");
                    }
                    return positive ? ("$" + formatted) : ("-$" + formatted);
                }
                else if (formatCode.Equals("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;") || formatCode.Equals("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;"))
                {
                    number = ExcelFormatter.RoundTo(number, 0);
                    formatted = string.Format("{0:N}", number);
                    if (formatCode.Equals("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;"))
                    {
                        // These codes put '- ¥' after a negative number instead of using a leading
                        // sign.
                        return positive ? (formatted + " ¥") : (formatted + "- ¥");
                    }
                    return positive ? (formatted + " ¥") : (formatted + "- ¥");
                }
                else
                {
                    // The remaining currency codes all round to two places first. A currency code
                    // not listed below falls through to the later checks.
                    number = ExcelFormatter.RoundTo(number, 2);
                    formatted = string.Format("{0:N}", number);
                    // Plain dollar codes prefix '$' and use '-$' for negatives.
                    if (formatCode.Equals("&quot;$&quot;#,##0.00") || formatCode.Equals("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00"))
                    {
                        return positive ? ("$" + formatted) : ("-$" + formatted);
                    }
                    // The red variant prefixes '$' and shows no sign at all.
                    if (formatCode.Equals("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00"))
                    {
                        return "$" + formatted;
                    }
                    // The parenthesized and accounting codes show negatives as '($x)'.
                    if (formatCode.Equals("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)") || formatCode.Equals("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)") || formatCode.Equals("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)") || formatCode.Equals("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)"))
                    {
                        return positive ? ("$" + formatted) : ("($" + formatted + ")");
                    }
                    // Yen codes append ' ¥' to positives and '- ¥' to negatives.
                    if (formatCode.Equals("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;") || formatCode.Equals("&quot;¥&quot;#,##0.00"))
                    {
                        return positive ? (formatted + " ¥") : (formatted + "- ¥");
                    }
                    if (formatCode.Equals("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;"))
                    {
                        return formatted + " ¥";
                    }
                }
            }
            // '0%' is handled for every format type. The magnitude is rounded to two places before
            // it is scaled, so 0.254 becomes 0.25 and shows '25%'.
            if (formatCode.Equals("0%"))
            {
                number = ExcelFormatter.RoundTo(number, 2);
                formatted = string.Format("{0:G}%", number * 100.0);
                return positive ? formatted : ("-" + formatted);
            }
            if (formatType.Equals(ExcelFormatter.FormatTypeNames.PercentageType))
            {
                int[] decimals = new int[1];
                // Example: '0.0%' gives 3 decimals, so 0.125 stays 0.125 and shows '12.5%'.
                if (ExcelFormatter.TryParsePercentPattern(formatCode, decimals))
                {
                    number = ExcelFormatter.RoundTo(number, decimals[0]);
                    formatted = string.Format("{0:G}%", number * 100.0);
                    return positive ? formatted : ("-" + formatted);
                }
            }
            if (formatCode.Equals("0.00E+00"))
            {
                // These two codes are passed straight to .NET custom numeric formatting, which
                // supports the same exponent syntax. The sign was stripped above and is added back
                // here.
                formatted = number.ToString("0.00E+00");
                return positive ? formatted : ("-" + formatted);
            }
            if (formatCode.Equals("##0.0E+0"))
            {
                formatted = number.ToString("##0.0E+0");
                return positive ? formatted : ("-" + formatted);
            }
            if (formatType.Equals(ExcelFormatter.FormatTypeNames.SpecialType))
            {
                string leading = "";
                string trailing = "";
                string middle = "";
                // Every special code below works on the magnitude rounded to a whole number.
                number = ExcelFormatter.RoundTo(number, 0);
                // '{0:00000}' pads to at least five digits and keeps any extra digits; for
                // example, 123 gives '00123'.
                if (formatCode.Equals("00000"))
                {
                    formatted = string.Format("{0:00000}", number);
                    if (positive)
                    {
                        return formatted;
                    }
                    return "-" + formatted;
                }
                else
                {
                    // The last four digits become trailing, and the rest is padded back to five
                    // digits. Example: 123456789 gives '12345-6789', and 56789 gives '00005-6789'.
                    if (formatCode.Equals("00000\\-0000"))
                    {
                        formatted = string.Format("{0:00000}", number);
                        leading = formatted.Substring(0, formatted.Length - 4);
                        trailing = formatted.Substring(formatted.Length - 4);
                        // Reparsing and repadding leading keeps at least five digits before the
                        // dash even when the number is short.
                        double.TryParse(leading, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
                        leading = string.Format("{0:00000}", number);
                        if (positive)
                        {
                            return leading + "-" + trailing;
                        }
                        return "-" + leading + "-" + trailing;
                    }
                    else if (formatCode.Equals("000\\-00\\-0000"))
                    {
                        formatted = string.Format("{0:00000}", number);
                        trailing = formatted.Substring(formatted.Length - 4);
                        middle = formatted.Substring(0, formatted.Length - 4);
                        double.TryParse(middle, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
                        middle = string.Format("{0:00000}", number);
                        leading = middle.Substring(0, middle.Length - 2);
                        middle = middle.Substring(middle.Length - 2);
                        if (positive)
                        {
                            return leading + "-" + middle + "-" + trailing;
                        }
                        return "-" + leading + "-" + middle + "-" + trailing;
                    }
                    else if (formatCode.Equals("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####"))
                    {
                        formatted = string.Format("{0:0}", number);
                        if (formatted.Length > 4)
                        {
                            trailing = formatted.Substring(formatted.Length - 4);
                            formatted = formatted.Substring(0, formatted.Length - 4);
                            if (formatted.Length > 3)
                            {
                                middle = formatted.Substring(formatted.Length - 3);
                                leading = formatted.Substring(0, formatted.Length - 3);
                                if (positive)
                                {
                                    return "(" + leading + ")" + middle + "-" + trailing;
                                }
                                return "-" + leading + middle + "-" + trailing;
                            }
                            else
                            {
                                if (positive)
                                {
                                    return formatted + "-" + trailing;
                                }
                                return "-" + formatted + "-" + trailing;
                            }
                        }
                        else
                        {
                            if (positive)
                            {
                                return "-" + formatted;
                            }
                            return "--" + formatted;
                        }
                    }
                }
            }
            // Fractions are built from the unsigned text value. The whole part is written first
            // and then, where the fractional part is nonzero, the closest numerator/denominator
            // pair is appended after a space. Example: 2.75 with "# ?/?" gives "2 3/4".
            if (formatType.Equals(ExcelFormatter.FormatTypeNames.FractionType))
            {
                int[] denominator = new int[1];
                int[] numerator = new int[1];
                double absolute = 0.0;
                // absolute is parsed from the unsigned text, so it is the magnitude. wholePart
                // truncates it, and a whole part of zero is left out of the text.
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out absolute);
                int wholePart = (int)absolute;
                if (!positive)
                {
                    formatted += "-";
                }
                if (wholePart > 0)
                {
                    formatted += wholePart;
                }
                // Tries every denominator from 2 to 9 for the closest fraction. The codes below
                // differ only in the largest denominator and in whether that denominator is fixed.
                if (formatCode.Equals("# ?/?"))
                {
                    // The fractional part comes from floating subtraction, so 1.3 gives about
                    // 0.30000000000000004; the closest-fraction search still lands on the same
                    // candidate.
                    if (absolute - (double)wholePart != 0.0)
                    {
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 9, false);
                        // When the best numerator is 0, only the whole part is shown, or '0' when
                        // nothing has been written.
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        // A space separates the whole part and the fraction only when the whole
                        // part is nonzero; for example, 0.5 gives '1/2'.
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
                else if (formatCode.Equals("# ??/??"))
                {
                    if (absolute - (double)wholePart != 0.0)
                    {
                        // Denominators up to 99 are tried, stopping early on an exact match.
                        // Example: 0.3 ends at '3/10' once denominator 10 is reached.
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 99, false);
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
                else if (formatCode.Equals("#\\ ???/???"))
                {
                    if (absolute - (double)wholePart != 0.0)
                    {
                        // The same search with denominators up to 999.
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 999, false);
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
                else if (formatCode.Equals("#\\ ?/2"))
                {
                    if (absolute - (double)wholePart != 0.0)
                    {
                        // Fixed-denominator codes search numerators over one denominator only and
                        // never reduce the result; here any nonzero fraction becomes 0/2 or 1/2,
                        // and 1/2 wins from just under 0.25 upward.
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 2, true);
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
                else if (formatCode.Equals("#\\ ?/4"))
                {
                    if (absolute - (double)wholePart != 0.0)
                    {
                        // Example: 0.5 gives '2/4' rather than '1/2', because the denominator is
                        // fixed.
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 4, true);
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
                else if (formatCode.Equals("#\\ ?/8"))
                {
                    if (absolute - (double)wholePart != 0.0)
                    {
                        // Example: 1.3 gives '1 2/8', since 2/8 is the closest eighth to the
                        // fractional part.
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 8, true);
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
                else if (formatCode.Equals("#\\ ?/16"))
                {
                    if (absolute - (double)wholePart != 0.0)
                    {
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 16, true);
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
                else if (formatCode.Equals("#\\ ?/10"))
                {
                    if (absolute - (double)wholePart != 0.0)
                    {
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 10, true);
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
                else if (formatCode.Equals("#\\ ??/100"))
                {
                    if (absolute - (double)wholePart != 0.0)
                    {
                        // Hundredths: for example, 0.37 gives '37/100'.
                        ExcelFormatter.FindFraction(absolute - (double)wholePart, denominator, numerator, 100, true);
                        if (numerator[0] == 0)
                        {
                            return formatted.Equals("") ? "0" : formatted;
                        }
                        return string.Concat(new object[]
                        {
                            (wholePart > 0) ? (formatted + " ") : formatted,
                            numerator[0],
                            "/",
                            denominator[0]
                        });
                    }
                    else
                    {
                        return formatted.Equals("") ? "0" : formatted;
                    }
                }
            }
            // FormatDate receives the unsigned value text, not the original.
            if (formatType.Equals(ExcelFormatter.FormatTypeNames.DateTimeType))
            {
                return ExcelFormatter.FormatDate(value, formatCode, date1904);
            }
            // Reached when no block matched, including a known format type with an unlisted code.
            return value;
        }

        /// <summary>
        /// Recognizes '0.' followed by 1 to 30 zeros, either alone or followed by ';[Red]',
        /// '_);\(…\)' or '_);[Red]\(…\)' with the same pattern repeated. It writes style (0 plain,
        /// 1 red, 2 parentheses, 3 red parentheses) and the zero count into the one-element arrays.
        /// Example: '0.000_);\(0.000\)' gives style 2 and 3 decimals.
        /// </summary>
        public static bool TryParseDecimalPattern(string formatCode, int[] style, int[] decimals)
        {
            // The two-decimal codes are tested directly; the loop below would also match them when
            // i is 2, with the same result.
            if (formatCode.Equals("0.00") || formatCode.Equals("0.00;[Red]0.00") || formatCode.Equals("0.00_);\\(0.00\\)") || formatCode.Equals("0.00_);[Red]\\(0.00\\)"))
            {
                if (formatCode.Equals("0.00"))
                {
                    style[0] = 0;
                }
                else if (formatCode.Equals("0.00;[Red]0.00"))
                {
                    style[0] = 1;
                }
                else if (formatCode.Equals("0.00_);\\(0.00\\)"))
                {
                    style[0] = 2;
                }
                else
                {
                    style[0] = 3;
                }
                decimals[0] = 2;
                return true;
            }
            string pattern = "0.";
            // Each pass adds one zero, so at step i the candidate has exactly i decimals; the
            // arrays are written only when true is returned.
            for (int i = 1; i <= 30; i++)
            {
                pattern += "0";
                if (formatCode.Equals(pattern) || formatCode.Equals(pattern + ";[Red]" + pattern) || formatCode.Equals(pattern + "_);\\(" + pattern + "\\)") || formatCode.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
                {
                    if (formatCode.Equals(pattern))
                    {
                        style[0] = 0;
                    }
                    else if (formatCode.Equals(pattern + ";[Red]" + pattern))
                    {
                        style[0] = 1;
                    }
                    else if (formatCode.Equals(pattern + "_);\\(" + pattern + "\\)"))
                    {
                        style[0] = 2;
                    }
                    else
                    {
                        style[0] = 3;
                    }
                    decimals[0] = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recognizes the quoted-dollar pattern with no decimals, then with 1 to 30 zeros after the
        /// point, each alone, red, parenthesized or red parenthesized. style is 1 for the
        /// parenthesized forms and 0 otherwise.
        /// </summary>
        public static bool TryParseCurrencyPattern(string formatCode, int[] style, int[] decimals)
        {
            string pattern = "&quot;$&quot;#,##0";
            if (formatCode.Equals(pattern) || formatCode.Equals(pattern + ";[Red]" + pattern))
            {
                style[0] = 0;
                decimals[0] = 0;
                return true;
            }
            if (formatCode.Equals(pattern + "_);\\(" + pattern + "\\)") || formatCode.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
            {
                style[0] = 1;
                decimals[0] = 0;
                return true;
            }
            pattern += ".";
            // i starts at 0 while the pattern already has one zero after this step, which is why
            // decimals is i + 1.
            for (int i = 0; i < 30; i++)
            {
                pattern += "0";
                if (formatCode.Equals(pattern) || formatCode.Equals(pattern + ";[Red]" + pattern))
                {
                    style[0] = 0;
                    decimals[0] = i + 1;
                    return true;
                }
                if (formatCode.Equals(pattern + "_);\\(" + pattern + "\\)") || formatCode.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
                {
                    style[0] = 1;
                    decimals[0] = i + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches '0.' plus 1 to 30 zeros followed by '%'. The count reported is the number of
        /// zeros plus two, because FormatValue rounds the fraction before multiplying by 100; a
        /// percentage with 1 decimal needs 3 decimal places in the fraction. '0%' does not match
        /// here and is handled separately.
        /// </summary>
        public static bool TryParsePercentPattern(string formatCode, int[] decimals)
        {
            string pattern = "0.";
            for (int i = 1; i <= 30; i++)
            {
                pattern += "0";
                if (formatCode.Equals(pattern + "%"))
                {
                    decimals[0] = i + 2;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes a DateTime into result[0]. Numeric types and bool go through TryConvertSerial as
        /// a day serial, strings are parsed with the current culture, and a DateTime is copied
        /// through. null counts as serial 0 only when nullAsZero is set. Any other type, or a
        /// string that fails to parse, returns false.
        /// </summary>
        public static bool TryConvertToDate(object value, DateTime[] result, bool date1904, bool nullAsZero)
        {
            if (value == null)
            {
                if (nullAsZero)
                {
                    // The boxed double takes the double branch just below.
                    value = (double)0;
                }
                else
                {
                    return false;
                }
            }
            if (value is double)
            {
                return ExcelFormatter.TryConvertSerial((double)value, result, date1904);
            }
            if (value is float)
            {
                return ExcelFormatter.TryConvertSerial((double)((float)value), result, date1904);
            }
            if (value is short)
            {
                return ExcelFormatter.TryConvertSerial((double)((short)value), result, date1904);
            }
            if (value is int)
            {
                return ExcelFormatter.TryConvertSerial((double)((int)value), result, date1904);
            }
            if (value is byte)
            {
                return ExcelFormatter.TryConvertSerial((double)((byte)value), result, date1904);
            }
            if (value is char)
            {
                // A char converts to its numeric code value.
                return ExcelFormatter.TryConvertSerial((double)((char)value), result, date1904);
            }
            if (value is long)
            {
                return ExcelFormatter.TryConvertSerial((double)((long)value), result, date1904);
            }
            if (value is bool)
            {
                // true counts as serial 1 and false as serial 0.
                return ExcelFormatter.TryConvertSerial((double)(((bool)value) ? 1 : 0), result, date1904);
            }
            if (value is string)
            {
                try
                {
                    // A parse exception is swallowed, and the remaining type checks then fall
                    // through to return false.
                    result[0] = DateTime.Parse((string)value, CultureInfo.CurrentCulture);
                    return true;
                }
                catch (Exception)
                {
                }
            }
            if (value is DateTime)
            {
                result[0] = (DateTime)value;
                return true;
            }
            if (value is decimal)
            {
                return ExcelFormatter.TryConvertSerial((double)((decimal)value), result, date1904);
            }
            if (value is sbyte)
            {
                return ExcelFormatter.TryConvertSerial((double)((sbyte)value), result, date1904);
            }
            if (value is uint)
            {
                return ExcelFormatter.TryConvertSerial((double)((uint)value), result, date1904);
            }
            if (value is ushort)
            {
                return ExcelFormatter.TryConvertSerial((double)((ushort)value), result, date1904);
            }
            if (value is ulong)
            {
                return ExcelFormatter.TryConvertSerial((double)((ulong)value), result, date1904);
            }
            return false;
        }

        /// <summary>
        /// Any exception from SerialToDate, such as DateTime rejecting ticks out of range, becomes
        /// false, and result[0] is then left as it was.
        /// </summary>
        private static bool TryConvertSerial(double serial, DateTime[] result, bool date1904)
        {
            bool success = true;
            try
            {
                result[0] = ExcelFormatter.SerialToDate(serial, date1904);
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Above the upper limit it returns DateTime.MaxValue without converting. Otherwise it
        /// adjusts the serial before passing it to FromOADate.
        /// </summary>
        private static DateTime SerialToDate(double serial, bool date1904)
        {
            if (serial > 2958465.99)
            {
                return DateTime.MaxValue;
            }
            // With date1904 set, 1462 days are added, and this happens before the below-60 test.
            if (date1904)
            {
                serial += 1462.0;
            }
            // Serials below 60 get one more day, so serial 1 becomes 2 on FromOADate's scale,
            // while 60 and above pass through unchanged.
            if (serial < 60.0)
            {
                serial += 1.0;
            }
            return ExcelFormatter.FromOADate(serial);
        }

        /// <summary>
        /// Parses value as a serial, converts it with TryConvertToDate, and builds text for one
        /// exact format code from a fixed list. A parse or conversion failure, or an unlisted code,
        /// returns value unchanged. Month, day and hour are written unpadded unless a branch pads
        /// them to two digits, and month and day names come from the English arrays below.
        /// </summary>
        private static string FormatDate(string value, string formatCode, bool date1904)
        {
            int day = 0;
            int month = 0;
            int year = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;
            int dayOfWeek = 0;
            int hour12 = 0;
            string amPm = "";
            double[] serial = new double[1];
            // The text is parsed again here, with the same invariant settings as FormatValue.
            if (!ExcelFormatter.TryParseNumber(value, serial))
            {
                return value;
            }
            DateTime[] dates = new DateTime[1];
            dates[0] = default(DateTime);
            // nullAsZero is false, but a boxed double is never null, so the numeric branch always
            // applies.
            if (!ExcelFormatter.TryConvertToDate(serial[0], dates, date1904, false))
            {
                return value;
            }
            day = dates[0].Day;
            month = dates[0].Month;
            year = dates[0].Year;
            hour = dates[0].Hour;
            minute = dates[0].Minute;
            second = dates[0].Second;
            // DayOfWeek counts Sunday as 0, so dayOfWeek runs from 1 to 7 and DayNames is indexed
            // with dayOfWeek - 1.
            dayOfWeek = (int)(dates[0].DayOfWeek + 1);
            // 'tt' gives the current culture's AM or PM designator. '%h' gives the 12-hour hour
            // from 1 to 12, and the '%' makes the single 'h' a custom format rather than a
            // standard one.
            amPm = dates[0].ToString("tt");
            hour12 = int.Parse(dates[0].ToString("%h"));
            // Month, day and four-digit year without padding, separated by '/'.
            if (formatCode.Equals("m/d/yyyy") || formatCode.Equals("m/d/yyyy;@"))
            {
                return string.Concat(new object[]
                {
                    month,
                    "/",
                    day,
                    "/",
                    year
                });
            }
            if (formatCode.Equals("m/d;@"))
            {
                return string.Concat(new object[]
                {
                    month,
                    "/",
                    day
                });
            }
            // The short year is the last two characters of the year text; for example, a year
            // ending in 99 gives '99'.
            if (formatCode.Equals("m/d/yy;@"))
            {
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                return string.Concat(new object[]
                {
                    month,
                    "/",
                    day,
                    "/",
                    shortYear
                });
            }
            // Day name, ',', full month name, ' ', two-digit day, ',' and year, with no space
            // after either comma.
            if (formatCode.Equals("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy"))
            {
                string dayName = ExcelFormatter.DayNames[dayOfWeek - 1];
                string monthText = ExcelFormatter.MonthNames[month - 1];
                string dayText = string.Concat(new object[]
                {
                    day
                });
                if (dayText.Length < 2)
                {
                    dayText = "0" + dayText;
                }
                return string.Concat(new object[]
                {
                    dayName,
                    ",",
                    monthText,
                    " ",
                    dayText,
                    ",",
                    year
                });
            }
            // Month and day are both padded to two digits, followed by the two-digit year.
            if (formatCode.Equals("mm/dd/yy;@"))
            {
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                string monthText = string.Concat(new object[]
                {
                    month
                });
                string dayText = string.Concat(new object[]
                {
                    day
                });
                if (monthText.Length < 2)
                {
                    monthText = "0" + monthText;
                }
                if (dayText.Length < 2)
                {
                    dayText = "0" + dayText;
                }
                return string.Concat(new string[]
                {
                    monthText,
                    "/",
                    dayText,
                    "/",
                    shortYear
                });
            }
            // Day, then the English month abbreviation, such as '7-Mar'; the '[$-40C]' code gives
            // the same English text.
            if (formatCode.Equals("[$-409]d\\-mmm;@") || formatCode.Equals("d-mmm") || formatCode.Equals("[$-40C]d\\-mmm;@"))
            {
                string monthText = ExcelFormatter.MonthAbbreviations[month - 1];
                return string.Concat(new object[]
                {
                    day,
                    "-",
                    monthText
                });
            }
            // Unpadded day, abbreviation and two-digit year joined by '-'.
            if (formatCode.Equals("[$-409]d\\-mmm\\-yy;@") || formatCode.Equals("d-mmm-yy"))
            {
                string monthText = ExcelFormatter.MonthAbbreviations[month - 1];
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                return string.Concat(new object[]
                {
                    day,
                    "-",
                    monthText,
                    "-",
                    shortYear
                });
            }
            // Same as the code above but with the day padded to two digits.
            if (formatCode.Equals("[$-409]dd\\-mmm\\-yy;@"))
            {
                string monthText = ExcelFormatter.MonthAbbreviations[month - 1];
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                string dayText = string.Concat(new object[]
                {
                    day
                });
                if (dayText.Length < 2)
                {
                    dayText = "0" + dayText;
                }
                return string.Concat(new string[]
                {
                    dayText,
                    "-",
                    monthText,
                    "-",
                    shortYear
                });
            }
            // Month abbreviation followed by the two-digit year.
            if (formatCode.Equals("[$-409]mmm\\-yy;@") || formatCode.Equals("mmm-yy"))
            {
                string monthText = ExcelFormatter.MonthAbbreviations[month - 1];
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                return monthText + "-" + shortYear;
            }
            // Full month name followed by the two-digit year.
            if (formatCode.Equals("[$-409]mmmm\\-yy;@"))
            {
                string monthText = ExcelFormatter.MonthNames[month - 1];
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                return monthText + "-" + shortYear;
            }
            // Full month name, unpadded day and the four-digit year, in the form 'Month d, yyyy'.
            if (formatCode.Equals("[$-409]mmmm\\ d\\,\\ yyyy;@"))
            {
                string monthText = ExcelFormatter.MonthNames[month - 1];
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                return string.Concat(new object[]
                {
                    monthText,
                    " ",
                    day,
                    ", ",
                    year
                });
            }
            // 'mmmmm' shows only the first letter of the month abbreviation.
            if (formatCode.Equals("[$-409]mmmmm;@"))
            {
                string monthText = ExcelFormatter.MonthAbbreviations[month - 1].Substring(0, 1);
                return monthText;
            }
            // First letter of the month, '-', then the two-digit year.
            if (formatCode.Equals("[$-409]mmmmm\\-yy;@"))
            {
                string monthText = ExcelFormatter.MonthAbbreviations[month - 1].Substring(0, 1);
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                return monthText + "-" + shortYear;
            }
            // Unpadded day, abbreviation and four-digit year.
            if (formatCode.Equals("[$-409]d\\-mmm\\-yyyy;@"))
            {
                string monthText = ExcelFormatter.MonthAbbreviations[month - 1];
                return string.Concat(new object[]
                {
                    day,
                    "-",
                    monthText,
                    "-",
                    year
                });
            }
            // Date with a two-digit year, then the 12-hour hour unpadded, minutes padded, and the
            // culture's AM or PM designator.
            if (formatCode.Equals("[$-409]m/d/yy\\ h:mm\\ AM/PM;@"))
            {
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return string.Concat(new object[]
                {
                    month,
                    "/",
                    day,
                    "/",
                    shortYear,
                    " ",
                    hour12,
                    ":",
                    minuteText,
                    " ",
                    amPm
                });
            }
            // Uses DateTime.Hour, so this code shows a 24-hour hour without padding.
            if (formatCode.Equals("m/d/yy\\ h:mm;@"))
            {
                string shortYear = string.Concat(new object[]
                {
                    year
                });
                shortYear = shortYear.Substring(shortYear.Length - 2);
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return string.Concat(new object[]
                {
                    month,
                    "/",
                    day,
                    "/",
                    shortYear,
                    " ",
                    hour,
                    ":",
                    minuteText
                });
            }
            // Four-digit year with a 24-hour, unpadded hour and padded minutes.
            if (formatCode.Equals("m/d/yyyy h:mm"))
            {
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return string.Concat(new object[]
                {
                    month,
                    "/",
                    day,
                    "/",
                    year,
                    " ",
                    hour,
                    ":",
                    minuteText
                });
            }
            // 12-hour time with padded minutes and the culture's designator.
            if (formatCode.Equals("[$-409]h:mm\\ AM/PM;@") || formatCode.Equals("h:mm AM/PM"))
            {
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return string.Concat(new object[]
                {
                    hour12,
                    ":",
                    minuteText,
                    " ",
                    amPm
                });
            }
            // 24-hour time with padded minutes and seconds.
            if (formatCode.Equals("h:mm:ss;@") || formatCode.Equals("h:mm:ss"))
            {
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                string secondText = string.Concat(new object[]
                {
                    second
                });
                if (secondText.Length < 2)
                {
                    secondText = "0" + secondText;
                }
                return string.Concat(new object[]
                {
                    hour,
                    ":",
                    minuteText,
                    ":",
                    secondText
                });
            }
            // 24-hour hour and padded minutes only.
            if (formatCode.Equals("h:mm") || formatCode.Equals("h:mm;@"))
            {
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return string.Concat(new object[]
                {
                    hour,
                    ":",
                    minuteText
                });
            }
            // 12-hour time with padded minutes, padded seconds and the culture's designator.
            if (formatCode.Equals("[$-409]h:mm:ss\\ AM/PM;@") || formatCode.Equals("h:mm:ss AM/PM") || formatCode.Equals("[$-F400]h:mm:ss\\ AM/PM"))
            {
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                string secondText = string.Concat(new object[]
                {
                    second
                });
                if (secondText.Length < 2)
                {
                    secondText = "0" + secondText;
                }
                return string.Concat(new object[]
                {
                    hour12,
                    ":",
                    minuteText,
                    ":",
                    secondText,
                    " ",
                    amPm
                });
            }
            // DateTime.Second has no fractional part, so the tenths digit is always written as
            // '.0'.
            if (formatCode.Equals("mm:ss.0;@"))
            {
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                string secondText = string.Concat(new object[]
                {
                    second
                });
                if (secondText.Length < 2)
                {
                    secondText = "0" + secondText;
                }
                return minuteText + ":" + secondText + ".0";
            }
            // '[h]' shows elapsed hours, made of whole days times 24 plus the hour of day.
            // Example: serial 1.5 gives 24 + 12 and shows '36:00:00'.
            if (formatCode.Equals("[h]:mm:ss;@") || formatCode.Equals("[h]:mm:ss"))
            {
                string minuteText = string.Concat(new object[]
                {
                    minute
                });
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                string secondText = string.Concat(new object[]
                {
                    second
                });
                if (secondText.Length < 2)
                {
                    secondText = "0" + secondText;
                }
                // serial[0] is the value before SerialToDate's shifts, so the day added below 60
                // does not count toward the hours.
                int totalHours = hour + (int)serial[0] * 24;
                return string.Concat(new object[]
                {
                    totalHours,
                    ":",
                    minuteText,
                    ":",
                    secondText
                });
            }
            return value;
        }

        /// <summary>
        /// Finds the numerator and denominator whose quotient is closest to fraction and writes
        /// them into the one-element arrays. With fixedDenominator only maxDenominator is searched;
        /// otherwise denominators 2 to maxDenominator are tried in order. bestError is shared and
        /// is replaced only by a strictly smaller error, so ties go to the smaller denominator, and
        /// numerators range from 0 to denominator - 1.
        /// </summary>
        private static void FindFraction(double fraction, int[] denominator, int[] numerator, int maxDenominator, bool fixedDenominator)
        {
            // Starting at 1.0 means the first candidate, 0 over the denominator, always replaces
            // it for a fraction in [0, 1).
            double[] bestError = new double[]
            {
                1.0
            };
            if (fixedDenominator)
            {
                ExcelFormatter.SearchNumerator(fraction, bestError, maxDenominator, 0, maxDenominator - 1, denominator, numerator);
                return;
            }
            for (int i = 2; i <= maxDenominator; i++)
            {
                ExcelFormatter.SearchNumerator(fraction, bestError, i, 0, i - 1, denominator, numerator);
                // Stops as soon as an exact match is found; for example, 0.25 stops at denominator
                // 4.
                if (bestError[0] == 0.0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Bisects numerators between low and high for one denominator, relying on the quotient
        /// growing with the numerator. It scores both ends and the middle against the shared best,
        /// keeps the half whose ends lie on either side of fraction, and recurses until the ends
        /// are adjacent. Example for 0.3 over 8: 3/8 is above, so high becomes 3; 1/8 is below, so
        /// low becomes 1; then 2/8 gives the best error of 0.05.
        /// </summary>
        private static void SearchNumerator(double fraction, double[] bestError, int denominator, int low, int high, int[] bestDenominator, int[] bestNumerator)
        {
            double error = Math.Abs((double)low / (double)denominator - fraction);
            if (error < bestError[0])
            {
                bestError[0] = error;
                bestNumerator[0] = low;
                bestDenominator[0] = denominator;
            }
            error = Math.Abs((double)high / (double)denominator - fraction);
            if (error < bestError[0])
            {
                bestError[0] = error;
                bestNumerator[0] = high;
                bestDenominator[0] = denominator;
            }
            // Equal or adjacent ends leave no numerator between them, which ends the recursion.
            if (low == high || low + 1 == high)
            {
                return;
            }
            int middle = (low + high) / 2;
            error = Math.Abs((double)middle / (double)denominator - fraction);
            if (error < bestError[0])
            {
                bestError[0] = error;
                bestDenominator[0] = denominator;
                bestNumerator[0] = middle;
            }
            // The signed error picks the side to keep: a middle above fraction becomes the new
            // high, and one below becomes the new low.
            error = (double)middle / (double)denominator - fraction;
            if (error > 0.0)
            {
                high = middle;
            }
            // An exact hit records error 0, which FindFraction reads as the signal to stop trying
            // larger denominators.
            if (error == 0.0)
            {
                bestNumerator[0] = middle;
                bestDenominator[0] = denominator;
                bestError[0] = error;
                return;
            }
            if (error < 0.0)
            {
                low = middle;
            }
            ExcelFormatter.SearchNumerator(fraction, bestError, denominator, low, high, bestDenominator, bestNumerator);
        }

        /// <summary>
        /// Uses the same parse as TryParseNumber and discards the number.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            return ExcelFormatter.TryParseNumber(value, new double[1]);
        }

        /// <summary>
        /// double.TryParse writes the parsed value into result[0], or 0 when parsing fails.
        /// </summary>
        public static bool TryParseNumber(string value, double[] result)
        {
            return double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result[0]);
        }

        /// <summary>
        /// Rounds half up by adding 0.5 and truncating. Example: 2.345 with 2 decimals gives
        /// 234.5 + 0.5 = 235, which returns 2.35. Callers pass only the magnitude, because
        /// FormatValue strips the minus sign first.
        /// </summary>
        public static double RoundTo(double value, int decimals)
        {
            double scaled = value * Math.Pow(10.0, (double)decimals) + 0.5;
            double truncated = Math.Truncate(scaled);
            return truncated / Math.Pow(10.0, (double)decimals);
        }

        /// <summary>
        /// Converts a day serial to a DateTime. Days become milliseconds rounded half away from
        /// zero, then are moved onto DateTime's tick scale by adding the day count held in
        /// daysTo1899. For a negative serial, the time-of-day part is mirrored so that it counts
        /// forward from the start of the day given by the whole part.
        /// </summary>
        public static DateTime FromOADate(double date)
        {
            int millisPerDay = 86400000;
            long ticksPerMillisecond = 10000L;
            long ticksPerDay = 864000000000L;
            int daysTo1899 = 693593;
            long offsetTicks = (long)daysTo1899 * ticksPerDay;
            // Example: 1.5 days gives 129600000 ms.
            long millis = (long)(date * (double)millisPerDay + ((date >= 0.0) ? 0.5 : -0.5));
            if (millis < 0L)
            {
                // Example: -1.25 gives -108000000 ms, whose remainder -21600000 doubled is
                // subtracted to leave -64800000 ms, which is 6 a.m. on the day before the base.
                millis -= millis % (long)millisPerDay * 2L;
            }
            // The offset is turned into milliseconds so that the sum stays in milliseconds;
            // multiplying by ticksPerMillisecond then gives ticks, and a result out of DateTime's
            // range throws.
            millis += offsetTicks / ticksPerMillisecond;
            millis *= ticksPerMillisecond;
            return new DateTime(millis);
        }

        /// <summary>
        /// Compares each entry with ordinal, case-sensitive Equals; GetFormatType uses it for the
        /// marker lists.
        /// </summary>
        private static bool IsInList(string value, string[] list)
        {
            for (int i = 0; i < list.Length; i++)
            {
                string item = list[i];
                if (item.Equals(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each character of the array is handed to builder.Us in order; ReadDateMarker calls this
        /// for every marker comparison.
        /// </summary>
        private static string CharsToString(char[] chars)
        {
            TextWriter builder = new TextWriter();
            char[] array = chars;
            for (int i = 0; i < array.Length; i++)
            {
                char c = array[i];
                builder.Us(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns 'datetime', 'decimal', 'time', 'date' or 'string'. Every Kind 3 token triggers a
        /// chain of checks, some on the token's first character and some through ValueHelper.C on
        /// the whole code. The flags set along the way are read in a fixed priority order. Any
        /// exception from the tokenizer is swallowed, and the flags already set are kept.
        /// </summary>
        public static string GetFormatType(string formatCode)
        {
            bool isDecimal = false;
            bool isDate = false;
            bool isTime = false;
            bool isDateTime = false;
            try
            {
                ExcelFormatter.FormatTokenizer tokenizer = new ExcelFormatter.FormatTokenizer(formatCode);
                ExcelFormatter.FormatToken token;
                // Reading stops at the first Kind 4 token, which also comes back for empty quotes
                // or brackets, so any text after those is not examined.
                while ((token = tokenizer.ReadToken()).Kind != 4)
                {
                    if (token.Kind == 3)
                    {
                        // Only the token's first character is used in the character tests; for
                        // example, '00' counts as '0' and 'E+' counts as 'E'.
                        char c = token.Text.ToCharArray()[0];
                        // These first two tests pass the whole formatCode rather than the token,
                        // so they do not depend on which token is current. The chain is else-if,
                        // so a token that sets isTime or isDate is not tested further.
                        if (ValueHelper.C(formatCode, "systime", true) && !ValueHelper.C(formatCode, "d", true))
                        {
                            isTime = true;
                        }
                        else if ((ValueHelper.C(formatCode, "sysdate", true) && !ValueHelper.C(formatCode, "h", true) && ValueHelper.C(formatCode, "d", true)) || (ValueHelper.C(formatCode, "yyyy", true) && ValueHelper.C(formatCode, "m", true) && ValueHelper.C(formatCode, "d", true) && !ValueHelper.C(formatCode, "h", true)))
                        {
                            isDate = true;
                        }
                        else if ("#0?%,.Ee".IndexOf(c) >= 0 || char.IsDigit(c) || ExcelFormatter.IsInList(token.Text, ExcelFormatter.ExponentMarkers))
                        {
                            // Example: '0.00' gives the tokens '0', '.' and '00', and each of them
                            // passes this character test.
                            isDecimal = true;
                        }
                        else if (("ymdhsYMDHS".IndexOf(c) >= 0 || ExcelFormatter.IsInList(token.Text, ExcelFormatter.AmPmMarkers)) && ValueHelper.C(formatCode, "d", true) && ValueHelper.C(formatCode, "h", true))
                        {
                            // A date or time letter or an AM/PM marker sets isDateTime only when
                            // both ValueHelper.C checks, on 'd' and on 'h', also hold.
                            isDateTime = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Priority is datetime, then decimal, then time, then date; with no flag set,
            // including for an empty code, the result is 'string'.
            if (isDateTime)
            {
                return "datetime";
            }
            if (isDecimal)
            {
                return "decimal";
            }
            if (isTime)
            {
                return "time";
            }
            if (isDate)
            {
                return "date";
            }
            return "string";
        }

        private static string[] DateFormats = new string[]
        {
            "EEE, d MMM yy HH:mm:ss Z",
            "EEE, d MMM yyyy HH:mm:ss Z",
            "d MMM yy HH:mm:ss Z",
            "d MMM yyyy HH:mm:ss Z",
            "MM/dd/yyyy HH:mm:ss",
            "EEEE, MMMM dd, yyyy h:mm:ss a",
            "yyyy'-'MM'-'dd'T'HH':'mm':'ss",
            "yyyy'-'MM'-'dd HH':'mm':'ss'Z'",
            "M/d/yyyy hh:mm:ss a",
            "M/d/yyyy hh:mm a",
            "EEEE, MMMM dd, yyyy h:mm:ss a",
            "EEEE, MMMM dd yyyy h:mm a",
            "yyMMddHHmmssZ",
            "yyyyMMddHHmmssZ",
            "yyyyMMddHHmmss'Z'",
            "yyMMddHHmmss'Z'",
            "yyMMddHHmmsszzzz",
            "yyyyMMddHHmmsszzzz",
            "dd-MMM-yyyy HH:mm:ss"
        };

        /// <summary>
        /// Indexed by month - 1 and always in English, whatever the culture or any locale tag in
        /// the code.
        /// </summary>
        private static string[] MonthNames = new string[]
        {
            "January",
            "February",
            "March",
            "April",
            "May",
            "June",
            "July",
            "August",
            "September",
            "October",
            "November",
            "December"
        };

        /// <summary>
        /// Also supplies the one-letter month used for 'mmmmm'.
        /// </summary>
        private static string[] MonthAbbreviations = new string[]
        {
            "Jan",
            "Feb",
            "Mar",
            "Apr",
            "May",
            "Jun",
            "Jul",
            "Aug",
            "Sep",
            "Oct",
            "Nov",
            "Dec"
        };

        /// <summary>
        /// Ordered from Sunday, matching DayOfWeek, so FormatDate indexes it with dayOfWeek - 1.
        /// </summary>
        private static string[] DayNames = new string[]
        {
            "Sunday",
            "Monday",
            "Tuesday",
            "Wednesday",
            "Thursday",
            "Friday",
            "Saturday"
        };

        /// <summary>
        /// Same entries as the tokenizer's AM/PM list; GetFormatType compares whole token text
        /// against it.
        /// </summary>
        private static string[] AmPmMarkers = new string[]
        {
            "AM/PM",
            "am/pm",
            "A/P",
            "a/p"
        };

        /// <summary>
        /// Same entries as the tokenizer's exponent list, used by GetFormatType for whole-token
        /// matches.
        /// </summary>
        private static string[] ExponentMarkers = new string[]
        {
            "E+",
            "E-",
            "e+",
            "e-",
            "E",
            "e"
        };

        private static long UnixEpochTicks = 621355968000000000L;

        private static long TicksPerMillisecond = 10000L;
    }
}
