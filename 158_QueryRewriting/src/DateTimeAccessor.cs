/*
 * Converts date, datetime and time column values between types for a column, picking behaviour
 * from the column's size code: 6, 5 or 17. Create builds the accessor and decides the value
 * returned for empty input. ConvertValue parses through the inherited parser H and formats through
 * N. TimeAccessor changes only the conversion to type 16.
 */
using System;

namespace QueryRewriting
{
	internal class DateTimeAccessor : ValueConverterBase
	{
		/// <summary>
		/// Parser and formatter are cloned before being changed, so the instances obtained from
		/// config stay untouched for other columns. Size 6 applies the ConvertDateTimeToGmt flag
		/// and may turn UTC off in the formatter. Size 5 parses as yyyy-MM-dd, and size 17 uses
		/// TimeAccessor with milliseconds.
		/// </summary>
		public static DateTimeAccessor Create(ConfigSource config, ColumnDescriptor column)
		{
			if (config == null)
				throw new ArgumentException("Parameter conn is null");
			var parser = ValueConverterBase.u(config);
			var formatter = ValueConverterBase.x(config);
			var useMinimum = config.dU("MinimumDateTime", false);
			DateTimeAccessor accessor = null;
			switch (column.GetColumnSize()) {
				case 6:
					accessor = new DateTimeAccessor();
					accessor.v(config.dy(ConnectionFlag.ConvertDateTimeToGmt, false));
					if (StringUtil.nw(column.GetStringProperty("useIndependentTime"), false))
					{
						formatter = formatter.Clone();
						formatter.SetUseUtc(false);
					}
					break;
				case 5:
					accessor = new DateTimeAccessor();
					parser = parser.Clone();
					parser.SetDateTimeFormat("yyyy-MM-dd");
					break;
				case 17:
					accessor = new TimeAccessor();
					parser = parser.Clone();
					parser.SetDateTimeFormat("HH:mm:ss.fff");
					accessor.KeepRawStrings = ValueConverterBase.j(config.ym("KeepRawStringDataTypes"), "TIME");
					break;
			}
			accessor.KI(column, parser, formatter);
			// Empty input yields MinValue (0001-01-01) when MinimumDateTime is set or the column
			// is visible, and null for a hidden column.
			if (useMinimum)
				accessor.emptyValue = MinValue;
			else if (column != null)
				accessor.emptyValue = !column.IsHidden() ? MinValue : null;
			var result = accessor;
			return result;
		}

		public override object ConvertValue(object value, int targetType, int flags)
		{
			var sourceType = this.O.GetColumnSize ();
			object parsed;
			// Type 16 means parse, then return the formatter's date text.
			if (targetType == 16) {
				parsed = base.H.ParseValue(value, sourceType, flags);
				var result = base.N.FormatDateValue(parsed);
				return result;
			}
			else if (sourceType == 6 && targetType == 17) {
				var dateTime = (DateTimeParameterValue)base.H.ParseValue(value, 6, flags);
				var hours = dateTime.sr();
				var hourOfDay = hours % 24;
				// Builds a time-of-day in 100 ns ticks: 10,000,000 per second, times 3600 for the
				// hour and 60 for sH(), plus 10,000 per sp() unit. The hour is taken modulo 24,
				// and the whole days go to L. Example: hour 26 gives 2 in the ticks and L(1).
				long ticks = ((((hourOfDay * 10000000L) * 3600L) + (dateTime.sH() * 10000000L) * 60L) + (dateTime.sI() * 10000000L) + (dateTime.sp() * 10000L) + base.H.GetEmptyDateTicks());
				DateTimeParameterValue time = new DateTimeParameterValue(ticks, false);
				time.L((hours / 24));
				time.Nc(2);
				return time;
			}
			else if ((value != null && (!(value is string) || !StringUtil.uu((string)value)))) {
				if (sourceType == 5 && targetType == 6) {
					var result = base.H.ParseValue(value, 5, flags);
					return result;
				}
				else if (sourceType == 17 && targetType == 6) {
					var timeValue = base.H.ParseValue(value, 17, flags);
					if (timeValue is DateTimeParameterValue) {
						var dateTime = (DateTimeParameterValue)timeValue;
						// Time values become datetimes on 1900-01-01, keeping their time fields.
						return new DateTimeParameterValue(1900, 1, 1, dateTime.sr(), dateTime.sH(), dateTime.sI(), dateTime.sp());
					}
					else if (timeValue is TimeValue) {
						var time = (TimeValue)timeValue;
						return new DateTimeParameterValue(1900, 1, 1, time.Kn(), time.Kg(), time.Ky(), time.Kl());
					}
					else {
						return timeValue;
					}
				}
				else if (sourceType == 17 && targetType == 5) {
					throw CacheErrorFactory.W(ErrorCode.GeneralError, "The conversion from time to DATE is unsupported.", new object[]{
					});
				}
				else {
					var result  = base.H.ParseValue(value, targetType, flags);
					return result;
				}
			}
			else {
				return emptyValue;
			}
		}

		public DateTimeAccessor()
		{
		}

		static DateTimeAccessor()
		{
			MinValue = new DateTimeParameterValue(1, 1, 1, 0, 0, 0, 0);
		}

		private DateTimeParameterValue emptyValue;
		protected internal bool KeepRawStrings;
		private static DateTimeParameterValue MinValue;
	}

	internal sealed class TimeAccessor : DateTimeAccessor
	{
		/// <summary>
		/// With KeepRawStrings the input is returned unparsed. Otherwise it is formatted as
		/// HH:mm:ss, with .fff added only when milliseconds are non-zero. Example: 250 ms gives
		/// 12:00:00.250.
		/// </summary>
		public override object ConvertValue(object value, int targetType, int flags)
		{
			if (targetType == 16) {
				if (this.KeepRawStrings) {
					var raw = value;
					return raw;
				}
				else {
					var parsed = this.H.ParseValue(value, this.O.GetColumnSize(), flags);
					string format = "HH:mm:ss";
					if (((parsed is DateTimeParameterValue) && ((DateTimeParameterValue)parsed).sp() > 0) || (parsed is TimeValue) && ((TimeValue)parsed).Kl() > 0)
						format = "HH:mm:ss.fff";
					var formatted = N.FormatValue(parsed, format);
					return formatted;
				}
			}
			else {
				var result = base.ConvertValue(value, targetType, flags);
				return result;
			}
		}

		public TimeAccessor()
		{
		}
	}
}
