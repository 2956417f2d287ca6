using System;
using System.Globalization;

namespace DataProvider {
	/// <summary>
	/// Converts string values to native data types and native values to strings.
	/// </summary>
	internal partial class ValueConverter3 : IValueReader {
	/// <summary>
	/// A converter that uses the invariant culture.
	/// </summary>
	public static ValueConverter3 Default = new ValueConverter3();

	/// <summary>
	/// Default time zone flag used when parsing timestamp values.
	/// </summary>
	private bool useTimeZone = false;

	/// <summary>
	/// Whether or not to convert date/time values to GMT zulu.
	/// </summary>
	private bool convertToGmt = false;

	/// <summary>
	/// Array of patterns to try to parse with when parsing 
	/// date-time values.
	/// </summary>
	private string[] dateFormats;

	/// <summary>
	/// Collection of preferred formats to try when parsing time values.
	/// </summary>
	private string[] timeFormats;

	/// <summary>
	/// Whether or not values are trimmed.
	/// </summary>
	private bool trimValues;

	/// <summary>
	/// Whether or not blank values are removed.
	/// </summary>
	private bool removeBlanks;

	/// <summary>
	/// Format used when formatting timestamp values as strings.
	/// </summary>
	private string dateTimeFormat;

	/// <summary>
	/// Format used when formatting date values as strings.
	/// </summary>
	private string dateFormat;

	/// <summary>
	/// Format used when formatting time values as strings.
	/// </summary>
	private string timeFormat;

	/// <summary>
	/// The <see cref="CultureInfo"/>  that should be used when parsing native 
	/// data types.
	/// </summary>
	private System.Globalization.CultureInfo culture;

	/// <summary>
	/// Whether or not to return NULL when a conversion fails.
	/// </summary>
	private bool replaceInvalidValues;

	/// <summary>
	/// Controls whether invalid date values are coerced to NULL.
	/// </summary>
	private bool replaceInvalidDates;

	/// <summary>
	/// Whether or not short date values are parsed leniently.
	/// </summary>
	private bool lenientParse;

	/// <summary>
	/// Whether or not time zone suffixes are applied when parsing time values.
	/// </summary>
	private bool useLocalTime;

	/// <summary>
	/// Whether or not partial offsets are allowed when parsing timestamps.
	/// </summary>
	private bool allowPartialOffset;

	/// <summary>
	/// Preferred binary conversion type.
	/// </summary>
	private string binaryFormat;

	/// <summary>
	/// Invariant culture info instance.
	/// </summary>
	private static System.Globalization.CultureInfo invariantCulture = CultureInfo.InvariantCulture;

	/// <summary>
	/// The kind of date values this converter expects.
	/// </summary>
	private DateKindMode dateKind;

	/// <summary>
	/// Whether or not to write boolean values as 1 or 0.
	/// </summary>
	private bool booleanAsBit;

	/// <summary>
	/// Whether decimals are formatted with the invariant culture.
	/// </summary>
	private bool invariantDecimal;

	/// <summary>
	/// Scale of the fractional seconds kept when parsing timestamps. Defaults to 3 for milliseconds.
	/// </summary>
	private int defaultScale;

	/// <summary>
	/// Numeric date format to try first: 0 for none, 1 for time ticks, 2 for Unix milliseconds.
	/// </summary>
	private int numericDateFormat;

	/// <summary>
	/// Whether or not time values are parsed as time-of-day values instead of timestamps.
	/// </summary>
	private bool timeOfDayValues;

	/// <summary>
	/// The <see cref="TimeOfDay.ParseOptions" /> to use for error determination during time parsing.
	/// </summary>
	private TimeOfDay.ParseOptions intervalSettings;

	/// <summary>
	/// The <see cref="Logger" /> to log events, errors, and warnings.
	/// </summary>
	private Logger errorLog;

	static ValueConverter3() {
		// The culture is set in the static constructor because the instance constructor leaves it
		// null.
		Default.culture = invariantCulture;
	}

	/// <summary>
	/// Creates a converter for formatting values from the given connection settings.
	/// </summary>
	public static ValueConverter3 BuildFromSettings(IDatabaseEx settings) {
		// Every instance starts as a copy of Default, so it inherits the invariant culture,
		// because the per-instance constructor never sets a culture.
		ValueConverter3 converter = Default.Clone();
		converter.SetLenientParse(settings.GetBoolSetting(ConnectionOption.LenientParse, false));
		converter.SetConvertToGmt(GetBoolOption(settings, "convertdatetimetogmt", false));
		// Both GMT flags are read from the same key here, while the writer reads the second one
		// from ConnectionOption.ConvertToGmt.
		converter.SetAssumeUtc(GetBoolOption(settings, "convertdatetimetogmt", false));
		string format = settings.GetConnectionOption("DateTimeStringFormat");
		if (StringUtil.vO(format)) {
			format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
		}
		converter.SetDateTimeFormat(format);
		format = settings.GetConnectionOption("DateStringFormat");
		if (StringUtil.vO(format)) {
			format = "yyyy-MM-dd";
		}
		converter.SetDateFormat(format);
		format = settings.GetConnectionOption("TimeStringFormat");
		if (StringUtil.vO(format)) {
			format = "HH:mm:ss.fff";
		}
		converter.SetTimeFormat(format);
		// Reader settings clear the numeric and time formats, so only the writer tries tick and
		// Unix-millisecond values.
		converter.SetNumericDateFormats(new string[0]);
		converter.SetTrimValues(settings.GetBoolSetting(ConnectionOption.TrimValues, true));
		converter.SetTimeFormats(new string[0]);
		converter.SetRemoveBlanks(settings.GetBoolSetting(ConnectionOption.RemoveBlanks, true));
		converter.SetDateKind(DateKindMode.Unspecified);
		converter.SetBooleanAsBit(GetBoolOption(settings, "BooleanAsBit", false));
		converter.SetDefaultScale(3);
		converter.SetPreferDateTime(settings.GetBoolSetting(ConnectionOption.PreferDateTime, false));
		converter.SetInvariantDecimal(GetBoolOption(settings, "invariantdecimalstring", false));
		converter.SetAppendZeroSuffix(GetBoolOption(settings, "AppendZeroSuffixToDecimal", true));
		return converter;
	}

	/// <summary>
	/// Creates a converter for parsing values from the given connection settings.
	/// </summary>
	public static ValueConverter3 BuildWriterSettings(IDatabaseEx settings) {
		ValueConverter3 converter = Default.Clone();
		converter.SetLenientParse(settings.GetBoolSetting(ConnectionOption.LenientParse, false));
		converter.SetUseLocalTime(settings.GetBoolSetting(ConnectionOption.UseLocalTime, true));
		converter.SetAssumeUtc(GetBoolOption(settings, "convertdatetimetogmt", false));
		converter.SetConvertToGmt(settings.GetBoolSetting(ConnectionOption.ConvertToGmt, true));
		converter.SetNumericDateFormats(GetPreferredDateFormats(settings));
		converter.SetTimeFormats(GetPreferredTimeFormats(settings));
		converter.SetTrimValues(settings.GetBoolSetting(ConnectionOption.TrimValues, true));
		converter.SetRemoveBlanks(settings.GetBoolSetting(ConnectionOption.RemoveBlanks, true));
		converter.SetDateFormat("yyyy-MM-dd");
		converter.SetReplaceInvalidDates(GetBoolOption(settings, "replaceinvaliddateswithnull", false));
		converter.SetReplaceInvalidValues(GetBoolOption(settings, "ReplaceInvalidValuesWithNull", false) || GetBoolOption(settings, "ReplaceInvalidTypesWithNull", false));
		converter.SetDateKind(DateKindMode.Strict);
		converter.SetDefaultScale(GetIntOption(settings, "defaulttimestampscale", 3));
		converter.SetEmptyDateValue(StringUtil.tQ(settings.GetConnectionOption("EmptyDateValue"), null));
		converter.SetPreferDateTime(settings.GetBoolSetting(ConnectionOption.PreferDateTime, false));
		converter.SetAllowPartialOffset(settings.GetBoolSetting(ConnectionOption.AllowPartialOffset, true));
		converter.SetAppendZeroSuffix(GetBoolOption(settings, "AppendZeroSuffixToDecimal", true));
		TimeOfDay.ParseOptions options = TimeOfDay.CreateOptions();
		// The time-of-day parser uses the offset only when local time is off, and this is read
		// after SetUseLocalTime has run.
		options.UseOffset = !converter.useLocalTime;
		converter.SetIntervalSettings(options);
		return converter;
	}

