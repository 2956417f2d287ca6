/*
 * Builds and runs converters for date and time columns. Create picks the formats, and the value
 * returned for empty input, from the column's type code and the session options. ReadValue then
 * parses the string with ValueReader and, for requested type 16, formats the result with
 * TypeMapper. TimeConverter derives from this class for type code 17.
 */
using System;

namespace QueryEngine
{
	internal class DateTimeConverter : ValueConverter2
	{
		/// <summary>
		/// Returned for empty input once the special cases have been handled; it is either
		/// MinimumValue or null.
		/// </summary>
		private TimeValueBox nullValue;

		protected internal bool RawStringMode;

		private static TimeValueBox MinimumValue = new TimeValueBox(1, 1, 1, 0, 0, 0, 0);

		public static DateTimeConverter Create(ISessionContext connection, IColumnInfo column)
		{
			if (connection == null)
			{
				throw new ArgumentException("Parameter conn is null");
			}
			TypeMap f = ValueConverter2.GetValueReader(connection);
			TypeMap tf = ValueConverter2.GetTypeMapper(connection);
			// With MinimumDateTime set, empty input yields 0001-01-01 00:00:00.000. Otherwise only
			// columns whose XE() is false get that value, and the rest get null.
			bool minimumDateTime = connection.GetBoolOption("MinimumDateTime", false);
			DateTimeConverter converter = null;
			switch (column.mm())
			{
			case 6:
				converter = new DateTimeConverter();
				converter.SetKeepRawString(connection.GetOptionBool(ConnectionOption.eMu, false));
				if (StringUtil.Ax(column.cD("useIndependentTime"), false))
				{
					tf = tf.JP();
					tf.F(false);
				}
				break;
			case 5:
			{
				converter = new DateTimeConverter();
				f = f.JP();
				f.I("yyyy-MM-dd");
				f.H("yyyy-MM-dd");
				break;
			}
			case 17:
				converter = new TimeConverter();
				f = f.JP();
				f.I("HH:mm:ss.fff");
				f.z("HH:mm:ss.fff");
				// RawStringMode is on only when the KeepRawStringDataTypes option lists TIME, as
				// checked by ContainsTypeName.
				converter.RawStringMode = ValueConverter2.ContainsTypeName(connection.GetOptionString("KeepRawStringDataTypes"), "TIME");
				break;
			}
			converter.Initialize(column, f, tf);
			if (minimumDateTime)
			{
				converter.nullValue = MinimumValue;
			}
			else if (column != null)
			{
				converter.nullValue = column.XE() ? null : MinimumValue;
			}
			return converter;
		}

		/// <summary>
		/// requiredColumnType is passed to ValueReader.V unchanged. Type 16 and the 6-to-17 case
		/// are handled before the empty-input check, so in those cases empty input goes to
		/// ValueReader.
		/// </summary>
		public override object ReadValue(string value, int columnType, int requiredColumnType)
		{
			int num = Column.mm();
			int optionType = requiredColumnType;
			if (columnType == 16)
			{
				return TypeMapper.CG(ValueReader.V(value, num, optionType));
			}
			// Rebuilds a time from a type-6 value. Jc() is scaled as hours and wraps modulo 24,
			// with the whole days passed to V. Ticks are 10^7 per second and 10^4 per JW() unit,
			// plus ValueReader.JZ(). Example: 26 hours and 30 minutes gives 90,000,000,000 ticks
			// (02:30) plus JZ(), and V(1).
			if (num == 6 && columnType == 17)
			{
				TimeValueBox dateTime = (TimeValueBox)ValueReader.V(value, 6, optionType);
				int num2 = dateTime.Jc();
				int num3 = num2 % 24;
				long num4 = num3 * 10000000L * 3600 + dateTime.JI() * 10000000L * 60 + dateTime.Jq() * 10000000L + dateTime.JW() * 10000L + ValueReader.JZ();
				TimeValueBox time = new TimeValueBox(num4, false);
				time.V(num2 / 24);
				time.z(2);
				return time;
			}
			if (StringUtil.wF(value))
			{
				return nullValue;
			}
			switch (num)
			{
			case 5:
				if (columnType == 6)
				{
					return ValueReader.V(value, 5, optionType);
				}
				break;
			// A type-17 value requested as type 6 is placed on 1900-01-01, keeping hours, minutes,
			// seconds and milliseconds from either result type. Any other result object is
			// returned as is, and a request for type 5 throws.
			case 17:
				if (columnType == 6)
				{
					object obj = ValueReader.V(value, 17, optionType);
					if (obj is TimeValueBox)
					{
						TimeValueBox dateValue = (TimeValueBox)obj;
						return new TimeValueBox(1900, 1, 1, dateValue.Jc(), dateValue.JI(), dateValue.Jq(), dateValue.JW());
					}
					if (obj is TimeValue)
					{
						TimeValue timeValue = (TimeValue)obj;
						return new TimeValueBox(1900, 1, 1, timeValue.Hours(), timeValue.Minutes(), timeValue.Seconds(), timeValue.Milliseconds());
					}
					return obj;
				}
				if (columnType == 5)
				{
					throw ErrorFactory2.g("ParseException", "The conversion from time to DATE is unsupported.");
				}
				return ValueReader.V(value, columnType, optionType);
			}
			return ValueReader.V(value, columnType, optionType);
		}
	}
}
