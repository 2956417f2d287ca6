/*
 * Maps fixed upper-case formatter names to the Type implementing each function and resolves a name
 * to its Type. The map is built lazily on the first call, under a lock with a second null check,
 * and it is published to the static field only after every entry is in place. Names the map does
 * not contain are delegated to FormatterRegistry.GetFormatterType, so this table extends that one
 * and takes precedence for the names it lists.
 */
using System;
using System.Threading;

namespace DataProvider {
	internal class FormatterRegistry2 {
		/// <summary>
		/// Null until the first GetFormatterType call; after that it is never replaced, only read.
		/// </summary>
		private static ConnectionProperties<string, Type> formatters = null;
		/// <summary>
		/// A private lock object, so no outside code can hold the same monitor and stall the
		/// one-time build.
		/// </summary>
		private static object syncRoot = new object();
		public static Type GetFormatterType(string name) {
			Type result;
			// Fast path: once the map exists, lookups skip the lock entirely.
			if (formatters == null) {
				// Monitor.Enter sets this only when the lock is really acquired, so the finally
				// block never exits a monitor this thread does not hold.
				bool lockTaken = false;
				try {
					Monitor.Enter(syncRoot, ref lockTaken);
					// Checked again inside the lock: a thread that waited while another built the
					// map finds it set and builds nothing, so the map is created once.
					if (formatters == null) {
						// Filled in a local first; assigning the field only at the end keeps
						// threads on the fast path from seeing a half-filled map.
						ConnectionProperties<string, Type> map = new ConnectionProperties<string, Type>();
						// Each key here pairs with one function type; a new formatter needs its
						// own pair added before the field is assigned below.
						map.I("MELMETRO.FORMATTERS.ABS2", typeof (Abs2Function));
						map.I("MELMETRO.FORMATTERS.ACOS", typeof (AcosFunction));
						map.I("MELMETRO.FORMATTERS.ASCII", typeof (AsciiFunction));
						map.I("MELMETRO.FORMATTERS.ASIN", typeof (AsinFunction));
						map.I("MELMETRO.FORMATTERS.ATAN", typeof (AtanFunction));
						map.I("MELMETRO.FORMATTERS.ATN2", typeof (Atn2Function));
						map.I("MELMETRO.FORMATTERS.CEILING2", typeof (Ceiling2Function));
						map.I("MELMETRO.FORMATTERS.CHAR2", typeof (Char2Function));
						map.I("MELMETRO.FORMATTERS.CHARINDEX", typeof (CharIndexFunction));
						map.I("MELMETRO.FORMATTERS.CONCAT", typeof (ConcatFunction));
						map.I("MELMETRO.FORMATTERS.CONTAINS2", typeof (Contains2Function));
						map.I("MELMETRO.FORMATTERS.COS", typeof (CosFunction));
						map.I("MELMETRO.FORMATTERS.COT", typeof (CotFunction));
						map.I("MELMETRO.FORMATTERS.CURRENT_DATE", typeof (CurrentDateFunction));
						map.I("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof (CurrentTimestampFunction));
						map.I("MELMETRO.FORMATTERS.DATEADD2", typeof (DateAdd2Function));
						map.I("MELMETRO.FORMATTERS.DATEDIFF2", typeof (DateDiff2Function));
						map.I("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof (DateFromPartsFunction));
						map.I("MELMETRO.FORMATTERS.DATENAME", typeof (DateNameFunction));
						map.I("MELMETRO.FORMATTERS.DATEPART", typeof (DatePartFunction));
						map.I("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof (DateTime2FromPartsFunction));
						map.I("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof (DateTimeFromPartsFunction));
						map.I("MELMETRO.FORMATTERS.DAY2", typeof (Day2Function));
						map.I("MELMETRO.FORMATTERS.DEGREES", typeof (DegreesFunction));
						map.I("MELMETRO.FORMATTERS.EOMONTH", typeof (EoMonthFunction));
						map.I("MELMETRO.FORMATTERS.ENDSWITH2", typeof (EndsWith2Function));
						map.I("MELMETRO.FORMATTERS.EXP", typeof (ExpFunction));
						map.I("MELMETRO.FORMATTERS.EXPR2", typeof (Expr2Function));
						map.I("MELMETRO.FORMATTERS.FLOOR2", typeof (Floor2Function));
						map.I("MELMETRO.FORMATTERS.FORMAT", typeof (FormatFunction));
						map.I("MELMETRO.FORMATTERS.GETDATE", typeof (GetDateFunction));
						map.I("MELMETRO.FORMATTERS.GETUTCDATE", typeof (GetUtcDateFunction));
						map.I("MELMETRO.FORMATTERS.INDEXOF", typeof (IndexOfFunction));
						map.I("MELMETRO.FORMATTERS.ISDATE", typeof (IsDateFunction));
						map.I("MELMETRO.FORMATTERS.ISNULL", typeof (IsNullFunction));
						map.I("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof (JsonExtractFunction));
						map.I("MELMETRO.FORMATTERS.LEFT", typeof (LeftFunction));
						map.I("MELMETRO.FORMATTERS.LEN", typeof (LenFunction));
						map.I("MELMETRO.FORMATTERS.LOG", typeof (LogFunction));
						map.I("MELMETRO.FORMATTERS.LOG10", typeof (Log10Function));
						map.I("MELMETRO.FORMATTERS.LOWER", typeof (LowerFunction));
						map.I("MELMETRO.FORMATTERS.LTRIM", typeof (LTrimFunction));
						map.I("MELMETRO.FORMATTERS.MONTH2", typeof (Month2Function));
						map.I("MELMETRO.FORMATTERS.NCHAR", typeof (NCharFunction));
						map.I("MELMETRO.FORMATTERS.PATINDEX", typeof (PatIndexFunction));
						map.I("MELMETRO.FORMATTERS.PI", typeof (PiFunction));
						map.I("MELMETRO.FORMATTERS.POWER", typeof (PowerFunction));
						map.I("MELMETRO.FORMATTERS.QUOTENAME", typeof (QuoteNameFunction));
						map.I("MELMETRO.FORMATTERS.RADIANS", typeof (RadiansFunction));
						map.I("MELMETRO.FORMATTERS.RAND2", typeof (Rand2Function));
						map.I("MELMETRO.FORMATTERS.REPLACE2", typeof (Replace2Function));
						map.I("MELMETRO.FORMATTERS.REPLICATE", typeof (ReplicateFunction));
						map.I("MELMETRO.FORMATTERS.REVERSE", typeof (ReverseFunction));
						map.I("MELMETRO.FORMATTERS.RIGHT", typeof (RightFunction));
						map.I("MELMETRO.FORMATTERS.ROUND2", typeof (Round2Function));
						map.I("MELMETRO.FORMATTERS.RTRIM", typeof (RTrimFunction));
						map.I("MELMETRO.FORMATTERS.SIGN", typeof (SignFunction));
						map.I("MELMETRO.FORMATTERS.SIN", typeof (SinFunction));
						map.I("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof (SmallDateTimeFromPartsFunction));
						map.I("MELMETRO.FORMATTERS.SOUNDEX", typeof (SoundexFunction));
						map.I("MELMETRO.FORMATTERS.SPACE", typeof (SpaceFunction));
						map.I("MELMETRO.FORMATTERS.SQRT2", typeof (Sqrt2Function));
						map.I("MELMETRO.FORMATTERS.SQUARE", typeof (SquareFunction));
						map.I("MELMETRO.FORMATTERS.STARTSWITH2", typeof (StartsWith2Function));
						map.I("MELMETRO.FORMATTERS.STR", typeof (StrFunction));
						map.I("MELMETRO.FORMATTERS.STUFF", typeof (StuffFunction));
						map.I("MELMETRO.FORMATTERS.SUBSTRING2", typeof (Substring2Function));
						map.I("MELMETRO.FORMATTERS.SYSDATETIME", typeof (SysDateTimeFunction));
						map.I("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof (SysUtcDateTimeFunction));
						map.I("MELMETRO.FORMATTERS.TAN", typeof (TanFunction));
						map.I("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof (TimeFromPartsFunction));
						map.I("MELMETRO.FORMATTERS.TRIM2", typeof (Trim2Function));
						map.I("MELMETRO.FORMATTERS.TOSTRING", typeof (ToStringFunction));
						map.I("MELMETRO.FORMATTERS.UNICODE", typeof (UnicodeFunction));
						map.I("MELMETRO.FORMATTERS.UPPER", typeof (UpperFunction));
						map.I("MELMETRO.FORMATTERS.XML_EXTRACT", typeof (XmlExtractFunction));
						map.I("MELMETRO.FORMATTERS.YEAR2", typeof (Year2Function));
						// If any line above throws, the field stays null, the lock is released in
						// finally, and the next call retries the build.
						formatters = map;
					}
				} finally {
					if (lockTaken) {
						Monitor.Exit(syncRoot);
					}
				}
			}
			// A listed name resolves from the map; any other name returns whatever
			// FormatterRegistry.GetFormatterType gives for it.
			if (formatters.ContainsKey(name)) {
				result = formatters.j(name);
			} else {
				result = FormatterRegistry.GetFormatterType(name);
			}
			return result;
		}
	}
}
