/*
 * Maps a formatter key to the Type that implements it. A static table of 77 built-in keys is
 * filled once, on the first call, using double-checked locking on syncRoot; later calls read it
 * without locking. Keys not in the table are passed to FormatterTypeLoader.Load, so the table
 * covers the built-in formatters and that loader resolves other names. Every key is the same
 * upper-case prefix followed by the function name.
 */
using System;

namespace QueryEngine {
  internal class FunctionTypeResolver {
    /// <summary>
    /// Stays null until the first Resolve call builds the table. It is assigned only once, in
    /// Resolve, and never modified afterwards in this class.
    /// </summary>
    private static SyncHashtable<string, Type> mapping = null;
    /// <summary>
    /// A private lock object, so no code outside this class can hold or contend for the
    /// initialization lock.
    /// </summary>
    private static Object syncRoot = new Object();

    public static Type Resolve(string name) {
      // The unlocked check lets every call after initialization skip the lock. The second check
      // inside the lock stops a thread that was waiting for the lock from building the table
      // again.
      if (mapping == null) {
        lock (syncRoot) {
          if (mapping == null) {
            // The table is filled in a local and assigned to mapping only after all entries are
            // added. So mapping is either null or refers to a table whose entries were all added
            // before the assignment.
            SyncHashtable<string, Type> table = new SyncHashtable<string, Type>();
            // The name is looked up exactly as passed, with no case folding and no prefix added in
            // this method. A caller must therefore supply the full prefixed upper-case form to hit
            // one of these entries.
            table.Put("MELMETRO.FORMATTERS.ABS2", typeof(Abs2Formatter));
            table.Put("MELMETRO.FORMATTERS.ACOS", typeof(AcosFormatter));
            table.Put("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFormatter));
            table.Put("MELMETRO.FORMATTERS.ASIN", typeof(AsinFormatter));
            table.Put("MELMETRO.FORMATTERS.ATAN", typeof(AtanFormatter));
            table.Put("MELMETRO.FORMATTERS.ATN2", typeof(Atn2Formatter));
            table.Put("MELMETRO.FORMATTERS.CEILING2", typeof(Ceiling2Formatter));
            table.Put("MELMETRO.FORMATTERS.CHAR2", typeof(Char2Formatter));
            table.Put("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFormatter));
            table.Put("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFormatter));
            table.Put("MELMETRO.FORMATTERS.CONTAINS2", typeof(Contains2Formatter));
            table.Put("MELMETRO.FORMATTERS.COS", typeof(CosFormatter));
            table.Put("MELMETRO.FORMATTERS.COT", typeof(CotFormatter));
            // Adding a formatter means adding one Put like these. The key text and the class are
            // independent, so a misspelled key sends that name to FormatterTypeLoader.Load
            // instead.
            table.Put("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFormatter));
            table.Put("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFormatter));
            table.Put("MELMETRO.FORMATTERS.DATEADD2", typeof(DateAdd2Formatter));
            table.Put("MELMETRO.FORMATTERS.DATEDIFF2", typeof(DateDiff2Formatter));
            table.Put("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(DateFromPartsFormatter));
            table.Put("MELMETRO.FORMATTERS.DATENAME", typeof(DateNameFormatter));
            table.Put("MELMETRO.FORMATTERS.DATEPART", typeof(DatePartFormatter));
            table.Put("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(DateTime2FromPartsFormatter));
            table.Put("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(DateTimeFromPartsFormatter));
            table.Put("MELMETRO.FORMATTERS.DAY2", typeof(Day2Formatter));
            table.Put("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFormatter));
            table.Put("MELMETRO.FORMATTERS.EOMONTH", typeof(EoMonthFormatter));
            table.Put("MELMETRO.FORMATTERS.ENDSWITH2", typeof(EndsWith2Formatter));
            table.Put("MELMETRO.FORMATTERS.EXP", typeof(ExpFormatter));
            table.Put("MELMETRO.FORMATTERS.EXPR2", typeof(Expr2Formatter));
            table.Put("MELMETRO.FORMATTERS.FLOOR2", typeof(Floor2Formatter));
            table.Put("MELMETRO.FORMATTERS.FORMAT", typeof(FormatFormatter));
            table.Put("MELMETRO.FORMATTERS.GETDATE", typeof(GetDateFormatter));
            table.Put("MELMETRO.FORMATTERS.GETUTCDATE", typeof(GetUtcDateFormatter));
            table.Put("MELMETRO.FORMATTERS.INDEXOF", typeof(IndexOfFormatter));
            table.Put("MELMETRO.FORMATTERS.ISDATE", typeof(IsDateFormatter));
            table.Put("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFormatter));
            table.Put("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFormatter));
            table.Put("MELMETRO.FORMATTERS.LEFT", typeof(LeftFormatter));
            table.Put("MELMETRO.FORMATTERS.LEN", typeof(LenFormatter));
            table.Put("MELMETRO.FORMATTERS.LOG", typeof(LogFormatter));
            table.Put("MELMETRO.FORMATTERS.LOG10", typeof(Log10Formatter));
            table.Put("MELMETRO.FORMATTERS.LOWER", typeof(LowerFormatter));
            table.Put("MELMETRO.FORMATTERS.LTRIM", typeof(LTrimFormatter));
            table.Put("MELMETRO.FORMATTERS.MONTH2", typeof(Month2Formatter));
            table.Put("MELMETRO.FORMATTERS.NCHAR", typeof(NCharFormatter));
            table.Put("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFormatter));
            table.Put("MELMETRO.FORMATTERS.PI", typeof(PiFormatter));
            table.Put("MELMETRO.FORMATTERS.POWER", typeof(PowerFormatter));
            table.Put("MELMETRO.FORMATTERS.QUOTENAME", typeof(QuoteNameFormatter));
            table.Put("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFormatter));
            table.Put("MELMETRO.FORMATTERS.RAND2", typeof(Rand2Formatter));
            table.Put("MELMETRO.FORMATTERS.REPLACE2", typeof(Replace2Formatter));
            table.Put("MELMETRO.FORMATTERS.REPLICATE", typeof(ReplicateFormatter));
            table.Put("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFormatter));
            table.Put("MELMETRO.FORMATTERS.RIGHT", typeof(RightFormatter));
            table.Put("MELMETRO.FORMATTERS.ROUND2", typeof(Round2Formatter));
            table.Put("MELMETRO.FORMATTERS.RTRIM", typeof(RTrimFormatter));
            table.Put("MELMETRO.FORMATTERS.SIGN", typeof(SignFormatter));
            table.Put("MELMETRO.FORMATTERS.SIN", typeof(SinFormatter));
            table.Put("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(SmallDateTimeFromPartsFormatter));
            table.Put("MELMETRO.FORMATTERS.SOUNDEX", typeof(SoundexFormatter));
            table.Put("MELMETRO.FORMATTERS.SPACE", typeof(SpaceFormatter));
            table.Put("MELMETRO.FORMATTERS.SQRT2", typeof(Sqrt2Formatter));
            table.Put("MELMETRO.FORMATTERS.SQUARE", typeof(SquareFormatter));
            table.Put("MELMETRO.FORMATTERS.STARTSWITH2", typeof(StartsWith2Formatter));
            table.Put("MELMETRO.FORMATTERS.STR", typeof(StrFormatter));
            table.Put("MELMETRO.FORMATTERS.STUFF", typeof(StuffFormatter));
            table.Put("MELMETRO.FORMATTERS.SUBSTRING2", typeof(Substring2Formatter));
            table.Put("MELMETRO.FORMATTERS.SYSDATETIME", typeof(SysDateTimeFormatter));
            table.Put("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(SysUtcDateTimeFormatter));
            table.Put("MELMETRO.FORMATTERS.TAN", typeof(TanFormatter));
            table.Put("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromPartsFormatter));
            table.Put("MELMETRO.FORMATTERS.TRIM2", typeof(Trim2Formatter));
            table.Put("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFormatter));
            table.Put("MELMETRO.FORMATTERS.UNICODE", typeof(UnicodeFormatter));
            table.Put("MELMETRO.FORMATTERS.UPPER", typeof(UpperFormatter));
            table.Put("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtractFormatter));
            table.Put("MELMETRO.FORMATTERS.YEAR2", typeof(Year2Formatter));
            // Assigning the finished table last is what ends initialization. An exception thrown
            // while filling it leaves mapping null, so the next call builds the table again.
            mapping = table;
          }
        }
      }

      Type type;
      // Since mapping is not changed after it is assigned, the ContainsKey and Get pair always
      // sees the same entries.
      if (mapping.ContainsKey(name)) {
        type = mapping.Get(name);
      } else {
        // Names outside the table are resolved by FormatterTypeLoader.Load, including any whose
        // prefix or case differs from the keys above. Its result is returned as is and not added
        // to the table, so each such call runs the loader again.
        type = FormatterTypeLoader.Load(name);
      }

      return type;
    }
  }
}
