/*
 * Holds the table from SQL function names to function instances for the whole process.
 * GetFunctions builds it on the first call under a lock, with one instance per name, and every
 * later call returns that same table. For each class whose code is present here, the key is the
 * name the class passes to its base constructor. Because instances are shared by all callers, an
 * Evaluate must not keep per-call state; the present ones keep only static lookup maps that are
 * read-only after setup, or, for DAYOFMONTH, one DayFunction made in its constructor.
 */
using System;

namespace DataProvider
{
    class FunctionRegistry
    {
        /// <summary>
        /// Null until the first GetFunctions call; after that it is never reassigned in this class.
        /// </summary>
        private static TypedHashtable<string, IRowStatus> functions;
        /// <summary>
        /// A private lock object, so no outside code can take the same lock and block the build.
        /// </summary>
        private static readonly object SyncRoot = new object();
        public static TypedHashtable<string, IRowStatus> GetFunctions()
        {
            // The lock covers the null check and the whole build, so two threads making the first
            // call cannot both build a table. The return below runs after the lock is released, by
            // which time the field is set.
            lock (SyncRoot)
            if (FunctionRegistry.functions == null) {
                FunctionRegistry.functions = new TypedHashtable<string, IRowStatus>();
                // Each Replace stores one new instance under an upper-case key, in the order
                // written here, and nothing in this class removes an entry.
                FunctionRegistry.functions.Replace("ABS", new AbsFunction());
                // EXPR's IsAggregate returns true.
                FunctionRegistry.functions.Replace("EXPR", new ExprFunction());
                FunctionRegistry.functions.Replace("SUBSTRING", new SubstringFunction());
                FunctionRegistry.functions.Replace("JSON_EXTRACT", new JsonExtractFunction());
                FunctionRegistry.functions.Replace("JSON_AVG", new JsonAvgFunction());
                FunctionRegistry.functions.Replace("JSON_COUNT", new JsonCountFunction());
                FunctionRegistry.functions.Replace("JSON_MAX", new JsonMaxFunction());
                FunctionRegistry.functions.Replace("JSON_MIN", new JsonMinFunction());
                FunctionRegistry.functions.Replace("JSON_SUM", new JsonSumFunction());
                FunctionRegistry.functions.Replace("CONCAT", new ConcatFunction());
                FunctionRegistry.functions.Replace("UPPER", new UpperFunction());
                FunctionRegistry.functions.Replace("ASCII", new AsciiFunction());
                FunctionRegistry.functions.Replace("CHAR", new CharFunction());
                FunctionRegistry.functions.Replace("CHARINDEX", new CharIndexFunction());
                FunctionRegistry.functions.Replace("INDEXOF", new IndexOfFunction());
                FunctionRegistry.functions.Replace("CONTAINS", new ContainsFunction());
                FunctionRegistry.functions.Replace("LEN", new LenFunction());
                FunctionRegistry.functions.Replace("LTRIM", new LtrimFunction());
                FunctionRegistry.functions.Replace("NCHAR", new NcharFunction());
                FunctionRegistry.functions.Replace("SOUNDEX", new SoundexFunction());
                FunctionRegistry.functions.Replace("SPACE", new SpaceFunction());
                FunctionRegistry.functions.Replace("TRIM", new TrimFunction());
                FunctionRegistry.functions.Replace("RTRIM", new RtrimFunction());
                FunctionRegistry.functions.Replace("UNICODE", new UnicodeFunction());
                FunctionRegistry.functions.Replace("PATINDEX", new PatindexFunction());
                FunctionRegistry.functions.Replace("STR", new StrFunction());
                FunctionRegistry.functions.Replace("QUOTENAME", new QuotenameFunction());
                FunctionRegistry.functions.Replace("STUFF", new StuffFunction());
                FunctionRegistry.functions.Replace("REPLACE", new ReplaceFunction());
                // FORMAT returns null for a null value and treats its last argument as the output
                // pattern.
                FunctionRegistry.functions.Replace("FORMAT", new FormatFunction());
                FunctionRegistry.functions.Replace("REPLICATE", new ReplicateFunction());
                FunctionRegistry.functions.Replace("LEFT", new LeftFunction());
                FunctionRegistry.functions.Replace("REVERSE", new ReverseFunction());
                FunctionRegistry.functions.Replace("RIGHT", new RightFunction());
                FunctionRegistry.functions.Replace("LOWER", new LowerFunction());
                FunctionRegistry.functions.Replace("STARTSWITH", new StartsWithFunction());
                // ENDSWITH compares without regard to case and returns 1 or 0, but false for a
                // null string.
                FunctionRegistry.functions.Replace("ENDSWITH", new EndsWithFunction());
                FunctionRegistry.functions.Replace("XML_EXTRACT", new XmlExtractFunction());
                FunctionRegistry.functions.Replace("ISNULL", new IsNullFunction());
                FunctionRegistry.functions.Replace("TOSTRING", new ToStringFunction());
                FunctionRegistry.functions.Replace("CURRENT_TIMESTAMP", new CurrentTimestampFunction());
                FunctionRegistry.functions.Replace("DATEFROMPARTS", new DateFromPartsFunction());
                // DATENAME and DATEPART each keep their own static alias map and switch, so a new
                // part alias has to be added to both classes.
                FunctionRegistry.functions.Replace("DATENAME", new DateNameFunction());
                FunctionRegistry.functions.Replace("DATEPART", new DatePartFunction());
                // DATETIME2FROMPARTS keeps at most three digits of the fraction for the value it
                // passes to v.
                FunctionRegistry.functions.Replace("DATETIME2FROMPARTS", new DateTime2FromPartsFunction());
                // EOMONTH applies T with month_to_add plus one before building its day-1 result.
                FunctionRegistry.functions.Replace("EOMONTH", new EomonthFunction());
                FunctionRegistry.functions.Replace("SMALLDATETIMEFROMPARTS", new SmallDateTimeFromPartsFunction());
                FunctionRegistry.functions.Replace("ISDATE", new IsDateFunction());
                FunctionRegistry.functions.Replace("SYSUTCDATETIME", new SysUtcDateTimeFunction());
                // DATETIMEFROMPARTS passes milliseconds directly, with no precision argument.
                FunctionRegistry.functions.Replace("DATETIMEFROMPARTS", new DateTimeFromPartsFunction());
                FunctionRegistry.functions.Replace("SYSUTCDATETIME", new SysUtcDateTimeFunction());
                FunctionRegistry.functions.Replace("TIMEFROMPARTS", new TimeFromPartsFunction());
                FunctionRegistry.functions.Replace("YEAR", new YearFunction());
                FunctionRegistry.functions.Replace("MONTH", new MonthFunction());
                // DAY and DAYOFMONTH give identical results, because DAYOFMONTH delegates to its
                // own DayFunction.
                FunctionRegistry.functions.Replace("DAY", new DayFunction());
                FunctionRegistry.functions.Replace("DATEDIFF", new DateDiffFunction());
                FunctionRegistry.functions.Replace("DATEADD", new DateAddFunction());
                // FROM_UNIXTIME reads seconds unless its second argument converts to false.
                FunctionRegistry.functions.Replace("FROM_UNIXTIME", new FromUnixTimeFunction());
                FunctionRegistry.functions.Replace("ACOS", new AcosFunction());
                FunctionRegistry.functions.Replace("ASIN", new AsinFunction());
                FunctionRegistry.functions.Replace("ATAN", new AtanFunction());
                FunctionRegistry.functions.Replace("ATN2", new Atn2Function());
                FunctionRegistry.functions.Replace("CEILING", new CeilingFunction());
                FunctionRegistry.functions.Replace("COS", new CosFunction());
                FunctionRegistry.functions.Replace("COT", new CotFunction());
                // DEGREES uses 0 as the fallback for an argument that cannot be converted, while
                // EXP and FLOOR reject null first.
                FunctionRegistry.functions.Replace("DEGREES", new DegreesFunction());
                FunctionRegistry.functions.Replace("EXP", new ExpFunction());
                FunctionRegistry.functions.Replace("FLOOR", new FloorFunction());
                FunctionRegistry.functions.Replace("LOG", new LogFunction());
                FunctionRegistry.functions.Replace("LOG10", new Log10Function());
                FunctionRegistry.functions.Replace("PI", new PiFunction());
                FunctionRegistry.functions.Replace("POWER", new PowerFunction());
                FunctionRegistry.functions.Replace("RADIANS", new RadiansFunction());
                FunctionRegistry.functions.Replace("RAND", new RandFunction());
                FunctionRegistry.functions.Replace("ROUND", new RoundFunction());
                FunctionRegistry.functions.Replace("SIGN", new SignFunction());
                FunctionRegistry.functions.Replace("SIN", new SinFunction());
                FunctionRegistry.functions.Replace("SQRT", new SqrtFunction());
                FunctionRegistry.functions.Replace("SQUARE", new SquareFunction());
                FunctionRegistry.functions.Replace("TAN", new TanFunction());
                FunctionRegistry.functions.Replace("CURRENT_DATE", new CurrentDateFunction());
                FunctionRegistry.functions.Replace("GETDATE", new GetDateFunction());
                FunctionRegistry.functions.Replace("GETUTCDATE", new GetUtcDateFunction());
                FunctionRegistry.functions.Replace("SYSDATETIME", new SysDateTimeFunction());
                FunctionRegistry.functions.Replace("STRTODATE", new StrToDateFunction());
                FunctionRegistry.functions.Replace("HEX", new HexFunction());
                // The FD entries that are present each take an optional offset in their own unit.
                // FDQUARTER passes offset * 3 to T, FDMONTH passes the offset to T, and FDWEEK
                // passes 7 * offset to W.
                FunctionRegistry.functions.Replace("FDQUARTER", new FirstDayOfQuarterFunction());
                FunctionRegistry.functions.Replace("LDQUARTER", new LdQuarterFunction());
                FunctionRegistry.functions.Replace("FDMONTH", new FirstDayOfMonthFunction());
                FunctionRegistry.functions.Replace("LDMONTH", new LdMonthFunction());
                FunctionRegistry.functions.Replace("FDWEEK", new FirstDayOfWeekFunction());
                FunctionRegistry.functions.Replace("LDWEEK", new LdWeekFunction());
                FunctionRegistry.functions.Replace("NEGATE", new NegateFunction());
                FunctionRegistry.functions.Replace("QUARTER", new QuarterFunction());
                FunctionRegistry.functions.Replace("MOD", new ModFunction());
                FunctionRegistry.functions.Replace("WEEK", new WeekFunction());
                FunctionRegistry.functions.Replace("HOUR", new HourFunction());
                FunctionRegistry.functions.Replace("MINUTE", new MinuteFunction());
                FunctionRegistry.functions.Replace("SECOND", new SecondFunction());
                // DAYOFWEEK returns p() + 1 as an int, whereas DATEPART's weekday case returns
                // text rebased on datefirst.
                FunctionRegistry.functions.Replace("DAYOFWEEK", new DayOfWeekFunction());
                FunctionRegistry.functions.Replace("DAYOFMONTH", new DayOfMonthFunction());
                // DAYOFYEAR returns the same B() value that DATEPART and DATENAME give as text for
                // dayofyear.
                FunctionRegistry.functions.Replace("DAYOFYEAR", new DayOfYearFunction());
                FunctionRegistry.functions.Replace("LOCATE", new LocateFunction());
                FunctionRegistry.functions.Replace("ATAN2", new Atan2Function());
                FunctionRegistry.functions.Replace("CHAR_LENGTH", new CharLengthFunction());
                FunctionRegistry.functions.Replace("OCTET_LENGTH", new OctetLengthFunction());
            }
            // Every caller gets this same shared table, so a change one caller makes to it is seen
            // by all the others.
            return FunctionRegistry.functions;
        }
    }
}