	/// <summary>
	/// Creates and returns a new date value representing the given year, month, and day.
	/// </summary>
	public static DateTimeParser CreateDate(int year, int month, int day) {
		DateTimeParser value = new DateTimeParser(year, month, day);
		value.ql(1);
		return value;
	}

	/// <summary>
	/// Creates and returns a new timestamp value representing the given hours, minutes, seconds, and fraction.
	/// </summary>
	public static DateTimeParser FromEpochOffset(int hours, int minutes, int seconds, int fraction) {
		// Hours beyond 24 are carried into days: 30 hours gives 06:00 on 1970-01-01 plus one day.
		DateTimeParser value = new DateTimeParser(1970, 1, 1, hours % 24, minutes, seconds, fraction);
		value.j(hours / 24);
		value.ql(2);
		return value;
	}

	private long referenceTicks = -1L;

	private bool skipScalePadding = false;

	private bool appendZeroSuffix = true;

	private decimal[] scaleFactors = null;

	/// <summary>
	/// Constructs a new instance of <see cref="ValueConverter3"/> .
	/// </summary>
	private ValueConverter3() : base() {
		this.useTimeZone = false;
		this.convertToGmt = false;
		this.dateFormats = new string[0];
		this.timeFormats = new string[0];
		this.lenientParse = OperationRegistry.FormatOptions.g(ConnectionOption.LenientParse, false);
		this.useLocalTime = true;
		this.intervalSettings = TimeOfDay.CreateOptions();
		this.replaceInvalidValues = false;
		this.dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
		this.binaryFormat = OperationRegistry.FormatOptions.r(ConnectionOption.BinaryFormat, "BASE64");
		this.defaultScale = 3;
		this.dateKind = DateKindMode.Lenient;
		this.booleanAsBit = false;
		this.numericDateFormat = 0;
	}

	/// <summary>
	/// Constructs a new instance of <see cref="ValueConverter3"/> by 
	/// cloning an existing converter.
	/// </summary>
	public ValueConverter3 Clone() {
		// Clone does not copy trimming, blank removal, invalid-date replacement, lenient parsing,
		// partial offsets, scale, time-of-day mode, the logger or decimal options; the new
		// instance keeps its constructor defaults for these.
		ValueConverter3 copy = new ValueConverter3();
		copy.useTimeZone = this.useTimeZone;
		copy.useLocalTime = this.useLocalTime;
		copy.intervalSettings = this.intervalSettings;
		copy.convertToGmt = this.convertToGmt;
		copy.dateFormats = this.dateFormats;
		copy.timeFormats = this.timeFormats;
		copy.culture = this.culture;
		copy.replaceInvalidValues = this.replaceInvalidValues;
		copy.dateTimeFormat	= this.dateTimeFormat;
		copy.binaryFormat = this.binaryFormat;
		copy.dateKind = this.dateKind;
		copy.booleanAsBit = this.booleanAsBit;
		copy.referenceTicks = this.referenceTicks;
		copy.numericDateFormat = this.numericDateFormat;
		copy.dateFormat = this.dateFormat;
		copy.timeFormat = this.timeFormat;
		return copy;
	}

	/// <summary>
	/// Sets whether or not short date values are parsed leniently.
	/// </summary>
	public void SetLenientParse(bool value) {
		this.lenientParse = value;
	}

	/// <summary>
	/// Sets whether or not time zone suffixes are applied when parsing time values.
	/// </summary>
	public void SetUseLocalTime(bool value) {
		this.useLocalTime = value;
	}

	/// <summary>
	/// Sets whether or not to use the system timezone when
	/// converting strings to timestamps.
	/// </summary>
	public void SetConvertToGmt(bool value) {
		this.useTimeZone = value;
	}

	/// <summary>
	/// Sets whether or not to convert timestamps to GMT/Zulu.
	/// </summary>
	public void SetAssumeUtc(bool value) {
		this.convertToGmt = value;
	}

	/// <summary>
	/// Sets whether or not time values are parsed as time-of-day values.
	/// </summary>
	public void SetPreferDateTime(bool value) {
		this.timeOfDayValues = value;
	}

	/// <summary>
	/// Sets whether or not partial offsets are allowed when parsing timestamps.
	/// </summary>
	public void SetAllowPartialOffset(bool value) {
		this.allowPartialOffset = value;
	}

	/// <summary>
	/// Sets the <see cref="TimeOfDay.ParseOptions"/> to use for error determination during
	/// time parsing.
	/// </summary>
	public void SetIntervalSettings(TimeOfDay.ParseOptions value) {
		this.intervalSettings = value;
	}

	/// <summary>
	/// Sets whether or not to set values to NULL when a 
	/// data type conversion error occurs.
	/// </summary>
	public void SetReplaceInvalidValues(bool value) {
		this.replaceInvalidValues = value;
	}

	/// <summary>
	/// Sets whether or not to replace invalid date values
	/// with NULL.
	/// </summary>
	public void SetReplaceInvalidDates(bool value) {
		this.replaceInvalidDates = value;
	}

