using System;
using System.Globalization;

namespace QueryEngine
{
	/// <summary>
	/// Convert values to the appropriate type base on core types.
	/// </summary>
	internal partial class DataValueConverter
	{
		/// <summary>
		/// The default settings for type conversions using the invariant culture.
		/// </summary>
		public static DataValueConverter Default = new DataValueConverter { culture = CultureInfo.InvariantCulture };

		/// <summary>
		/// True, if timestamp values are parsed with a time zone conversion.
		/// </summary>
		private bool treatAsUtc = false;

		/// <summary>
		/// True, if timestamp values are converted to UTC and formatted with a "+00:00" offset.
		/// </summary>
		private bool roundTrip;

		/// <summary>
		/// The alternate date formats used while parsing dates.
		/// </summary>
		private string[] alternateDateFormats = new string[0];

		/// <summary>
		/// True, if empty date values should be treated as null.
		/// </summary>
		private bool emptyAsNull = false;

		/// <summary>
		/// The format used for timestamp values.
		/// </summary>
		private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";

		/// <summary>
		/// The format used for date values.
		/// </summary>
		private string dateFormat = null;

		/// <summary>
		/// The format used for time values.
		/// </summary>
		private string timeFormat = null;

		/// <summary>
		/// The culture used when parsing and formatting culture specific values.
		/// </summary>
		private CultureInfo culture = null;

		/// <summary>
		/// True, if values of unknown type codes are returned as null.
		/// </summary>
		private bool unknownTypeAsNull = false;

		/// <summary>
		/// True, if empty values and failed conversions result in null values.
		/// </summary>
		private bool nullOnError;

		/// <summary>
		/// True, if short date values without a time part are parsed with a time zone conversion.
		/// </summary>
		private bool strictDateParsing;

		/// <summary>
		/// True, if a time zone given in a timestamp value is applied.
		/// </summary>
		private bool allowLocal = true;

		/// <summary>
		/// True, if time zones are handled leniently while parsing dates.
		/// </summary>
		private bool lenientTimeZone;

		/// <summary>
		/// Which binary encoding type is to be used when converting from a string.
		/// </summary>
		private string binaryEncoding;

		/// <summary>
		/// The invariant culture, used for invariant decimal strings.
		/// </summary>
		private static readonly CultureInfo invariantCulture = CultureInfo.InvariantCulture;

		/// <summary>
		/// The mode used when parsing dates.
		/// </summary>
		private DateParseMode dateMode;

		/// <summary>
		/// True, if boolean values should be formatted as "1" and "0".
		/// </summary>
		private bool booleanAsBit = false;

		/// <summary>
		/// True, if decimal values are formatted with the invariant culture.
		/// </summary>
		private bool invariantDecimal = false;

		/// <summary>
		/// The base date used to store timeticks.
		/// </summary>
		private long epochOffset = -1L;

		/// <summary>
		/// The number of millisecond digits kept for timestamp values.
		/// </summary>
		private int timestampScale = 3;

		/// <summary>
		/// How numeric date values are read: 0 not at all, 1 as timeticks, 2 as unix milliseconds.
		/// </summary>
		private int numericDateMode;

		/// <summary>
		/// True, if timestamp values should be parsed as time values.
		/// </summary>
		private bool legacyParser;

		/// <summary>
		/// True, if decimal values keep their own scale instead of being padded to the target scale.
		/// </summary>
		private bool forceDecimalScale = false;

		/// <summary>
		/// True, to indicate that conversions to decimal values should be performed by appending
		/// zeroes while the current scale is less than the target scale.
		/// </summary>
		private bool appendDecimalZeros = true;

		/// <summary>
		/// Cached powers of ten used when padding the scale of decimal values.
		/// </summary>
		private decimal[] scaleFactors = null;

		/// <summary>
		/// The options used when parsing time values.
		/// </summary>
		private TimeValue.ParseOptions timeParseOptions;

		/// <summary>
		/// Private constructor.
		/// </summary>
		private DataValueConverter()
		{
			timeParseOptions = TimeValue.CreateParseOptions();
			this.booleanAsBit = false;
			nullOnError = false;
			strictDateParsing = FeatureSwitches.Current2.i((SettingKey)154, false);
			binaryEncoding = FeatureSwitches.Current2.E((SettingKey)14, "BASE64");
			timestampScale = 3;
			dateMode = (DateParseMode)2;
			numericDateMode = 0;
		}

		/// <summary>
		/// Create a converter with the basic settings of the given connection.
		/// </summary>
		public static DataValueConverter FromSettingsBasic(IConnectionSettings settings)
		{
			DataValueConverter converter = Default.Clone();
			converter.SetStrictDateParsing(settings.Gy((SettingKey)154, false));
			// The same setting controls both conversion on parse and UTC formatting with "+00:00".
			converter.SetTreatAsUtc(GetBoolean((AdapterOptions)settings, "convertdatetimetogmt", false));
			converter.SetRoundTrip(GetBoolean((AdapterOptions)settings, "convertdatetimetogmt", false));
			string format = settings.Hb("DateTimeStringFormat");
			if (StringUtil.yv(format))
			{
				format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			}
			converter.SetDateTimeFormat(format);
			format = settings.Hb("DateStringFormat");
			if (StringUtil.yv(format))
			{
				format = "yyyy-MM-dd";
			}
			converter.SetDateFormat(format);
			format = settings.Hb("TimeStringFormat");
			if (StringUtil.yv(format))
			{
				format = "HH:mm:ss.fff";
			}
			converter.SetTimeFormat(format);
			converter.SetNumericFormats(new string[0]);
			converter.SetEmptyAsNull(settings.Gy((SettingKey)85, true));
			converter.SetDateMode((DateParseMode)0);
			converter.SetBooleanAsBit(GetBoolean((AdapterOptions)settings, "BooleanAsBit", false));
			converter.SetTimestampScale(3);
			converter.SetInvariantDecimal(GetBoolean((AdapterOptions)settings, "invariantdecimalstring", false));
			converter.SetDecimalScaleAllowed(GetBoolean((AdapterOptions)settings, "AppendZeroSuffixToDecimal", true));
			return converter;
		}

