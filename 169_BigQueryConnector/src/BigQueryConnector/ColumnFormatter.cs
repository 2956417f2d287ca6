/*
 * Holds one column's name, type code, SQL type name and two flags, and turns a raw text value into
 * the JSON text for that column. WriteValue tests the cases in a fixed order: null,
 * already-serialized text, the INTERVAL and RANGE type names, then the numeric type code. Because
 * of that order, a type-name match wins over the type code. In nearly every case an empty string
 * is written as null rather than as an empty value.
 */
using System;

namespace BigQueryConnector {
	internal class ColumnFormatter {
		// the name of the column
		public readonly string ColumnName;
		// the data type code of this column
		public readonly int ColumnType;
		// the SQL type name of this column
		public readonly string TypeName;
		// whether datetime values are written with fractional seconds and offset
		public readonly bool IncludeMicroseconds;
		// values that are already serialized are written as they are
		public readonly bool IsSerialized;

		public ColumnFormatter(string name, int type, string typeName, bool includeMicroseconds, bool isSerialized) {
			ColumnName = name;
			ColumnType = type;
			this.TypeName = typeName;
			this.IncludeMicroseconds = includeMicroseconds;
			this.IsSerialized = isSerialized;
		}

		/// <summary>
		/// Null is tested first and gives null for every column. Empty text also becomes null in
		/// each branch except the final fallback, and code 8 uses its own emptiness test.
		/// </summary>
		public void WriteValue(string value, IndentBuilder output) {
			if (value == null) {
				output.YH("null");
			} else if (this.IsSerialized) {
				if (value.Equals(""))
					output.YH("null");
				else
					output.YH(value);
			}
			else if (StringUtils.BY(this.TypeName, "INTERVAL"))
            {
				if (value.Equals(""))
					output.YH("null");
				else
					output.YH("\"").YH(BigQueryValueConverter.ToIso8601Duration(value)).YH("\"");
			}
			else if (StringUtils.BY(this.TypeName, "RANGE"))
			{
				if (value.Equals(""))
					output.YH("null");
				else
					output.YH(BigQueryValueConverter.RangeToJson(value));
			}
			else if (this.ColumnType == 6)
			{
				if (value.Equals(""))
					output.YH("null");
				else {
					string text;
					// Only this flag chooses the pattern. The F specifiers drop trailing zeros, so
					// a value on a whole second gets no fraction and no dot at all.
					if (this.IncludeMicroseconds) {
						text = CacheableResult.r(value, false, true).Rq("yyyy-MM-dd'T'HH:mm:ss.FFFFFFzzz");
					} else {
						text = CacheableResult.r(value, false, true).Rq("");
					}
					StringUtils.Di(text, true, output);
				}
			} else if (this.ColumnType == 5) {
				if (value.Equals(""))
					output.YH("null");
				else {
					string text = CacheableResult.r(value, false, true).Rq("yyyy-MM-dd");
					StringUtils.Di(text, true, output);
				}
			} else if (this.ColumnType == 17) {
				if (value.Equals(""))
					output.YH("null");
				else {
					TimeSpanValue time = TimeSpanValue.O(value);
					// The first three constructor arguments are fixed at 1 and only the remaining
					// parts come from the parsed time value.
					string text = new CacheableResult(1, 1, 1, time.RP(), time.Ra(), time.RS(), time.RK()).Rq("");
					StringUtils.Di(text, true, output);
				}
			} else if (this.ColumnType == 3) {
				if (value.Equals(""))
					output.YH("null");
				else {
					string text = StringUtils.Bv(value, false) ? "true" : "false";
					StringUtils.Di(text, true, output);
				}
			} else if (this.ColumnType == 8) {
				if (StringUtils.bJ(value))
					output.YH("null");
				else {
					// The value is parsed with the current culture and rewritten with the
					// invariant culture, so the JSON always has a period as its decimal separator.
					// For example, 1,5 under a comma culture becomes 1.5. Text that does not parse
					// throws a FormatException.
					string text = double.Parse(value, System.Globalization.CultureInfo.CurrentCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
					StringUtils.Di(text ?? "", true, output);
				}
			} else if (this.ColumnType == 12) {
				if (value.Equals(""))
					output.YH("null");
				else
					StringUtils.Di(value ?? "", true, output);
			} else
				StringUtils.Di(value, true, output);
		}
	}
}
