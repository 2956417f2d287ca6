/*
 * Maps a function type path to the class that implements it, building a fixed table the first time
 * it is needed. ResolveFunctionType fills the static map once, when it finds the field still null.
 * After that it answers from the map for any path the map contains and passes every other path to
 * TypeResolver.r. The map is the only shared state and is never rebuilt, so the table cannot
 * change after the first call.
 */
using System;

namespace App.Messaging {

  internal class FunctionTypeRegistry {

    /// <summary>
    /// Stays null until the first ResolveFunctionType call. The null value is the signal to build
    /// the table, so setting this field anywhere else without filling it would skip every built-in
    /// entry.
    /// </summary>
    private static LookupMap<string,System.Type> functionTypes = null;
    /// <summary>
    /// Returns the function type registered for the given type path.
    /// </summary>
    public static System.Type ResolveFunctionType(string typePath) {
      System.Type resolved;

      // Later calls skip this block and reuse the same map, so the list below runs at most once
      // for the life of the process.
      bool notLoaded = functionTypes == null;
      if(notLoaded) {
        functionTypes = new LookupMap<string,System.Type>();
        // Each line pairs a path under the shared prefix with the function class it names. A new
        // built-in function needs its own line here, because nothing else in this class adds
        // entries to the map. Several paths end in 2, such as ABS2, ROUND2 and SUBSTRING2, and
        // only a path written exactly as listed reaches the class beside it.
        functionTypes.n("MELMETRO.FORMATTERS.ABS2", typeof(Abs2Function));
        functionTypes.n("MELMETRO.FORMATTERS.ACOS", typeof(AcosFunction));
        functionTypes.n("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFunction));
        functionTypes.n("MELMETRO.FORMATTERS.ASIN", typeof(AsinFunction));
        functionTypes.n("MELMETRO.FORMATTERS.ATAN", typeof(AtanFunction));
        functionTypes.n("MELMETRO.FORMATTERS.ATN2", typeof(Atn2Function));
        functionTypes.n("MELMETRO.FORMATTERS.CEILING2", typeof(Ceiling2Function));
        functionTypes.n("MELMETRO.FORMATTERS.CHAR2", typeof(Char2Function));
        functionTypes.n("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFunction));
        functionTypes.n("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFunction));
        functionTypes.n("MELMETRO.FORMATTERS.COS", typeof(CosFunction));
        functionTypes.n("MELMETRO.FORMATTERS.COT", typeof(CotFunction));
        functionTypes.n("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFunction));
        functionTypes.n("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFunction));
        functionTypes.n("MELMETRO.FORMATTERS.DATEADD2", typeof(DateAdd2Function));
        functionTypes.n("MELMETRO.FORMATTERS.DATEDIFF2", typeof(DateDiff2Function));
        functionTypes.n("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(DateFromPartsFunction));
        functionTypes.n("MELMETRO.FORMATTERS.DATENAME", typeof(DateNameFunction));
        functionTypes.n("MELMETRO.FORMATTERS.DATEPART", typeof(DatePartFunction));
        functionTypes.n("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(DateTime2FromPartsFunction));
        functionTypes.n("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(DateTimeFromPartsFunction));
        functionTypes.n("MELMETRO.FORMATTERS.DAY2", typeof(Day2Function));
        functionTypes.n("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFunction));
        functionTypes.n("MELMETRO.FORMATTERS.EOMONTH", typeof(EoMonthFunction));
        functionTypes.n("MELMETRO.FORMATTERS.EXP", typeof(ExpFunction));
        functionTypes.n("MELMETRO.FORMATTERS.EXPR2", typeof(Expr2Function));
        functionTypes.n("MELMETRO.FORMATTERS.FLOOR2", typeof(Floor2Function));
        functionTypes.n("MELMETRO.FORMATTERS.FORMAT", typeof(FormatFunction));
        functionTypes.n("MELMETRO.FORMATTERS.GETDATE", typeof(GetDateFunction));
        functionTypes.n("MELMETRO.FORMATTERS.GETUTCDATE", typeof(GetUtcDateFunction));
        functionTypes.n("MELMETRO.FORMATTERS.ISDATE", typeof(IsDateFunction));
        functionTypes.n("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFunction));
        functionTypes.n("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFunction));
        functionTypes.n("MELMETRO.FORMATTERS.LEFT", typeof(LeftFunction));
        functionTypes.n("MELMETRO.FORMATTERS.LEN", typeof(LenFunction));
        functionTypes.n("MELMETRO.FORMATTERS.LOG", typeof(LogFunction));
        functionTypes.n("MELMETRO.FORMATTERS.LOG10", typeof(Log10Function));
        functionTypes.n("MELMETRO.FORMATTERS.LOWER", typeof(LowerFunction));
        functionTypes.n("MELMETRO.FORMATTERS.LTRIM", typeof(LTrimFunction));
        functionTypes.n("MELMETRO.FORMATTERS.MONTH2", typeof(Month2Function));
        functionTypes.n("MELMETRO.FORMATTERS.NCHAR", typeof(NCharFunction));
        functionTypes.n("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFunction));
        functionTypes.n("MELMETRO.FORMATTERS.PI", typeof(PiFunction));
        functionTypes.n("MELMETRO.FORMATTERS.POWER", typeof(PowerFunction));
        functionTypes.n("MELMETRO.FORMATTERS.QUOTENAME", typeof(QuoteNameFunction));
        functionTypes.n("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFunction));
        functionTypes.n("MELMETRO.FORMATTERS.RAND2", typeof(Rand2Function));
        functionTypes.n("MELMETRO.FORMATTERS.REPLACE2", typeof(Replace2Function));
        functionTypes.n("MELMETRO.FORMATTERS.REPLICATE", typeof(ReplicateFunction));
        functionTypes.n("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFunction));
        functionTypes.n("MELMETRO.FORMATTERS.RIGHT", typeof(RightFunction));
        functionTypes.n("MELMETRO.FORMATTERS.ROUND2", typeof(Round2Function));
        functionTypes.n("MELMETRO.FORMATTERS.RTRIM", typeof(RTrimFunction));
        functionTypes.n("MELMETRO.FORMATTERS.SIGN", typeof(SignFunction));
        functionTypes.n("MELMETRO.FORMATTERS.SIN", typeof(SinFunction));
        functionTypes.n("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(SmallDateTimeFromPartsFunction));
        functionTypes.n("MELMETRO.FORMATTERS.SOUNDEX", typeof(SoundexFunction));
        functionTypes.n("MELMETRO.FORMATTERS.SPACE", typeof(SpaceFunction));
        functionTypes.n("MELMETRO.FORMATTERS.SQRT2", typeof(Sqrt2Function));
        functionTypes.n("MELMETRO.FORMATTERS.SQUARE", typeof(SquareFunction));
        functionTypes.n("MELMETRO.FORMATTERS.STR", typeof(StrFunction));
        functionTypes.n("MELMETRO.FORMATTERS.STUFF", typeof(StuffFunction));
        functionTypes.n("MELMETRO.FORMATTERS.SUBSTRING2", typeof(Substring2Function));
        functionTypes.n("MELMETRO.FORMATTERS.SYSDATETIME", typeof(SysDateTimeFunction));
        functionTypes.n("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(SysUtcDateTimeFunction));
        functionTypes.n("MELMETRO.FORMATTERS.TAN", typeof(TanFunction));
        functionTypes.n("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromPartsFunction));
        functionTypes.n("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFunction));
        functionTypes.n("MELMETRO.FORMATTERS.UNICODE", typeof(UnicodeFunction));
        functionTypes.n("MELMETRO.FORMATTERS.UPPER", typeof(UpperFunction));
        functionTypes.n("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtractFunction));
        functionTypes.n("MELMETRO.FORMATTERS.YEAR2", typeof(Year2Function));
      }

      // The table is checked first, so the built-in classes take precedence. For example, the path
      // ending in .LEFT resolves to LeftFunction without TypeResolver being consulted.
      bool known = functionTypes.ContainsKey(typePath);
      if(known) {
        resolved = functionTypes.Y(typePath);
      } else {
        // Any path not in the table, whatever its prefix, is handed to TypeResolver.r, and its
        // result is returned unchanged.
        resolved = TypeResolver.r(typePath);
      }

      return resolved;
    }
  }
}