		/// <summary>
		/// Create a converter with all the settings of the given connection.
		/// </summary>
		public static DataValueConverter FromSettingsFull(IConnectionSettings settings)
		{
			DataValueConverter converter = Default.Clone();
			converter.SetStrictDateParsing(settings.Gy((SettingKey)154, false));
			converter.SetAllowLocal(settings.Gy((SettingKey)164, true));
			converter.SetRoundTrip(GetBoolean((AdapterOptions)settings, "convertdatetimetogmt", false));
			converter.SetTreatAsUtc(settings.Gy((SettingKey)109, true));
			converter.SetNumericFormats(GetPreferredDateFormats(settings));
			converter.SetEmptyAsNull(settings.Gy((SettingKey)85, true));
			converter.SetDateTimeFormat(settings.GA((SettingKey)119, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
			converter.SetDateFormat("yyyy-MM-dd");
			converter.SetPassThroughUnknown(GetBoolean((AdapterOptions)settings, "replaceinvaliddateswithnull", false));
			converter.SetNullOnError(GetBoolean((AdapterOptions)settings, "ReplaceInvalidTypesWithNull", false));
			converter.SetDateMode((DateParseMode)1);
			converter.SetTimestampScale(GetInteger((AdapterOptions)settings, "defaulttimestampscale", 3));
			converter.SetEpochOffset(StringUtil.Qs(settings.Hb("EmptyDateValue"), null));
			converter.SetLegacyParser(settings.Gy((SettingKey)162, false));
			converter.SetLenientTimeZone(settings.Gy((SettingKey)25, true));
			converter.SetDecimalScaleAllowed(GetBoolean((AdapterOptions)settings, "AppendZeroSuffixToDecimal", true));
			TimeValue.ParseOptions options = TimeValue.CreateParseOptions();
			// This reads allowLocal after SetAllowLocal has run, so the relaxed time option is the
			// inverse of the connection's setting. Moving this line above that call would read the
			// default.
			options.AllowRelaxed = !converter.allowLocal;
			converter.SetTimeContext(options);
			return converter;
		}

		/// <summary>
		/// Create a date only value.
		/// </summary>
		public static DateTimeValue MakeDate(int year, int month, int day)
		{
			DateTimeValue date = new DateTimeValue(year, month, day);
			// Kind 1 marks a date-only value, and FormatValue then uses the date format.
			date.QC(1);
			return date;
		}

		/// <summary>
		/// Create a time value based on 1/1/1970; hours above 23 are added as days.
		/// </summary>
		public static DateTimeValue MakeEpochDate(int hours, int minutes, int seconds, int milliseconds)
		{
			// Hours of 24 or more carry into days. For example, hours 30 gives 06:00 on
			// 1970-01-02, marked with kind 2.
			DateTimeValue date = new DateTimeValue(1970, 1, 1, hours % 24, minutes, seconds, milliseconds);
			date.t(hours / 24);
			date.QC(2);
			return date;
		}

		/// <summary>
		/// Clone these values
		/// </summary>
		/// <returns>
		/// A copy of these values
		/// </returns>
		public DataValueConverter Clone()
		{
			// Only the fields listed below are copied. All others, such as strictDateParsing,
			// dateFormat, timeFormat, emptyAsNull and timestampScale, keep their constructor or
			// field defaults.
			DataValueConverter copy = new DataValueConverter();
			copy.treatAsUtc = treatAsUtc;
			copy.allowLocal = allowLocal;
			// The parse options object is shared with the source, not duplicated.
			copy.timeParseOptions = timeParseOptions;
			copy.roundTrip = roundTrip;
			copy.alternateDateFormats = alternateDateFormats;
			copy.culture = culture;
			copy.unknownTypeAsNull = unknownTypeAsNull;
			copy.nullOnError = nullOnError;
			copy.dateTimeFormat = dateTimeFormat;
			copy.binaryEncoding = binaryEncoding;
			copy.dateMode = dateMode;
			copy.booleanAsBit = this.booleanAsBit;
			copy.epochOffset = epochOffset;
			copy.numericDateMode = numericDateMode;
			return copy;
		}

		/// <summary>
		/// True, if short date values without a time part are parsed with a time zone conversion.
		/// </summary>
		public void SetStrictDateParsing(bool value)
		{
			strictDateParsing = value;
		}

		/// <summary>
		/// True, if a time zone given in a timestamp value is applied.
		/// </summary>
		public void SetAllowLocal(bool value)
		{
			allowLocal = value;
		}

		/// <summary>
		/// True, if timestamp values are parsed with a time zone conversion.
		/// </summary>
		public void SetTreatAsUtc(bool value)
		{
			treatAsUtc = value;
		}

		/// <summary>
		/// True, if timestamp values are converted to UTC and formatted with a "+00:00" offset.
		/// </summary>
		public void SetRoundTrip(bool value)
		{
			roundTrip = value;
		}

		/// <summary>
		/// True, if values of unknown type codes are returned as null.
		/// </summary>
		public void SetPassThroughUnknown(bool value)
		{
			unknownTypeAsNull = value;
		}

		/// <summary>
		/// True, if timestamp values should be parsed as time values.
		/// </summary>
		public void SetLegacyParser(bool value)
		{
			this.legacyParser = value;
		}

		/// <summary>
		/// True, if time zones are handled leniently while parsing dates.
		/// </summary>
		public void SetLenientTimeZone(bool value)
		{
			lenientTimeZone = value;
		}

		/// <summary>
		/// The options used when parsing time values.
		/// </summary>
		public void SetTimeContext(TimeValue.ParseOptions options)
		{
			timeParseOptions = options;
		}

		/// <summary>
		/// True, if empty values and failed conversions result in null values.
		/// </summary>
		public void SetNullOnError(bool value)
		{
			nullOnError = value;
		}

		/// <summary>
		/// The alternate date formats used while parsing dates.
		/// </summary>
		public void SetNumericFormats(string[] formats)
		{
			// The first TIMETICKS or UNIXMILIS entry decides the numeric mode. The full list is
			// still kept for the date parser, and a null list gives mode 0.
			alternateDateFormats = formats;
			numericDateMode = 0;
			if (formats != null)
			{
				for (int i = 0; i < formats.Length; i++)
				{
					if ("TIMETICKS".Equals(formats[i]))
					{
						numericDateMode = 1;
						break;
					}
					else if ("UNIXMILIS".Equals(formats[i]))
					{
						numericDateMode = 2;
						break;
					}
				}
			}
		}

		/// <summary>
		/// True, if empty date values should be treated as null.
		/// </summary>
		public void SetEmptyAsNull(bool value)
		{
			this.emptyAsNull = value;
		}

		/// <summary>
		/// The format used for timestamp values.
		/// </summary>
		public void SetDateTimeFormat(string format)
		{
			dateTimeFormat = format;
		}

		/// <summary>
		/// The format used for date values.
		/// </summary>
		public void SetDateFormat(string format)
		{
			dateFormat = format;
		}

		/// <summary>
		/// The format used for time values.
		/// </summary>
		public void SetTimeFormat(string format)
		{
			timeFormat = format;
		}

		/// <summary>
		/// The number of millisecond digits kept for timestamp values.
		/// </summary>
		public void SetTimestampScale(int scale)
		{
			timestampScale = scale;
		}

		/// <summary>
		/// The base date used to store timeticks.
		/// </summary>
		public void SetEpochOffset(string value)
		{
			epochOffset = ParseEpochOffset(value);
		}

		/// <summary>
		/// The mode used when parsing dates.
		/// </summary>
		public void SetDateMode(DateParseMode mode)
		{
			dateMode = mode;
		}

		/// <summary>
		/// The culture used when parsing and formatting culture specific values.
		/// </summary>
		public void SetCulture(CultureInfo value)
		{
			culture = value;
		}

		/// <summary>
		/// True, if boolean values should be formatted as "1" and "0".
		/// </summary>
		public void SetBooleanAsBit(bool value)
		{
			this.booleanAsBit = value;
		}

		/// <summary>
		/// True, if decimal values are formatted with the invariant culture.
		/// </summary>
		public void SetInvariantDecimal(bool value)
		{
			invariantDecimal = value;
		}

		/// <summary>
		/// True, if decimal values keep their own scale instead of being padded to the target scale.
		/// </summary>
		public void SetForceDecimalScale(bool value)
		{
			forceDecimalScale = value;
		}

		/// <summary>
		/// True, to indicate that conversions to decimal values should be performed by appending
		/// zeroes while the current scale is less than the target scale.
		/// </summary>
		public void SetDecimalScaleAllowed(bool value)
		{
			appendDecimalZeros = value;
		}

		/// <summary>
		/// Convert the given value to an object that corresponds to the given type code.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="typeCode">The data type indicating the what methods and object type to return.</param>
		/// <param name="scale">The scale used for numeric values.</param>
		/// <returns>The value converted to the given type.</returns>
		/// <exception cref="T:QueryEngine.SinkException">If the given value cannot be converted to the desired type.</exception>
		public object ConvertValue(string value, int typeCode, int scale)
		{
			return this.ConvertByTypeCode(value, typeCode, scale, this.treatAsUtc);
		}

		/// <summary>
		/// Convert the given value to an object that corresponds to the given type code.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="typeCode">The data type indicating the what methods and object type to return.</param>
		/// <param name="scale">The scale used for numeric values.</param>
		/// <param name="convertToUtc">Indicates whether a timezone conversion will occur for timestamps.</param>
		/// <returns>The value converted to the given type.</returns>
		/// <exception cref="T:QueryEngine.SinkException">If the given value cannot be converted to the desired type.</exception>
		public object ConvertByTypeCode(string value, int typeCode, int scale, bool convertToUtc)
		{
			// Type 16 returns the input unchanged, including null, before any null or empty
			// handling.
			if (typeCode == 16)
			{
				return value;
			}
			// An empty string becomes null here only with nullOnError. Otherwise each parser
			// decides, and most numeric ones return zero.
			if (value == null || (nullOnError && "".Equals(value)))
			{
				return null;
			}
			try
			{
				switch (typeCode)
				{
					case 14:
						return (sbyte)this.ParseByte(value);
					case 18:
						return (ushort)this.ParseShort(value);
					case 19:
						return (uint)this.ParseInt(value);
					case 20:
						return (ulong)this.ParseLong(value);
					case 2:
						return this.ParseByte(value);
					case 10:
						return this.ParseShort(value);
					case 11:
						return this.ParseInt(value);
					case 12:
						return this.ParseLong(value);
					case 3:
						return this.ParseBoolean(value);
					case 21:
					case 7:
						return this.ParseDecimal(value, scale);
					case 8:
						return this.ParseDouble(value, scale);
					case 15:
						return this.ParseFloat(value, scale);
					case 5:
						try
						{
							return this.ParseDate(value, false, this.alternateDateFormats, true);
						}
						catch (SinkException ex2)
						{
							throw new SinkException("", ErrorFactory.R("Error parsing date value [{0}].", new object[]
							{
								value, ex2
							}));
						}
					case 6:
						try
						{
							object obj = this.ParseDate(value, convertToUtc, this.alternateDateFormats, false);
							// The UTC shift for round-trip is applied only to timestamps.
							// Date-only values (case 5) are left as parsed.
							if (this.roundTrip && obj != null)
							{
								obj = ((DateTimeValue)obj).lD();
							}
							return obj;
						}
						catch (SinkException ex2)
						{
							throw new SinkException("", ErrorFactory.R("Error parsing date value [{0}].", new object[]
							{
								value
							}), ex2);
						}
					case 17:
						return this.ParseTimestamp(value);
					case 1001:
						return this.ParseType(value);
					case 1:
						return this.ParseBinary(value);
					case 9:
						return this.ParseGuid(value);
					default:
						if (this.unknownTypeAsNull)
						{
							return null;
						}
						return value;
				}
			}
			catch (Exception ex)
			{
				// With nullOnError, any exception from any parser, including one already wrapped,
				// yields null.
				if (this.nullOnError)
				{
					return null;
				}
				// Existing SinkExceptions are rethrown as they are, so they are not wrapped twice.
				// Other exceptions are wrapped with the converter name.
				if (ex is SinkException)
				{
					throw;
				}
				throw new SinkException("CoreTypeConverter", StringUtil.vb(ex), ex);
			}
		}

		/// <summary>
		/// Format the given value as a string.
		/// </summary>
		/// <param name="value">The value to format.</param>
		/// <returns>The string value of the value.</returns>
		public string FormatValue(object value)
		{
			string format = this.dateTimeFormat;
			if (value is DateTimeValue)
			{
				DateTimeValue date = (DateTimeValue)value;
				// Kind 1 is date-only and kind 2 is time. Any other kind keeps the timestamp
				// format.
				int kind = date.Fw();
				if (1 == kind)
				{
					if (!StringUtil.yv(this.dateFormat))
					{
						format = this.dateFormat;
					}
				}
				else if (2 == kind && !StringUtil.yv(this.timeFormat))
				{
					format = this.timeFormat;
				}
			}
			else if (value is TimeValue && !StringUtil.yv(this.timeFormat))
			{
				format = this.timeFormat;
			}
			return this.FormatWithPattern(value, format);
		}

		/// <summary>
		/// Given a value or object, this method returns a new string with the serialised contents
		///  of the given value.
		/// </summary>
		/// <param name="value">The data object to serialise into a string.</param>
		/// <param name="pattern">The formatting string to use when returning date values.</param>
		/// <returns>A string version of the data or object.</returns>
		public string FormatWithPattern(object value, string pattern)
		{
			if (value == null)
			{
				return null;
			}
			if (value == DBNull.Value)
			{
				return null;
			}
			if (value is decimal)
			{
				// Decimals can use the invariant culture. Float and double always follow the
				// configured culture.
				IFormatProvider formatProvider = (this.invariantDecimal ? DataValueConverter.invariantCulture.NumberFormat : this.culture.NumberFormat);
				return ((decimal)value).ToString(null, formatProvider);
			}
			if (value is float || value is double)
			{
				IFormatProvider formatProvider = this.culture.NumberFormat;
				return ((IFormattable)value).ToString(null, formatProvider);
			}
			if (value is DateTimeValue)
			{
				DateTimeValue date = (DateTimeValue)value;
				// Only timestamp-kind values are shifted to UTC. The trailing run of z/Z is cut
				// from the pattern and replaced by a literal "+00:00". For
				// "yyyy-MM-dd'T'HH:mm:ss.fffzzz", the pattern becomes "yyyy-MM-dd'T'HH:mm:ss.fff"
				// followed by "+00:00".
				if (this.roundTrip && date.Fw() == 0)
				{
					DateTimeValue utcDate = date.lD();
					int zoneIndex = -1;
					int index = pattern.Length - 1;
					// The scan walks back from the end and stops at the first character that is
					// not z or Z. zoneIndex ends on the first letter of that trailing run.
					while (index >= 0)
					{
						char ch = pattern[index];
						if (ch == 'Z' || 'z' == ch)
						{
							zoneIndex = index;
							index--;
							continue;
						}
						break;
					}
					string plainPattern = ((zoneIndex > -1) ? StringUtil2.C(pattern, 0, zoneIndex) : pattern);
					string text = utcDate.M(plainPattern, false, this.culture);
					if (zoneIndex != -1)
					{
						return text + "+00:00";
					}
					return text;
				}
				else
				{
					return date.M(pattern, false, this.culture);
				}
			}
			else
			{
				if (value is TimeValue)
				{
					return ((TimeValue)value).ToString();
				}
				if (value is bool)
				{
					if (this.booleanAsBit)
					{
						// Without booleanAsBit, booleans fall through to ToString, which gives
						// "True" or "False".
						return ((bool)value) ? "1" : "0";
					}
				}
				else if (value is byte[])
				{
					return StringUtil.Tq((byte[])value);
				}
				return value.ToString();
			}
		}

		/// <summary>
		/// Read a boolean setting, or return the given default if it cannot be read.
		/// </summary>
		/// <param name="options">The settings to read from.</param>
		/// <param name="key">The configuration key associated with the desired boolean value.</param>
		/// <param name="defaultValue">The value returned if the setting cannot be read.</param>
		/// <returns>True, if the configuration value has a value of "true".</returns>
		private static bool GetBoolean(AdapterOptions options, string key, bool defaultValue)
		{
			try
			{
				return StringUtil.QX(options.Hb(key), defaultValue);
			}
			catch (SinkException)
			{
				return defaultValue;
			}
		}

		private static string[] GetPreferredDateFormats(IConnectionSettings settings)
		{
			string[] formats = settings.GT((SettingKey)84, new string[0]);
			string preferred = settings.Hb("PreferredDateFormats");
			TextBuilder builder = new TextBuilder();
			// The PreferredDateFormats text comes first, and the SettingKey 84 entries are
			// appended after it. A ';' is added only when the text does not already end with one.
			builder.NV((preferred == null) ? "" : preferred);
			string[] array = formats;
			foreach (string format in array)
			{
				if (builder.k() > 0 && builder.B(builder.k() - 1) != ';')
				{
					builder.NV(";");
				}
				builder.NV(format);
			}
			// When nothing is configured, the result is null, not an empty array.
			return (builder.k() != 0) ? StringUtil.Af(builder.ToString(), ";") : null;
		}

		/// <summary>
		/// Read an integer setting, or return the given default if it cannot be read.
		/// </summary>
		/// <param name="options">The settings to read from.</param>
		/// <param name="key">The configuration key associated with the desired integer value.</param>
		/// <param name="defaultValue">The value returned if the setting cannot be read.</param>
		/// <returns>The integer representing the configured value.</returns>
		private static int GetInteger(AdapterOptions options, string key, int defaultValue)
		{
			try
			{
				return StringUtil.Qj(options.Hb(key), defaultValue);
			}
			catch (SinkException)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Convert the given string value to an integer value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <returns>The converted integer value.</returns>
		private int ParseInt(string value)
		{
			if (value == null || value.Equals(""))
			{
				return 0;
			}
			try
			{
				int result;
				if (int.TryParse(value, NumberStyles.Integer, this.culture, out result))
				{
					return result;
				}
				uint unsignedResult;
				if (uint.TryParse(value, NumberStyles.Integer, this.culture, out unsignedResult))
				{
					// Values in the unsigned range wrap around. For example, "4294967295" becomes
					// -1.
					return (int)unsignedResult;
				}
				// If neither integer parse works, decimal text such as "12.5" is accepted.
				// Convert.ToInt32 then rounds halves to even, giving 12.
				decimal number = decimal.Parse(value, NumberStyles.Any, this.culture);
				return Convert.ToInt32(number);
			}
			catch (Exception ex)
			{
				// The words true and false are checked only after every numeric parse has failed.
				if (StringUtil.Qn(value, "true"))
				{
					return 1;
				}
				if (StringUtil.Qn(value, "false"))
				{
					return 0;
				}
				if (ex is FormatException)
				{
					throw ErrorFactory.q("ParseException", "Error parsing int value [{0}].", new object[]
					{
						value
					});
				}
				throw;
			}
		}

		/// <summary>
		/// Convert the given string value to a long value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <returns>The converted long value.</returns>
		private long ParseLong(string value)
		{
			if (value == null || value.Equals(""))
			{
				return 0L;
			}
			long result;
			if (long.TryParse(value, NumberStyles.Integer, this.culture, out result))
			{
				return result;
			}
			ulong unsignedResult;
			if (ulong.TryParse(value, NumberStyles.Integer, this.culture, out unsignedResult))
			{
				return (long)unsignedResult;
			}
			double doubleResult;
			// Whole-valued numbers with separators or a ".0" part, such as "1,000.0" in the
			// invariant culture, are accepted. A value with a fractional remainder falls through
			// to the error.
			if (double.TryParse(value, NumberStyles.Number, this.culture, out doubleResult) && doubleResult % 1.0 == 0.0)
			{
				return Convert.ToInt64(doubleResult);
			}
			if (StringUtil.Qn(value, "true"))
			{
				return 1L;
			}
			if (StringUtil.Qn(value, "false"))
			{
				return 0L;
			}
			throw ErrorFactory.q("ParseException", "Error parsing long value [{0}].", new object[]
			{
				value
			});
		}

		/// <summary>
		/// Convert the given string value to a Boolean value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <returns>The converted Boolean value.</returns>
		private bool ParseBoolean(string value)
		{
			return StringUtil.QX(value, false);
		}

		/// <summary>
		/// Convert the given string value to a decimal value with the given scale.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <param name="scale">The target scale.</param>
		/// <returns>The converted decimal value.</returns>
		private decimal ParseDecimal(string value, int scale)
		{
			if (value != null)
			{
				// Only decimal input is trimmed before parsing. The other numeric parsers see the
				// raw text.
				value = value.Trim();
			}
			if (value == null || value.Equals(""))
			{
				return new decimal(0.0);
			}
			// 28 is the largest scale a decimal can carry, so Math.Round is never asked for more.
			int roundScale = Math.Min(scale, 28);
			decimal result = new decimal(0.0);
			if (!decimal.TryParse(value, NumberStyles.Any, this.culture, out result))
			{
				if (StringUtil.Qn(value, "true"))
				{
					result = new decimal(1.0);
				}
				else
				{
					if (!StringUtil.Qn(value, "false"))
					{
						throw ErrorFactory.q("ParseException", "Error parsing decimal value [{0}].", new object[]
						{
							value
						});
					}
					result = new decimal(0.0);
				}
			}
			if (scale > 0)
			{
				int currentScale = this.GetScale(result);
				if (currentScale > scale)
				{
					// Values with more digits than the target scale are rounded, not cut.
					// Math.Round on a decimal rounds halves to even.
					result = Math.Round(result, roundScale);
				}
				else if (currentScale < scale && !this.forceDecimalScale && this.appendDecimalZeros)
				{
					// This is reached only when zeros must be appended. A scale above 28 cannot be
					// represented, so it fails here rather than indexing past the table.
					if (scale > 28)
					{
						throw ErrorFactory.q("Converter", "The scale value should be less than or equal to {0}.", new object[]
						{
							28
						});
					}
					// The factor table is built on first use and kept for the life of this
					// converter. Because of the check just above, missingDigits is at most 28,
					// which is the last index.
					if (this.scaleFactors == null)
					{
						this.scaleFactors = this.CreateScaleFactors();
					}
					int missingDigits = scale - currentScale;
					// Decimal multiplication adds the scales of both operands, so multiplying by a
					// one whose scale is missingDigits keeps the value and only adds trailing
					// zeros. For "1.5" with target scale 4, the current scale is 1, three digits
					// are missing, and the result is 1.5000.
					result *= this.scaleFactors[missingDigits];
				}
			}
			return result;
		}

		/// <summary>
		/// Get the scale of this decimal number.
		/// </summary>
		private int GetScale(decimal d)
		{
			int[] bits = decimal.GetBits(d);
			// The fourth int of decimal.GetBits holds the scale in bits 16 to 23. The mask keeps 0
			// to 127, though a decimal's scale is only ever 0 to 28.
			int result = bits[3] >> 16 & 0x7F;
			return result;
		}

		/// <summary>
		/// Initialise the values of one with a scale of 0 to 28, used to append zeroes to decimal numbers.
		/// </summary>
		private decimal[] CreateScaleFactors()
		{
			// The index is the number of zeros a multiplication appends. Per the summary, each
			// entry is the value one with that many fractional zeros.
			decimal[] array = new decimal[29];
			array[0] = new decimal(1.0);
			array[1] = new decimal(10, 0, 0, false, 1);
			array[2] = new decimal(100, 0, 0, false, 2);
			array[3] = new decimal(1000, 0, 0, false, 3);
			array[4] = new decimal(10000, 0, 0, false, 4);
			array[5] = new decimal(100000, 0, 0, false, 5);
			array[6] = new decimal(1000000, 0, 0, false, 6);
			array[7] = new decimal(10000000, 0, 0, false, 7);
			array[8] = new decimal(100000000, 0, 0, false, 8);
			array[9] = new decimal(1000000000, 0, 0, false, 9);
			array[10] = new decimal(1410065408, 2, 0, false, 10);
			array[11] = new decimal(1215752192, 23, 0, false, 11);
			array[12] = new decimal(-727379968, 232, 0, false, 12);
			array[13] = new decimal(1316134912, 2328, 0, false, 13);
			array[14] = new decimal(276447232, 23283, 0, false, 14);
			array[15] = new decimal(-1530494976, 232830, 0, false, 15);
			array[16] = new decimal(1874919424, 2328306, 0, false, 16);
			array[17] = new decimal(1569325056, 23283064, 0, false, 17);
			array[18] = new decimal(-1981284352, -1966660860, 0, false, 19);
			array[19] = new decimal(1661992960, 1808227885, 5, false, 20);
			array[20] = new decimal(-559939584, 902409669, 54, false, 21);
			array[21] = new decimal(-1304428544, 434162106, 542, false, 22);
			array[22] = new decimal(-159383552, 46653770, 5421, false, 23);
			array[23] = new decimal(-1593835520, 466537709, 54210, false, 24);
			array[24] = new decimal(1241513984, 370409800, 542101, false, 25);
			array[25] = new decimal(-469762048, -590869294, 5421010, false, 26);
			array[26] = new decimal(-402653184, -1613725636, 54210108, false, 27);
			array[27] = new decimal(268435456, 1042612833, 542101086, false, 28);
			array[28] = new decimal(268435456, 1042612833, 542101086, false, 28);
			return array;
		}

		/// <summary>
		/// Convert the given string value to a Type value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <returns>The converted Type value.</returns>
		private Type ParseType(string value)
		{
			if (value == null || value.Equals(""))
			{
				return null;
			}
			int id;
			// Numeric text is looked up as a column type id. Any other non-empty text maps to
			// string.
			if (int.TryParse(value, out id))
			{
				return ColumnTypeMapper.O(id);
			}
			return typeof(string);
		}

		/// <summary>
		/// Convert the given string value to a Double value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <param name="scale">The number of fractional digits to round to.</param>
		/// <returns>The converted Double value.</returns>
		private double ParseDouble(string value, int scale)
		{
			if (value == null || value.Equals(""))
			{
				return 0.0;
			}
			try
			{
				double result = 0.0;
				if (!double.TryParse(value, NumberStyles.Any, this.culture, out result))
				{
					throw ErrorFactory.q("ParseException", "Error parsing double value [{0}].", new object[]
					{
						value
					});
				}
				if (scale <= 0)
				{
					return result;
				}
				// A positive scale is clamped to 15 digits, the rounding limit Math.Round allows
				// for double.
				return Math.Round(result, Math.Min(Math.Max(0, scale), 15));
			}
			catch (Exception ex)
			{
				if (StringUtil.Qn(value, "true"))
				{
					return 1.0;
				}
				if (StringUtil.Qn(value, "false"))
				{
					return 0.0;
				}
				if (ex is FormatException)
				{
					throw ErrorFactory.q("ParseException", "Error parsing double value [{0}].", new object[]
					{
						value
					});
				}
				throw;
			}
		}

		/// <summary>
		/// Convert the given string value to a Float value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <param name="scale">The number of fractional digits to round to.</param>
		/// <returns>The converted Float value.</returns>
		private float ParseFloat(string value, int scale)
		{
			if (value == null || value.Equals(""))
			{
				return 0f;
			}
			try
			{
				float result;
				if (!float.TryParse(value, NumberStyles.Any, this.culture, out result))
				{
					throw ErrorFactory.q("ParseException", "Error parsing float value [{0}].", new object[]
					{
						value
					});
				}
				if (scale <= 0)
				{
					return result;
				}
				// Float values are rounded through double, with at most 7 digits.
				return (float)Math.Round(result, Math.Min(Math.Max(0, scale), 7));
			}
			catch (Exception ex)
			{
				if (StringUtil.Qn(value, "true"))
				{
					return 1f;
				}
				if (StringUtil.Qn(value, "false"))
				{
					return 0f;
				}
				if (ex is FormatException)
				{
					throw ErrorFactory.q("ParseException", "Error parsing float value [{0}].", new object[]
					{
						value
					});
				}
				throw;
			}
		}

		/// <summary>
		/// Convert the given string value to a Short value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <returns>The converted Short value.</returns>
		private short ParseShort(string value)
		{
			if (value == null || value.Equals(""))
			{
				return 0;
			}
			try
			{
				short result;
				if (short.TryParse(value, NumberStyles.Integer, this.culture, out result))
				{
					return result;
				}
				// Text in the ushort range wraps around, so "65535" becomes -1. Anything beyond it
				// throws an OverflowException, which is rethrown as it is.
				return (short)ushort.Parse(value, NumberStyles.Integer, this.culture);
			}
			catch (Exception ex)
			{
				if (StringUtil.Qn(value, "true"))
				{
					return 1;
				}
				if (StringUtil.Qn(value, "false"))
				{
					return 0;
				}
				if (ex is FormatException)
				{
					throw ErrorFactory.q("ParseException", "Error parsing short value [{0}].", new object[]
					{
						value, ex
					});
				}
				throw;
			}
		}

		/// <summary>
		/// Convert the given string value to a Byte value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <returns>The converted Byte value.</returns>
		private byte ParseByte(string value)
		{
			if (value == null || value.Equals(""))
			{
				return 0;
			}
			return StringUtil.g(value, 0, this.culture);
		}

		/// <summary>
		/// Convert the given string value to a date value.
		/// </summary>
		/// <param name="value">A String data value to convert.</param>
		/// <param name="convertToUtc">Indicates whether a timezone conversion will occur.</param>
		/// <param name="formats">Alternate date formats.</param>
		/// <param name="isDateOnly">Indicates whether the value is a date only value or a timestamp.</param>
		/// <returns>The converted date value.</returns>
		private DateTimeValue ParseDate(string value, bool convertToUtc, string[] formats, bool isDateOnly)
		{
			if (value == null || value.Equals(""))
			{
				return null;
			}
			// The returned value is always re-marked as date-only or timestamp, whatever kind the
			// parser set.
			DateTimeValue date = this.ParseDateValue(value.ToString(), convertToUtc, formats, isDateOnly);
			date.QC(isDateOnly ? 1 : 0);
			if (!isDateOnly && timestampScale > -1 && timestampScale < 3)
			{
				// This drops the digits beyond timestampScale from the millisecond-level value FI
				// returns. For scale 1 the divisor is 10^(3-1) = 100, so 456 loses 56 and keeps
				// 400. For scale 3 or more, or below 0, nothing is cut.
				int excess = (int)((long)date.FI() % (long)Math.Pow(10.0, (double)(3 - timestampScale)));
				date.n(-excess);
			}
			return date;
		}

		/// <summary>
		/// Convert the given value to a timestamp or time value.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <returns>The converted value.</returns>
		private object ParseTimestamp(string value)
		{
			if (value == null || value.Equals(""))
			{
				return null;
			}
			// In this mode the result is a TimeValue, not a DateTimeValue. Numeric input is tried
			// first, then the time parser, then an ISO duration, and each failure is swallowed.
			if (this.legacyParser)
			{
				TimeValue time = null;
				if (this.numericDateMode != 0)
				{
					try
					{
						time = DataValueConverter.ParseNumericTime(value, this.numericDateMode);
					}
					catch (Exception)
					{
					}
				}
				if (time == null)
				{
					try
					{
						time = TimeValue.ParseWithOptions(value, this.timeParseOptions);
					}
					catch (Exception)
					{
					}
				}
				if (time == null)
				{
					try
					{
						time = ParseDurationTime(value);
					}
					catch (Exception)
					{
					}
				}
				if (time == null)
				{
					throw ErrorFactory.q("ParseException", "Error parsing date value [{0}].", new object[]
					{
						value
					});
				}
				return time;
			}
			// The same order applies to timestamps: numeric ticks or milliseconds, then the fast
			// text parser, then an ISO duration. Only when all three fail is one parse error
			// thrown.
			DateTimeValue date = null;
			if (this.numericDateMode != 0)
			{
				try
				{
					date = ParseNumericDate(value, this.GetEpochOffset(), this.numericDateMode);
				}
				catch (Exception)
				{
				}
			}
			if (date == null)
			{
				try
				{
					date = ParseTimeStampText(value, this.GetEpochOffset(), this.allowLocal);
				}
				catch (Exception)
				{
				}
			}
			if (date == null)
			{
				try
				{
					date = ParseDurationDate(value, this.GetEpochOffset());
				}
				catch (Exception)
				{
				}
			}
			if (date == null)
			{
				throw ErrorFactory.q("ParseException", "Error parsing date value [{0}].", new object[]
				{
					value
				});
			}
			// Every result from this path is marked with kind 2, the time kind that FormatValue
			// formats with the time format.
			date.QC(2);
			return date;
		}

		/// <summary>
		/// Convert the given value to a binary value using the configured encoding.
		/// </summary>
		/// <param name="valueAsString">The value to convert.</param>
		/// <returns>The value converted to a binary.</returns>
		private byte[] ParseBinary(string valueAsString)
		{
			if (valueAsString == null)
			{
				return null;
			}

			// The encoding name is compared with StringUtil.Qn. HEXTEXT takes the text's
			// ISO-8859-1 bytes before passing them to Tu. Any other setting returns those bytes as
			// they are.
			if (StringUtil.Qn("BASE64", binaryEncoding))
			{
				return StringUtil.GJ(valueAsString);
			}
			else if (StringUtil.Qn("HEXTEXT", binaryEncoding))
			{
				return StringUtil.Tu(StringUtil.mn(valueAsString, "ISO-8859-1"));
			}

			return StringUtil.mn(valueAsString, "ISO-8859-1");
		}

		/// <summary>
		/// Convert the given value to a GUID.
		/// </summary>
		/// <param name="valueAsString">The value to convert.</param>
		/// <returns>The value converted to a GUID.</returns>
		public Guid ParseGuid(string valueAsString)
		{
			Guid guid = new Guid(valueAsString);
			return guid;
		}

		/// <summary>
		/// Convert the given string value to a date value.
		/// </summary>
		/// <param name="value">The date string to convert.</param>
		/// <param name="convertToUtc">Indicates whether a timezone conversion will occur.</param>
		/// <param name="formats">Alternate date formats when parsing generic input date and timestamp
		///  strings.</param>
		/// <param name="isDateOnly">Indicates whether the value is a date only value or a timestamp.</param>
		/// <returns>The converted date value.</returns>
		private DateTimeValue ParseDateValue(string value, bool convertToUtc, string[] formats, bool isDateOnly)
		{
			DateTimeValue date = null;
			// The parser instance only supplies the parse methods; its own value is not used in
			// the result.
			DateTimeValue parser = DateTimeValue.R();
			// A short value of at most 10 characters with no colon, such as "2020-01-31", is taken
			// to be a bare date. With strict parsing in modes 0 or 2, it is always converted as
			// UTC, whatever the caller passed.
			if (strictDateParsing && (dateMode == (DateParseMode)0 || dateMode == (DateParseMode)2) && (!StringUtil.yv(value) && value.Length <= 10) && value.IndexOf(':') == -1)
			{
				convertToUtc = true;
			}
			try
			{
				date = parser.o(value, formats, convertToUtc, true, true, culture, isDateOnly, lenientTimeZone);
			}
			catch (Exception)
			{
				// When the main parser throws, the only value rescued is 9999-12-31 23:59:59. It
				// is tried with any trailing zone removed; every other failure is rethrown
				// unchanged.
				if (DateTime.TryParse(StripTimeZone(value), culture, DateTimeStyles.None, out DateTime result) && result.Year == 9999 && result.Month == 12 && result.Day == 31 && result.Hour == 23 && result.Minute == 59 && result.Second == 59)
				{
					if (convertToUtc)
					{
						return new DateTimeValue(result.ToUniversalTime());
					}
					return new DateTimeValue(result);
				}
				throw;
			}
			if (date == null)
			{
				// A null result from the format-based parse falls back to the culture-based parse,
				// so formats only add ways to succeed.
				date = parser.L(value, convertToUtc, culture);
			}
			return date;
		}

		/// <summary>
		/// Get the date used to store timetick values.
		/// </summary>
		public long GetEpochOffset()
		{
			// A negative value means no epoch was configured. The default is fetched once and then
			// cached in the field.
			if (epochOffset < 0)
			{
				epochOffset = SchemaHelper.EpochTicks;
			}
			return epochOffset;
		}

		/// <summary>
		/// Return the long value represented by the given string.  The string must be in the following format:
		///  MMM/dd/yyyy
		/// </summary>
		/// <param name="value">The string to convert to a long.</param>
		/// <returns>The long value represented by the given string, or -1.</returns>
		private static long ParseEpochOffset(string value)
		{
			if (StringUtil.yv(value))
			{
				// -1 is the marker for "not set", which is why GetEpochOffset treats any negative
				// value as missing.
				return -1L;
			}
			try
			{
				DateTimeValue date = DateTimeValue.t(value, "MMM/dd/yyyy");
				return date.g();
			}
			catch (SinkException)
			{
				return -1L;
			}
		}

		/// <summary>
		/// Convert the given timestamp to a date.  This method is very hard
		///  coded, and does explicit static character checks instead of dynamic
		///  checks.  This method is much faster than parsing using dynamic formatting
		///  objects.
		/// </summary>
		public static DateTimeValue ParseTimeStampText(string value, long epoch, bool applyZone)
		{
			if (StringUtil.yv(value))
			{
				return new DateTimeValue(1, 1, 1, 0, 0, 0, 0);
			}
			int length = value.Length;
			int position = 0;
			// A colon is required. Everything before it is an optional day count (or a date part
			// ending in 'T') plus the hours.
			int hourEnd = value.IndexOf(':');
			if (hourEnd == -1)
			{
				throw ErrorFactory.q("ParseException", "Error parsing date value [{0}].", new object[]
				{
					value
				});
			}
			position = hourEnd + 1;
			// A dot before the first colon separates days from hours, as in "2.03:04:05", which is
			// 2 days and 3 hours. A dot after it belongs to the seconds, so it is ignored here.
			int dayEnd = value.IndexOf('.');
			if (dayEnd > hourEnd)
			{
				dayEnd = -1;
			}
			int minuteEnd = value.IndexOf(':', position);
			if (minuteEnd > -1)
			{
				position = minuteEnd + 1;
			}
			int secondEnd = -1;
			int fractionEnd = -1;
			// The scan runs over digits and at most the seconds dot, and stops at a space or any
			// other character. Whatever follows is read as a sign and a zone or am/pm text.
			while (position < length)
			{
				char ch = value[position];
				if (ch == '.')
				{
					secondEnd = position;
				}
				else
				{
					if (ch == ' ')
					{
						break;
					}
					if (ch < '0' || ch > '9')
					{
						break;
					}
				}
				position++;
			}
			// With no dot, the digits after the last colon are either minutes (for "hh:mm") or
			// seconds (for "hh:mm:ss"). With a dot, they are the fraction.
			if (secondEnd == -1)
			{
				if (minuteEnd == -1)
				{
					minuteEnd = position;
				}
				else
				{
					secondEnd = position;
				}
			}
			else
			{
				fractionEnd = position;
			}
			while (position < length && value[position] == ' ')
			{
				position++;
			}
			char sign = '+';
			if (position < length)
			{
				if (value[position] == '-')
				{
					sign = '-';
					position++;
				}
				else if (value[position] == '+')
				{
					position++;
				}
			}
			string zone;
			if (position < length)
			{
				zone = StringUtil2.C(value, position, length);
			}
			else
			{
				zone = null;
			}
			position = 0;
			// A 'T' before the first colon marks a leading date part, and that part is skipped.
			// Only the time fields are read, on top of the epoch.
			int timeStart = value.IndexOf('T');
			if (timeStart > 0 && timeStart < hourEnd)
			{
				position = timeStart + 1;
			}
			string minuteText = null;
			string secondText = null;
			string fractionText = null;
			string dayText = null;
			if (dayEnd > 0)
			{
				dayText = StringUtil2.C(value, position, dayEnd);
				position = dayEnd + 1;
			}
			string hourText = StringUtil2.C(value, position, hourEnd);
			position = hourEnd + 1;
			if (minuteEnd > 0)
			{
				minuteText = StringUtil2.C(value, position, minuteEnd);
				position = minuteEnd + 1;
			}
			if (secondEnd > 0)
			{
				secondText = StringUtil2.C(value, position, secondEnd);
				position = secondEnd + 1;
			}
			if (fractionEnd > 0)
			{
				fractionText = StringUtil2.C(value, position, fractionEnd);
				// The fraction is cut or padded to exactly three digits so it reads as
				// milliseconds. ".5" becomes "500" and ".12345" becomes "123".
				char[] array = new char[3];
				for (int i = 0; i < 3; i++)
				{
					if (i < fractionText.Length)
					{
						array[i] = fractionText[i];
					}
					else
					{
						array[i] = '0';
					}
				}
				fractionText = new string(array);
			}
			try
			{
				int days = ((dayText == null) ? 0 : int.Parse(dayText));
				int hours = int.Parse(hourText) + days * 24;
				int minutes = ((minuteText == null) ? 0 : int.Parse(minuteText));
				int seconds = ((secondText == null) ? 0 : int.Parse(secondText));
				int milliseconds = ((fractionText == null) ? 0 : int.Parse(fractionText));
				int hourOfDay = hours % 24;
				// Ticks are 100 ns units, so 10,000,000 make one second. For "1:02:03.45", the
				// ticks are 36,000,000,000 + 1,200,000,000 + 30,000,000 + 4,500,000 =
				// 37,234,500,000, and the epoch is then added. Only the hour of the day goes in
				// here; whole days are added on the next line.
				long ticks = (long)hourOfDay * 10000000L * 3600L + (long)minutes * 10000000L * 60L + (long)seconds * 10000000L + (long)milliseconds * 10000L + epoch;
				DateTimeValue date = new DateTimeValue(ticks, false);
				// Hours of 24 or more carry into whole days. For example, "30:00" gives 6 o'clock
				// plus one day.
				date.t(hours / 24);
				if (applyZone && !StringUtil.yv(zone))
				{
					// "pm" adds 12 hours except at hour 12, and "am" takes 12 hours off hour 12 only.
					// Any other text is treated as a numeric offset, with "z" standing for zero.
					if (StringUtil.Qn("pm", zone))
					{
						if (hourOfDay != 12)
						{
							date.p(12);
						}
					}
					else if (StringUtil.Qn("am", zone))
					{
						if (hourOfDay == 12)
						{
							date.p(-12);
						}
					}
					else
					{
						if (StringUtil.Qn("z", zone))
						{
							zone = "0000";
						}
						// Colons are removed and the offset is padded on the right to four digits,
						// then read as hhmm. "+05:30" gives 5 hours and 30 minutes. A leading '-'
						// negates both parts.
						zone = StringUtil.Fd(zone, ":", "");
						// More than four digits cannot be read as hhmm, so the value is rejected.
						if (zone.Length > 4)
						{
							throw ErrorFactory.q("ParseException", "Error parsing date value [{0}].", new object[]
							{
								value
							});
						}
						char[] array2 = new char[4];
						for (int i = 0; i < 4; i++)
						{
							if (i < zone.Length)
							{
								array2[i] = zone[i];
							}
							else
							{
								array2[i] = '0';
							}
						}
						zone = new string(array2);
						int zoneHours = int.Parse(StringUtil2.C(zone, 0, 2));
						int zoneMinutes = int.Parse(StringUtil2.C(zone, 2, 4));
						if (sign == '-')
						{
							zoneHours = -zoneHours;
							zoneMinutes = -zoneMinutes;
						}
						return date.u(zoneHours, zoneMinutes, 0);
					}
				}
				return date;
			}
			catch (Exception ex)
			{
				throw new SinkException("", ErrorFactory.R("Error parsing date value [{0}].", new object[]
				{
					value
				}), ex);
			}
		}

		/// <summary>
		/// Convert the given numeric string value to a date value.
		/// </summary>
		/// <param name="value">The string to convert.</param>
		/// <param name="epoch">The base date (used for timetick values).</param>
		/// <param name="mode">1 for timeticks, 2 for unix milliseconds.</param>
		/// <returns>The converted date value, or null.</returns>
		private static DateTimeValue ParseNumericDate(string value, long epoch, int mode)
		{
			long result;
			// NumberStyles.None accepts only plain digits, so signs, spaces and separators give
			// null and let the next parser try.
			if (!long.TryParse(value, NumberStyles.None, null, out result))
			{
				return null;
			}
			switch (mode)
			{
				case 1:
					// Timeticks are relative to the epoch offset, while unix milliseconds are
					// handed on without it.
					result += epoch;
					return new DateTimeValue(result, false);
				case 2:
					return DateTimeValue.f(result, true);
				default:
					return null;
			}
		}

		/// <summary>
		/// Convert the given numeric string value to a time value.
		/// </summary>
		/// <param name="value">The string to convert.</param>
		/// <param name="mode">1 for timeticks, 2 for unix milliseconds.</param>
		/// <returns>The converted time value, or null.</returns>
		private static TimeValue ParseNumericTime(string value, int mode)
		{
			long result;
			if (!long.TryParse(value, NumberStyles.None, null, out result))
			{
				return null;
			}
			switch (mode)
			{
				case 1:
					{
						// Ticks are divided by 10,000 to get milliseconds. 36,000,000,000 ticks is
						// 3,600,000 ms, which gives h 1, m 0, s 0, ms 0. Hours are not reduced
						// modulo 24.
						long num = result / 10000L;
						int h = (int)(num / 1000L / 3600L);
						int m = (int)(num / 1000L % 3600L) / 60;
						int s = (int)(num / 1000L % 3600L) % 60;
						int ms = (int)(num % 1000L);
						return TimeValue.FromComponents(h, m, s, ms);
					}
				case 2:
					return TimeValue.FromTimeSpan(TimeSpan.FromMilliseconds(result));
				default:
					return null;
			}
		}

		/// <summary>
		/// Convert the given ISO duration string to a date.
		/// </summary>
		private static DateTimeValue ParseDurationDate(string value, long epoch)
		{
			int[] array = ParseIsoDuration(value);
			int hoursSinceYear = array[4];
			int minute = array[5];
			int second = array[6];
			int ms = array[7];
			// Only the hour, minute, second and millisecond fields are used. Years, months and
			// days in the duration do not affect the result.
			int hourOfDay = hoursSinceYear % 24;
			long ticks = (long)hourOfDay * 10000000L * 3600L + (long)minute * 10000000L * 60L + (long)second * 10000000L + (long)ms * 10000L + epoch;
			DateTimeValue date = new DateTimeValue(ticks, false);
			date.t(hoursSinceYear / 24);
			return date;
		}

		/// <summary>
		/// Convert the given ISO duration string to a time.
		/// </summary>
		private static TimeValue ParseDurationTime(string value)
		{
			int[] array = ParseIsoDuration(value);
			int hour = array[4];
			int minute = array[5];
			int second = array[6];
			int ms = array[7];
			return TimeValue.FromComponents(hour, minute, second, ms);
		}

		/// <summary>
		/// Convert the Locale identifier to a Locale or default to the current locale
		///  if an invalid identifier is given.
		/// </summary>
		/// <param name="name">The identifier to convert. Can be one of Current, Invariant or en-US style identifiers or null.</param>
		/// <returns>An identifier based on the given identifier.</returns>
		public static CultureInfo GetCurrentCulture(string name)
		{
			return ResolveCulture(name, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Convert the Locale identifier to a Locale; if the identifier is null or empty, return
		/// the invariant culture.
		/// </summary>
		/// <param name="name">The identifier to convert. Can be one of Current, Invariant or en-US style identifiers or null.</param>
		/// <returns>An identifier based on the given identifier.</returns>
		public static CultureInfo GetInvariantCulture(string name)
		{
			return ResolveCulture(name, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Convert the Locale identifier to a Locale or return the given default if the
		/// identifier is null or empty.
		/// </summary>
		/// <param name="name">The identifier to convert. Can be one of Current, Invariant or en-US style identifiers or null.</param>
		/// <param name="defaultCulture">The default culture if no identifier is given.</param>
		/// <returns>An identifier based on the given identifier.</returns>
		private static CultureInfo ResolveCulture(string name, CultureInfo defaultCulture)
		{
			if (StringUtil.yv(name))
			{
				return defaultCulture;
			}
			if (StringUtil2.k(name, "Current"))
			{
				return CultureInfo.CurrentCulture;
			}
			if (name.ToLowerInvariant().Equals("invariant"))
			{
				return CultureInfo.InvariantCulture;
			}
			// Any name other than Current or Invariant is passed to GetCultureInfo, which throws
			// for names it does not know.
			return CultureInfo.GetCultureInfo(name);
		}

		/// <summary>
		/// Given an iso time duration string, parse it and return an array of
		/// sign, years, months, days, hours, minutes, seconds and milliseconds.
		/// </summary>
		private static int[] ParseIsoDuration(string value)
		{
			if (StringUtil.yv(value))
			{
				throw ErrorFactory.q("ParseException", "Error parsing date value [{0}].", new object[]
				{
					""
				});
			}
			// Only "P..." or "-P..." is accepted. Any '-' anywhere marks the whole duration
			// negative, and the sign is reported in element 0.
			string text = value.Trim().ToUpper();
			if (!text.StartsWith("P") && !text.StartsWith("-P"))
			{
				throw ErrorFactory.q("ParseException", "Error parsing date value [{0}].", new object[]
				{
					value
				});
			}
			int negative = 0;
			int years = 0;
			int months = 0;
			int days = 0;
			int hours = 0;
			int minutes = 0;
			int seconds = 0;
			int milliseconds = 0;
			bool inTime = false;
			TextBuilder builder = new TextBuilder();
			char[] array = text.ToCharArray();
			foreach (char c in array)
			{
				if (c == '-')
				{
					negative = 1;
				}
				else if (c == 'P')
				{
					continue;
				}
				else if (c == 'Y')
				{
					years = int.Parse(builder.ToString());
					builder.B(0, builder.k());
				}
				else if (c == 'M' && !inTime)
				{
					months = int.Parse(builder.ToString());
					builder.B(0, builder.k());
				}
				else if (c == 'D')
				{
					days = int.Parse(builder.ToString());
					builder.B(0, builder.k());
				}
				else if (c == 'T')
				{
					inTime = true;
				}
				else if (c == 'H')
				{
					hours = int.Parse(builder.ToString());
					builder.B(0, builder.k());
				}
				else if (c == 'M' && inTime)
				{
					minutes = int.Parse(builder.ToString());
					builder.B(0, builder.k());
				}
				else if (c == 'S')
				{
					string secondText = builder.ToString();
					int dot = secondText.IndexOf(".");
					if (dot > -1)
					{
						seconds = int.Parse(StringUtil2.C(secondText, 0, dot));
						// Prefixing "0" turns ".5" into "0.5". So "PT1H30M2.5S" gives 1 hour, 30
						// minutes, 2 seconds and 500 milliseconds. double.Parse uses the invariant
						// culture here.
						milliseconds = (int)(1000.0 * double.Parse("0" + StringUtil2.C(secondText, dot, secondText.Length),
							CultureInfo.InvariantCulture));
					}
					else
					{
						seconds = int.Parse(secondText);
					}
					builder.B(0, builder.k());
				}
				else
				{
					builder.NV(c);
				}
			}
			int[] result = new int[8];
			result[0] = negative;
			result[1] = years;
			result[2] = months;
			result[3] = days;
			result[4] = hours;
			result[5] = minutes;
			result[6] = seconds;
			result[7] = milliseconds;
			return result;
		}

		/// <summary>
		/// Remove a trailing time zone (gmt, z or a numeric offset) from the given value.
		/// </summary>
		private static string StripTimeZone(string value)
		{
			int zoneIndex = -1;
			int index = value.Length - 1;
			while (index >= 0)
			{
				char ch = value[index];
				// A trailing "gmt" is matched by looking back two characters from its 't'.
				if (('t' == ch || 'T' == ch) && index >= 2)
				{
					if (StringUtil.R(value, index - 2, "gmt", 0, 3))
					{
						zoneIndex = index - 2;
						break;
					}
				}
				// The cut is made at the last Z, z, '+' or '-' found scanning from the end, and
				// everything from there on is dropped. A '-' counts only after a colon, so the
				// dashes of the date part are kept.
				if ('Z' == ch || 'z' == ch || '+' == ch || ('-' == ch && value.LastIndexOf(':', index) > -1))
				{
					zoneIndex = index;
					break;
				}
				index--;
			}
			if (zoneIndex > -1)
			{
				return StringUtil2.C(value, 0, zoneIndex);
			}
			return value;
		}
	}
}
