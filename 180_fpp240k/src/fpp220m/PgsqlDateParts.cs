/*
 * Maps date-part names, quoted ones such as 'quarter' and sql_tsi_ keywords, to a DatePart holding
 * the extract name, interval unit, multiplier and truncation name. Find lowercases before lookup;
 * an unknown name yields a DatePart built from the name itself.
 */
namespace fpp220m
{
	internal sealed class PgsqlDateParts
	{
		private static XKu<string, PgsqlDateParts.DatePart> s_parts;

		static PgsqlDateParts()
		{
			s_parts = new XKu<string, DatePart>();
			// A quarter is expressed as three month units.
			s_parts.qS("'quarter'", new DatePart("'quarter'", "month", 3, "'quarter'"));
			s_parts.qS("'weekday'", new DatePart("'dow'", "day", 1, "'day'"));
			s_parts.qS("'dayofyear'", new DatePart("'doy'", "day", 1, "'day'"));
			s_parts.qS("sql_tsi_frac_second", new DatePart("'ms'", "ms", 1, "ms"));
			s_parts.qS("sql_tsi_second", new DatePart("'second'", "second", 1, "second"));
			s_parts.qS("sql_tsi_minute", new DatePart("'minute'", "minute", 1, "minute"));
			s_parts.qS("sql_tsi_hour", new DatePart("'hour'", "hour", 1, "hour"));
			s_parts.qS("sql_tsi_day", new DatePart("'day'", "day", 1, "day"));
			s_parts.qS("sql_tsi_week", new DatePart("'week'", "week", 1, "week"));
			s_parts.qS("sql_tsi_month", new DatePart("'month'", "month", 1, "month"));
			s_parts.qS("sql_tsi_quarter", new DatePart("'quarter'", "month", 3, "quarter"));
			s_parts.qS("sql_tsi_year", new DatePart("'year'", "year", 1, "year"));
		}

		internal static DatePart Find(string name)
		{
			DatePart part = s_parts.G(name.ToLower());
			// The fallback uses the original, unlowered name. Example: Find("'Hour'") misses and
			// returns "'Hour'", "Hour", 1, "'Hour'".
			DatePart value = part == null ? new DatePart(name, name.Replace("'", ""), 1, name) : part;
			return value;
		}

		internal sealed class DatePart
		{
			private string m_datePart;
			private string m_intervalUnit;
			private int m_multiplier;
			private string m_truncPart;

			public DatePart(string datePart, string intervalUnit, int multiplier, string truncPart)
			{
				m_datePart = datePart;
				m_intervalUnit = intervalUnit;
				m_multiplier = multiplier;
				m_truncPart = truncPart;
			}

			public string GetDatePart()
			{
				return m_datePart;
			}

			public string GetIntervalUnit()
			{
				return m_intervalUnit;
			}

			public int GetMultiplier()
			{
				return m_multiplier;
			}

			public string GetTruncPart()
			{
				return m_truncPart;
			}
		}
	}
}
