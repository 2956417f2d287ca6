/*
 * Maps formatter names to the types that implement them. The table is a static KeyValueStore built
 * on the first call to GetFormatterType and reused for the life of the process. A name not in the
 * table is handed to FormatterLookup.FindFormatterType, so the built-in table takes precedence for
 * every name it holds.
 */
using System;

namespace Formatters
{
    /// <summary>
    /// Holds no instance state; it is used only through its static method.
    /// </summary>
    internal class FormatterRegistry
    {
        /// <summary>
        /// Null until the first lookup; after that it holds the built-in table, which the shown
        /// code never rebuilds or clears.
        /// </summary>
        private static KeyValueStore<string, Type> formatters = null;

        /// <summary>
        /// Keys are the full prefixed upper-case form, such as MELMETRO.FORMATTERS.LEFT. A bare
        /// LEFT therefore does not match here and goes to the fallback lookup.
        /// </summary>
        public static Type GetFormatterType(string name)
        {
            // The table is built lazily, so no formatter types are touched until a lookup is made.
            if (formatters == null)
            {
                formatters = new KeyValueStore<string, Type>();
                // Several keys carry a trailing 2, such as ABS2, CEILING2 and CHAR2, and match
                // only under that exact spelling. A lookup for ABS does not hit this entry.
                formatters.Put("MELMETRO.FORMATTERS.ABS2", typeof(AbsFunction));
                formatters.Put("MELMETRO.FORMATTERS.ACOS", typeof(AcosFunction));
                formatters.Put("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFunction));
                formatters.Put("MELMETRO.FORMATTERS.ASIN", typeof(AsinFunction));
                formatters.Put("MELMETRO.FORMATTERS.ATAN", typeof(AtanFunction));
                formatters.Put("MELMETRO.FORMATTERS.ATN2", typeof(Atan2Function));
                formatters.Put("MELMETRO.FORMATTERS.CEILING2", typeof(CeilingFunction));
                formatters.Put("MELMETRO.FORMATTERS.CHAR2", typeof(CharFunction));
                formatters.Put("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFunction));
                formatters.Put("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFunction));
                formatters.Put("MELMETRO.FORMATTERS.CONTAINS2", typeof(ContainsFunction));
                formatters.Put("MELMETRO.FORMATTERS.COS", typeof(CosFunction));
                formatters.Put("MELMETRO.FORMATTERS.COT", typeof(CotFunction));
                // The date and time keys map one to one onto their own types, including the
                // separate DATETIME2FROMPARTS and DATETIMEFROMPARTS entries.
                formatters.Put("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFunction));
                formatters.Put("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFunction));
                formatters.Put("MELMETRO.FORMATTERS.DATEADD2", typeof(DateAddFunction));
                formatters.Put("MELMETRO.FORMATTERS.DATEDIFF2", typeof(DateDiffFunction));
                formatters.Put("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(DateFromPartsFunction));
                formatters.Put("MELMETRO.FORMATTERS.DATENAME", typeof(DateNameFunction));
                formatters.Put("MELMETRO.FORMATTERS.DATEPART", typeof(DatePartFunction));
                formatters.Put("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(DateTime2FromParts));
                formatters.Put("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(DateTimeFromParts));
                // Every key in this table is distinct, so no Put replaces another and the
                // placement of an entry has no effect.
                formatters.Put("MELMETRO.FORMATTERS.FROM_UNIXTIME", typeof(FromUnixTimeFunction));
                formatters.Put("MELMETRO.FORMATTERS.DAY2", typeof(DayFunction));
                formatters.Put("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFunction));
                formatters.Put("MELMETRO.FORMATTERS.EOMONTH", typeof(EomonthFunction));
                formatters.Put("MELMETRO.FORMATTERS.ENDSWITH2", typeof(EndsWithFunction));
                formatters.Put("MELMETRO.FORMATTERS.EXP", typeof(ExpFunction));
                formatters.Put("MELMETRO.FORMATTERS.EXPR2", typeof(ExprFunction));
                formatters.Put("MELMETRO.FORMATTERS.FLOOR2", typeof(FloorFunction));
                formatters.Put("MELMETRO.FORMATTERS.FORMAT", typeof(FormatFunction));
                formatters.Put("MELMETRO.FORMATTERS.GETDATE", typeof(GetDateFunction));
                formatters.Put("MELMETRO.FORMATTERS.GETUTCDATE", typeof(GetUtcDateFunction));
                formatters.Put("MELMETRO.FORMATTERS.INDEXOF", typeof(IndexOfFunction));
                formatters.Put("MELMETRO.FORMATTERS.ISDATE", typeof(IsDateFunction));
                formatters.Put("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFunction));
                // Each JSON aggregate has its own type: SUM, AVG, MIN, MAX and COUNT, with EXTRACT
                // separate as well.
                formatters.Put("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFunction));
                formatters.Put("MELMETRO.FORMATTERS.JSON_SUM", typeof(JsonSumFunction));
                formatters.Put("MELMETRO.FORMATTERS.JSON_AVG", typeof(JsonAvgFunction));
                formatters.Put("MELMETRO.FORMATTERS.JSON_MIN", typeof(JsonMinFunction));
                formatters.Put("MELMETRO.FORMATTERS.JSON_MAX", typeof(JsonMaxFunction));
                formatters.Put("MELMETRO.FORMATTERS.JSON_COUNT", typeof(JsonCountFunction));
                formatters.Put("MELMETRO.FORMATTERS.LEFT", typeof(LeftFunction));
                formatters.Put("MELMETRO.FORMATTERS.LEN", typeof(LenFunction));
                formatters.Put("MELMETRO.FORMATTERS.LOG", typeof(LogFunction));
                formatters.Put("MELMETRO.FORMATTERS.LOG10", typeof(Log10Function));
                formatters.Put("MELMETRO.FORMATTERS.LOWER", typeof(LowerFunction));
                formatters.Put("MELMETRO.FORMATTERS.LTRIM", typeof(LTrimFunction));
                formatters.Put("MELMETRO.FORMATTERS.MONTH2", typeof(MonthFunction));
                formatters.Put("MELMETRO.FORMATTERS.NCHAR", typeof(NCharFunction));
                formatters.Put("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFunction));
                formatters.Put("MELMETRO.FORMATTERS.PI", typeof(PiFunction));
                formatters.Put("MELMETRO.FORMATTERS.POWER", typeof(PowerFunction));
                formatters.Put("MELMETRO.FORMATTERS.QUOTENAME", typeof(QuoteNameFunction));
                formatters.Put("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFunction));
                formatters.Put("MELMETRO.FORMATTERS.RAND2", typeof(RandFunction));
                formatters.Put("MELMETRO.FORMATTERS.REPLACE2", typeof(ReplaceFunction));
                formatters.Put("MELMETRO.FORMATTERS.REPLICATE", typeof(ReplicateFunction));
                formatters.Put("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFunction));
                formatters.Put("MELMETRO.FORMATTERS.RIGHT", typeof(RightFunction));
                formatters.Put("MELMETRO.FORMATTERS.ROUND2", typeof(RoundFunction));
                // From here on, class names often drop the Function suffix. Callers see only the
                // key, so the class name matters only when this table is edited.
                formatters.Put("MELMETRO.FORMATTERS.RTRIM", typeof(RightTrim));
                formatters.Put("MELMETRO.FORMATTERS.SIGN", typeof(Sign));
                formatters.Put("MELMETRO.FORMATTERS.SIN", typeof(Sine));
                formatters.Put("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(SmallDateTimeFromParts));
                formatters.Put("MELMETRO.FORMATTERS.SOUNDEX", typeof(Soundex));
                formatters.Put("MELMETRO.FORMATTERS.SPACE", typeof(Space));
                formatters.Put("MELMETRO.FORMATTERS.SQRT2", typeof(SquareRoot));
                formatters.Put("MELMETRO.FORMATTERS.SQUARE", typeof(Square));
                formatters.Put("MELMETRO.FORMATTERS.STARTSWITH2", typeof(StartsWith));
                formatters.Put("MELMETRO.FORMATTERS.STR", typeof(Str));
                formatters.Put("MELMETRO.FORMATTERS.STUFF", typeof(Stuff));
                formatters.Put("MELMETRO.FORMATTERS.SUBSTRING2", typeof(Substring));
                formatters.Put("MELMETRO.FORMATTERS.SYSDATETIME", typeof(SysDateTime));
                formatters.Put("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(SysUtcDateTimeFunction));
                formatters.Put("MELMETRO.FORMATTERS.TAN", typeof(Tangent));
                formatters.Put("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromParts));
                formatters.Put("MELMETRO.FORMATTERS.TRIM2", typeof(Trim));
                formatters.Put("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringValue));
                formatters.Put("MELMETRO.FORMATTERS.UNICODE", typeof(Unicode));
                formatters.Put("MELMETRO.FORMATTERS.UPPER", typeof(Upper));
                // XML_EXTRACT is the only XML entry; the JSON entries above are separate types.
                formatters.Put("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtract));
                formatters.Put("MELMETRO.FORMATTERS.YEAR2", typeof(Year));
            }
            // Table hit first, then the external finder. Whatever the finder returns is passed
            // back unchanged.
            Type type;
            if (formatters.ContainsKey(name))
            {
                type = formatters.Get(name);
            }
            else
            {
                type = FormatterLookup.FindFormatterType(name);
            }
            return type;
        }
    }
}