	/// <summary>
	/// Sets an array of patterns to try to parse with when
	/// parsing date-time values.
	/// </summary>
	public void SetNumericDateFormats(string[] formats) {
		this.dateFormats = formats;
		this.numericDateFormat = 0;
		if ((formats != null)) {
			for (int index = 0; (index < formats.Length); index++) {
				// The first recognized numeric marker wins, and later entries are ignored.
				if (("TIMETICKS".Equals(formats[index]))) {
					this.numericDateFormat = 1;
					break;
				} else if (("UNIXMILIS".Equals(formats[index]))) {
					this.numericDateFormat = 2;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets whether or not values are trimmed.
	/// </summary>
	public void SetTrimValues(bool value) {
		this.trimValues = value;
	}

	/// <summary>
	/// Sets the formats to try when parsing time values.
	/// </summary>
	public void SetTimeFormats(string[] formats) {
		this.timeFormats = formats;
	}

	/// <summary>
	/// Sets whether or not blank values are removed.
	/// </summary>
	public void SetRemoveBlanks(bool value) {
		this.removeBlanks = value;
	}

	/// <summary>
	/// Sets the format used when formatting timestamp values as strings.
	/// </summary>
	public void SetDateTimeFormat(string format) {
		this.dateTimeFormat = format;
	}

	/// <summary>
	/// Sets the format used when formatting date values as strings.
	/// </summary>
	public void SetDateFormat(string format) {
		this.dateFormat = format;
	}


	/// <summary>
	/// Sets the format used when formatting time values as strings.
	/// </summary>
	public void SetTimeFormat(string format) {
		this.timeFormat = format;
	}

	/// <summary>
	/// Sets the scale of the fractional seconds kept when parsing timestamps.
	/// </summary>
	public void SetDefaultScale(int scale) {
		this.defaultScale = scale;
	}

	/// <summary>
	/// Sets the default empty date value for parsing invalid dates.
	/// </summary>
	public void SetEmptyDateValue(string value) {
		this.referenceTicks = ParseEmptyDate(value);
	}

	/// <summary>
	/// Sets the kind of date values this converter expects.
	/// </summary>
	public void SetDateKind(DateKindMode kind) {
		this.dateKind = kind;
	}

	/// <summary>
	/// Sets the Culture for use when coverting from string
	/// to native data types.
	/// </summary>
	public void SetCulture(CultureInfo value) {
		this.culture = value;
	}

	/// <summary>
	/// Sets the <see cref="Logger"/> to use for warnings.
	/// </summary>
	public void SetErrorLog(Logger log) {
		this.errorLog = log;
	}

	/// <summary>
	/// Sets whether or not boolean values are written as 1 or 0.
	/// </summary>
	public void SetBooleanAsBit(bool value) {
		this.booleanAsBit = value;
	}

	/// <summary>
	/// Sets whether decimals are formatted with the invariant culture.
	/// </summary>
	public void SetInvariantDecimal(bool value) {
		this.invariantDecimal = value;
	}

	/// <summary>
	/// Sets whether or not padding decimals to the requested scale is turned off.
	/// </summary>
	public void SetPadScale(bool value) {
		this.skipScalePadding = value;
	}

	/// <summary>
	/// Sets whether or not to scale decimals to the desired scale. Default is true.
	/// </summary>
	public void SetAppendZeroSuffix(bool value) {
		this.appendZeroSuffix = value;
	}

	/// <summary>
	/// Converts the given string value to the given target data type.
	/// </summary>
	public object ReadObject(string value, int type, int scale) {
		object result = this.ConvertCore(value, type, scale, this.useTimeZone);
		return result;
	}

	/// <summary>
	/// Converts the given string value to the given target data type.
	/// </summary>
	public object ConvertCore(string value, int type, int scale, bool useTimeZone) {
		object result;
		// Types 16 and 23 pass through unchanged, even when the value is null or empty.
		if (type == 16 || type == 23) {
			return value;
		} else if (value == null || (this.replaceInvalidValues && "".Equals(value))) {
			return null;
		}

		try {
			switch (type) {
				case 2:
					result = ParseByte(value);
					break;
				case 18:
					result = ParseUInt16(value);
					break;
				case 19:
					result = ParseUInt32(value);
					break;
				case 20:
					result = ParseUInt64(value);
					break;
				case 14:
					result = ParseSByte(value);
					break;
				case 10:
					result = ParseInt16(value, "Error parsing short value [{0}].");
					break;
				case 11:
					result = ParseInt32(value, "Error parsing int value [{0}].");
					break;
				case 12:
					result = ParseInt64(value, "Error parsing long value [{0}].");
					break;
				case 3:
					result = ParseBoolean(value);
					break;
				case 7:
				case 21:
					result = ParseDecimal(value, scale);
					break;
				case 8:
					result = ParseDouble(value, scale);
					break;
				case 15:
					result = ParseSingle(value, scale);
					break;
				case 5:
					try {
						result = ParseDate(value, false, this.dateFormats, true);
					} catch (DetailedException dateError) {
						// An invalid date becomes null even when general invalid-value replacement
						// is off.
						if (this.replaceInvalidDates) {
							return null;
						}
						throw new DetailedException("", ErrorFactory5.q("Error parsing date value [{0}].", new object[]{value, dateError}));
					}
					break;
				case 6:
					try {
						result = ParseDate(value, useTimeZone, this.dateFormats, false);
						// The GMT conversion is applied only to full timestamps (type 6), never to
						// plain dates (type 5).
						if (this.convertToGmt && result != null) {
							result = ((DateTimeParser)(result)).bM();
						}
					} catch (DetailedException dateError) {
						if (this.replaceInvalidDates) {
							return null;
						}
						throw new DetailedException("", ErrorFactory5.q("Error parsing date value [{0}].", new object[]{value}), dateError);
					}
					break;
				case 17:
					result = ParseTime(value, this.timeFormats);
					break;
				case 1001:
					result = ParseType(value);
					break;
				case 1:
					result = ParseBinary(value);
					break;
				case 9:
					result = ParseGuid(value);
					break;
				default:
					result = value;
					break;
			}
		} catch (Exception ex) {
			if (this.replaceInvalidValues) {
				return null;
			} else if (ex is DetailedException) {
				throw;
			} else {
				throw new DetailedException("CoreTypeConverter", StringUtil.xB(ex), ex);
			}
		}
		return result;
	}

	/// <summary>
	/// Converts the given string to a <see cref="sbyte"/> .
	/// </summary>
	private sbyte ParseSByte(string value) {
		sbyte result;
		if (value == null || value.Equals("")) {
			result = (sbyte)((sbyte)(0));
		} else {
			try {
				result = sbyte.Parse(value, System.Globalization.NumberStyles.Any, this.culture);
			} catch (Exception ex) {
				try {
					// After a failed numeric parse, the text is read as a boolean: true gives 1,
					// anything else 0. The error below is reached only if that boolean read
					// throws.
					if (StringUtil.tX(value, false)) {
						return ((sbyte)(1));
					}
					return ((sbyte)(0));
				} catch (Exception ) {
				}
				if (ex is System.FormatException) {
					throw ErrorFactory5.d("ParseException", "Error parsing tiny int value [{0}].", new object[]{value, ex});
				}
				throw;
			} 
		}
		return result;
	}

	/// <summary>
	/// Converts the given string to a <see cref="byte"/> .
	/// </summary>
	private byte ParseByte(string value) {
		byte result;
		if (value == null || value.Equals("")) {
			result = (byte)((byte)(0));
		} else {
			try {
				result = byte.Parse(value, System.Globalization.NumberStyles.Any, this.culture);
			} catch (Exception ex) {
				try {
					if (StringUtil.tX(value, false)) {
						return ((byte)(1));
					}
					return ((byte)(0));
				} catch (Exception ) {
				}
				if (ex is System.FormatException) {
					throw ErrorFactory5.d("ParseException", "Error parsing unsigned tiny int value [{0}].", new object[]{value, ex});
				}
				throw;
			} 
		}
		return result;
	}

	/// <summary>
	/// Converts the given string to a <see cref="ushort"/> .
	/// </summary>
	private ushort ParseUInt16(string value) {
		ushort result;
		if (value == null || value.Equals("")) {
			result = (ushort)((ushort)(0));
		} else {
			try {
				result = ushort.Parse(value, System.Globalization.NumberStyles.Integer, this.culture);
			} catch (Exception ex) {
				// Unlike the signed byte parsers, only the exact words "true" and "false" map to 1
				// and 0; any other text keeps the original exception.
				if (StringUtil.tA(value, "true")) {
					return ((ushort)(1));
				}
				if (StringUtil.tA(value, "false")) {
					return ((ushort)(0));
				}
				if (ex is System.FormatException) {
					throw ErrorFactory5.d("ParseException", "Error parsing unsigned short value [{0}].", new object[]{value, ex});
				}
				throw;
			} 
		}
		return result;
	}

	/// <summary>
	/// Converts the given string to a <see cref="uint"/> .
	/// </summary>
	private uint ParseUInt32(string value) {
		uint result;
		if (value == null || value.Equals("")) {
			result = (uint)((uint)(0));
		} else {
			try {
				result = uint.Parse(value, System.Globalization.NumberStyles.Integer, this.culture);
			} catch (Exception ex) {
				if (StringUtil.tA(value, "true")) {
					return ((uint)(1));
				}
				if (StringUtil.tA(value, "false")) {
					return ((uint)(0));
				}
				if (ex is System.FormatException) {
					throw ErrorFactory5.d("ParseException", "Error parsing unsigned int value [{0}].", new object[]{value, ex});
				}
				throw;
			} 
		}
		return result;
	}

	/// <summary>
	/// Converts the given string to a <see cref="ulong"/> .
	/// </summary>
	private ulong ParseUInt64(string value) {
		ulong result;
		if (value == null || value.Equals("")) {
			result = (ulong)((ulong)(0));
		} else {
			try {
				result = ulong.Parse(value, System.Globalization.NumberStyles.Integer, this.culture);
			} catch (Exception ex) {
				if (StringUtil.tA(value, "true")) {
					return ((ulong)(1));
				}
				if (StringUtil.tA(value, "false")) {
					return ((ulong)(0));
				}
				if (ex is System.FormatException) {
					throw ErrorFactory5.d("ParseException", "Error parsing unsigned long value [{0}].", new object[]{value, ex});
				}
				throw;
			} 
		}
		return result;
	}

	/// <summary>
	/// Converts the given object to a string. If the object is a native type the 
	/// converter's culture info will be used.
	/// </summary>
	public string ToText(object value) {
		string format = this.dateTimeFormat;
		if ((value is DateTimeParser)) {
			DateTimeParser timestamp = ((DateTimeParser)(value));
			int kind = timestamp.Eb();
			// Kind 1 picks the date format and kind 2 the time format; an empty format setting
			// keeps the timestamp format.
			if ((kind == 1)) {
				if (!StringUtil.vO(this.dateFormat)) {
					format = this.dateFormat;
				}
			} else if ((kind == 2)) {
				if (!StringUtil.vO(this.timeFormat)) {
					format = this.timeFormat;
				}
			}
		} else if ((value is TimeOfDay)) {
			if (!StringUtil.vO(this.timeFormat)) {
				format = this.timeFormat;
			}
		}
		string text = FormatWithPattern(value, format);
		return text;
	}

	/// <summary>
	/// Converts the given object to a string, using the specified format
	/// if the object is a timestamp.
	/// </summary>
	public string FormatWithPattern(object value, string format) {
		if (value == null) {
			return null;
		} else if (value == System.DBNull.Value) {
			return null;
		} else if ((value is decimal)) {
			// Only decimals can switch to the invariant culture; floats and doubles always use the
			// converter's culture.
			System.IFormatProvider provider = this.invariantDecimal ? invariantCulture.NumberFormat : this.culture.NumberFormat;
			return ((decimal)(value)).ToString(null, provider);
		} else if ((value is float || value is double)) {
			System.IFormatProvider provider = this.culture.NumberFormat;
			return ((System.IFormattable)(value)).ToString(null, provider);
		} else if ((value is DateTimeParser)) {
			DateTimeParser timestamp = ((DateTimeParser)(value));
			// Only full timestamps (kind 0) are shifted to GMT; dates and times are formatted as
			// they are.
			if (this.convertToGmt && (timestamp.Eb() == 0)) {
				DateTimeParser gmt = timestamp.bM();
				int zoneIndex = -1;
				// Only a run of zone letters at the very end of the pattern is cut off, so
				// "...fffzzz" loses "zzz" and gets the literal "+00:00" appended instead.
				for (int index = format.Length - 1; index >= 0; index--) {
					char ch = format[index];
					if (ch == 'Z' || ch == 'z') {
						zoneIndex = index;
					} else {
						break;
					}
				}
				String pattern = (zoneIndex > -1) ? StringSlicer.g(format, 0, zoneIndex) : format;
				String text = gmt.q(pattern, false, this.culture);
				if (zoneIndex != -1) {
					return text + "+00:00";
				}
				return text;
			}
			String formatted = ((DateTimeParser)(value)).q(format, false, this.culture);
			return formatted;
		} else if ((value is TimeOfDay)) {
			return ((TimeOfDay)(value)).ToString();
		}

		// Booleans fall through to ToString ("True" or "False") unless bit output is set.
		if ((value is bool)) {
			if (this.booleanAsBit) {
				return ((bool)(value)) ? "1" : "0";
			}
		} else if ((value is byte[])) {
			return StringUtil.IM((byte[])(value));
		}

		return value.ToString();
	}

	/// <summary>
	/// Converts the given string to a date value, trying first without a
	/// trailing time zone.
	/// </summary>
	public DateTimeParser ParseDateTrimmed(string value) {
		if (StringUtil.vO(value)) {
			return null;
		}

		try {
			DateTimeParser result;
			try {
				string trimmed = TrimTimeZone(value);
				// A trimmed result shorter than 6 characters is treated as over-cut, and the
				// untrimmed value is parsed instead.
				if (trimmed.Length < 6) {
					throw new Exception("Trimmed date is invalid, try parsing without being trimmed in the catch block");
				}
				result = this.ParseDate(trimmed, false, this.dateFormats, true);
			} catch (Exception ) {
				result = this.ParseDate(value, false, this.dateFormats, true);
			}
			// Only the year, month and day are kept; any time part is dropped.
			DateTimeParser date = new DateTimeParser(result.p(), result.l(), result.d());
			return date;
		} catch (Exception ex) {
			throw ErrorFactory5.d("CoreTypeConverter", "Error convert '{0}' value to Date. Details: {1}", new object[]{value, StringUtil.xB(ex)});
		}
	}

	/// <summary>
	/// Returns the boolean value of the specified setting, or
	/// the specified default if the setting cannot be parsed 
	/// as a boolean value.
	/// </summary>
	private static bool GetBoolOption(IDatabase settings, string name, bool defaultValue) {
		try {
			return StringUtil.tX(settings.GetConnectionOption(name), defaultValue);
		} catch (DetailedException ) {
			return defaultValue;
		}
	}

	/// <summary>
	/// Parses preferred date format strings.
	/// </summary>
	private static string[] GetPreferredDateFormats(IDatabaseEx settings) {
		string[] formats = settings.GetStringArraySetting(ConnectionOption.PreferredDateFormats, new string[0]);
		string configured = settings.GetConnectionOption("PreferredDateFormats");
		SqlBuilder builder = new SqlBuilder();
		builder.NM((configured == null ? "" : configured));
		for (int index = 0; (index < formats.Length); index++) {
			string format = formats[index];
			// Settings are joined with ';' without doubling a separator already at the end, and
			// then split on ';'.
			if (builder.I() > 0 && (builder.A(builder.I() - 1) != ';')) {
				builder.NM(";");
			}
			builder.NM(format);
		}

		// With nothing configured this returns null rather than an empty array;
		// SetNumericDateFormats accepts a null array.
		if (builder.I() == 0) {
			return null;
		}
		return StringUtil.UX(builder.ToString(), ";");
	}

	/// <summary>
	/// Parses preferred time format strings.
	/// </summary>
	private static string[] GetPreferredTimeFormats(IDatabaseEx settings) {
		string[] formats = settings.GetStringArraySetting(ConnectionOption.PreferredTimeFormats, new string[0]);
		string configured = settings.GetConnectionOption("PreferredTimeFormats");
		SqlBuilder builder = new SqlBuilder();
		builder.NM((configured == null ? "" : configured));
		for (int index = 0; (index < formats.Length); index++) {
			string format = formats[index];
			if (builder.I() > 0 && (builder.A(builder.I() - 1) != ';')) {
				builder.NM(";");
			}
			builder.NM(format);
		}

		if (builder.I() == 0) {
			return null;
		}
		return StringUtil.UX(builder.ToString(), ";");
	}

	/// <summary>
	/// Returns the int value of the specified setting, or
	/// the specified default if the setting cannot be parsed 
	/// as an int value.
	/// </summary>
	private static int GetIntOption(IDatabase settings, string name, int defaultValue) {
		try {
			return StringUtil.tk(settings.GetConnectionOption(name), defaultValue);
		} catch (DetailedException ) {
			return defaultValue;
		}
	}

	/// <summary>
	/// Returns a copy of the input string with any trailing time zone trimmed off.
	/// </summary>
	private static string TrimTimeZone(string value) {
		value = value.Trim();
		int index = value.Length - 1;
		int colons = 0;
		int spaceIndex = -1;

		// The scan runs back from the end. It stops at 'T', or at a space that comes before two
		// colons, which marks the start of a time part. Example: "2020-01-02 10:11:12" is cut to
		// "2020-01-02".
		for (; (index >= 0); index--) {
			char ch = value[index];

			if ((ch == 'T')) {
				break;
			}

			if ((ch == ':')) {
				colons++;
			} else if (Char.IsWhiteSpace(ch)) {
				if ((colons == 2)) {
					break;
				}
				spaceIndex = index;
			}
		}
		// Without a 'T' or a full time, the cut falls at the leftmost space.
		if (index == -1 && spaceIndex != -1) {
			index = spaceIndex;
		}

		// An index of 0 or less returns the trimmed value whole.
		if (index > 0) {
			return StringSlicer.g(value, 0, index);
		}
		return value;
	}

	/// <summary>
	/// Converts the given string to a {{{int}}} .
	/// </summary>
	private int ParseInt32(string value, string message) {
		if (value == null || value.Equals("")) {
			return 0;
		}

		try {
			int intValue;
			// The fallbacks run in order: an int, then a uint whose bit pattern is reinterpreted
			// (4294967295 becomes -1), then a decimal rounded to the nearest int.
			if (int.TryParse(value, System.Globalization.NumberStyles.Integer, this.culture, out intValue)) {
				return intValue;
			}

			uint uintValue;
			if (uint.TryParse(value, System.Globalization.NumberStyles.Integer, this.culture, out uintValue)) {
				return (int)uintValue;
			}


			decimal decimalValue = decimal.Parse(value, System.Globalization.NumberStyles.Any, this.culture);
			// Convert.ToInt32 rounds half to even: 2.5 becomes 2 and 3.5 becomes 4, and a value
			// outside the int range overflows.
			return System.Convert.ToInt32(decimalValue);
		} catch (Exception ex) {
			if (StringUtil.tA(value, "true")) {
				return 1;
			}
			if (StringUtil.tA(value, "false")) {
				return 0;
			}
			if (ex is System.FormatException) {
				throw ErrorFactory5.d("ParseException", message, new object[]{value});
			}
			throw;
		} 
	}

	/// <summary>
	/// Converts the given string to a {{{long}}} .
	/// </summary>
	private long ParseInt64(string value, string message) {
		if (value == null || value.Equals("")) {
			return 0L;
		}
		if (long.TryParse(value, System.Globalization.NumberStyles.Integer, this.culture, out long longValue)) {
			return longValue;
		}
		if (ulong.TryParse(value, System.Globalization.NumberStyles.Integer, this.culture, out ulong ulongValue)) {
			// A ulong above long.MaxValue wraps to a negative number: 18446744073709551615 becomes
			// -1.
			return (long)ulongValue;
		}
		// A double is accepted only when it has no fractional part, so "12.0" gives 12 but "12.5"
		// fails here.
		if (double.TryParse(value, System.Globalization.NumberStyles.Number, this.culture, out double doubleValue) && 0 == doubleValue % 1) {
			return System.Convert.ToInt64(doubleValue);
		}
		if (StringUtil.tA(value, "true")) {
			return 1L;
		}
		if (StringUtil.tA(value, "false")) {
			return 0L;
		}
		throw ErrorFactory5.d("ParseException", message, new object[]{value});
	}

	/// <summary>
	/// Converts the given string to a {{{boolean}}} .
	/// </summary>
	private bool ParseBoolean(string value) {
		bool result = StringUtil.tX(value, false);
		return result;
	}

	/// <summary>
	/// Converts the given string to a {{{decimal}}} .
	/// </summary>
	private decimal ParseDecimal(string value, int scale) {
		decimal result;
		if (value != null) {
			value = value.Trim();
		}
		if (value == null || value.Equals("")) {
			return new decimal(0);
		} else {
			result = new decimal(0);
			bool parsed = decimal.TryParse(value, System.Globalization.NumberStyles.Any, this.culture, out result);
			if (!parsed) {
				if (StringUtil.tA(value, "true")) {
					result = new decimal(1);
				} else if (StringUtil.tA(value, "false")) {
					result = new decimal(0);
				} else {
					throw ErrorFactory5.d("ParseException", "Error parsing decimal value [{0}].", new object[]{value});
				}
			}
			// For a scale above 28 the value is returned unrounded and unpadded; only a warning is
			// logged, and only when a logger was set.
			if (scale > 28) {
				// decimal does not support scales above 28, so only a warning is logged
				if (this.errorLog != null) {
					this.errorLog.a(2, LogEntry.CoreLog, StringUtil.ro("Warning: Invalid scale {0}, the scale value should be less than or equal to 28.", scale.ToString()));
				}
			} else if (scale > -1) {
				int valueScale = this.GetScale(result);
				// Rounding uses Math.Round's default to-even mode. Example: 1.25 rounded to scale
				// 1 is 1.2, not 1.3.
				if (valueScale > scale) {
					result = System.Math.Round(result, scale);
				} else if (valueScale < scale) {
					if (!this.skipScalePadding && this.appendZeroSuffix) {
						// The table is built lazily on the first padding request and kept for this
						// instance, and Clone does not copy it.
						if (this.scaleFactors == null) {
							this.scaleFactors = CreateScaleFactors();
						}
						// The padding is at most 28, because the scale is 28 or less here and the
						// value's scale is at least 0, so it always indexes inside the 29-entry
						// table.
						int padding = scale - valueScale;
						// Multiplying by one written with extra zeros raises the decimal's scale
						// without changing its value. Example: 2.5 (scale 1) padded to scale 3 is
						// 2.5 * 1.00 = 2.500.
						result *= this.scaleFactors[padding];
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Returns the given decimal's scale.
	/// </summary>
	private int GetScale(decimal value) {
		int[] bits = decimal.GetBits(value);
		// The scale sits in bits 16 to 23 of the flags word; the mask keeps 7 bits, which is
		// enough because a decimal scale never exceeds 28.
		int scale = (bits[3] >> 16) & 0x7F;
		return scale;
	}

	/// <summary>
	/// Returns the value one with the scales {{{0}}} to {{{28}}} .
	/// </summary>
	private decimal[] CreateScaleFactors() {
		return (new decimal[]{1M, 1.0M, 1.00M, 1.000M, 1.0000M, 1.00000M, 1.000000M, 1.0000000M, 1.00000000M, 1.000000000M, 1.0000000000M, 1.00000000000M, 1.000000000000M, 1.0000000000000M, 1.00000000000000M, 1.000000000000000M, 1.0000000000000000M, 1.00000000000000000M, 1.000000000000000000M, 1.0000000000000000000M, 1.00000000000000000000M, 1.000000000000000000000M, 1.0000000000000000000000M, 1.00000000000000000000000M, 1.000000000000000000000000M, 1.0000000000000000000000000M, 1.00000000000000000000000000M, 1.000000000000000000000000000M, 1.0000000000000000000000000000M});
	}

	/// <summary>
	/// Converts the given string to a {{{Type}}} .
	/// </summary>
	private System.Type ParseType(string value) {
		if (value == null || value.Equals("")) {
			return null;
		}
		int code;
		// A numeric string is treated as a type code; any other text maps to string.
		if (int.TryParse(value, out code)) {
			return ReaderDefaults.p(code);
		}

		return typeof(string);
	}

	/// <summary>
	/// Converts the given string to a {{{double}}} .
	/// </summary>
	private double ParseDouble(string value, int scale) {
		if (value == null || value.Equals("")) {
			return 0.0;
		}

		try {
			double result = 0.0;
			bool parsed = double.TryParse(value, System.Globalization.NumberStyles.Any, this.culture, out result);
			if (!parsed) {
				throw ErrorFactory5.d("ParseException", "Error parsing double value [{0}].", new object[]{value});
			}
			if (scale > 0) {
				// The rounding digits are capped at 15, the highest count Math.Round accepts for a
				// double; a scale of 0 or below leaves the value unrounded.
				return System.Math.Round(result, System.Math.Min(System.Math.Max(0, scale), 15));
			}
			return result;
		} catch (Exception ex) {
			if (StringUtil.tA(value, "true")) {
				return 1.0;
			}
			if (StringUtil.tA(value, "false")) {
				return 0.0;
			}
			if (ex is System.FormatException) {
				throw ErrorFactory5.d("ParseException", "Error parsing double value [{0}].", new object[]{value});
			}
			throw;
		} 
	}

	/// <summary>
	/// Converts the given string to a {{{float}}} .
	/// </summary>
	private float ParseSingle(string value, int scale) {
		if (value == null || value.Equals("")) {
			return (float)((float)(0.0));
		}

		try {
			float result = (float)(0.0);
			bool parsed = float.TryParse(value, System.Globalization.NumberStyles.Any, this.culture, out result);
			if (!parsed) {
				throw ErrorFactory5.d("ParseException", "Error parsing float value [{0}].", new object[]{value});
			}
			if (scale > 0) {
				// Floats are rounded in double arithmetic to at most 7 digits and then cast back.
				return (float)(System.Math.Round(result, System.Math.Min(System.Math.Max(0, scale), 7)));
			}
			return result;
		} catch (Exception ex) {
			if (StringUtil.tA(value, "true")) {
				return (float)((float)(1.0));
			}
			if (StringUtil.tA(value, "false")) {
				return (float)((float)(0.0));
			}
			if (ex is System.FormatException) {
				throw ErrorFactory5.d("ParseException", "Error parsing float value [{0}].", new object[]{value});
			}
			throw;
		} 
	}

	/// <summary>
	/// Converts the given string to a {{{short}}} .
	/// </summary>
	private short ParseInt16(string value, string message) {
		if (value == null || value.Equals("")) {
			return 0;
		}

		try {
			short result;
			bool parsed = short.TryParse(value, System.Globalization.NumberStyles.Integer, this.culture, out result);
			if (parsed) {
				return result;
			}

			// A value between 32768 and 65535 wraps to a negative short: 65535 becomes -1.
			ushort unsignedValue = ushort.Parse(value, System.Globalization.NumberStyles.Integer, this.culture);
			return (short)unsignedValue;
		} catch (Exception ex) {
			if (StringUtil.tA(value, "true")) {
				return 1;
			}
			if (StringUtil.tA(value, "false")) {
				return 0;
			}
			if (ex is System.FormatException) {
				throw ErrorFactory5.d("ParseException", message, new object[]{value, ex});
			}
			throw;
		} 
	}

	/// <summary>
	/// Converts the given string to a {{{Date}}} .
	/// </summary>
	private DateTimeParser ParseDate(string value, bool useTimeZone, string[] formats, bool dateOnly) {
		if (value == null || value.Equals("")) {
			return null;
		}
		DateTimeParser result;
		try {
			result = this.ParseDateTime(value.ToString(), useTimeZone, formats, dateOnly);
		} catch (Exception ) {
			// If the main parser fails, DateValue.Parse is tried; a failure there escapes to the
			// caller as the error.
			DateValue fallback =  DateValue.Parse(value.ToString());
			result = new DateTimeParser(fallback.ToDateTime());
		}
		// The kind marker is set after parsing, so a value from either parser is tagged 1 for a
		// date and 0 for a timestamp.
		if (dateOnly) {
			result.ql(1);
		} else {
			result.ql(0);
		}
		// A scale of 0 to 2 drops the extra milliseconds, never rounding up. Example: with scale
		// 1, a fraction of 567 gives 567 % 100 = 67, so 500 is kept.
		if (!dateOnly && (this.defaultScale > -1) && (this.defaultScale < 3)) {
			int fraction = result.EX();
			// The divisor is 10 raised to (3 - scale): 1000 for scale 0 and 100 for scale 1; a
			// scale of 3 or more is skipped by the guard, so the divisor is never below 10.
			int excess = fraction % (int)(System.Math.Pow(10, (3 - this.defaultScale)));
			result.m(-excess);
		}
		return result;
	}

	/// <summary>
	/// Attempts to parse the specified string as a time value, from numeric,
	/// time, duration or formatted text.
	/// </summary>
	private object ParseTime(string value, string[] formats) {
		if (value == null || value.Equals("")) {
			return null;
		} else if (this.timeOfDayValues) {
			TimeOfDay time = null;

			// Each time parser is tried in turn and its exceptions are swallowed; only when all of
			// them fail is the single parse error raised.
			if (this.numericDateFormat != 0) {
				// try native integer formats, does not attempt fancy
				try {
					time = ParseNativeTime(value, this.numericDateFormat);
				} catch (Exception ) {
				}
			}

			if (time == null) {
				try {
					time = TimeOfDay.ParseWithOptions(value, this.intervalSettings);
				} catch (Exception ) {
				}
			}

			if (time == null) {
				// try iso time
				try {
					time = ParseDurationTime(value);
				} catch (Exception ) {
				}
			}

			if (time == null) {
				try {
					time = ParseInterval(value.ToString(), formats);
				} catch (Exception ) {
				}
			}

			if (time == null) {
				throw ErrorFactory5.d("ParseException", "Error parsing date value [{0}].", new object[]{value});
			}

			return time;
		}

		DateTimeParser timestamp = null;
		if (this.numericDateFormat != 0) {
			// try native integer formats, does not attempt fancy
			try {
				// The reference ticks are read on the first call and then cached in this instance.
				timestamp = ParseNativeTimestamp(value, GetReferenceTicks(), this.numericDateFormat);
			} catch (Exception ) {

			}
		}

		if (timestamp == null) {
			try {
				timestamp = ParseTimestamp(value, GetReferenceTicks(), this.useLocalTime);
			} catch (Exception ) {
			}
		}

		if (timestamp == null) {
			try {
				timestamp = ParseDurationTimestamp(value, GetReferenceTicks());
			} catch (Exception ) {
			}
		}

		if (timestamp == null) {
			throw ErrorFactory5.d("ParseException", "Error parsing date value [{0}].", new object[]{value});
		}

		// Every parsed time is tagged with kind 2, which ToText uses to choose the time format.
		timestamp.ql(2);
		return timestamp;
	}

	/// <summary>
	/// Converts the given string to a {{{byte[]}}} using the binary format:
	/// BASE64 decodes the string, HEXTEXT returns the hex text of its
	/// ISO-8859-1 bytes, and otherwise its ISO-8859-1 bytes are returned.
	/// </summary>
	private byte[] ParseBinary(string value) {
		if (value == null) {
			return null;
		}
		// The binary format comes from the global options when the instance is built; Clone copies
		// it, and no setter changes it.
		if (StringUtil.tA("BASE64", binaryFormat)) {
			return StringUtil.Iq(value);
		} else if (StringUtil.tA("HEXTEXT", binaryFormat)) {
			return StringUtil.vZ(StringUtil.rk(value, "ISO-8859-1"));
		}
		return StringUtil.rk(value, "ISO-8859-1");
	}

	/// <summary>
	/// Converts a string to a Guid.
	/// </summary>
	public System.Guid ParseGuid(string value) {
		// The Guid constructor throws on text it cannot read; ConvertCore turns that into null or
		// a DetailedException.
		System.Guid result = new System.Guid(value);
		return result;
	}

	/// <summary>
	/// Parses the value as a timestamp, falling back to the .NET date parser
	/// for the maximum date value.
	/// </summary>
	private DateTimeParser ParseDateTime(string value, bool useTimeZone, string[] formats, bool dateOnly) {
		DateTimeParser result = null;
		// The time zone is forced on only for a short, colon-free value (at most 10 characters) in
		// lenient or unspecified mode when lenient parsing is set and a full timestamp is wanted;
		// a date-only request never changes the caller's choice.
		if (!(dateOnly || !this.lenientParse || this.dateKind != DateKindMode.Unspecified && this.dateKind != DateKindMode.Lenient || StringUtil.vO(value) || value.Length > 10 || value.IndexOf(':') != -1)) {
			useTimeZone = true;
		}
		try {
			result = DateTimeParser.j(value, formats, useTimeZone, true, true, this.culture, dateOnly, this.allowPartialOffset);
		} catch (Exception ) {
			DateTime parsed;
			if (DateTime.TryParse(StripTimeZoneSuffix(value), this.culture, System.Globalization.DateTimeStyles.None, out parsed)) {
				// The .NET fallback is accepted only for 23:59:59 on 9999-12-31; any other value
				// that the main parser rejected still rethrows the original exception.
				if (parsed.Year == 9999 && parsed.Month == 12 && parsed.Day == 31 && parsed.Hour == 23 && parsed.Minute == 59 && parsed.Second == 59) {
					if (useTimeZone) {
						return new DateTimeParser(parsed.ToUniversalTime());
					}
					return new DateTimeParser(parsed);
				}
			}
			throw;
		} 
		if (result == null) {
			result = DateTimeParser.U(value, useTimeZone, this.culture);
		}
		return result;
	}

	/// <summary>
	/// Parses the value as a time-of-day value using the given formats.
	/// </summary>
	private TimeOfDay ParseInterval(string value, string[] formats) {
		TimeOfDay result = null;
		try {
			result = TimeOfDay.ParseWithFormats(value, formats, true, true, this.culture);
		} catch (Exception ) {
			throw;
		}
		if (result == null) {
			result = TimeOfDay.ParseFlexible(value, this.culture);
		}
		return result;
	}

	/// <summary>
	/// Gets the reference value that time values are offset from. It is taken
	/// once, on the first call, unless an empty date value was set.
	/// </summary>
	public long GetReferenceTicks() {
		// A negative value means unset, so the default reference is loaded on the first call.
		if (this.referenceTicks < 0) {
			this.referenceTicks = DataTypeNames.p;
		}

		return this.referenceTicks;
	}

	/// <summary>
	/// Translates the specified formatted-date value to a long value.
	/// </summary>
	private static long ParseEmptyDate(string value) {
		if (StringUtil.vO(value)) {
			return -1;
		} else {
			try {
				// An empty date value is read with the pattern "MMM/dd/yyyy"; an unreadable one
				// leaves the reference unset (-1).
				DateTimeParser date = DateTimeParser.T(value, "MMM/dd/yyyy");
				return date.s();
			} catch (DetailedException ) {
				return -1;
			}
		}
	}

	/// <summary>
	/// Parses a time string into a timestamp offset from the given reference value.
	/// </summary>
	public static DateTimeParser ParseTimestamp(string value, long reference, bool applyZone) {
		DateTimeParser timestamp;
		if (StringUtil.vO(value)) {
			timestamp = new DateTimeParser(reference);
		} else {
			int length = value.Length;
			int pos = 0;
			int firstColon = value.IndexOf(':');
			if (firstColon == -1) {
				throw ErrorFactory5.d("ParseException", "Error parsing date value [{0}].", new object[]{value});
			}
			pos = firstColon + 1;
			// A '.' before the first colon marks a day count, as in "1.10:00"; a '.' after the
			// colon is left for the fraction.
			int daysEnd = value.IndexOf('.');
			if (daysEnd > firstColon) {
				daysEnd = -1;
			}

			int minutesEnd = value.IndexOf(':', pos);
			if (minutesEnd > -1) {
				pos = minutesEnd + 1;
			}

			int secondsEnd = -1;
			int fractionEnd = -1;
			while (pos < length) {
				char ch = value[pos];
				if (ch == '.') {
					secondsEnd = pos;
				} else if (ch == ' ') {
					break;
				} else if (ch < '0' || ch > '9') {
					break;
				}
				pos++;
			}

			if (secondsEnd == -1) {
				if (minutesEnd == -1) {
					minutesEnd = pos;
				} else {
					secondsEnd = pos;
				}
			} else {
				fractionEnd = pos;
			}

			while (pos < length) {
				if (value[pos] != ' ') {
					break;
				}
				pos++;
			}

			char sign = '+';
			if (pos < length) {
				if (value[pos] == '-') {
					sign = '-';
					pos++;
				} else if (value[pos] == '+') {
					pos++;
				}
			}
			string zone;
			if (pos < length) {
				zone = StringSlicer.g(value, pos, length);
			} else {
				zone = null;
			}

			// values such as '2000-01-01 13:15+01:00' are accepted
			pos = 0;
			// A 'T' before the first colon skips a date prefix, so "2000-01-01T13:15" reads 13 as
			// the hours.
			int timeStart = value.IndexOf('T');
			if (timeStart > 0 && timeStart < firstColon) {
				pos = timeStart + 1;
			}
			String hoursText, minutesText, secondsText, fractionText, daysText;
			minutesText = null;
			secondsText = null;
			fractionText = null;
			daysText = null;
			if (daysEnd > 0) {
				daysText = StringSlicer.g(value, pos, daysEnd);
				pos = daysEnd + 1;
			}
			hoursText = StringSlicer.g(value, pos, firstColon);
			pos = firstColon + 1;
			if (minutesEnd > 0) {
				minutesText = StringSlicer.g(value, pos, minutesEnd);
				pos = minutesEnd + 1;
			}
			if (secondsEnd > 0) {
				secondsText = StringSlicer.g(value, pos, secondsEnd);
				pos = secondsEnd + 1;
			}
			if (fractionEnd > 0) {
				fractionText = StringSlicer.g(value, pos, fractionEnd);
				// fractional seconds are read as three digits (milliseconds)
				char[] digits = new char[3];
				int index;
				// The fraction is cut or padded to three digits: ".5" becomes 500 ms and ".12345"
				// becomes 123 ms.
				for (index = 0; index < 3; index++) {
					if (index < fractionText.Length) {
						digits[index] = fractionText[index];
					} else {
						digits[index] = '0';
					}
				}
				fractionText = new String(digits);
			}
			try {
				int days = ((daysText == null) ? 0 : int.Parse(daysText));
				// Days add 24 hours each. The ticks hold only the hour of the day, and whole days
				// are added separately: 26 hours gives 02:00 plus one day.
				int hours = int.Parse(hoursText) + days * 24;
				int minutes = ((minutesText == null) ? 0 : int.Parse(minutesText));
				int seconds = ((secondsText == null) ? 0 : int.Parse(secondsText));
				int millis = ((fractionText == null) ? 0 : int.Parse(fractionText));
				int hourOfDay = hours % 24;
				// One hour is 36,000,000,000 ticks (10,000,000 per second times 3600), and one
				// millisecond is 10,000 ticks.
				long ticks = hourOfDay * 10000000L * 3600L + minutes * 10000000L * 60L + seconds * 10000000L + millis * 10000L + reference;
				DateTimeParser result = new DateTimeParser(ticks, false);
				result.j((hours / 24));
				// adjust for time zone
				if (applyZone && !StringUtil.vO(zone)) {
					// "pm" adds 12 hours except at hour 12, "am" takes 12 hours off hour 12 only,
					// and "z" is read as a zero offset.
					if (StringUtil.tA("pm", zone)) {
						if (hourOfDay != 12) {
							result.n(12);
						}
					} else if (StringUtil.tA("am", zone)) {
						if (hourOfDay == 12) {
							result.n(-12);
						}
					} else {
						if (StringUtil.tA("z", zone)) {
							zone = "0000";
						}
						zone = StringUtil.ty(zone, ":", "");
						// After colons are removed, the offset must be 4 digits or fewer; shorter
						// offsets are padded on the right, so "+5" reads as 50 hours.
						if (zone.Length > 4) {
							throw ErrorFactory5.d("ParseException", "Error parsing date value [{0}].", new object[]{value});
						}
						char[] zoneDigits = new char[4];
						int zoneIndex;
						for (zoneIndex = 0; zoneIndex < 4; zoneIndex++) {
							if (zoneIndex < zone.Length) {
								zoneDigits[zoneIndex] = zone[zoneIndex];
							} else {
								zoneDigits[zoneIndex] = '0';
							}
						}
						zone = new String(zoneDigits);
						int zoneHours = int.Parse(StringSlicer.g(zone, 0, 2));
						int zoneMinutes = int.Parse(StringSlicer.g(zone, 2, 4));
						// For a negative offset both the hours and the minutes are negated.
						if (sign == '-') {
							zoneHours = -zoneHours;
							zoneMinutes = -zoneMinutes;
						}
						result = result.g(zoneHours, zoneMinutes, 0);
					}
				}
				timestamp = result;
			} catch (Exception ex) {
				throw new DetailedException("", ErrorFactory5.q("Error parsing date value [{0}].", new object[]{value}), ex);
			} 
		}
		return timestamp;
	}

	/// <summary>
	/// Converts the given numeric date or time value to a timestamp using the indicated format.
	/// </summary>
	private static DateTimeParser ParseNativeTimestamp(string value, long reference, int format) {
		long number;
		// NumberStyles.None accepts digits only, so signs, spaces and separators return null and
		// the next parser is tried.
		if (!long.TryParse(value, System.Globalization.NumberStyles.None, null, out number)) {
			return null;
		}

		DateTimeParser result;
		if (1 == format) {
			// Tick values are taken as an offset from the reference ticks.
			number += reference;
			result = new DateTimeParser(number, false);
		} else if (2 == format) {
			result = DateTimeParser.d(number, true);
		} else {
			result = null;
		}

		return result;
	}

	/// <summary>
	/// Converts the given numeric time value to a time-of-day value using the indicated format.
	/// </summary>
	private static TimeOfDay ParseNativeTime(string value, int format) {
		if (!long.TryParse(value, System.Globalization.NumberStyles.None, null, out long number)) {
			return null;
		}

		if (1 == format) {
			// Ticks are converted to milliseconds by dividing by 10,000. Example: 36,000,000,000
			// ticks is 3,600,000 ms, which gives 1:00:00.000.
			long millis = number / 10000L;
			int hours = (int)(millis / 1000 / 3600);
			int minutes = (int)((millis / 1000) % 3600) / 60;
			int seconds = (int)((millis / 1000) % 3600) % 60;
			int milliseconds = (int)(millis % 1000);
			return TimeOfDay.FromHmsMilliseconds(hours, minutes, seconds, milliseconds);
		} else if (2 == format) {
			return TimeOfDay.FromTimeSpan(System.TimeSpan.FromMilliseconds(number));
		}
		return null;
	}

	/// <summary>
	/// Converts an ISO 8601 duration to a timestamp offset from the given reference value.
	/// </summary>
	private static DateTimeParser ParseDurationTimestamp(string value, long reference) {
		int[] parts = ParseDuration(value);
		int hours = parts[4];
		int minutes = parts[5];
		int seconds = parts[6];
		int millis = parts[7];
		int hourOfDay = hours % 24;
		long ticks = hourOfDay * 10000000L * 3600L + minutes * 10000000L * 60L + seconds * 10000000L + millis * 10000L + reference;
		DateTimeParser result = new DateTimeParser(ticks, false);
		result.j((int)(hours / 24));
		return result;
	}

	/// <summary>
	/// Returns a time-of-day value representing an ISO8601 duration string value.
	/// 
	/// The Days-Time, Year-Month, and Full notations are supported.
	/// 
	/// </summary>
	private static TimeOfDay ParseDurationTime(string value) {
		int[] parts = ParseDuration(value);
		int hours = parts[4];
		int minutes = parts[5];
		int seconds = parts[6];
		int millis = parts[7];
		TimeOfDay result = TimeOfDay.FromHmsMilliseconds(hours, minutes, seconds, millis);
		return result;
	}

	/// <summary>
	/// Retrieves a culture info instance; accepts "Current" and "Invariant".
	/// </summary>
	public static System.Globalization.CultureInfo GetCultureOrCurrent(string name) {
		System.Globalization.CultureInfo result = ValueConverter3.GetCulture(name, System.Globalization.CultureInfo.CurrentCulture);
		return result;
	}

	/// <summary>
	/// Retrieves a culture info instance; accepts "Current" and "Invariant".
	/// </summary>
	public static System.Globalization.CultureInfo GetCultureOrInvariant(string name) {
		System.Globalization.CultureInfo result = ValueConverter3.GetCulture(name, System.Globalization.CultureInfo.InvariantCulture);
		return result;
	}

	/// <summary>
	/// Retrieves a culture info instance; accepts "Current" and "Invariant".
	/// </summary>
	private static System.Globalization.CultureInfo GetCulture(string name, System.Globalization.CultureInfo fallback) {
		System.Globalization.CultureInfo result;
		if (!StringUtil.vO(name)) {
			// "Current" is matched through StringSlicer.I and "invariant" in any case; any other
			// name goes to GetCultureInfo, which throws for an unknown culture.
			if (StringSlicer.I(name, "Current")) {
				result = System.Globalization.CultureInfo.CurrentCulture;
			} else if (("invariant").Equals(name.ToLowerInvariant())) {
				result = System.Globalization.CultureInfo.InvariantCulture;
			} else {
				result = System.Globalization.CultureInfo.GetCultureInfo(name);
			}
		} else {
			result = fallback;
		}
		return result;
	}

	/// <summary>
	/// Parses the given ISO 8601 formatted string into a 8-place formatted array. In the array places, 
	/// the first is a negative indicator (1 for a negative period, 0 for a positive one); 
	/// the second indicates years; the third indicates months; the fourth indicates days; the fifth indicates 
	/// hours; the sixth indicates minutes; the seventh indicates seconds, and the last indicates milliseconds.
	/// 
	/// Days-Time notation:
	/// d. PnDTnHnMn.nS
	///	e.g. [-]P1DT20H30M40.5S - one day, 20 hours, 30 minutes, and 40.5 seconds, negative interval
	/// 
	/// Year-Month notation:
	/// e. PnYnMn
	///	e.g. P10Y7M - Ten years and 7 months
	/// 
	/// Full notation:
	/// f. PnYnMnDTnHnMnS
	///	e.g. [-]P1Y2M3DT10H30M12.3S - One year, two months, three days, ten hours, thirty minutes, and twelve and three tenths seconds, negative interval
	/// 
	/// </summary>
	private static int[] ParseDuration(string value) {
		if (StringUtil.vO(value)) {
			throw ErrorFactory5.d("ParseException", "Error parsing date value [{0}].", new object[]{""});
		}

		string upper = value.Trim().ToUpper();
		if (!upper.StartsWith("P") && !upper.StartsWith("-P")) {
			throw ErrorFactory5.d("ParseException", "Error parsing date value [{0}].", new object[]{value});
		}

		int negative = 0;
		int years = 0;
		int months = 0;
		int days = 0;
		int hours = 0;
		int minutes = 0;
		int seconds = 0;
		int millis = 0;
		bool inTime = false;
		SqlBuilder digits = new SqlBuilder();
		char[] chars = upper.ToCharArray();
		foreach (char ch in chars) {
			if (ch == '-') {
				// A '-' anywhere in the string marks the period as negative, and the time parsers
				// that use this array ignore that flag.
				negative = 1;
			} else if (ch == 'P') {
				continue;
			} else if (ch == 'Y') {
				years = int.Parse(digits.ToString());
				digits.g(0, digits.I());
			} else if ((ch == 'M') && !inTime) {
				months = int.Parse(digits.ToString());
				digits.g(0, digits.I());
			} else if (ch == 'D') {
				days = int.Parse(digits.ToString());
				digits.g(0, digits.I());
			} else if (ch == 'T') {
				inTime = true;
			} else if (ch == 'H') {
				hours = int.Parse(digits.ToString());
				digits.g(0, digits.I());
			} else if ((ch == 'M') && inTime) {
				minutes = int.Parse(digits.ToString());
				digits.g(0, digits.I());
			} else if (ch == 'S') {
				string text = digits.ToString();
				int dot = text.IndexOf(".");
				if (dot > -1) {
					seconds = int.Parse(StringSlicer.g(text, 0, dot));
					// The fraction is read with the invariant culture and truncated. Example:
					// "40.5S" gives 40 seconds and 500 ms.
					millis = (int)(1000 * double.Parse("0" + StringSlicer.g(text, dot, text.Length), System.Globalization.CultureInfo.InvariantCulture));
				} else {
					seconds = int.Parse(text);
				}
				digits.g(0, digits.I());
			} else {
				digits.NM(ch);
			}
		}

		int[] result = new int[]{negative, years, months, days, hours, minutes, seconds, millis};
		return result;
	}

	/// <summary>
	/// Removes a trailing time zone designator ('GMT', 'Z' or an offset sign) from the value.
	/// </summary>
	private static string StripTimeZoneSuffix(string value) {
		int cut = -1;
		for (int index = value.Length - 1; (index >= 0); index--) {
			char ch = value[index];

			// A trailing "GMT" is removed in any case; otherwise the cut falls at the last 'Z',
			// '+' or '-'.
			if (('t' == ch || 'T' == ch) && index >= 2) {
				if (StringUtil.P(value, index - 2, "gmt", 0, 3)) {
					cut = index - 2;
					break;
				}
			}

			// A '-' counts only after a colon, so the dashes of a date such as "2020-01-02" are
			// kept.
			if (('Z' == ch || 'z' == ch || '+' == ch || ('-' == ch && value.LastIndexOf(':', index) > -1))) {
				cut = index;
				break;
			}
		}

		if (cut > -1) {
			return StringSlicer.g(value, 0, cut);
		}
		return value;
	}
	}
}
