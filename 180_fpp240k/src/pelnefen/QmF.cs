/*
 * Maps database column metadata to value types and type names, and turns raw text values, mostly
 * interval text, into .NET values. A static table indexed by type code plus del picks a converter.
 * The integer and TimeSpan converters all go through ParseIntervalSeconds, which splits the text
 * into year, month, day and clock parts and sums their seconds. Static predicates test a column's
 * type code and its "native type" property. The only instance state is the keepNativeTypeNames
 * flag set by F, which changes what wf reports.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace pelnefen
{
internal class QmF : Gn
{
    /// <summary>
    /// Length of the converter table; pa gives null for any type whose slot falls outside 1 to C -
    /// 1.
    /// </summary>
    public static int         C    = 2200;
    /// <summary>
    /// Offset added to a type code to get its converter slot, so negative codes still land on a
    /// positive index: -99 maps to slot 1.
    /// </summary>
    public static int         del  = 100;

    /// <summary>
    /// Native type names that wf reports upper-cased when native names are not kept; other names
    /// give null.
    /// </summary>
    private static HashSet <string>      upperCaseTypes          = new HashSet <string>();
    /// <summary>
    /// Matches optional year, month, day and hh:mm:ss parts in that order, each optionally signed;
    /// capture groups 1 to 4 are those parts, and ParseIntervalPart relies on that numbering.
    /// </summary>
    private static Regex                 intervalRegex           = new Regex("^([-,+]?\\d+\\s*year[s]?)?\\s*([-,+]?\\d+\\s*mon[s]?)?\\s*([-,+]?\\d+\\s*day[s]?)?\\s*([+,-]?\\d{2,}:\\d{2}:\\d{2})?\\b");
    private static Regex                 unitRegex               = new Regex("^(\\d+)(\\s*\\D+)\\b");
    private static Regex                 timeRegex               = new Regex("^(\\d{2,}):(\\d{2}):(\\d{2})\\b");
    /// <summary>
    /// Seconds per year, month, day, hour, minute and second, indexed by capture group minus one; a
    /// month counts as 30 days and a year as 12 such months, so 1 year is 31104000 seconds.
    /// </summary>
    private static int[]                 secondsPerUnit          = new int[]{ 30 * 24 * 3600 * 12, 30 * 24 * 3600, 24 * 3600, 3600, 60, 1 };
    private        bool                  keepNativeTypeNames;

    /// <summary>
    /// Sparse table indexed by type code plus del; unset slots stay null and make pa return null.
    /// </summary>
    private static ValueConverter[] converters = new ValueConverter[C];
    private static AeA[] odbcTypes;
    private static long ticksPerMillisecond          = 10000L;

    static QmF()
    {
        // Codes -99, 13 and 17 parse interval text into a TimeSpan, while 12, 11, 10 and 2 give
        // the same seconds as long, int, short and byte.
        converters[-99 + del]  = ValueConverter.AsTimeSpan;
        converters[13 + del]   = ValueConverter.AsTimeSpan;
        converters[16 + del]   = ValueConverter.AsString;
        converters[12 + del]   = ValueConverter.AsLong;
        converters[11 + del]   = ValueConverter.AsInt;
        converters[10 + del]   = ValueConverter.AsShort;
        converters[2 + del]    = ValueConverter.AsByte;
        converters[17 + del]   = ValueConverter.AsTimeSpan;
        converters[6 + del]    = ValueConverter.AsDateTime;

        upperCaseTypes.Add("timetz");
        upperCaseTypes.Add("geometry");
        upperCaseTypes.Add("super");
        upperCaseTypes.Add("point");
        upperCaseTypes.Add("line");
        upperCaseTypes.Add("lseg");
        upperCaseTypes.Add("box");
        upperCaseTypes.Add("path");
        upperCaseTypes.Add("polygon");
        upperCaseTypes.Add("circle");

        // Fixed type descriptions that Mv returns for odbc connections; several type names appear
        // under two different codes.
        odbcTypes = new AeA[]{ new AeA("int8", -5, 19, null, null, null, 1, false, 2, false, false, false, null, 0, 0, -5, null, 10, 0), new AeA("bool", -7, 5, 
        "'", "'", null, 1, false, 2, null, false, false, null, 0, 0, 12, null, null, 0), new AeA("char", 1, 255, "'", "'", 
        "max. length", 1, true, 3, null, false, null, null, null, null, -8, null, null, 0), new AeA("date", 91, 10, "'", "'", 
        null, 1, false, 2, null, false, false, null, null, null, 9, 1, null, 0), new AeA("date", 9, 10, "'", "'", null, 
        1, false, 2, null, false, false, null, null, null, 9, 1, null, 0), new AeA("numeric", 3, 28, null, null, "precision, scale", 
        1, false, 2, false, false, false, null, 0, 6, 2, null, 10, 0), new AeA("float8", 8, 17, null, null, null, 
        1, false, 2, false, false, false, null, 0, 0, 6, null, 10, 0), new AeA("float8", 6, 17, null, null, null, 
        1, false, 2, false, false, false, null, 0, 0, 6, null, 10, 0), new AeA("int4", 4, 10, null, null, null, 
        1, false, 2, false, false, false, null, 0, 0, 4, null, 10, 0), new AeA("bytea", -4, -4, "'", "'", null, 
        1, false, 2, null, false, null, null, null, null, -4, null, null, 0), new AeA("text", -1, 8190, "'", "'", null, 
        1, true, 3, null, false, null, null, null, null, -10, null, null, 0), new AeA("numeric", 2, 28, null, null, "precision, scale", 
        1, false, 2, false, false, false, null, 0, 6, 2, null, 10, 0), new AeA("float4", 7, 9, null, null, null, 
        1, false, 2, false, false, false, null, 0, 0, 7, null, 10, 0), new AeA("int2", 5, 5, null, null, null, 
        1, false, 2, false, false, false, null, 0, 0, 5, null, 10, 0), new AeA("time", 92, 8, "'", "'", null, 
        1, false, 2, null, false, false, null, null, null, 9, 2, null, 0), new AeA("timestamptz", 93, 26, "'", "'", null, 
        1, false, 2, null, false, false, null, 0, 38, 9, 3, null, 0), new AeA("time", 10, 8, "'", "'", null, 
        1, false, 2, null, false, false, null, null, null, 9, 2, null, 0), new AeA("timestamptz", 11, 26, "'", "'", null, 
        1, false, 2, null, false, false, null, 0, 38, 9, 3, null, 0), new AeA("int2", -6, 5, null, null, null, 
        1, false, 2, false, false, false, null, 0, 0, 5, null, 10, 0), new AeA("bytea", -3, -4, "'", "'", null, 
        1, false, 2, null, false, null, null, null, null, -4, null, null, 0), new AeA("varchar", 12, 255, "'", "'", "max. length", 
        1, true, 3, null, false, null, null, null, null, -9, null, null, 0), new AeA("char", -8, 255, "'", "'", "max. length", 
        1, true, 3, null, false, null, null, null, null, -8, null, null, 0), new AeA("varchar", -9, 255, "'", "'", "max. length", 
        1, true, 3, null, false, null, null, null, null, -9, null, null, 0), new AeA("text", -10, 8190, "'", "'", null, 
        1, true, 3, null, false, null, null, null, null, -10, null, null, 0), new AeA("uuid", -11, 37, "'", "'", null, 
        1, false, 2, null, false, null, null, null, null, -11, null, null, 0)
        };
    }

    /// <summary>
    /// Needs both type code 16 and the exact native type "interval"; Oe relies on this.
    /// </summary>
    public static bool J (ArO column)
    {
        bool matches = column.d() == 16 && HasNativeType(column, "interval");

        return matches;
    }

    /// <summary>
    /// Y and o share type code 7 and differ only by native type, so one column never matches both.
    /// </summary>
    public static bool Y (ArO column)
    {
        bool matches = column.d() == 7 && HasNativeType(column, "numeric");

        return matches;
    }

    public static bool T (ArO column)
    {
        bool matches = column.d() == 1 && HasNativeType(column, "bytea");

        return matches;
    }

    public static bool o (ArO column)
    {
        bool matches = column.d() == 7 && HasNativeType(column, "money");

        return matches;
    }

    /// <summary>
    /// W, E and K check the type code only, ignoring the native type.
    /// </summary>
    public static bool W (ArO column)
    {
        bool matches = column.d() == 6;

        return matches;
    }

    public static bool E (ArO column)
    {
        bool matches = column.d() == 5;

        return matches;
    }

    public static bool K (ArO column)
    {
        bool matches = column.d() == 17;

        return matches;
    }

    /// <summary>
    /// Exact, case-sensitive comparison; a column without a "native type" property gives false.
    /// </summary>
    private static bool HasNativeType (ArO column, string typeName)
    {
        string nativeType = column.Nk("native type");
        bool matches = nativeType != null && nativeType.Equals(typeName);

        return matches;
    }

    /// <summary>
    /// Sums the seconds of every matched part, e.g. "1 year 2 mons 3 days 04:05:06" gives 31104000
    /// + 5184000 + 259200 + 14706 = 36561906. Text the regex cannot match from its start yields 0.
    /// </summary>
    private static long ParseIntervalSeconds (string text)
    {
        Match match = intervalRegex.Match(text);
        long  result;

        if (!match.Success)
        {
            result = 0L;
        }
        else
        {
            long total = 0L;
            var  groups = match.Groups;
            // Group 0 is the whole match, so parts start at 1, and the index tells
            // ParseIntervalPart which unit applies.
            for(int index = 1; index < groups.Count; index++)
            {
                var  group = groups[index];

                if (group == null || !group.Success)
                {
                    continue;
                }

                string part = group.Value;
                int  sign = 1;

                // The sign is stripped here and applied to the part's total, so "-1 day" adds
                // -86400; a minus on the clock part negates hours, minutes and seconds together.
                if (part.StartsWith("+"))
                {
                    part = FeQ.n(part, 1);
                }
                else if (part.StartsWith("-"))
                {
                    part = FeQ.n(part, 1);
                    sign = -1;
                }

                total += sign * ParseIntervalPart(index, part);
            }

            result = total;
        }

        return result;
    }

    /// <summary>
    /// Positions 1 to 3 multiply the leading number by that unit's seconds; position 4 sums hours,
    /// minutes and seconds, stepping through secondsPerUnit from index 3.
    /// </summary>
    private static int ParseIntervalPart (int position, string part)
    {
        Match match = position < 4?unitRegex.Match(part) : timeRegex.Match(part);
        int    unit;
        int    result;

        if (!match.Success)
        {
            result = 0;
        }
        else
        {
            unit = position - 1;
            if (position < 4)
            {
                string amount = match.Groups[1].Value;

                // int.Parse throws on a number beyond the int range; e.g. "3 days" gives 3 * 86400
                // = 259200.
                result = int.Parse(amount) * secondsPerUnit[unit];
            }
            else
            {
                int seconds = 0;

                // Example: "04:05:06" walks units 3, 4 and 5: 4*3600 + 5*60 + 6 = 14706.
                for(int index = 1; index < match.Groups.Count; ++index,++unit)
                {
                    string amount = match.Groups[index].Value;

                    seconds += int.Parse(amount) * secondsPerUnit[unit];
                }

                result = seconds;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the same shared static odbcTypes array on each call when hP.@is matches "odbc"
    /// against r(); otherwise returns the base list.
    /// </summary>
    public override AeA[] Mv ()
    {
        AeA[]  result;

        if (hP.@is("odbc", this.r()))
        {
            result = odbcTypes;
        }
        else
        {
            result = base.Mv();
        }

        return result;
    }

    /// <summary>
    /// Type -99 always reports the raw native type. Other types report it raw only after F(true);
    /// otherwise only names in upperCaseTypes come back upper-cased, e.g. "point" gives "POINT" and
    /// "int4" gives null.
    /// </summary>
    public override string wf (ArO column)
    {
        string  result;
        if (column.d() == -99)
        {
            result = column.Nk("native type");
        }
        else
        {
            string nativeType = column.Nk("native type");

            if (keepNativeTypeNames)
            {
                result = nativeType;
            }
            else
            {
                result = nativeType != null?upperCaseTypes.Contains(nativeType)?nativeType.ToUpper() : null : null;
            }
        }

        return result;
    }

    public override bool Oe (ArO column, int index)
    {
        bool isInterval = J(column);

        return isInterval;
    }

    /// <summary>
    /// A null value, an out-of-range slot or an empty slot gives null. A non-null value that is not
    /// a string makes the cast throw InvalidCastException.
    /// </summary>
    public override object pa (object value, ArO column, int type)
    {
        int slot = type + del;
        object result;

        if (value == null)
        {
            result = null;
        }
        else
        {
            ValueConverter  converter = slot > 0 && slot < converters.Length?converters[slot] : null;

            result = converter == null?null : converter.ConvertValue((string)value);
        }

        return result;
    }

    /// <summary>
    /// Affects only later wf calls on this instance.
    /// </summary>
    public void F (bool keepNames)
    {
        this.keepNativeTypeNames = keepNames;
    }

    /// <summary>
    /// Parses with Vn.A. When the text has more than three characters after a dot, the millisecond
    /// part is replaced by microseconds read from up to six fractional digits. Any exception yields
    /// a TimeSpan built from a fixed fallback dK instead of propagating.
    /// </summary>
    public static TimeSpan Q (string text)
    {
        TimeSpan  result;

        try
        {
            dK parsed = Vn.A(text, 0L);

            if (hP.ul(text))
            {
                result = new TimeSpan(parsed.T());
            }
            else
            {
                int dot = text.IndexOf('.');
                // Counts every character after the dot, trailing non-digits included; the loop
                // below stops at the first non-digit.
                int digits = text.Length - dot - 1;

                if (dot < 0 || digits <= 3)
                {
                    result = new TimeSpan(parsed.T());
                }
                else
                {
                    dot += 1;
                    string fraction = FeQ.n(text, dot);
                    int  weight = 100000;
                    int  microseconds = 0;

                    // Digit weights run from 100000 down to 1, so "123456" gives 123456
                    // microseconds; a seventh digit gets weight 0 and adds nothing.
                    for(int index = 0; index < digits; index++)
                    {
                        char  c = fraction[index];

                        if (!char.IsDigit(c))
                        {
                            break;
                        }

                        microseconds += ((byte)c - 48) * weight;
                        weight /= 10;
                    }

                    // Drops the Jl() milliseconds as ticks and adds the microseconds back as
                    // ticks: 123456 us * 10000 / 1000 = 1234560 ticks.
                    long  ticks = parsed.T() - parsed.Jl() * ticksPerMillisecond + (microseconds * ticksPerMillisecond) / 1000;

                    result = new TimeSpan(ticks);
                }
            }
        }
        catch (Exception)
        {
            dK fallback = new dK(1, 1, 1, 0, 0, 0, 0);

            fallback.nL(2);
            result = new TimeSpan(fallback.T());
        }

        return result;
    }
    private abstract class ValueConverter
    {
        public abstract object ConvertValue (string text);

        protected ValueConverter ()
        {
        }

        public static StringConverter AsString = new StringConverter();
        public static LongConverter AsLong = new LongConverter();
        public static IntConverter AsInt = new IntConverter();
        public static ShortConverter AsShort = new ShortConverter();
        public static ByteConverter AsByte = new ByteConverter();
        public static TimeSpanConverter AsTimeSpan = new TimeSpanConverter();
        public static DateTimeConverter AsDateTime = new DateTimeConverter();
    }

    private sealed class StringConverter : ValueConverter
    {
        public override object ConvertValue (string text)
        {
            object value = text;

            return value;
        }

        public StringConverter ()
        {
        }
    }

    /// <summary>
    /// Base of the int, short, byte and TimeSpan converters, which each narrow or wrap the seconds
    /// returned here.
    /// </summary>
    private class LongConverter : ValueConverter
    {
        public override object ConvertValue (string text)
        {
            long seconds = QmF.ParseIntervalSeconds(text);
            object value = seconds;

            return value;
        }

        public LongConverter ()
        {
        }
    }

    private sealed class IntConverter : LongConverter
    {
        public override object ConvertValue (string text)
        {
            long seconds = (long)base.ConvertValue(text);
            object value = (int)seconds;

            return value;
        }

        public IntConverter ()
        {
        }
    }

    private sealed class ShortConverter : LongConverter
    {
        public override object ConvertValue (string text)
        {
            long seconds = (long)base.ConvertValue(text);
            object value = (short)seconds;

            return value;
        }

        public ShortConverter ()
        {
        }
    }

    private sealed class ByteConverter : LongConverter
    {
        public override object ConvertValue (string text)
        {
            long seconds = (long)base.ConvertValue(text);
            object value = (byte)seconds;

            return value;
        }

        public ByteConverter ()
        {
        }
    }

    private sealed class TimeSpanConverter : LongConverter
    {
        public override object ConvertValue (string text)
        {
            long seconds = (long)base.ConvertValue(text);
            // A tick is 100 ns, so each second is 10^7 ticks; 90 gives 1 minute 30 seconds.
            object value = new TimeSpan(seconds * 10000000L);

            return value;
        }

        public TimeSpanConverter ()
        {
        }
    }

    private sealed class DateTimeConverter : ValueConverter
    {
        public override object ConvertValue (string text)
        {
            object value = default(DateTime);

            return value;
        }

        public DateTimeConverter ()
        {
        }
    }
}
}
