/*
 * Maps fixed formatter names to formatter types, building the table on first use and passing any
 * name not found there to TypeFallback.l.
 */
using System;
namespace QueryEngine {
		internal class FormatterRegistry
	{
		#region Static Methods
		public static System.Type ResolveFormatterType(string name)
		{
			// The table is filled once, on the first call, and reused afterwards; entries are only
			// ever added in this block.
			if((FormatterRegistry.formatterTypes == null)) {
				FormatterRegistry.formatterTypes = new TypedHashtable < string, System.Type > ();
				// Keys must match exactly, including the trailing "2" some entries carry; the
				// "ABS2" entry maps to AbsFormatter, for example.
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ABS2", typeof(AbsFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ACOS", typeof(AcosFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ASCII", typeof(AsciiFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ASIN", typeof(AsinFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ATAN", typeof(AtanFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ATN2", typeof(Atn2Formatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.CEILING2", typeof(CeilingFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.CHAR2", typeof(CharFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.CHARINDEX", typeof(CharIndexFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.CONCAT", typeof(ConcatFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.CONTAINS2", typeof(ContainsFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.COS", typeof(CosFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.COT", typeof(CotFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.CURRENT_DATE", typeof(CurrentDateFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.CURRENT_TIMESTAMP", typeof(CurrentTimestampFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DATEADD2", typeof(DateAddFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DATEDIFF2", typeof(DateDiffFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DATEFROMPARTS", typeof(DateFromPartsFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DATENAME", typeof(DateNameFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DATEPART", typeof(DatePartFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DATETIME2FROMPARTS", typeof(DateTime2FromPartsFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DATETIMEFROMPARTS", typeof(DateTimeFromPartsFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DAY2", typeof(DayFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.DEGREES", typeof(DegreesFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.EOMONTH", typeof(EomonthFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ENDSWITH2", typeof(EndsWithFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.EXP", typeof(ExpFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.EXPR2", typeof(ExprFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.FLOOR2", typeof(FloorFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.FORMAT", typeof(FormatFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.GETDATE", typeof(GetDateFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.GETUTCDATE", typeof(GetUtcDateFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.INDEXOF", typeof(IndexOfFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ISDATE", typeof(IsDateFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ISNULL", typeof(IsNullFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.JSON_EXTRACT", typeof(JsonExtractFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.LEFT", typeof(LeftFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.LEN", typeof(LenFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.LOG", typeof(LogFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.LOG10", typeof(Log10Formatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.LOWER", typeof(LowerFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.LTRIM", typeof(LTrimFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.MONTH2", typeof(MonthFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.NCHAR", typeof(NCharFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.PATINDEX", typeof(PatIndexFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.PI", typeof(PiFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.POWER", typeof(PowerFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.QUOTENAME", typeof(QuoteNameFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.RADIANS", typeof(RadiansFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.RAND2", typeof(RandFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.REPLACE2", typeof(ReplaceFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.REPLICATE", typeof(ReplicateFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.REVERSE", typeof(ReverseFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.RIGHT", typeof(RightFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.ROUND2", typeof(RoundFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.RTRIM", typeof(RTrimFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SIGN", typeof(SignFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SIN", typeof(SinFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SMALLDATETIMEFROMPARTS", typeof(SmallDateTimeFromPartsFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SOUNDEX", typeof(SoundexFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SPACE", typeof(SpaceFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SQRT2", typeof(SqrtFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SQUARE", typeof(SquareFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.STARTSWITH2", typeof(StartsWithFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.STR", typeof(StrFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.STUFF", typeof(StuffFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SUBSTRING2", typeof(SubstringFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SYSDATETIME", typeof(SysDateTimeFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.SYSUTCDATETIME", typeof(SysUtcDateTimeFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.TAN", typeof(TanFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.TIMEFROMPARTS", typeof(TimeFromPartsFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.TRIM2", typeof(TrimFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.TOSTRING", typeof(ToStringFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.UNICODE", typeof(UnicodeFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.UPPER", typeof(UpperFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.XML_EXTRACT", typeof(XmlExtractFormatter));
				FormatterRegistry.formatterTypes.Set("MELMETRO.FORMATTERS.YEAR2", typeof(YearFormatter));
			}
			System.Type result;
			// Names not in the table go to TypeFallback.l, which decides their result, null
			// included.
			if(FormatterRegistry.formatterTypes.ContainsKey(name)) {
				result = FormatterRegistry.formatterTypes.Get(name);
			}
			else {
				result = TypeFallback.l(name);
			}
			return result;
		}
		#endregion
		/// <summary>
		/// Null until the first ResolveFormatterType call fills it.
		/// </summary>
		static private TypedHashtable<string, System.Type> formatterTypes = null;
	}
}
