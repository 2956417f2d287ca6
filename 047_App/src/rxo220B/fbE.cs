/*
 * Static helpers for spreadsheet-style data. They convert A1 references to zero-based row and
 * column numbers (row in the high half of a long) and back, and map style attribute names (cell
 * types, border styles, underline, alignment) to int codes and back. They also render numeric cell
 * text for a format code. A(category, format, input, date1904) is the formatting entry point: it
 * strips the sign, rounds with Y, and hands off to the matchers F, t and W, to FindFraction with
 * SearchNumerator, or to FormatDateTime, returning the input unchanged when nothing matches. The
 * remaining helpers convert serial numbers to DateTime, escape and unescape XML text, quote
 * strings, classify format codes, and measure text with TextRenderer. The only shared state is the
 * set of static tables filled by the static constructor, and no method of this class assigns them
 * afterwards.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace rxo220B
{
    /// <summary>
    /// All members are static, and the fields get their values in the static constructor below.
    /// </summary>
    internal sealed class fbE
    {
        public static string[] hmt;
        public static double hmu;
        public static double U;
        public static string[] o;
        public static string[] B;
        public static string[] E;
        public static string d;
        public static string hmv;
        public static string v;
        public static string g;
        public static string J;
        /// <summary>
        /// AmPmTokens and ExponentTokens are checked by ContainsToken with exact, case-sensitive
        /// equality, so only a token spelled exactly like an entry matches.
        /// </summary>
        private static string[] AmPmTokens;
        private static string[] ExponentTokens;
        /// <summary>
        /// Cached invariant culture used by F and N, so their output uses '.' as decimal point and
        /// no grouping whatever the machine's locale is.
        /// </summary>
        private static System.Globalization.CultureInfo InvariantCulture;

        static fbE()
        {
            // Nineteen date-time pattern strings; text inside single quotes, such as 'T' or 'Z',
            // is literal rather than a pattern letter.
            hmt = new string[]{"EEE, d MMM yy HH:mm:ss Z", "EEE, d MMM yyyy HH:mm:ss Z", "d MMM yy HH:mm:ss Z", "d MMM yyyy HH:mm:ss Z", "MM/dd/yyyy HH:mm:ss", "EEEE, MMMM dd, yyyy h:mm:ss a", "yyyy\'-\'MM\'-\'dd\'T\'HH\':\'mm\':\'ss", "yyyy\'-\'MM\'-\'dd HH\':\'mm\':\'ss\'Z\'", "M/d/yyyy hh:mm:ss a", "M/d/yyyy hh:mm a", "EEEE, MMMM dd, yyyy h:mm:ss a", "EEEE, MMMM dd yyyy h:mm a", "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyyyMMddHHmmss\'Z\'", "yyMMddHHmmss\'Z\'", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "dd-MMM-yyyy HH:mm:ss"};
            hmu = 15;
            U = 8.43;
            // Full English month names; FormatDateTime reads o[month - 1], so index 0 is month 1.
            o = new string[]{"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
            // Three-letter month abbreviations in the same order; the mmmmm formats keep only the
            // first letter, so several months share one letter.
            B = new string[]{"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
            // Weekday names starting at Sunday, the same order as DayOfWeek, which FormatDateTime
            // shifts to 1..7 and back again when indexing.
            E = new string[]{"Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday"};
            d = pEG.Oq(new byte[]{229, 174, 139, 228, 189, 147});
            hmv = pEG.Oq(new byte[]{239, 188, 173, 239, 188, 179, 32, 239, 188, 176, 227, 130, 180, 227, 130, 183, 227, 131, 131, 227, 130, 175});
            v = pEG.Oq(new byte[]{229, 185, 180});
            g = pEG.Oq(new byte[]{230, 156, 136});
            J = pEG.Oq(new byte[]{230, 151, 165});
            AmPmTokens = new string[]{"AM/PM", "am/pm", "A/P", "a/p"};
            // Exponent spellings; because ContainsToken compares whole tokens, their order here
            // does not change any result.
            ExponentTokens = new string[]{"E+", "E-", "e+", "e-", "E", "e"};
            InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Parses an A1-style reference into zero-based row and column packed into one long.
        /// Letters of either case are read as base-26 digits up to the first non-letter, then
        /// decimal digits up to the first non-digit; anything after is ignored. Example: "B3" gives
        /// column 2 - 1 = 1 and row 3 - 1 = 2, packed as 0x0000000200000001; "$A$1" stops at the
        /// '$' and yields -1 for both.
        /// </summary>
        public static long e(string reference)
        {
            int column = 0;
            int row = 0;
            int code;
            int i = 0;
            while (i < reference.Length)
            {
                code = (int)(reference[i]);
                if (code >= 97 && code <= 122)
                    column = column * 26 + code - 97 + 1;
                else if (code >= 65 && code <= 90)
                    column = column * 26 + code - 65 + 1;
                else
                    break;
                i++;
            }
            // Letters count from 1 (A = 1), so subtracting one makes the column zero-based; with
            // no letters at all it becomes -1.
            column--;
            while (i < reference.Length)
            {
                code = (int)(reference[i]);
                if (code >= 48 && code <= 57)
                    row = row * 10 + (int)(reference[i]) - 48;
                else
                    break;
                i++;
            }
            // Digits give a one-based row, turned zero-based here; no digits leaves -1.
            row--;
            // The mask promotes each int to long and keeps only its low 32 bits, so a column of -1
            // becomes 0xFFFFFFFF and cannot fill the row half with sign bits. An empty reference
            // packs to all ones, which reads as -1 as a long.
            long value = ((long)(row & 0xffffffff)) << 32 | (long)(column & 0xffffffff);
            return value;
        }

        /// <summary>
        /// Column letters to a zero-based index in bijective base 26: "A" is 0, "Z" is 25, "AB" is
        /// 1 * 26 + 2 - 1 = 27. Reading stops at the first non-letter, so "AB12" also gives 27, and
        /// an empty or digit-first string gives -1.
        /// </summary>
        public static int A(string columnName)
        {
            int i = 0;
            int length = columnName.Length;
            char letter = '\0';
            int value = 0;
            while (i < length)
            {
                letter = columnName[i++];
                if (letter >= 'a' && letter <= 'z')
                    value = value * 26 + (int)(letter) - (int)('a') + 1;
                else if (letter >= 'A' && letter <= 'Z')
                    value = value * 26 + (int)(letter) - (int)('A') + 1;
                else
                    break;
            }
            return value - 1;
        }

        /// <summary>
        /// True when any of the four values read from range is negative, so a single negative
        /// coordinate is enough.
        /// </summary>
        public static bool R(fbk range)
        {
            return range.l() < 0 || range.A() < 0 || range.W() < 0 || range.h() < 0;
        }

        /// <summary>
        /// Both bounds are inclusive: maxRow and maxColumn are themselves accepted, and zero is the
        /// lowest accepted index.
        /// </summary>
        public static bool S(int maxRow, int maxColumn, int row, int column)
        {
            return row >= 0 && row <= maxRow && column >= 0 && column <= maxColumn;
        }

        /// <summary>
        /// Zero-based column index to letters, the inverse of A(string). Incrementing first makes
        /// the value one-based for bijective base 26, which has no zero digit. A remainder of 0
        /// stands for Z (26), and that 26 is removed before dividing. Example: 27 becomes 28; 28 %
        /// 26 = 2 gives B and leaves (28 - 2) / 26 = 1, which gives A, so letters are produced
        /// least significant first.
        /// </summary>
        public static string P(int column)
        {
            RRb builder = new RRb();
            builder.Y(0);
            column++;
            while (column > 0)
            {
                int digit = column % 26;
                digit = digit == 0 ? 26 : digit;
                column = (column - digit) / 26;
                builder.rc(0, (char)('A' + digit - 1));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Zero-based row and column to an A1 reference: row 2 and column 1 give "B" followed by 3,
        /// "B3".
        /// </summary>
        public static string S(int row, int column)
        {
            string text = P(column);
            text += (row + 1);
            return text;
        }

        /// <summary>
        /// Joins two references with a colon: (0, 0, 1, 1) gives "A1:B2". The corners are written
        /// in the order given, with no check that the first precedes the second.
        /// </summary>
        public static string Y(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            string text = S(firstRow, firstColumn) + ":" + S(lastRow, lastColumn);
            return text;
        }

        /// <summary>
        /// When pEG.ry reports true for the format, an empty string comes back without formatting.
        /// Otherwise the args fill {0}, {1} and so on as string.Format does, and a placeholder past
        /// args.Length throws FormatException.
        /// </summary>
        public static string u(string format, params string[] args)
        {
            if (pEG.ry(format))
            {
                return "";
            }
            return string.Format(format, args);
        }

        /// <summary>
        /// Formats with the invariant culture, so the result never depends on the machine's locale;
        /// N does the same for doubles, so 1234.5 always prints as "1234.5".
        /// </summary>
        public static string F(int number)
        {
            return number.ToString(InvariantCulture);
        }

        public static string N(double number)
        {
            return number.ToString(InvariantCulture);
        }

        /// <summary>
        /// Maps cell-type codes 0..5 to the short names s, n, b, e, str and inlineStr; k(string)
        /// goes the other way. Any other code gives an empty string.
        /// </summary>
        public static string l(int cellType)
        {
            if (cellType == 1)
            {
                return "n";
            }
            if (cellType == 0)
            {
                return "s";
            }
            if (cellType == 2)
            {
                return "b";
            }
            if (cellType == 3)
            {
                return "e";
            }
            if (cellType == 4)
            {
                return "str";
            }
            if (cellType == 5)
            {
                return "inlineStr";
            }
            return "";
        }

        /// <summary>
        /// Inverse of l, except that an empty name and any unrecognised name both map to 1, the
        /// code for "n", so l(k("")) returns "n" rather than "". typeName must not be null, because
        /// Equals is called on it.
        /// </summary>
        public static int k(string typeName)
        {
            if (typeName.Equals(""))
            {
                return 1;
            }
            if (typeName.Equals("n"))
            {
                return 1;
            }
            if (typeName.Equals("s"))
            {
                return 0;
            }
            if (typeName.Equals("b"))
            {
                return 2;
            }
            if (typeName.Equals("str"))
            {
                return 4;
            }
            if (typeName.Equals("e"))
            {
                return 3;
            }
            if (typeName.Equals("inlineStr"))
            {
                return 5;
            }
            return 1;
        }

        /// <summary>
        /// Builds a self-closing element named elementName from name=value pieces obtained with
        /// RRR.F and ";". An empty attribute string, or the one listing auto, indexed, rgb, tint
        /// and theme all empty, yields "" so no element is produced. A piece "rgb=FF0000" adds
        /// rgb="FF0000", while a piece "theme=" adds nothing.
        /// </summary>
        public static string k(string elementName, string attributes)
        {
            if (attributes.Equals("") || attributes.Equals("auto=;indexed=;rgb=;tint=;theme="))
            {
                return "";
            }
            RRb builder = new RRb();
            builder.dU("<" + elementName);
            string[] pairs = RRR.F(attributes, ";");
            for (int i = 0; i < pairs.Length; i++)
            {
                // Split('=') keeps only the text between the first and second '=' as the value; a
                // piece without '=' has one part and is skipped.
                string[] parts = pairs[i].Split('=');
                if (parts.Length < 2 || parts[1].Equals(""))
                {
                    continue;
                }
                builder.dU(u(" {0}=\"{1}\"", parts[0], parts[1]));
            }
            builder.dU("/>");
            return builder.ToString();
        }

        /// <summary>
        /// Border style name to a code from 0 to 13; empty, "none" and any unrecognised name all
        /// give 0.
        /// </summary>
        public static int h(string style)
        {
            if (style.Equals("") || style.Equals("none"))
            {
                return 0;
            }
            if (style.Equals("thin"))
            {
                return 1;
            }
            if (style.Equals("medium"))
            {
                return 2;
            }
            if (style.Equals("dashed"))
            {
                return 3;
            }
            if (style.Equals("dotted"))
            {
                return 4;
            }
            if (style.Equals("thick"))
            {
                return 5;
            }
            if (style.Equals("double"))
            {
                return 6;
            }
            if (style.Equals("hair"))
            {
                return 7;
            }
            if (style.Equals("mediumDashed"))
            {
                return 8;
            }
            if (style.Equals("dashDot"))
            {
                return 9;
            }
            if (style.Equals("mediumDashDot"))
            {
                return 10;
            }
            if (style.Equals("dashDotDot"))
            {
                return 11;
            }
            if (style.Equals("mediumDashDotDot"))
            {
                return 12;
            }
            if (style.Equals("slantDashDot"))
            {
                return 13;
            }
            return 0;
        }

        /// <summary>
        /// Inverse of h(string): h(j(n)) equals n for every n from 0 to 13, and any code outside
        /// that range prints as "none".
        /// </summary>
        public static string j(int style)
        {
            switch (style)
            {
                case 0:
                    return "none";
                case 1:
                    return "thin";
                case 2:
                    return "medium";
                case 3:
                    return "dashed";
                case 4:
                    return "dotted";
                case 5:
                    return "thick";
                case 6:
                    return "double";
                case 7:
                    return "hair";
                case 8:
                    return "mediumDashed";
                case 9:
                    return "dashDot";
                case 11:
                    return "dashDotDot";
                case 10:
                    return "mediumDashDot";
                case 12:
                    return "mediumDashDotDot";
                case 13:
                    return "slantDashDot";
                default:
                    return "none";
            }
        }

        /// <summary>
        /// Combines two "0"/"1" flags into one code: (0,0) = 0, (1,0) = 1, (0,1) = 2, (1,1) = 3.
        /// Empty strings count as "0", and any other text such as "true" makes the result 0.
        /// </summary>
        public static int M(string first, string second)
        {
            if (first.Equals(""))
            {
                first = "0";
            }
            if (second.Equals(""))
            {
                second = "0";
            }
            if (first.Equals("0") && second.Equals("0"))
            {
                return 0;
            }
            if (first.Equals("1") && second.Equals("0"))
            {
                return 1;
            }
            if (first.Equals("0") && second.Equals("1"))
            {
                return 2;
            }
            if (first.Equals("1") && second.Equals("1"))
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// Underline name to a code from 0 to 4; empty, "none" and unknown names give 0.
        /// </summary>
        public static int S(string underline)
        {
            if (underline.Equals("") || underline.Equals("none"))
            {
                return 0;
            }
            if (underline.Equals("single"))
            {
                return 1;
            }
            if (underline.Equals("double"))
            {
                return 2;
            }
            if (underline.Equals("singleAccounting"))
            {
                return 3;
            }
            if (underline.Equals("doubleAccounting"))
            {
                return 4;
            }
            return 0;
        }

        /// <summary>
        /// Folds a "0"/"1" flag and a vertical alignment name into one code. With no alignment the
        /// flag gives 0 or 1, superscript gives 2 or 4, and subscript gives 3 or 5, for flag 0 or
        /// 1. An empty flag counts as "0", but verticalAlign gets no default, so any other
        /// alignment text, or a flag other than 0 or 1, ends at 0.
        /// </summary>
        public static int I(string flag, string verticalAlign)
        {
            if (flag.Equals(""))
            {
                flag = "0";
            }
            if (flag.Equals("0") && verticalAlign.Equals(""))
            {
                return 0;
            }
            if (flag.Equals("1") && verticalAlign.Equals(""))
            {
                return 1;
            }
            if (flag.Equals("0") && verticalAlign.Equals("superscript"))
            {
                return 2;
            }
            if (flag.Equals("0") && verticalAlign.Equals("subscript"))
            {
                return 3;
            }
            if (flag.Equals("1") && verticalAlign.Equals("superscript"))
            {
                return 4;
            }
            if (flag.Equals("1") && verticalAlign.Equals("subscript"))
            {
                return 5;
            }
            return 0;
        }

        /// <summary>
        /// Vertical alignment name to a code from 0 to 4, with an empty name treated as bottom (0);
        /// unknown names also give 0.
        /// </summary>
        public static int G(string vertical)
        {
            if (vertical.Equals(""))
            {
                vertical = "bottom";
            }
            if (vertical.Equals("bottom"))
            {
                return 0;
            }
            if (vertical.Equals("top"))
            {
                return 1;
            }
            if (vertical.Equals("center"))
            {
                return 2;
            }
            if (vertical.Equals("justify"))
            {
                return 3;
            }
            if (vertical.Equals("distributed"))
            {
                return 4;
            }
            return 0;
        }

        /// <summary>
        /// Horizontal alignment name to a code from 0 to 7, with an empty name treated as general
        /// (0); unknown names also give 0.
        /// </summary>
        public static int W(string horizontal)
        {
            if (horizontal.Equals(""))
            {
                horizontal = "general";
            }
            if (horizontal.Equals("general"))
            {
                return 0;
            }
            if (horizontal.Equals("left"))
            {
                return 1;
            }
            if (horizontal.Equals("center"))
            {
                return 2;
            }
            if (horizontal.Equals("right"))
            {
                return 3;
            }
            if (horizontal.Equals("fill"))
            {
                return 4;
            }
            if (horizontal.Equals("justify"))
            {
                return 5;
            }
            if (horizontal.Equals("centerContinuous"))
            {
                return 6;
            }
            if (horizontal.Equals("distributed"))
            {
                return 7;
            }
            return 0;
        }

        /// <summary>
        /// Inverse of W(string), except that 0 returns "" and codes outside 0..7 return "general".
        /// W maps both "" and "general" back to 0, so the round trip still holds.
        /// </summary>
        public static string Y(int horizontal)
        {
            switch (horizontal)
            {
                case 0:
                    return "";
                case 1:
                    return "left";
                case 2:
                    return "center";
                case 3:
                    return "right";
                case 4:
                    return "fill";
                case 5:
                    return "justify";
                case 6:
                    return "centerContinuous";
                case 7:
                    return "distributed";
                default:
                    return "general";
            }
        }

        /// <summary>
        /// Inverse of G(string), except that 0 returns "" and unknown codes return "bottom"; G maps
        /// both back to 0.
        /// </summary>
        public static string t(int vertical)
        {
            switch (vertical)
            {
                case 0:
                    return "";
                case 1:
                    return "top";
                case 2:
                    return "center";
                case 3:
                    return "justify";
                case 4:
                    return "distributed";
                default:
                    return "bottom";
            }
        }

        /// <summary>
        /// The test includes equality, so an index equal to what list.Y() returns also triggers the
        /// call, and the value passed is ten more than index rather than index + 1.
        /// </summary>
        public static void e(RoC list, int index)
        {
            if (index >= list.Y())
            {
                list.Y(index + 10);
            }
        }

        /// <summary>
        /// Renders numeric cell text for a category and format code. Non-numeric input, the "@"
        /// text format and any combination no branch recognises all come back unchanged. The sign
        /// is removed before rounding, because Y rounds half up only for non-negative values. Each
        /// branch then restores the sign in its own style: a leading minus, parentheses, or nothing
        /// for the [Red] variants. A category branch that matches nothing falls through, so "0%"
        /// and the two scientific codes are recognised under any category.
        /// </summary>
        public static string A(string category, string format, string input, bool date1904)
        {
            string text = "";
            // z parses the same way as the next line, so text that fails here never reaches the
            // formatting below.
            if (!z(input))
            {
                return input;
            }
            double value;
            // NumberStyles.Any also accepts group separators, a currency sign, whitespace and an
            // exponent, so "1,234" parses to 1234.
            double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            // An empty format prints the parsed double as it is. "0" rounds to an integer with
            // halves going away from zero, so 2.5 gives 3 and -2.5 gives -3. Both cases run before
            // the sign is stripped.
            if (format.Equals("") || format.Equals("0"))
            {
                return format.Equals("0") ? System.Math.Round(value, System.MidpointRounding.AwayFromZero).ToString() : value.ToString();
            }
            if (format.Equals("@"))
            {
                return input;
            }
            bool positive = true;
            // Only a leading '-' counts as negative. The remainder is parsed again, so value is
            // non-negative from here on.
            if (input[0] == '-')
            {
                positive = false;
                input = RRR.M(input, 1);
                double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
            }
            if (category.Equals("Number"))
            {
                int[] negativeStyle = new int[1];
                int[] decimals = new int[1];
                // F reports whether the format is a plain fixed-decimal code, and returns its
                // negative style and decimal count through the one-element arrays.
                if (F(format, negativeStyle, decimals))
                {
                    // Example: "-1234.567" with "0.00_);\(0.00\)" gives decimals 2 and style 2. Y
                    // turns 123456.7 + 0.5 into 123457, so value is 1234.57, the pattern is
                    // "0.00", and the result is "(1234.57)".
                    string pattern = "0.";
                    for (int i = 0; i < decimals[0]; i++)
                    {
                        pattern += "0";
                    }
                    value = Y(value, decimals[0]);
                    text = string.Format("{0:" + pattern + "}", value);
                    // Style 0 puts a minus in front, style 1 (the [Red] variant) shows no sign at
                    // all, and styles 2 and 3 wrap negatives in parentheses.
                    if (negativeStyle[0] == 0)
                    {
                        return positive ? text : ("-" + text);
                    }
                    if (negativeStyle[0] == 1)
                    {
                        return text;
                    }
                    return positive ? text : ("(" + text + ")");
                }
                // Whole numbers with grouping: Y rounds half up first, then N0 inserts the current
                // culture's group separators.
                if (format.Equals("#,##0") || format.Equals("#,##0_);(#,##0)"))
                {
                    value = Y(value, 0);
                    text = string.Format("{0:N0}", value);
                    if (format.Equals("#,##0"))
                    {
                        return positive ? text : ("-" + text);
                    }
                    return positive ? text : ("(" + text + ")");
                }
                // These two-decimal grouped codes rely on the N format's own rounding instead of
                // Y. The [Red] variant drops the sign, plain "#,##0.00" uses a minus, and the rest
                // use parentheses.
                if (format.Equals("#,##0.00") || format.Equals("#,##0.00;[Red]#,##0.00") || format.Equals("#,##0.00_);(#,##0.00)") || format.Equals("#,##0.00_);[Red](#,##0.00)") || format.Equals("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)"))
                {
                    text = string.Format("{0:N}", value);
                    if (format.Equals("#,##0.00"))
                    {
                        return positive ? text : ("-" + text);
                    }
                    if (format.Equals("#,##0.00;[Red]#,##0.00"))
                    {
                        return text;
                    }
                    return positive ? text : ("(" + text + ")");
                }
                // Rounds to one place and prints with G, adding a bare point when the result is
                // whole, so 5 gives "5." and 2.25 gives 2.3.
                if (format.Equals("###.#"))
                {
                    value = Y(value, 1);
                    text = string.Format("{0:G}", value);
                    if (!text.Contains("."))
                    {
                        text += ".";
                    }
                    return positive ? text : ("-" + text);
                }
            }
            if (category.Equals("Currency"))
            {
                int[] negativeStyle = new int[1];
                int[] decimals = new int[1];
                // t recognises dollar codes written with &quot; entities and reports decimals and
                // negative style. Style 1 puts parentheses around the dollar sign; style 0 uses a
                // leading "-$".
                if (t(format, negativeStyle, decimals))
                {
                    value = Y(value, decimals[0]);
                    // Example: "-1234.5" with the parenthesised two-decimal dollar code gives
                    // decimals 2, style 1 and text 1,234.50 (separators from the current culture),
                    // so the result is "($1,234.50)".
                    text = string.Format("{0:N" + decimals[0] + "}", value);
                    if (negativeStyle[0] == 1)
                    {
                        return positive ? ("$" + text) : ("($" + text + ")");
                    }
                    return positive ? ("$" + text) : ("-$" + text);
                }
                // Whole-yen codes: the number is followed by " ¥" when positive, and by "- ¥" when
                // negative.
                if (format.Equals("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;") || format.Equals("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;"))
                {
                    value = Y(value, 0);
                    text = string.Format("{0:N}", value);
                    if (format.Equals("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;"))
                    {
                        return positive ? (text + " ¥") : (text + "- ¥");
                    }
                    return positive ? (text + " ¥") : (text + "- ¥");
                }
                // The remaining currency codes share one value, rounded to two places and
                // formatted with N; the code then only decides where the symbol and the sign go.
                value = Y(value, 2);
                text = string.Format("{0:N}", value);
                if (format.Equals("&quot;$&quot;#,##0.00")
                    || format.Equals("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00"))
                {
                    return positive ? "$" + text : "-$" + text;
                }
                // The [Red] dollar variant shows no sign, so 5 and -5 print the same.
                if (format.Equals("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00"))
                {
                    return "$" + text;
                }
                if (format.Equals("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)")
                    || format.Equals("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)")
                    || format.Equals("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)")
                    || format.Equals("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)"))
                {
                    return positive ? ("$" + text) : ("($" + text + ")");
                }
                if (format.Equals("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;")
                    || format.Equals("&quot;¥&quot;#,##0.00"))
                {
                    return positive ? (text + " ¥") : (text + "- ¥");
                }
                if (format.Equals("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;"))
                {
                    return text + " ¥";
                }
            }
            // Checked for every category. The fraction is rounded to two places before scaling, so
            // 0.126 becomes 0.13 before it is multiplied by 100.
            if (format.Equals("0%"))
            {
                value = Y(value, 2);
                text = string.Format("{0:G}%", value * 100);
                return positive ? text : ("-" + text);
            }
            if (category.Equals("Percentage"))
            {
                int[] decimals = new int[1];
                // W gives the places to round the unscaled fraction to, two more than the shown
                // decimals because of the multiplication by 100: "0.00%" gives 4, so 0.12345 is
                // rounded to 0.1235 first.
                if (W(format, decimals))
                {
                    value = Y(value, decimals[0]);
                    text = string.Format("{0:G}%", value * 100);
                    return positive ? text : ("-" + text);
                }
            }
            // Scientific codes reuse the .NET custom numeric format of the same spelling on the
            // unsigned value, then put the minus back in front.
            if (format.Equals("0.00E+00"))
            {
                text = value.ToString("0.00E+00");
                return positive ? text : ("-" + text);
            }
            if (format.Equals("##0.0E+0"))
            {
                text = value.ToString("##0.0E+0");
                return positive ? text : ("-" + text);
            }
            // Special codes round to a whole number first, and each pads with {0:00000}, so values
            // under five digits gain leading zeros: 123 becomes "00123".
            if (category.Equals("Special"))
            {
                string head = "";
                string tail = "";
                string middle = "";
                value = Y(value, 0);
                if (format.Equals("00000"))
                {
                    text = string.Format("{0:00000}", value);
                    if (positive)
                    {
                        return text;
                    }
                    return "-" + text;
                }
                // Example: 123456789 gives head "12345" and tail "6789", so "12345-6789". head is
                // padded back to five digits, so 1234 gives "00000-1234".
                if (format.Equals("00000\\-0000"))
                {
                    text = string.Format("{0:00000}", value);
                    head = RRR.D(text, 0, text.Length - 4);
                    tail = RRR.D(text, text.Length - 4, text.Length);
                    double headValue;
                    double.TryParse(head, NumberStyles.Any, CultureInfo.InvariantCulture, out headValue);
                    head = string.Format("{0:00000}", headValue);
                    if (positive)
                    {
                        return head + "-" + tail;
                    }
                    return "-" + head + "-" + tail;
                }
                // Example: 123456789 gives tail "6789" and first part "12345", which splits into
                // "123" and "45", so the result is "123-45-6789".
                if (format.Equals("000\\-00\\-0000"))
                {
                    text = string.Format("{0:00000}", value);
                    tail = RRR.D(text, text.Length - 4, text.Length);
                    middle = RRR.D(text, 0, text.Length - 4);
                    double middleValue;
                    double.TryParse(middle, NumberStyles.Any, CultureInfo.InvariantCulture, out middleValue);
                    middle = string.Format("{0:00000}", middleValue);
                    head = RRR.D(middle, 0, middle.Length - 2);
                    middle = RRR.D(middle, middle.Length - 2, middle.Length);
                    if (positive)
                    {
                        return head + "-" + middle + "-" + tail;
                    }
                    return "-" + head + "-" + middle + "-" + tail;
                }
                // Phone layout: the last four digits form the tail, and the last three of the rest
                // form the middle group. 5551234 prints "555-1234", and 2125551234 prints
                // "(212)555-1234" with no space after the parenthesis. A negative ten-digit value
                // drops the parentheses and gains a leading minus.
                if (format.Equals("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####"))
                {
                    text = string.Format("{0:0}", value);
                    if (text.Length > 4)
                    {
                        tail = RRR.D(text, text.Length - 4, text.Length);
                        text = RRR.D(text, 0, text.Length - 4);
                        if (text.Length > 3)
                        {
                            middle = RRR.D(text, text.Length - 3, text.Length);
                            head = RRR.D(text, 0, text.Length - 3);
                            if (!positive)
                            {
                                return "-" + head + middle + "-" + tail;
                            }
                            return "(" + head + ")" + middle + "-" + tail;
                        }
                        if (!positive)
                        {
                            return "-" + text + "-" + tail;
                        }
                        return text + "-" + tail;
                    }
                    if (!positive)
                    {
                        return "--" + text;
                    }
                    return "-" + text;
                }
            }
            // Fraction codes write the whole part first (left out when it is zero), then
            // approximate the remainder with FindFraction. "# ?/?", "# ??/??" and "#\ ???/???" try
            // every denominator up to 9, 99 or 999, while the "#\ ?/N" codes fix the denominator
            // at N. Example: "2.75" with "#\ ?/4" gives "2 3/4", and "0.5" with "# ?/?" gives
            // "1/2".
            if (category.Equals("Fraction"))
            {
                int[] denominators = new int[1];
                int[] numerators = new int[1];
                double number;
                // input has already lost its minus sign, so number and whole are non-negative, and
                // the sign is carried by the "-" prefix in text.
                double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out number);
                int whole = (int)number;
                if (!positive)
                {
                    text += "-";
                }
                if (whole > 0)
                {
                    text += whole;
                }
                if (format.Equals("# ?/?"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 9, false);
                        // A numerator of 0 means the remainder is closer to zero than to any
                        // candidate, so only the whole part, or "0" when there is none, is shown.
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        // A space separates whole and fraction only when a whole part was written.
                        // Fractions are not reduced, so 0.5 under "#\ ??/100" shows "50/100".
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
                if (format.Equals("# ??/??"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 99, false);
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
                if (format.Equals("#\\ ???/???"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 999, false);
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
                if (format.Equals("#\\ ?/2"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 2, true);
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
                if (format.Equals("#\\ ?/4"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 4, true);
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
                if (format.Equals("#\\ ?/8"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 8, true);
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
                if (format.Equals("#\\ ?/16"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 16, true);
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
                if (format.Equals("#\\ ?/10"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 10, true);
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
                if (format.Equals("#\\ ??/100"))
                {
                    if (number - whole != 0)
                    {
                        FindFraction(number - whole, denominators, numerators, 100, true);
                        if (numerators[0] == 0)
                        {
                            return text.Equals("") ? "0" : text;
                        }
                        return text + (whole > 0 ? " " : "") + numerators[0] + "/" + denominators[0];
                    }
                    return text.Equals("") ? "0" : text;
                }
            }
            // FormatDateTime returns input unchanged when the serial cannot be converted or the
            // code is not one it knows.
            if (category.Equals("Date&Time"))
            {
                return FormatDateTime(input, format, date1904);
            }
            return input;
        }

        /// <summary>
        /// Matches plain fixed-decimal codes with one to thirty zeros after the point. Each may
        /// stand alone or add a [Red], parenthesised, or [Red] parenthesised negative section;
        /// these give styles 0, 1, 2 and 3 in that order. The explicit two-decimal test gives the
        /// same answer the loop would give at i = 2. Example: "0.000;[Red]0.000" returns true with
        /// style 1 and 3 decimals.
        /// </summary>
        public static bool F(string format, int[] negativeStyle, int[] decimals)
        {
            if (format.Equals("0.00") || format.Equals("0.00;[Red]0.00") || format.Equals("0.00_);\\(0.00\\)") || format.Equals("0.00_);[Red]\\(0.00\\)"))
            {
                if (format.Equals("0.00"))
                {
                    negativeStyle[0] = 0;
                }
                else if (format.Equals("0.00;[Red]0.00"))
                {
                    negativeStyle[0] = 1;
                }
                else if (format.Equals("0.00_);\\(0.00\\)"))
                {
                    negativeStyle[0] = 2;
                }
                else
                {
                    negativeStyle[0] = 3;
                }
                decimals[0] = 2;
                return true;
            }
            // pattern gains one zero per pass, so pass i tests exactly i places; codes with
            // grouping or any other text return false and leave the arrays untouched.
            string pattern = "0.";
            for (int i = 1; i <= 30; i++)
            {
                pattern += "0";
                if (format.Equals(pattern) || format.Equals(pattern + ";[Red]" + pattern) || format.Equals(pattern + "_);\\(" + pattern + "\\)") || format.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
                {
                    if (format.Equals(pattern))
                    {
                        negativeStyle[0] = 0;
                    }
                    else if (format.Equals(pattern + ";[Red]" + pattern))
                    {
                        negativeStyle[0] = 1;
                    }
                    else if (format.Equals(pattern + "_);\\(" + pattern + "\\)"))
                    {
                        negativeStyle[0] = 2;
                    }
                    else
                    {
                        negativeStyle[0] = 3;
                    }
                    decimals[0] = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Recognises dollar codes whose symbol is written as &amp;quot;$&amp;quot;. Whole-dollar
        /// forms give 0 decimals, then one to thirty places are tried. A [Red] negative section
        /// counts like the plain one (style 0), and a parenthesised section gives style 1.
        /// </summary>
        public static bool t(string format, int[] negativeStyle, int[] decimals)
        {
            var pattern = "&quot;$&quot;#,##0";
            if (format.Equals(pattern) || format.Equals(pattern + ";[Red]" + pattern))
            {
                negativeStyle[0] = 0;
                decimals[0] = 0;
                return true;
            }
            if (format.Equals(pattern + "_);\\(" + pattern + "\\)") || format.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
            {
                negativeStyle[0] = 1;
                decimals[0] = 0;
                return true;
            }
            pattern += ".";
            for (int i = 0; i < 30; i++)
            {
                pattern += "0";
                if (format.Equals(pattern) || format.Equals(pattern + ";[Red]" + pattern))
                {
                    negativeStyle[0] = 0;
                    decimals[0] = i + 1;
                    return true;
                }
                if (format.Equals(pattern + "_);\\(" + pattern + "\\)") || format.Equals(pattern + "_);[Red]\\(" + pattern + "\\)"))
                {
                    negativeStyle[0] = 1;
                    decimals[0] = i + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches "0.0%" up to thirty places. decimals is the shown places plus two, because A
        /// rounds the fraction before multiplying by 100: "0.0%" gives 3. A bare "0%" has no zeros
        /// after the point and is handled separately in A.
        /// </summary>
        public static bool W(string format, int[] decimals)
        {
            string pattern = "0.";
            for (int i = 1; i <= 30; i++)
            {
                pattern += "0";
                if (format.Equals(pattern + "%"))
                {
                    decimals[0] = i + 2;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns serial date text into a string for a fixed list of date and time codes. The input
        /// must parse as a double and fDt.C must return true; every field is then read from
        /// dates[0]. Any failure, or a code not in the list, returns the input unchanged. Month and
        /// weekday names come from the English tables o, B and E, while amPm comes from the current
        /// culture's designators.
        /// </summary>
        private static string FormatDateTime(string input, string format, bool date1904)
        {
            int day = 0;
            int month = 0;
            int year = 0;
            int hour12 = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;
            int dayOfWeek = 0;
            string amPm = "";
            double[] serial = new double[1];
            if (!G(input, serial))
            {
                return input;
            }
            DateTime[] dates = new DateTime[1] { default(DateTime) };
            if (!fDt.C(serial[0], dates, date1904, false))
            {
                return input;
            }
            day = dates[0].Day;
            month = dates[0].Month;
            year = dates[0].Year;
            hour = dates[0].Hour;
            minute = dates[0].Minute;
            second = dates[0].Second;
            // DayOfWeek counts Sunday as 0. Adding one gives 1..7, and E[dayOfWeek - 1] undoes it,
            // so E has to stay Sunday-first.
            dayOfWeek = (int)dates[0].DayOfWeek + 1;
            amPm = dates[0].ToString("tt");
            // The '%' prefix makes "h" a single custom specifier rather than a standard format,
            // giving the 12-hour value 1..12 without padding.
            hour12 = int.Parse(dates[0].ToString("%h"));
            if (format.Equals("m/d/yyyy") || format.Equals("m/d/yyyy;@"))
            {
                return month + "/" + day + "/" + year;
            }
            if (format.Equals("m/d;@"))
            {
                return month + "/" + day;
            }
            if (format.Equals("m/d/yy;@"))
            {
                string yearText = year + "";
                // Keeps the last two characters of the year, so a four-digit year is shown by its
                // final two digits.
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                return month + "/" + day + "/" + yearText;
            }
            // Weekday, full month name and zero-padded day, joined by commas with no space after
            // them.
            if (format.Equals("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy"))
            {
                string weekdayName = E[dayOfWeek - 1];
                string monthName = o[month - 1];
                string dayText = day + "";
                if (dayText.Length < 2)
                {
                    dayText = "0" + dayText;
                }
                return weekdayName + "," + monthName + " " + dayText + "," + year;
            }
            if (format.Equals("mm/dd/yy;@"))
            {
                string yearText = year + "";
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                string monthText = month + "";
                string dayText = day + "";
                if (monthText.Length < 2)
                {
                    monthText = "0" + monthText;
                }
                if (dayText.Length < 2)
                {
                    dayText = "0" + dayText;
                }
                return monthText + "/" + dayText + "/" + yearText;
            }
            if (format.Equals("[$-409]d\\-mmm;@") || format.Equals("d-mmm") || format.Equals("[$-40C]d\\-mmm;@"))
            {
                string monthName = B[month - 1];
                return day + "-" + monthName;
            }
            if (format.Equals("[$-409]d\\-mmm\\-yy;@") || format.Equals("d-mmm-yy"))
            {
                string monthName = B[month - 1];
                string yearText = year + "";
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                return day + "-" + monthName + "-" + yearText;
            }
            if (format.Equals("[$-409]dd\\-mmm\\-yy;@"))
            {
                string monthName = B[month - 1];
                string yearText = year + "";
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                string dayText = day + "";
                if (dayText.Length < 2)
                {
                    dayText = "0" + dayText;
                }
                return dayText + "-" + monthName + "-" + yearText;
            }
            if (format.Equals("[$-409]mmm\\-yy;@") || format.Equals("mmm-yy"))
            {
                string monthName = B[month - 1];
                string yearText = year + "";
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                return monthName + "-" + yearText;
            }
            if (format.Equals("[$-409]mmmm\\-yy;@"))
            {
                string monthName = o[month - 1];
                string yearText = year + "";
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                return monthName + "-" + yearText;
            }
            if (format.Equals("[$-409]mmmm\\ d\\,\\ yyyy;@"))
            {
                string monthName = o[month - 1];
                return monthName + " " + day + ", " + year;
            }
            // mmmmm keeps only the first letter of the month abbreviation.
            if (format.Equals("[$-409]mmmmm;@"))
            {
                string monthName = B[month - 1].Substring(0, 1);
                return monthName;
            }
            if (format.Equals("[$-409]mmmmm\\-yy;@"))
            {
                string monthName = B[month - 1].Substring(0, 1);
                string yearText = year + "";
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                return monthName + "-" + yearText;
            }
            if (format.Equals("[$-409]d\\-mmm\\-yyyy;@"))
            {
                string monthName = B[month - 1];
                return day + "-" + monthName + "-" + year;
            }
            // AM/PM codes use hour12 and the culture designator; minutes are padded to two digits,
            // but hours are not.
            if (format.Equals("[$-409]m/d/yy\\ h:mm\\ AM/PM;@"))
            {
                string yearText = year + "";
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return month + "/" + day + "/" + yearText + " " + hour12 + ":" + minuteText + " " + amPm;
            }
            if (format.Equals("m/d/yy\\ h:mm;@"))
            {
                string yearText = year + "";
                yearText = RRR.D(yearText, yearText.Length - 2, yearText.Length);
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return month + "/" + day + "/" + yearText + " " + hour + ":" + minuteText;
            }
            if (format.Equals("m/d/yyyy h:mm"))
            {
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return month + "/" + day + "/" + year + " " + hour + ":" + minuteText;
            }
            if (format.Equals("[$-409]h:mm\\ AM/PM;@") || format.Equals("h:mm AM/PM"))
            {
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return hour12 + ":" + minuteText + " " + amPm;
            }
            if (format.Equals("h:mm:ss;@") || format.Equals("h:mm:ss"))
            {
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                string secondText = second + "";
                if (secondText.Length < 2)
                {
                    secondText = "0" + secondText;
                }
                return hour + ":" + minuteText + ":" + secondText;
            }
            if (format.Equals("h:mm") || format.Equals("h:mm;@"))
            {
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                return hour + ":" + minuteText;
            }
            if (format.Equals("[$-409]h:mm:ss\\ AM/PM;@") || format.Equals("h:mm:ss AM/PM") || format.Equals("[$-F400]h:mm:ss\\ AM/PM"))
            {
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                string secondText = second + "";
                if (secondText.Length < 2)
                {
                    secondText = "0" + secondText;
                }
                return hour12 + ":" + minuteText + ":" + secondText + " " + amPm;
            }
            // Seconds are taken as whole numbers, so the tenths digit is always the literal ".0".
            if (format.Equals("mm:ss.0;@"))
            {
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                string secondText = second + "";
                if (secondText.Length < 2)
                {
                    secondText = "0" + secondText;
                }
                return minuteText + ":" + secondText + ".0";
            }
            if (format.Equals("[h]:mm:ss;@") || format.Equals("[h]:mm:ss"))
            {
                string minuteText = minute + "";
                if (minuteText.Length < 2)
                {
                    minuteText = "0" + minuteText;
                }
                string secondText = second + "";
                if (secondText.Length < 2)
                {
                    secondText = "0" + secondText;
                }
                // Elapsed-hours code: each whole day in the serial adds 24 to the hour read from
                // dates[0], so a serial of 1.5 adds 24 to that hour.
                int totalHours = hour + (int)(serial[0]) * 24;
                return totalHours + ":" + minuteText + ":" + secondText;
            }
            return input;
        }

        /// <summary>
        /// Finds the numerator and denominator closest to a fraction between 0 and 1. With
        /// fixedDenominator only maxDenominator is tried; otherwise denominators 2..maxDenominator
        /// are tried in turn, stopping at the first exact match. A candidate replaces the best one
        /// only when strictly closer, so ties keep the smaller denominator, and results are never
        /// reduced.
        /// </summary>
        private static void FindFraction(double fraction, int[] denominators, int[] numerators, int maxDenominator, bool fixedDenominator)
        {
            // Starting at 1.0 ensures the first candidate, numerator 0 with error equal to the
            // fraction, is always accepted, so both outputs are always written.
            double[] bestError = new double[] { 1.0 };
            if (fixedDenominator)
            {
                SearchNumerator(fraction, bestError, maxDenominator, 0, maxDenominator - 1, denominators, numerators);
                return;
            }
            for (int denominator = 2; denominator <= maxDenominator; denominator++)
            {
                SearchNumerator(fraction, bestError, denominator, 0, denominator - 1, denominators, numerators);
                if (bestError[0] == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Bisects the numerator range low..high for one denominator, recording any candidate
        /// strictly closer than bestError in the one-element arrays. It checks both ends and the
        /// midpoint, keeps the half on the target's side and recurses. Trace for 0.3 over eighths
        /// (0..7): 0/8 is taken first, then 3/8 (error 0.075), then 2/8 (error 0.05); the search
        /// ends at range 2..3 with 2/8.
        /// </summary>
        private static void SearchNumerator(double target, double[] bestError, int denominator, int low, int high, int[] denominators, int[] numerators)
        {
            double error = System.Math.Abs((double)low / (double)denominator - target);
            if (error < bestError[0])
            {
                bestError[0] = error;
                numerators[0] = low;
                denominators[0] = denominator;
            }
            error = System.Math.Abs((double)high / (double)denominator - target);
            if (error < bestError[0])
            {
                bestError[0] = error;
                numerators[0] = high;
                denominators[0] = denominator;
            }
            // Equal or adjacent ends leave no interior midpoint, which ends the recursion; the
            // depth grows with the logarithm of the range.
            if (low == high || low + 1 == high)
            {
                return;
            }
            int middle = (low + high) / 2;
            error = System.Math.Abs((double)middle / (double)denominator - target);
            if (error < bestError[0])
            {
                bestError[0] = error;
                denominators[0] = denominator;
                numerators[0] = middle;
            }
            // The signed error picks the half to keep: a midpoint above the target lowers high,
            // and one below raises low. An exact hit stores error 0, which also stops
            // FindFraction's denominator loop.
            error = (double)middle / (double)denominator - target;
            if (error > 0)
            {
                high = middle;
            }
            if (error == 0)
            {
                numerators[0] = middle;
                denominators[0] = denominator;
                bestError[0] = error;
            }
            else
            {
                if (error < 0)
                {
                    low = middle;
                }
                SearchNumerator(target, bestError, denominator, low, high, denominators, numerators);
            }
        }

        /// <summary>
        /// True when the text parses as a double under the invariant culture with NumberStyles.Any;
        /// the parsed value is thrown away.
        /// </summary>
        public static bool z(string text)
        {
            double[] values = new double[1];
            return G(text, values);
        }

        /// <summary>
        /// Parses with DateTime.TryParse under the current culture and stores fDp.l of the result
        /// even when parsing fails. In that case parsed is DateTime's default value, so callers
        /// must check the return before using result[0].
        /// </summary>
        public static bool h(string text, double[] result, bool date1904)
        {
            DateTime parsed;
            bool success = DateTime.TryParse(text, out parsed);
            result[0] = fDp.l(parsed, date1904);
            return success;
        }

        /// <summary>
        /// TryParse writes straight into result[0], and sets it to 0 when parsing fails.
        /// </summary>
        public static bool G(string text, double[] result)
        {
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out result[0]);
        }

        /// <summary>
        /// Widest digit width in pixels for the font. Each digit 0..9 is measured twice and once,
        /// and the difference cancels the fixed padding TextRenderer adds around measured text; the
        /// largest difference is returned. The Font is disposed in finally, even if measuring
        /// throws.
        /// </summary>
        public static int I(string fontName, int fontSize, int style)
        {
            int maxWidth = 0;
            Font font = new Font(fontName, (float)fontSize, FontStyle.Regular);
            try
            {
                for (int i = 0; i < 10; i++)
                {
                    // string.Concat(i, i) yields "00", "11" and so on; subtracting the
                    // single-digit size leaves one digit's width.
                    Size size = TextRenderer.MeasureText(string.Concat(i, i), font) - TextRenderer.MeasureText(string.Concat(i), font);
                    if (size.Width.CompareTo(maxWidth) > 0)
                    {
                        maxWidth = size.Width;
                    }
                }
                return maxWidth;
            }
            finally
            {
                if (font != null)
                {
                    font.Dispose();
                }
            }
        }

        /// <summary>
        /// Width of text drawn by TextRenderer in the font, including TextRenderer's default
        /// padding; fontSize is taken as a size in points.
        /// </summary>
        public static int e(string fontName, int fontSize, int style, string text)
        {
            Font font = new Font(fontName, fontSize, FontStyle.Regular);
            try
            {
                Size size = TextRenderer.MeasureText(text, font);
                return size.Width;
            }
            finally
            {
                if (font != null)
                {
                    font.Dispose();
                }
            }
        }

        /// <summary>
        /// Same measurement as e(string, int, int, string), but returns the height.
        /// </summary>
        public static int I(string fontName, int fontSize, int style, string text)
        {
            Font font = new Font(fontName, fontSize, FontStyle.Regular);
            try
            {
                Size size = TextRenderer.MeasureText(text, font);
                return size.Height;
            }
            finally
            {
                if (font != null)
                {
                    font.Dispose();
                }
            }
        }

        /// <summary>
        /// Rounds half up to the given number of places by adding 0.5 and truncating: 2.345 with 2
        /// places gives 234.5 + 0.5 = 235, then 2.35. Truncation only rounds up for non-negative
        /// input, which is why callers strip the sign first. The scaled value is truncated as a
        /// double, so it need not fit in an int.
        /// </summary>
        public static double Y(double number, int decimals)
        {
            double scaled = number * System.Math.Pow(10.0, decimals) + 0.5;
            double truncated = System.Math.Truncate(scaled);
            double result = truncated / System.Math.Pow(10.0, decimals);
            return result;
        }

        /// <summary>
        /// Converts a serial day number to a DateTime. The integer part counts days from the day
        /// serial 0 lands on, day 693593 of DateTime's calendar, and the fractional part gives the
        /// time of day. The value is first rounded to the nearest millisecond, with halves going
        /// away from zero.
        /// </summary>
        public static DateTime xe(double serial)
        {
            int millisecondsPerDay = 86400000;
            long ticksPerMillisecond = 10000L;
            long ticksPerDay = 864000000000L;
            int daysTo1899 = 693593;
            long ticksTo1899 = daysTo1899 * ticksPerDay;
            long milliseconds = (long)(serial * millisecondsPerDay + ((serial >= 0.0) ? 0.5 : (-0.5)));
            // For negative serials the fraction still means time after midnight. For -1.25:
            // milliseconds is -108000000, the remainder -21600000 is subtracted twice, and
            // -64800000 is left, which is one day back at 06:00.
            if (milliseconds < 0)
            {
                milliseconds -= milliseconds % millisecondsPerDay * 2;
            }
            // The base day is converted to milliseconds so it can be added before the whole count
            // goes back to ticks; a result below tick 0 makes the DateTime constructor throw
            // ArgumentOutOfRangeException.
            milliseconds += ticksTo1899 / ticksPerMillisecond;
            milliseconds *= ticksPerMillisecond;
            return new DateTime(milliseconds);
        }

        /// <summary>
        /// Escapes the five XML special characters; every other character, control characters
        /// included, is passed through as it is.
        /// </summary>
        public static string xA(string text)
        {
            RRb builder = new RRb();
            for (int i = 0; i < text.Length; i++)
            {
                char current = text[i];
                switch (current)
                {
                    case '<':
                        builder.dU("&lt;");
                        break;
                    case '>':
                        builder.dU("&gt;");
                        break;
                    case '&':
                        builder.dU("&amp;");
                        break;
                    case '"':
                        builder.dU("&quot;");
                        break;
                    case '\'':
                        builder.dU("&apos;");
                        break;
                    default:
                        builder.dU(current);
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reverses xA for the five named entities. Text between '&amp;' and ';' is collected in
        /// entity and compared with pEG.Dq when ';' arrives. Any other name, such as nbsp, or a
        /// numeric reference produces nothing at all. entityName is read before the current
        /// character is added, so at ';' it holds the complete name.
        /// </summary>
        public static string xR(string text)
        {
            RRb builder = new RRb();
            RRb entity = new RRb();
            bool inEntity = false;
            for (int i = 0; i < text.Length; i++)
            {
                char current = text[i];
                string entityName = entity.ToString();
                if (inEntity)
                {
                    if (current == ';')
                    {
                        if (pEG.Dq(entityName, "lt"))
                        {
                            builder.dU('<');
                        }
                        else if (pEG.Dq(entityName, "gt"))
                        {
                            builder.dU('>');
                        }
                        else if (pEG.Dq(entityName, "apos"))
                        {
                            builder.dU('\'');
                        }
                        else if (pEG.Dq(entityName, "quot"))
                        {
                            builder.dU('"');
                        }
                        else if (pEG.Dq(entityName, "amp"))
                        {
                            builder.dU('&');
                        }
                        inEntity = false;
                        entity.Y(0);
                    }
                    else
                    {
                        entity.dU(current);
                    }
                }
                else if (current == '&')
                {
                    inEntity = true;
                }
                else
                {
                    builder.dU(current);
                }
            }
            // Characters collected after an '&' that never saw a closing ';' are passed to builder
            // here; the '&' itself was never collected.
            if (entity.q() > 0)
            {
                builder.dU(entity);
            }
            return builder.ToString();
        }

        /// <summary>
        /// int.Parse under the current culture; any failure, including null, empty text, non-digits
        /// or a value outside Int32, returns defaultValue.
        /// </summary>
        public static int A(string text, int defaultValue)
        {
            try
            {
                return int.Parse(text);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Puts high in the upper 32 bits, the same layout e(string) uses for row and column.
        /// </summary>
        public static long t(int high, int low)
        {
            long result = ((long)high << 32) | (long)low;
            return result;
        }

        /// <summary>
        /// Classifies a number format code as "date", "n" or "s". After pEG.rA, tokens from fjp are
        /// read until one has a equal to 4, and only tokens with a equal to 3 are examined. A date
        /// part anywhere wins over numeric parts. If the tokenizer throws, whatever was found
        /// before the exception still decides the result.
        /// </summary>
        public static string xP(string format)
        {
            bool numeric = false;
            bool date = false;
            format = pEG.rA(format);
            try
            {
                fjp tokenizer = new fjp(format);
                for (fjt token = tokenizer.k(); token.a != 4; token = tokenizer.k())
                {
                    if (token.a != 3)
                    {
                        continue;
                    }
                    char first = token.C[0];
                    // The numeric test runs first for each token, so a token starting with 'E' or
                    // 'e', or with a digit, never counts as a date part.
                    if ("#0?%,.Ee".IndexOf(first) >= 0 || char.IsDigit(first) || ContainsToken(token.C, ExponentTokens))
                    {
                        numeric = true;
                    }
                    else if ("ymdhsYMDHS".IndexOf(first) >= 0 || ContainsToken(token.C, AmPmTokens))
                    {
                        date = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (date)
            {
                return "date";
            }
            if (numeric)
            {
                return "n";
            }
            return "s";
        }

        /// <summary>
        /// True when fkp.j places the text in "Date&amp;Time", or places it in "Unknown" and
        /// DateTime.TryParse accepts it under the current culture. Any other category gives false,
        /// and the value h writes is discarded.
        /// </summary>
        public static bool xF(string text)
        {
            if (pEG.ry(text))
            {
                return false;
            }
            string category = fkp.j(text);
            if (category.Equals("Date&Time"))
            {
                return true;
            }
            if (category.Equals("Unknown"))
            {
                double[] values = new double[1];
                return h(text, values, false);
            }
            return false;
        }

        /// <summary>
        /// Wraps text in single quotes and doubles each quote inside it, so it's becomes 'it''s'
        /// and an empty string becomes ''. A null input comes back as null.
        /// </summary>
        public static string xN(string text)
        {
            if (text == null)
            {
                return text;
            }
            RRb builder = new RRb();
            char[] chars = text.ToCharArray();
            builder.dU('\'');
            for (int i = 0; i < chars.Length; i++)
            {
                char current = chars[i];
                if (current == '\'')
                {
                    builder.dU('\'');
                }
                builder.dU(current);
            }
            builder.dU('\'');
            return builder.ToString();
        }

        /// <summary>
        /// Whole-token, case-sensitive ordinal comparison, so "AM/PM" does not match "am/PM" or
        /// "AM/PM;".
        /// </summary>
        private static bool ContainsToken(string token, string[] tokens)
        {
            for (int i = 0; i < tokens.Length; i++)
            {
                string candidate = tokens[i];
                if (candidate.Equals(token))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
