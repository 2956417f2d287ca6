/*
 * Converts a column's string value into an object of a requested target type code, based on the
 * column's own type code from GetPort. The base class holds the column and two ValueConverter3
 * instances taken from the connection: ValueFactory parses strings into objects, and
 * ValueConverter turns objects back into text. The static Create methods build and initialize a
 * converter for a column, and ConvertValue then picks a conversion path from the pair of source
 * and target codes.
 */
using System;

namespace DataProvider {

	internal abstract class ValueConverterBase {
		protected internal ValueConverter3 ValueFactory;
		protected internal ValueConverter3 ValueConverter;
		protected internal ConnectionSettings5 Column;
		protected internal bool IsEnabled;

		public abstract object ConvertValue(string stringValue, int targetType, int scale);

		protected internal void Initialize(ConnectionSettings5 columnInfo, ValueConverter3 readType, ValueConverter3 writeType) {
			this.Column = columnInfo;
			this.ValueConverter = readType;
			this.ValueFactory = writeType;
		}

		protected internal void SetEnabled(bool enabled) {
			this.IsEnabled = enabled;
		}

		#region Static Members

		/// <summary>
		/// A null connection falls back to ValueConverter3.Default instead of failing.
		/// </summary>
		protected internal static ValueConverter3 GetValueFactory(IDatabaseEx conn) {
			return conn == null ? ValueConverter3.Default : conn.GetDiagnostics();
		}

		protected internal static ValueConverter3 GetValueConverter(IDatabaseEx conn) {
			return conn == null ? ValueConverter3.Default : conn.GetStatistics();
		}

		// Determine if the given type is included in the list of types
		 protected internal static bool ContainsListItem(string value, string list) {
			if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(list)) {
				return false;
			}
			// Iterate through the comma separated entries, looking for the list match
			for (int start = 0; start < value.Length; ) {
				int begin2 = value.IndexOf(",", start);
				if (begin2 == -1) {
					begin2 = value.Length;
				}
				// trim whitespace from beginning and end
				int len = begin2 - 1;
				for (; start < begin2 && value[start] == ' '; start++) {
				}

				for (; len > start && value[len] == ' '; len--) {
				}

				if (list.Length - 1 == len - start && StringUtil.P(list, 0, value, start, list.Length)) {
					return true;
				}

				start = begin2 + 1;
			}

