/*
 * Converts between type names, SQL column types, integer type codes and values.
 * GetSqlTypeDeclaration, GetSqlTypeName and GetTypeCode each upper-case a type name, pass it
 * through XFY.A when it starts with SYSTEM., and match it against a fixed list, giving TEXT or 253
 * for anything unmatched. The integer codes that GetTypeCode yields are the ones WriteValue,
 * ReadValue, NormalizeValue and ParseValue switch on. WriteValue first turns text into a typed
 * value with ParseValue, whose Parse helpers and ParseDate replace unparseable input with
 * defaults, so bad text is written as zero or DefaultDate instead of failing.
 */
namespace rno150J
{
    using System;

    internal sealed class ColumnTypeHelper
    {
        /// <summary>
        /// Fallback date for NormalizeValue and ParseValue when date text fails to parse. It is
        /// built with a zero time, so date-time strings made from it end in 00:00:00.
        /// </summary>
        public static DateTimeValue DefaultDate = new DateTimeValue(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Builds a column type declaration from a type name and ignores length for every type
        /// except strings.
        /// </summary>
        public static string GetSqlTypeDeclaration(string typeName, int length, bool allowText)
        {
            // Upper-casing makes every comparison below case-insensitive. A null name becomes
            // empty, matches nothing and so falls through to TEXT.
            string upperName = typeName == null ? "" : typeName.ToUpper();
            string format, declaration;
            bool differs = !upperName.StartsWith("SYSTEM.");
            if (!differs)
            {
                upperName = XFY.A(upperName, 7);
            }
            differs = !upperName.Equals("STRING");
            if (!differs)
            {
                // TEXT needs both allowText and a length strictly above 512: ("String", 600, true)
                // gives TEXT, ("String", 600, false) gives varchar(600), and ("String", 512, true)
                // gives varchar(512).
                differs = !allowText || !(length > 512);
                if (!differs)
                {
                    declaration = "TEXT";
                }
                else
                {
                    format = "varchar({0})";
                    declaration = System.String.Format(format, length);
                }
            }
            else
            {
                differs = !upperName.Equals("DOUBLE");
                if (!differs)
                {
                    declaration = "double(10, 5)";
                }
                else
                {
                    differs = !upperName.Equals("DECIMAL");
                    if (!differs)
                    {
                        declaration = "decimal(10,5)";
                    }
                    else
                    {
                        // INT, INT32, INTEGER and LONG all share the int(11) declaration; only
                        // GetTypeCode gives LONG a code of its own.
                        differs = !upperName.Equals("INT") && !upperName.Equals("INT32") && !upperName.Equals("INTEGER") && !upperName.Equals("LONG");
                        if (!differs)
                        {
                            declaration = "int(11)";
                        }
                        else
                        {
                            differs = !upperName.Equals("DATE");
                            if (!differs)
                            {
                                declaration = "date";
                            }
                            else
                            {
                                differs = !upperName.Equals("DATETIME");
                                if (!differs)
                                {
                                    declaration = "datetime";
                                }
                                else
                                {
                                    // Both BOOLEAN and BOOL give TINYINT(1). Any name not listed,
                                    // including a null one, gives TEXT.
                                    differs = !upperName.Equals("BOOLEAN") && !upperName.Equals("BOOL");
                                    if (!differs)
                                    {
                                        declaration = "TINYINT(1)";
                                    }
                                    else
                                    {
                                        declaration = "TEXT";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return declaration;
        }

        /// <summary>
        /// Returns a bare SQL type name and fills precision[0] and precision[1] with two size
        /// values, where -1 means none. DOUBLE and DECIMAL give 10 and 5, the integer names give 10
        /// and 0, BOOLEAN gives 1 and -1, and strings and dates give -1 and -1. The array must hold
        /// at least two elements, and typeName must not be null because ToUpper is called on it
        /// directly.
        /// </summary>
        public static string GetSqlTypeName(string typeName, int[] precision)
        {
            string upperName = typeName.ToUpper();
            string sqlName;
            bool differs = !upperName.StartsWith("SYSTEM.");
            if (!differs)
            {
                upperName = XFY.A(upperName, 7);
            }
            differs = !upperName.Equals("STRING");
            if (!differs)
            {
                precision[0] = -1;
                precision[1] = -1;
                sqlName = "varchar";
            }
            else
            {
                differs = !upperName.Equals("DOUBLE");
                if (!differs)
                {
                    precision[0] = 10;
                    precision[1] = 5;
                    sqlName = "double";
                }
                else
                {
                    differs = !upperName.Equals("DECIMAL");
                    if (!differs)
                    {
                        precision[0] = 10;
                        precision[1] = 5;
                        sqlName = "decimal";
                    }
                    else
                    {
                        differs = !upperName.Equals("INT") && !upperName.Equals("INT32") && !upperName.Equals("INTEGER") && !upperName.Equals("LONG");
                        if (!differs)
                        {
                            precision[0] = 10;
                            precision[1] = 0;
                            sqlName = "int";
                        }
                        else
                        {
                            differs = !upperName.Equals("DATE");
                            if (!differs)
                            {
                                precision[0] = -1; precision[1] = -1;
                                sqlName = "date";
                            }
                            else
                            {
                                differs = !upperName.Equals("DATETIME");
                                if (!differs)
                                {
                                    precision[0] = -1;
                                    precision[1] = -1;
                                    sqlName = "datetime";
                                }
                                else
                                {
                                    differs = !upperName.Equals("BOOLEAN");
                                    if (!differs)
                                    {
                                        precision[0] = 1;
                                        precision[1] = -1;
                                        sqlName = "TINYINT";
                                    }
                                    else
                                    {
                                        // No precision is written on this path, so the array keeps
                                        // whatever the caller put in it.
                                        sqlName = "TEXT";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return sqlName;
        }

        /// <summary>
        /// Maps a type name to an integer type code; typeName must not be null. LONG gets 8, while
        /// INT, INT32 and INTEGER get 3. DECIMAL is not listed, so it falls to 253 along with
        /// STRING and every other unmatched name.
        /// </summary>
        public static int GetTypeCode(string typeName)
        {
            string upperName = typeName.ToUpper();
            int typeCode;
            bool differs = !upperName.StartsWith("SYSTEM.");
            if (!differs)
            {
                upperName = XFY.A(upperName, 7);
            }
            differs = !upperName.Equals("STRING");
            if (!differs)
            {
                // 253 is one of the codes that WriteValue and ParseValue treat as text, so unknown
                // names end up handled as strings.
                typeCode = 253;
            }
            else
            {
                differs = !upperName.Equals("DOUBLE");
                if (!differs)
                {
                    typeCode = 5;
                }
                else
                {
                    differs = !upperName.Equals("INT") && !upperName.Equals("INT32") && !upperName.Equals("INTEGER");
                    if (!differs)
                    {
                        typeCode = 3;
                    }
                    else
                    {
                        differs = !upperName.Equals("LONG");
                        if (!differs)
                        {
                            typeCode = 8;
                        }
                        else
                        {
                            differs = !upperName.Equals("DATE");
                            if (!differs)
                            {
                                typeCode = 10;
                            }
                            else
                            {
                                differs = !upperName.Equals("DATETIME");
                                if (!differs)
                                {
                                    typeCode = 12;
                                }
                                else
                                {
                                    differs = !upperName.Equals("BOOLEAN");
                                    if (!differs)
                                    {
                                        typeCode = 1;
                                    }
                                    else
                                    {
                                        typeCode = 253;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return typeCode;
        }

        /// <summary>
        /// Parses text into a value of the given type code and passes it to writer in a per-type
        /// call sequence. ParseValue never fails on bad text, so a malformed number is written as
        /// its zero default: type 3 with "42" calls writer.G(42), while type 3 with "abc" calls
        /// writer.G(0). Only IOException is caught, and it is swallowed, so the caller gets no sign
        /// that a write failed.
        /// </summary>
        public static void WriteValue(int type, pWG writer, int length, string text)
        {
            try
            {
                object value = ParseValue(type, text);
                DateTimeValue date;
                int selector = type;
                switch (selector)
                {
                    case 1:
                        // Each cast matches the boxed type that ParseValue returns for the same
                        // code (for example a byte for 1 and a short for 2), so the unboxing
                        // succeeds.
                        writer.p((int)(byte)value);
                        break;
                    case 2:
                        writer.E((int)(short)value);
                        break;
                    case 4:
                        writer.f((float)value);
                        break;
                    case 5:
                        writer.w((double)value);
                        break;
                    // Codes 6, 9, 13 and 14, and any code without a case, pass nothing to writer.
                    case 6:
                        break;
                    case 3:
                        writer.G((int)value);
                        break;
                    case 8:
                        writer.N((long)value);
                        break;
                    case 15:
                    case 253:
                    case 254:
                        // For these codes ParseValue returns the text unchanged, so a null text
                        // reaches writer.o as null, together with the caller's length.
                        writer.o((string)value, length);
                        break;
                    case 10:
                        // ParseValue falls back to DefaultDate for dates, so date is never null
                        // here. The sequence is a leading 4, the year through E, then month and
                        // day through p.
                        date = (DateTimeValue)value;
                        writer.p(4);
                        writer.E(date.GetYear());
                        writer.p(date.GetMonth());
                        writer.p(date.GetDay());
                        break;
                    case 11:
                        date = (DateTimeValue)value;
                        // Time-only values start with 12 and five zero bytes, then hour, minute
                        // and second, then the millisecond count. The year, month and day of date
                        // are not passed.
                        writer.p(12);
                        writer.RM(new byte[5]);
                        writer.p(date.GetHour());
                        writer.p(date.GetMinute());
                        writer.p(date.GetSecond());
                        writer.G(date.GetMillisecond());
                        break;
                    case 7:
                    case 12:
                        date = (DateTimeValue)value;
                        // Codes 7 and 12 start with 11, then year, month, day, hour, minute and
                        // second, then milliseconds. A value from the int constructors or from
                        // ParseExact has zero milliseconds.
                        writer.p(11);
                        writer.E(date.GetYear());
                        writer.p(date.GetMonth());
                        writer.p(date.GetDay());
                        writer.p(date.GetHour());
                        writer.p(date.GetMinute());
                        writer.p(date.GetSecond());
                        writer.G(date.GetMillisecond());
                        break;
                    case 9:
                        break;
                    case 13:
                        break;
                    case 14:
                        break;
                }
            }
            catch (System.IO.IOException)
            {
            }
        }

        /// <summary>
        /// Reads one value of the given type code from reader; the string codes pass the caller's
        /// length to reader.p. An IOException yields null. Any other exception passes to the
        /// caller, such as the ArgumentOutOfRangeException a DateTimeValue constructor throws for a
        /// month of 13. Code 6 and any code without a case return null without touching the reader.
        /// </summary>
        public static object ReadValue(int type, pWW reader, int length)
        {
            int valueLength, year, month, day;
            byte[] dayBytes;
            int hour, minute, second, fraction;
            object result;
            try
            {
                int selector = type;
                switch (selector)
                {
                    case 1:
                        result = reader.T();
                        break;
                    case 2:
                        result = reader.K();
                        break;
                    case 4:
                        result = reader.A();
                        break;
                    case 5:
                        result = reader.G();
                        break;
                    case 6:
                        result = null;
                        break;
                    case 3:
                        result = reader.m();
                        break;
                    case 8:
                        result = reader.i();
                        break;
                    case 15:
                    // 252 is accepted here together with the three codes that WriteValue and
                    // ParseValue treat as text.
                    case 252:
                    case 253:
                    case 254:
                        result = reader.p(length);
                        break;
                    case 10:
                        // The named fields are read in the same order that WriteValue sends them
                        // for type 10: leading value, year, month, day.
                        valueLength = reader.T();
                        year = reader.K();
                        month = reader.T();
                        day = reader.T();
                        result = new DateTimeValue(year, month, day);
                        break;
                    case 11:
                        valueLength = reader.T();
                        dayBytes = reader.r(5);
                        hour = reader.T();
                        minute = reader.T();
                        second = reader.T();
                        fraction = reader.m();
                        // The result holds only hour, minute and second, set on the same day as
                        // DefaultDate. It carries no milliseconds, here or for codes 7 and 12,
                        // because the six-argument constructor sets them to zero.
                        result = new DateTimeValue(1970, 1, 1, hour, minute, second);
                        break;
                    case 7:
                    case 12:
                        valueLength = reader.T();
                        year = reader.K();
                        month = reader.T();
                        day = reader.T();
                        hour = reader.T();
                        minute = reader.T();
                        second = reader.T();
                        fraction = reader.m();
                        result = new DateTimeValue(year, month, day, hour, minute, second);
                        break;
                    default:
                        result = null;
                        break;
                }
            }
            catch (System.IO.IOException)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Turns text for a column of the given type code into the canonical string form. Null
        /// always gives null. Empty text gives null unless the code is 254, 253 or 15, in which
        /// case the empty string is returned as is.
        /// </summary>
        public static string NormalizeValue(int type, string text)
        {
            string result;
            bool hasText = !(text == null);
            if (!hasText)
            {
                result = null;
            }
            else
            {
                hasText = text.Length > 0 || type == 254 || type == 253 || type == 15;
                if (!hasText)
                {
                    result = null;
                }
                else
                {
                    int selector = type;
                    switch (selector)
                    {
                        case 12:
                            // Dates are reparsed with no format and rewritten, so any parseable
                            // form comes out as yyyy-MM-dd HH:mm:ss for 12 and yyyy-MM-dd for 10.
                            // Unparseable text such as "abc" becomes DefaultDate's string rather
                            // than null.
                            result = ParseDate(text, null, DefaultDate).ToDateTimeString();
                            break;
                        case 10:
                            result = ParseDate(text, null, DefaultDate).ToDateString();
                            break;
                        case 16:
                            // Code 16 gives "1" when XFY.i returns true for text with either
                            // "true" or "1", and "0" otherwise, so every non-empty text maps to
                            // one of those two.
                            result = XFY.i(text, "true") || XFY.i(text, "1") ? "1" : "0";
                            break;
                        default:
                            // Any other code, including 7 and 11, returns the text untouched.
                            result = text;
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Converts text into the boxed value WriteValue expects for a type code: byte for 1, short
        /// for 2, float for 4, double for 5, int for 3, long for 8, the string itself for 15, 253
        /// and 254, and a DateTimeValue for 7, 10, 11 and 12. Numeric text that does not parse
        /// gives zero and date text gives DefaultDate. Apart from null text for the string codes,
        /// null comes only from 6 and from codes without a case.
        /// </summary>
        public static object ParseValue(int type, string text)
        {
            object value;
            int selector = type;
            switch (selector)
            {
                case 1:
                    value = ParseByte(text, 0);
                    break;
                case 2:
                    value = ParseShort(text, 0);
                    break;
                case 4:
                    value = ParseFloat(text, 0.0F);
                    break;
                case 5:
                    value = ParseDouble(text, 0.0D);
                    break;
                case 6:
                    value = null;
                    break;
                case 3:
                    value = ParseInt(text, 0);
                    break;
                case 8:
                    value = ParseLong(text, 0);
                    break;
                case 15:
                case 253:
                case 254:
                    value = text;
                    break;
                case 7:
                case 10:
                case 11:
                case 12:
                    value = ParseDate(text, null, DefaultDate);
                    break;
                default:
                    value = null;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Each Parse helper returns defaultValue on any exception, so null, malformed and
        /// out-of-range text all give the default; for example, ParseByte("300", 0) overflows a
        /// byte and returns 0. Parsing uses the current culture, as the Parse overloads without a
        /// provider do.
        /// </summary>
        public static byte ParseByte(string text, byte defaultValue)
        {
            try
            {
                return System.Byte.Parse(text);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static short ParseShort(string text, short defaultValue)
        {
            try
            {
                return System.Int16.Parse(text);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static double ParseDouble(string text, double defaultValue)
        {
            try
            {
                return System.Double.Parse(text);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static float ParseFloat(string text, float defaultValue)
        {
            try
            {
                return System.Single.Parse(text);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static int ParseInt(string text, int defaultValue)
        {
            try
            {
                return System.Int32.Parse(text);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        public static long ParseLong(string text, long defaultValue)
        {
            try
            {
                return System.Int64.Parse(text);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// A null or empty format selects the free-form DateTimeValue.Parse; otherwise ParseExact
        /// is used with that format. Any exception from either, including the XeW that Parse
        /// throws, returns defaultValue, which is itself null if the caller passes null.
        /// </summary>
        public static DateTimeValue ParseDate(string text, string format, DateTimeValue defaultValue)
        {
            DateTimeValue result;
            try
            {
                bool noFormat = format == null || !(format.Length > 0);
                if (!noFormat)
                {
                    result = DateTimeValue.ParseExact(text, format);
                }
                else
                {
                    result = DateTimeValue.Parse(text);
                }
            }
            catch (System.Exception)
            {
                result = defaultValue;
            }
            return result;
        }
    }
}
