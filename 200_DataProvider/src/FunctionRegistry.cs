/*
 * Builds, on first request, one shared table that maps function names to the function objects used
 * in formula evaluation, and returns that same table on every later call. Each entry holds a
 * single instance that is reused for every lookup of that name. Several names are given separate
 * instances of the same class, so these aliases behave alike while remaining distinct entries. A
 * private lock guards the one-time build.
 */
using System;
using System.Collections.Generic;

namespace DataProvider {
  class FunctionRegistry {
    /// <summary>
    /// Null until the first GetFunctions call fills it; after that it is never replaced.
    /// </summary>
    private static OrderedMap<string, IDataNode> theHash;

    /// <summary>
    /// A private object used only to lock the lazy build, so no code outside this class can take
    /// the same lock.
    /// </summary>
    private static readonly object SyncRoot = new object();


    /// <summary>
    /// The null check and the build run under a lock, so the table is built once and only
    /// returned when it is complete.
    /// </summary>
    public static OrderedMap<string, IDataNode> GetFunctions() {
      lock (SyncRoot)
      if (theHash == null) {
        // Names match case-insensitively by the invariant culture, so "abs" and "ABS" find the same
        // entry.
        theHash = new OrderedMap<string, IDataNode>((IComparer<string>)StringComparer.InvariantCultureIgnoreCase);

        // EXPR is registered with the parameterless ExpressionFunction constructor, so its
        // IsAggregate returns false.
        theHash.Put22("ABS", new AbsFunction());
        theHash.Put22("EXPR", new ExpressionFunction());
        theHash.Put22("SUBSTRING", new SubstringFunction());
        theHash.Put22("JSON_ESCAPE", new JsonEscapeFunction());
        theHash.Put22("JSON_EXTRACT", new JsonExtractFunction());
        theHash.Put22("JSON_AVG", new JsonAvgFunction());
        theHash.Put22("JSON_COUNT", new JsonCountFunction());
        theHash.Put22("JSON_MAX", new JsonMaxFunction());
        theHash.Put22("JSON_MIN", new JsonMinFunction());
        theHash.Put22("JSON_SUM", new JsonSumFunction());

        theHash.Put22("CONCAT", new ConcatFunction());
        theHash.Put22("UPPER", new UpperFunction());
        theHash.Put22("ASCII", new AsciiFunction());
        theHash.Put22("CHAR", new CharFunction());
        theHash.Put22("CHARINDEX", new CharIndexFunction());
        theHash.Put22("INDEXOF", new IndexOfFunction());
        theHash.Put22("CONTAINS", new ContainsFunction());
        theHash.Put22("LEN", new LengthFunction());
        theHash.Put22("LTRIM", new LeftTrimFunction());
        theHash.Put22("NCHAR", new NcharFunction());
        theHash.Put22("SOUNDEX", new SoundexFunction());
        theHash.Put22("SPACE", new SpaceFunction());
        theHash.Put22("TRIM", new TrimFunction());
        theHash.Put22("RTRIM", new RtrimFunction());
        theHash.Put22("UNICODE", new UnicodeFunction());
        theHash.Put22("PATINDEX", new PatIndexFunction());
        theHash.Put22("STR", new StrFunction());
        theHash.Put22("QUOTENAME", new QuoteNameFunction());
        theHash.Put22("STUFF", new StuffFunction());
        theHash.Put22("REPLACE", new ReplaceFunction());
        // FORMAT tries a string input as a date first, then as an invariant-culture decimal, and
        // otherwise returns the input unchanged.
        theHash.Put22("FORMAT", new FormatFunction());
        theHash.Put22("REPLICATE", new ReplicateFunction());
        theHash.Put22("LEFT", new LeftFunction());
        theHash.Put22("REVERSE", new ReverseFunction());
        theHash.Put22("RIGHT", new RightFunction());
        theHash.Put22("LOWER", new LowerFunction());
        theHash.Put22("STARTSWITH", new StartsWithFunction());
        // ENDSWITH returns 1 or 0, not a boolean, and returns 0 when either argument passes
        // IsTrueValue; the comparison ignores case under the current culture.
        theHash.Put22("ENDSWITH", new EndsWithFunction());
        theHash.Put22("XML_ESCAPE", new XmlEscapeFunction());
        theHash.Put22("XML_EXTRACT", new XmlExtractFunction());
        theHash.Put22("TOSTRING", new ToStringFunction());

        theHash.Put22("CURRENT_TIMESTAMP", new CurrentTimestampFunction());
        theHash.Put22("DATEFROMPARTS", new DateFromPartsFunction());
        theHash.Put22("DATENAME", new DateNameFunction());
        theHash.Put22("DATEPART", new DatePartFunction());
        theHash.Put22("DATETIME2FROMPARTS", new DateTime2FromPartsFunction());
        // EOMONTH and LAST_DAY are separate instances of one class, so both take a date and an
        // optional month offset and return the last day of the resulting month.
        theHash.Put22("EOMONTH", new EndOfMonthFunction());
        theHash.Put22("LAST_DAY", new EndOfMonthFunction());
        theHash.Put22("SMALLDATETIMEFROMPARTS", new SmallDateTimeFromPartsFunction());

        theHash.Put22("ISALPHABETIC", new IsAlphabeticFunction());
        theHash.Put22("ISALPHANUMERIC", new IsAlphanumericFunction());
        theHash.Put22("ISDATE", new IsDateFunction());
        theHash.Put22("ISNUMERIC", new IsNumericFunction());

        theHash.Put22("SYSUTCDATETIME", new SysUtcDateTimeFunction());
        theHash.Put22("DATETIMEFROMPARTS", new DateTimeFromPartsFunction());
        theHash.Put22("TIMEFROMPARTS", new TimeFromPartsFunction());
        theHash.Put22("YEAR", new YearFunction());
        theHash.Put22("MONTH", new MonthFunction());
        // DAY and DAYOFMONTH give the same result, because DayOfMonthFunction forwards to its own
        // DayFunction instance.
        theHash.Put22("DAY", new DayFunction());
        theHash.Put22("DATEDIFF", new DateDiffFunction());
        theHash.Put22("DATEADD", new DateAddFunction());
        theHash.Put22("FROM_UNIXTIME", new FromUnixTimeFunction());

        theHash.Put22("ACOS", new AcosFunction());
        theHash.Put22("ASIN", new AsinFunction());
        theHash.Put22("ATAN", new AtanFunction());
        theHash.Put22("ATN2", new Atn2Function());
        theHash.Put22("CEILING", new CeilingFunction());
        // CEILING and CEIL share a class, but each has its own instance.
        theHash.Put22("CEIL", new CeilingFunction());
        theHash.Put22("COS", new CosFunction());
        theHash.Put22("COT", new CotFunction());
        theHash.Put22("DEGREES", new DegreesFunction());
        // EXP reads its argument as a double and returns e raised to that value.
        theHash.Put22("EXP", new ExpFunction());
        // FLOOR returns an int, not a double.
        theHash.Put22("FLOOR", new FloorFunction());
        theHash.Put22("LOG", new LogFunction());
        theHash.Put22("LOG10", new Log10Function());
        theHash.Put22("PI", new PiFunction());
        theHash.Put22("POWER", new PowerFunction());
        theHash.Put22("RADIANS", new RadiansFunction());
        theHash.Put22("RAND", new RandFunction());
        theHash.Put22("ROUND", new RoundFunction());
        theHash.Put22("SIGN", new SignFunction());
        theHash.Put22("SIN", new SinFunction());
        theHash.Put22("SQRT", new SqrtFunction());
        theHash.Put22("SQUARE", new SquareFunction());
        theHash.Put22("TAN", new TanFunction());

        theHash.Put22("CURRENT_DATE", new CurrentDateFunction());
        theHash.Put22("GETDATE", new GetDateFunction());
        theHash.Put22("GETUTCDATE", new GetUtcDateFunction());
        theHash.Put22("SYSDATETIME", new SysDateTimeFunction());
        theHash.Put22("STRTODATE", new StrToDateFunction());

        theHash.Put22("HEX", new HexFunction());

        // FDQUARTER, FDMONTH and FDWEEK each accept an optional count of quarters, months or weeks
        // to move by, and fall back to the current date through makeDate.
        theHash.Put22("FDQUARTER", new FirstDayOfQuarterFunction());
        theHash.Put22("LDQUARTER", new LastDayOfQuarterFunction());
        theHash.Put22("FDMONTH", new FirstDayOfMonthFunction());
        theHash.Put22("LDMONTH", new LastDayOfMonthFunction());
        theHash.Put22("FDWEEK", new FirstDayOfWeekFunction());
        theHash.Put22("LDWEEK", new LastDayOfWeekFunction());
        theHash.Put22("NEGATE", new NegateFunction());
        theHash.Put22("QUARTER", new QuarterFunction());
        theHash.Put22("MOD", new ModFunction());
        theHash.Put22("WEEK", new WeekFunction());
        theHash.Put22("HOUR", new HourFunction());
        theHash.Put22("MINUTE", new MinuteFunction());
        theHash.Put22("SECOND", new SecondFunction());
        // DAYOFWEEK is one-based, with Sunday as 1, unlike the zero-based getDayOfWeek used inside
        // the truncation functions.
        theHash.Put22("DAYOFWEEK", new DayOfWeekFunction());
        theHash.Put22("DAYOFMONTH", new DayOfMonthFunction());
        theHash.Put22("DAYOFYEAR", new DayOfYearFunction());
        theHash.Put22("LOCATE", new LocateFunction());
        theHash.Put22("ATAN2", new Atan2Function());
        theHash.Put22("CHAR_LENGTH", new CharLengthFunction());
        theHash.Put22("OCTET_LENGTH", new OctetLengthFunction());
        theHash.Put22("DATE_FORMAT", new DateFormatFunction());
        theHash.Put22("TRUNC", new TruncFunction());
        // DATE_TRUNC takes the date first and codes such as 'MM' or 'WW'. DATE_TRUNC2 takes a part
        // name such as 'month' first, then the date, then an optional week-start day.
        theHash.Put22("DATE_TRUNC", new DateTruncFunction());
        theHash.Put22("DATE_TRUNC2", new DateTrunc2Function());
        theHash.Put22("DATE", new DateFunction());
        // FILESIZE and FILEMODIFIEDTIME throw, rather than return null, for paths that are not
        // absolute or do not exist.
        theHash.Put22("FILESIZE", new FileSizeFunction());
        theHash.Put22("FILEMODIFIEDTIME", new FileModifiedTimeFunction());
        theHash.Put22("TO_DAYS", new ToDaysFunction());
        theHash.Put22("LAST_WEEK", new LastWeekFunction());
        theHash.Put22("LAST_MONTH", new LastMonthFunction());
        theHash.Put22("LAST_YEAR", new LastYearFunction());
        theHash.Put22("GREATEST", new GreatestFunction());
        theHash.Put22("LEAST", new LeastFunction());
        theHash.Put22("FROM_DAYS", new FromDaysFunction());
        theHash.Put22("_ROW_NUMBER_", new RowNumberFunction());
        theHash.Put22("HASHBYTES", new HashBytesFunction());
        theHash.Put22("MASK", new MaskFunction());
        // EXTRACT accepts only year, month, day, hour, minute and second.
        theHash.Put22("EXTRACT", new ExtractFunction());
        theHash.Put22("POSITION", new PositionFunction());
        theHash.Put22("CURRENT_TIME", new CurrentTimeFunction());
        // DAYNAME returns names from a fixed English array, whatever the culture.
        theHash.Put22("DAYNAME", new DayNameFunction());
        theHash.Put22("MONTHNAME", new MonthNameFunction());
        theHash.Put22("MAKEDATE", new MakeDateFunction());

        theHash.Put22("SPLIT", new SplitFunction());
        theHash.Put22("STRING_COMPARE", new StringCompareFunction());
      }

      // Callers receive the shared table itself, not a copy.
      return theHash;
    }
  }
}