			return false;
		}
		#endregion

	}

	internal class DateTimeValueConverter : ValueConverterBase {
		/// <summary>
		/// Year 1, January 1, at midnight; used as the value returned for empty input on columns
		/// that do not get null.
		/// </summary>
		private static DateTimeParser MinimumDate = new DateTimeParser(1, 1, 1, 0, 0, 0, 0);

		/// <summary>
		/// Returned by ConvertValue for empty input, except for text targets and the datetime-to-17
		/// path, which are checked first.
		/// </summary>
		private DateTimeParser emptyValue;
		protected internal bool KeepRawStrings;

		/// <summary>
		/// Only column type codes 6, 5 and 17 produce a converter. Code 17 gets the
		/// TimeValueConverter2 subclass, a time format set on a clone of the read converter, and
		/// KeepRawStrings when the KeepRawStringDataTypes option lists "TIME". Code 5 gets a
		/// date-only format on a clone. Code 6 can turn off GMT conversion on a clone of the write
		/// converter when the column has useIndependentTime set.
		/// </summary>
		public static DateTimeValueConverter Create(IDatabaseEx conn, ConnectionSettings5 columnInfo) {
			if (conn == null) {
				throw new ArgumentException("Parameter conn is null");
			}

			ValueConverter3 readType = ValueConverterBase.GetValueConverter(conn);
			ValueConverter3 writeType = ValueConverterBase.GetValueFactory(conn);
			bool useMinimumDate = conn.GetBoolValue("MinimumDateTime", false);

			DateTimeValueConverter wordConv = null;

			switch (columnInfo.GetPort()) {
				case 6:
					wordConv = new DateTimeValueConverter();
					wordConv.SetEnabled(conn.GetBoolSetting(ConnectionOption.StrictTypeConversion, false));

					if (StringUtil.tX(columnInfo.ResolveName("useIndependentTime"), false)) {
						writeType = writeType.Clone();
						writeType.SetConvertToGmt(false);
					}
					break;
				case 5:
					wordConv = new DateTimeValueConverter();
					readType = readType.Clone();
					readType.SetDateTimeFormat("yyyy-MM-dd");
					break;
				case 17:
					wordConv = new TimeValueConverter2();
					readType = readType.Clone();
					readType.SetDateTimeFormat("HH:mm:ss.fff");
					wordConv.KeepRawStrings = ValueConverterBase.ContainsListItem(conn.GetConnectionOption("KeepRawStringDataTypes"), "TIME");
					break;
			}

			wordConv.Initialize(columnInfo, readType, writeType);
			// The MinimumDateTime option forces the minimum date for empty input. Otherwise
			// columns with TrackChanges set get null and all other columns get the minimum date.
			if (useMinimumDate) {
				wordConv.emptyValue = MinimumDate;
			} else if (columnInfo != null) {
				wordConv.emptyValue = columnInfo.TrackChanges() ? null : MinimumDate;
			}
			return wordConv;
		}

		public override object ConvertValue(string stringValue, int targetType, int scale) {
			int columnType = Column.GetPort();
			if (targetType == 16) {
				object value = ValueFactory.ReadObject(stringValue, columnType, scale);
				return ValueConverter.ToText(value);
			}
			// Rebuilds the time of day as ticks at 10,000,000 per second, with hours wrapped to
			// 0-23, plus the factory's reference ticks. The whole days from hours / 24 are then
			// passed to j. Example: 13:30:00.000 gives 13*36,000,000,000 + 30*600,000,000 =
			// 486,000,000,000 ticks plus the reference, with 0 days.
			if (columnType == 6 && targetType == 17) {
				DateTimeParser dateTime = (DateTimeParser)ValueFactory.ReadObject(stringValue, 6, scale);
				int hours = dateTime.Ew();
				long ticks = (hours % 24) * 10000000L * 3600L + dateTime.Eg() * 10000000L * 60L + dateTime.EQ() * 10000000L + dateTime.EX() * 10000L + ValueFactory.GetReferenceTicks();
				DateTimeParser time = new DateTimeParser(ticks, false);
				time.j(hours / 24);
				time.ql(2);
				return time;
			}
			if (StringUtil.vO(stringValue)) {
				return emptyValue;
			}
			if (columnType == 5 && targetType == 6) {
				return ValueFactory.ReadObject(stringValue, 5, scale);
			}
			// A time value is anchored on 1900-01-01 to produce a full date and time, whether the
			// parser returns a DateTimeParser or a TimeOfDay.
			if (columnType == 17 && targetType == 6) {
				object value = ValueFactory.ReadObject(stringValue, 17, scale);
				if (value is DateTimeParser) {
					DateTimeParser time = (DateTimeParser)value;
					return new DateTimeParser(1900, 1, 1, time.Ew(), time.Eg(), time.EQ(), time.EX());
				}
				if (value is TimeOfDay) {
					TimeOfDay time = (TimeOfDay)value;
					return new DateTimeParser(1900, 1, 1, time.GetHours(), time.GetMinutes(), time.GetSeconds(), time.GetMilliseconds());
				}
				return value;
			}
			if (columnType == 17 && targetType == 5) {
				throw ErrorFactory5.d("ParseException", "The conversion from time to DATE is unsupported.", new object[0]);
			}
			return ValueFactory.ReadObject(stringValue, targetType, scale);
		}
	}

	internal sealed class TimeValueConverter2 : DateTimeValueConverter {
		/// <summary>
		/// For text targets, raw strings are returned as is when KeepRawStrings is set. Otherwise
		/// milliseconds appear only when they are nonzero: 08:15:00.250 is formatted with
		/// "HH:mm:ss.fff", while 08:15:00.000 uses "HH:mm:ss".
		/// </summary>
		public override object ConvertValue(string stringValue, int targetType, int scale) {
			if (targetType == 16) {
				if (KeepRawStrings) {
					return stringValue;
				}
				object value = ValueFactory.ReadObject(stringValue, Column.GetPort(), scale);

				string format = "HH:mm:ss";
				if ((value is DateTimeParser && ((DateTimeParser)value).EX() > 0) ||
					(value is TimeOfDay && ((TimeOfDay)value).GetMilliseconds() > 0)) {
					format = "HH:mm:ss.fff";
				}

				return ValueConverter.FormatWithPattern(value, format);
			}

			return base.ConvertValue(stringValue, targetType, scale);
		}
	}

	internal sealed class NumericValueConverter2 : ValueConverterBase {
		public static NumericValueConverter2 Create(IDatabaseEx conn, ConnectionSettings5 columnInfo) {
			if (conn == null) {
				throw new ArgumentException("Parameter conn is null");
			}

			ValueConverter3 readType = ValueConverterBase.GetValueConverter(conn);
			ValueConverter3 writeType = ValueConverterBase.GetValueFactory(conn);

			NumericValueConverter2 numConv = new NumericValueConverter2();
			numConv.SetEnabled(conn.GetBoolSetting(ConnectionOption.StrictTypeConversion, false));
			numConv.Initialize(columnInfo, readType, writeType);

			return numConv;
		}

		/// <summary>
		/// Text targets 16 and 23 return the original string when the source code (mapped by
		/// TypeCodeMapper for unsigned columns) is 1, 16 or 23. Otherwise the string is parsed and
		/// formatted back to text. A scale of -1 means the column's GetPoolSize is used as the
		/// number of decimals.
		/// </summary>
		public override object ConvertValue(string stringValue, int targetType, int scale) {
			if (targetType == 16 || targetType == 23) {
				int fromToDB = Column.GetPort();
				bool isUnsigned = StringUtil.tF(Column.ResolveName("IsUnsigned"), false);
				if (isUnsigned) {
					fromToDB = TypeCodeMapper.MapToStandard(fromToDB);
				}

				if (fromToDB == 1) {
					return stringValue;
				} else if (fromToDB == 16 || fromToDB == 23) {
					return stringValue;
				} else {
					int decimals = scale;
					if (scale == -1) {
						decimals = Column.GetPoolSize();
					}
					object intVal = ValueFactory.ReadObject(stringValue, fromToDB, decimals);
					return ValueConverter.ToText(intVal);
				}
			}

			return ValueFactory.ReadObject(stringValue, targetType, scale);
		}
	}
}
