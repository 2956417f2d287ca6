/*
 * Converts values to and from the types named by integer codes (binary, signed and unsigned
 * integers, decimal, float, double, dates, timestamps, times, GUIDs and Type), and prints typed
 * values as text. A static Default instance is built once. CreateWithDefaults and
 * CreateFromOptions clone it and apply connection properties through the setters, and later
 * conversions read those instance fields. FormatWithOptions sends each code to a ConvertXxx
 * method, which handles typed inputs itself and passes strings to ConvertStringCore, where the
 * same codes reach the ParseXxx methods. Failures become conversion errors unless
 * replaceInvalidValues or replaceInvalidDates turns them into null, and times go through a chain
 * of parsers tried until one returns a value.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace QueryRewriting
{
	internal partial class ValueConverter2 : IFormatter
	{
		/// <summary>
		/// Sets invariantCulture before building Default so that Default's culture can point at it.
		/// The private constructor leaves culture unset, so clones of Default get the invariant
		/// culture through Clone.
		/// </summary>
		static ValueConverter2()
		{
			ValueConverter2.invariantCulture = CultureInfo.InvariantCulture;
			ValueConverter2.Default = new ValueConverter2();
			ValueConverter2.Default.culture = ValueConverter2.invariantCulture;
		}

		/// <summary>
		/// Builds a converter for writing values out: it clones Default, then reads connection
		/// properties for the parsing flags, the output format strings and the decimal options.
		/// Each format string falls back to a fixed pattern when its property is null or empty. The
		/// parse and time format lists are set to empty arrays, which also resets numericTimeMode
		/// to 0, and the date mode is Standard. Options read through GetBoolOption fall back to
		/// their default when the read throws LogException.
		/// </summary>
		public static ValueConverter2 CreateWithDefaults(ConnectionBase connection)
		{
			ValueConverter2 converter = ValueConverter2.Default.Clone();
			converter.SetStrictParsing(connection.GetBool(OptionKey.StrictParsing, false));
			// convertDateTimeToGmt and useGmtOffset both come from the same "convertdatetimetogmt"
			// property here, so one setting turns on both the GMT default used by Format and the
			// UTC output in FormatAs.
			converter.SetConvertDateTimeToGmt(ValueConverter2.GetBoolOption(connection, "convertdatetimetogmt", false));
			converter.SetUseGmtOffset(ValueConverter2.GetBoolOption(connection, "convertdatetimetogmt", false));
			string text = connection.GetProperty("DateTimeStringFormat");
			if (StringUtil2.IsNullOrEmpty(text))
			{
				text = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			}
			converter.SetDateTimeFormat(text);
			text = connection.GetProperty("DateStringFormat");
			if (StringUtil2.IsNullOrEmpty(text))
			{
				text = "yyyy-MM-dd";
			}
			converter.SetDateFormat(text);
			text = connection.GetProperty("TimeStringFormat");
			if (StringUtil2.IsNullOrEmpty(text))
			{
				text = "HH:mm:ss.fff";
			}
			converter.SetTimeFormat(text);
			converter.SetParseFormats(new string[0]);
			converter.SetTrimStrings(connection.GetBool(OptionKey.TrimStrings, true));
			converter.SetExtraFormats(new string[0]);
			converter.SetEmptyAsNull(connection.GetBool(OptionKey.EmptyAsNull, true));
			converter.SetDateMode(DateInterpretation.Standard);
			converter.SetBooleanAsBit(ValueConverter2.GetBoolOption(connection, "BooleanAsBit", false));
			converter.SetTimestampScale(3);
			converter.SetNumericDateFormat(connection.GetBool(OptionKey.NumericDateFormat, false));
			converter.SetInvariantDecimalString(ValueConverter2.GetBoolOption(connection, "invariantdecimalstring", false));
			converter.SetAppendZeroSuffix(ValueConverter2.GetBoolOption(connection, "AppendZeroSuffixToDecimal", true));
			converter.SetDecimalRounding(ValueConverter2.ParseRoundingMode(connection.GetProperty("DecimalRoundingMode")));
			return converter;
		}

		/// <summary>
		/// Builds a converter for reading values in. Unlike CreateWithDefaults, it loads the parse
		/// format lists from the connection, along with the invalid-value replacement flags, the
		/// timestamp scale and the empty-date base, and it uses the Source date mode.
		/// convertDateTimeToGmt comes from the option key with default true, while useGmtOffset
		/// comes from the "convertdatetimetogmt" property with default false, so the two can
		/// differ.
		/// </summary>
		public static ValueConverter2 CreateFromOptions(ConnectionBase connection)
		{
			ValueConverter2 converter = ValueConverter2.Default.Clone();
			converter.SetStrictParsing(connection.GetBool(OptionKey.StrictParsing, false));
			converter.SetAssumeLocalTime(connection.GetBool(OptionKey.AssumeLocalTime, true));
			converter.SetUseGmtOffset(ValueConverter2.GetBoolOption(connection, "convertdatetimetogmt", false));
			converter.SetConvertDateTimeToGmt(connection.GetBool(OptionKey.ConvertDateTimeToGmt, true));
			// GetDateFormats returns null when no format is configured, and SetParseFormats then
			// leaves numericTimeMode at 0.
			converter.SetParseFormats(ValueConverter2.GetDateFormats(connection));
			converter.SetExtraFormats(ValueConverter2.GetTimeFormats(connection));
			converter.SetTrimStrings(connection.GetBool(OptionKey.TrimStrings, true));
			converter.SetEmptyAsNull(connection.GetBool(OptionKey.EmptyAsNull, true));
			converter.SetDateFormat("yyyy-MM-dd");
			converter.SetReplaceInvalidDates(ValueConverter2.GetBoolOption(connection, "replaceinvaliddateswithnull", false));
			// Either property turns on null replacement; both default to false.
			converter.SetReplaceInvalidValues(ValueConverter2.GetBoolOption(connection, "ReplaceInvalidValuesWithNull", false) || ValueConverter2.GetBoolOption(connection, "ReplaceInvalidTypesWithNull", false));
			converter.SetDateMode(DateInterpretation.Source);
			converter.SetTimestampScale(ValueConverter2.GetIntOption(connection, "defaulttimestampscale", 3));
			// An empty or unparseable EmptyDateValue leaves emptyDateTicks at -1, so
			// GetTicksOrDefault later substitutes TypeMapper.BaseTicks as the base day for time
			// values.
			converter.SetEmptyDateValue(StringUtil2.ValueOrDefault(connection.GetProperty("EmptyDateValue"), null));
			converter.SetNumericDateFormat(connection.GetBool(OptionKey.NumericDateFormat, false));
			converter.SetAllowPartialMatch(connection.GetBool(OptionKey.AllowPartialMatch, true));
			converter.SetAppendZeroSuffix(ValueConverter2.GetBoolOption(connection, "AppendZeroSuffixToDecimal", true));
			converter.SetDecimalRounding(ValueConverter2.ParseRoundingMode(connection.GetProperty("DecimalRoundingMode")));
			converter.SetDateTimeFormat(connection.GetString(OptionKey.DateTimeFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
			// This runs after SetAssumeLocalTime, so the flag read here is the connection's value.
			// The time parser may honour an offset in the text only when local time is not
			// assumed.
			TimeOfDay.ParseSettings settings = TimeOfDay.CreateParseSettings();
			settings.AllowOffsetOverride = !converter.assumeLocalTime;
			converter.SetParseOptions(settings);
			return converter;
		}

		/// <summary>
		/// Only text that StringUtil2.MatchesIgnoreCase pairs with "HalfUp" selects HalfUp; any
		/// other value gives HalfEven.
		/// </summary>
		public static RoundingKind ParseRoundingMode(string mode)
		{
			RoundingKind kind;
			if (StringUtil2.MatchesIgnoreCase(mode, "HalfUp"))
			{
				kind = RoundingKind.HalfUp;
			}
			else
			{
				kind = RoundingKind.HalfEven;
			}
			return kind;
		}

		/// <summary>
		/// Maps the rounding kind to the .NET midpoint rule that ApplyScale uses. When 2.5 is
		/// rounded to no digits, AwayFromZero gives 3 and ToEven gives 2; for 3.5 both give 4.
		/// </summary>
		private MidpointRounding ToMidpointRounding(RoundingKind kind)
		{
			MidpointRounding midpointRounding;
			if (kind.GetMode() == RoundingKind.HalfUpMode)
			{
				midpointRounding = MidpointRounding.AwayFromZero;
			}
			else
			{
				midpointRounding = MidpointRounding.ToEven;
			}
			return midpointRounding;
		}

		/// <summary>
		/// Kind 1 marks a date-only value. ToText uses dateFormat for it, and ConvertToDate returns
		/// it unchanged.
		/// </summary>
		public static DateValue CreateDate(int year, int month, int day)
		{
			DateValue date = new DateValue(year, month, day);
			date.SetKind(1);
			return date;
		}

		/// <summary>
		/// Hours past 23 roll over into days. CreateFromTime(27, 5, 0, 0) builds 03:05 on the base
		/// day, and AddDays(1) moves it one day on. Kind 2 marks a time value, so ToText chooses
		/// timeFormat.
		/// </summary>
		public static DateValue CreateFromTime(int hours, int minutes, int seconds, int milliseconds)
		{
			DateValue date = new DateValue(1970, 1, 1, hours % 24, minutes, seconds, milliseconds);
			date.AddDays(hours / 24);
			date.SetKind(2);
			return date;
		}

		/// <summary>
		/// Private, so code outside the class obtains instances through Default, Clone or the
		/// factories. strictParsing and binaryEncoding are read from the registry's configuration
		/// options at construction. culture stays null here until Clone or SetCulture sets it.
		/// </summary>
		private ValueConverter2()
		{
			this.convertDateTimeToGmt = false;
			this.useGmtOffset = false;
			this.parseFormats = new string[0];
			this.extraFormats = new string[0];
			this.strictParsing = SapCommandRegistry.ConfigurationOptions.GetBool(OptionKey.StrictParsing, false);
			this.assumeLocalTime = true;
			this.parseOptions = TimeOfDay.CreateParseSettings();
			this.replaceInvalidValues = false;
			this.dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			this.binaryEncoding = SapCommandRegistry.ConfigurationOptions.GetString(OptionKey.BinaryEncoding, "BASE64");
			this.timestampScale = 3;
			this.dateMode = DateInterpretation.Default;
			this.booleanAsBit = false;
			this.numericTimeMode = 0;
		}

		/// <summary>
		/// Copies the settings listed below onto a fresh instance. strictParsing, trimStrings,
		/// emptyAsNull, allowPartialMatch, replaceInvalidDates, numericDateFormat, timestampScale,
		/// the decimal options and warningSink are not copied; they keep the constructor's values
		/// or the field initializers. The format arrays are shared with the source instance rather
		/// than duplicated.
		/// </summary>
		public ValueConverter2 Clone()
		{
			ValueConverter2 converter = new ValueConverter2();
			converter.convertDateTimeToGmt = this.convertDateTimeToGmt;
			converter.assumeLocalTime = this.assumeLocalTime;
			converter.parseOptions = this.parseOptions;
			converter.useGmtOffset = this.useGmtOffset;
			converter.parseFormats = this.parseFormats;
			converter.extraFormats = this.extraFormats;
			converter.culture = this.culture;
			converter.replaceInvalidValues = this.replaceInvalidValues;
			converter.dateTimeFormat = this.dateTimeFormat;
			converter.binaryEncoding = this.binaryEncoding;
			converter.dateMode = this.dateMode;
			converter.booleanAsBit = this.booleanAsBit;
			converter.emptyDateTicks = this.emptyDateTicks;
			// numericTimeMode is copied directly, so it stays consistent with the shared
			// parseFormats array without rescanning it.
			converter.numericTimeMode = this.numericTimeMode;
			converter.dateFormat = this.dateFormat;
			converter.timeFormat = this.timeFormat;
			return converter;
		}

		public void SetStrictParsing(bool value)
		{
			this.strictParsing = value;
		}

		public void SetAssumeLocalTime(bool value)
		{
			this.assumeLocalTime = value;
		}

		public void SetConvertDateTimeToGmt(bool value)
		{
			this.convertDateTimeToGmt = value;
		}

		public void SetUseGmtOffset(bool value)
		{
			this.useGmtOffset = value;
		}

		public void SetNumericDateFormat(bool value)
		{
			this.numericDateFormat = value;
		}

		public void SetAllowPartialMatch(bool value)
		{
			this.allowPartialMatch = value;
		}

		public void SetParseOptions(TimeOfDay.ParseSettings value)
		{
			this.parseOptions = value;
		}

		public void SetReplaceInvalidValues(bool value)
		{
			this.replaceInvalidValues = value;
		}

		public void SetReplaceInvalidDates(bool value)
		{
			this.replaceInvalidDates = value;
		}

		/// <summary>
		/// Stores the formats and derives numericTimeMode from the first marker entry found:
		/// "TIMETICKS" gives 1, "UNIXMILIS" gives 2, and the scan stops there. For { "HH:mm",
		/// "UNIXMILIS", "TIMETICKS" } the mode is 2. A null array, or one with no marker, leaves
		/// the mode at 0, which makes ParseTime skip numeric parsing.
		/// </summary>
		public void SetParseFormats(string[] formats)
		{
			this.parseFormats = formats;
			this.numericTimeMode = 0;
			if (formats != null)
			{
				for (int i = 0; i < formats.Length; i++)
				{
					if ("TIMETICKS".Equals(formats[i]))
					{
						this.numericTimeMode = 1;
						break;
					}
					if ("UNIXMILIS".Equals(formats[i]))
					{
						this.numericTimeMode = 2;
						break;
					}
				}
			}
		}

		public void SetTrimStrings(bool value)
		{
			this.trimStrings = value;
		}

		public void SetExtraFormats(string[] formats)
		{
			this.extraFormats = formats;
		}

		public void SetEmptyAsNull(bool value)
		{
			this.emptyAsNull = value;
		}

		public void SetDateTimeFormat(string format)
		{
			this.dateTimeFormat = format;
		}

		public void SetDateFormat(string format)
		{
			this.dateFormat = format;
		}

		public void SetTimeFormat(string format)
		{
			this.timeFormat = format;
		}

		public void SetTimestampScale(int scale)
		{
			this.timestampScale = scale;
		}

		/// <summary>
		/// Parses the text once with the "MMM/dd/yyyy" pattern and keeps its ticks; -1 stands for
		/// no value.
		/// </summary>
		public void SetEmptyDateValue(string value)
		{
			this.emptyDateTicks = ValueConverter2.ParseEmptyDateTicks(value);
		}

		public void SetDateMode(DateInterpretation mode)
		{
			this.dateMode = mode;
		}

		public void SetCulture(CultureInfo value)
		{
			this.culture = value;
		}

		/// <summary>
		/// The sink receives the warning that ApplyScale logs for scales above 28; while the sink
		/// is null, that warning is dropped.
		/// </summary>
		public void SetWarningSink(IOutputSink sink)
		{
			this.warningSink = sink;
		}

		public void SetBooleanAsBit(bool value)
		{
			this.booleanAsBit = value;
		}

		public void SetInvariantDecimalString(bool value)
		{
			this.invariantDecimalString = value;
		}

		public void SetTruncateScale(bool value)
		{
			this.truncateScale = value;
		}

		public void SetAppendZeroSuffix(bool value)
		{
			this.appendZeroSuffix = value;
		}

		public void SetDecimalRounding(RoundingKind kind)
		{
			this.decimalRounding = kind;
		}

		/// <summary>
		/// Passes the instance's convertDateTimeToGmt flag as the GMT choice for code 6 values.
		/// </summary>
		public object Format(object value, int type, int scale)
		{
			object result = this.FormatWithOptions(value, type, scale, this.convertDateTimeToGmt);
			return result;
		}

		/// <summary>
		/// Converts a value to the type named by an integer code, and returns null for a null value
		/// before any dispatch. Non-string inputs are converted by the ConvertXxx methods, and
		/// strings reach ConvertStringCore through them. Any exception, including the wrapped date
		/// errors thrown from the inner catch blocks, reaches the outer catch. That catch returns
		/// null when replaceInvalidValues is set and otherwise rethrows the exception as a
		/// conversion error.
		/// </summary>
		public object FormatWithOptions(object value, int type, int scale, bool convertToGmt)
		{
			if (value == null)
			{
				return null;
			}
			try
			{
				switch (type)
				{
				case 1:
					return this.ConvertBinary(value, null);
				case 2:
					return this.ConvertUByte(value, (byte)0);
				case 3:
					return this.ConvertBool(value, false);
				case 5:
					// A date failure first becomes null when replaceInvalidDates is set. Otherwise
					// the wrapped error still passes through the outer catch, where
					// replaceInvalidValues can also turn it into null.
					try
					{
						return this.ConvertToDate(value, null);
					}
					catch (Exception ex)
					{
						if (!this.replaceInvalidDates)
						{
							throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex, "Error parsing date value [{0}].", new object[]
							{
								this.ToText(value)
							});
						}
						return null;
					}
				case 6:
					try
					{
						DateValue date = (DateValue)this.ConvertDateCore(value, null, convertToGmt);
						// When useGmtOffset is set, string inputs were already moved to UTC inside
						// ConvertStringCore. Only non-string inputs are converted here, which
						// keeps the shift from being applied twice.
						if (!(value is string) && this.useGmtOffset && date != null)
						{
							date = date.ToUniversal();
						}
						return date;
					}
					catch (Exception ex2)
					{
						if (!this.replaceInvalidDates)
						{
							throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex2, "Error parsing date value [{0}].", new object[]
							{
								this.ToText(value)
							});
						}
						return null;
					}
				case 7:
				case 21:
					// Codes 7 and 21 both produce a decimal rounded or padded to the given scale.
					return this.ConvertDecimal(value, new decimal(0), scale);
				case 8:
					return this.ConvertDoubleCore(value, 0.0, scale);
				case 9:
					return this.ConvertToGuid(value);
				case 10:
					return this.ConvertShort(value, 0);
				case 11:
					return this.ConvertInt(value, 0);
				case 12:
					return this.ConvertLong(value, 0L);
				case 14:
					return this.ConvertSByte(value, 0);
				case 15:
					return this.ConvertFloatCore(value, 0f, scale);
				case 16:
				case 23:
					return this.ConvertToString(value, null);
				case 17:
					return this.ConvertToDateValue(value, null);
				case 18:
					return this.ConvertUShort(value, (ushort)0);
				case 19:
					return this.ConvertUInt(value, 0u);
				case 20:
					return this.ConvertULong(value, 0uL);
				case 1001:
					return this.ConvertType(value);
				default:
					// For an unknown code the value is turned into text with ToText and passed to
					// ConvertString, whose default branch returns that text unchanged.
					if (!(value is string))
					{
						return this.ConvertString(this.ToText(value), type, scale);
					}
					return this.ConvertString((string)value, type, scale);
				}
			}
			catch (Exception ex3)
			{
				if (this.replaceInvalidValues)
				{
					return null;
				}
				throw ExceptionConverter.ConvertWithContext(ex3, ErrorCode.ConversionError);
			}
		}

		public object ConvertString(string value, int type, int scale)
		{
			object result = this.ConvertStringCore(value, type, scale, this.convertDateTimeToGmt);
			return result;
		}

		/// <summary>
		/// Codes 16 and 23 return the input as it is, even null, before the null check. An empty
		/// string becomes null only when replaceInvalidValues is set; otherwise it reaches the
		/// parsers, several of which return 0 or null for it. The inner blocks for the date codes
		/// catch only LogException, and any other exception goes to the outer catch like those of
		/// the other codes.
		/// </summary>
		private object ConvertStringCore(string value, int type, int scale, bool convertToGmt)
		{
			if (type == 16 || type == 23)
			{
				return value;
			}
			if (value == null || (this.replaceInvalidValues && "".Equals(value)))
			{
				return null;
			}
			object result;
			try
			{
				object obj;
				switch (type)
				{
				case 1:
					obj = this.ParseBinary(value);
					break;
				case 2:
					obj = this.ParseByte(value);
					break;
				case 3:
					obj = this.ParseBoolValue(value);
					break;
				case 5:
					try
					{
						// dateOnly is true and asUtc is false, so the result gets kind 1 and no
						// timestamp-scale truncation.
						obj = this.ParseDate(value, false, this.parseFormats, true);
					}
					catch (LogException ex)
					{
						if (this.replaceInvalidDates)
						{
							return null;
						}
						throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex, "Error parsing date value [{0}].", new object[]
						{
							value
						});
					}
					break;
				case 6:
					try
					{
						// Timestamps use the caller's GMT flag, and are then moved to UTC when
						// useGmtOffset is set.
						obj = this.ParseDate(value, convertToGmt, this.parseFormats, false);
						if (this.useGmtOffset && obj != null)
						{
							obj = ((DateValue)obj).ToUniversal();
						}
					}
					catch (LogException ex2)
					{
						if (this.replaceInvalidDates)
						{
							return null;
						}
						throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex2, "Error parsing date value [{0}].", new object[]
						{
							value
						});
					}
					break;
				case 7:
				case 21:
					obj = this.ParseDecimalValue(value, scale);
					break;
				case 8:
					obj = this.ParseDoubleValue(value, scale);
					break;
				case 9:
					obj = this.ParseGuid(value);
					break;
				case 10:
					obj = this.ParseShortValue(value, "Error parsing short value [{0}].");
					break;
				case 11:
					obj = this.ParseIntValue(value, "Error parsing int value [{0}].");
					break;
				case 12:
					obj = this.ParseLongValue(value, "Error parsing long value [{0}].");
					break;
				case 14:
					obj = this.ParseSByte(value);
					break;
				case 15:
					obj = this.ParseFloatValue(value, scale);
					break;
				case 17:
					obj = this.ParseTime(value, this.extraFormats);
					break;
				case 18:
					obj = this.ParseUShort(value);
					break;
				case 19:
					obj = this.ParseUInt(value);
					break;
				case 20:
					obj = this.ParseULong(value);
					break;
				case 1001:
					obj = ValueConverter2.ParseType(value);
					break;
				default:
					obj = value;
					break;
				}
				result = obj;
			}
			catch (Exception ex3)
			{
				if (this.replaceInvalidValues)
				{
					return null;
				}
				throw ExceptionConverter.ConvertWithContext(ex3, ErrorCode.ConversionError);
			}
			return result;
		}

		/// <summary>
		/// Empty or null text gives 0. NumberStyles.Any accepts signs, thousands separators,
		/// currency symbols and exponents in the converter's culture. On failure the text is
		/// retried as a boolean: if StringUtil2.ParseBool returns without throwing, its answer
		/// becomes 1 or 0. The original error surfaces only when that also throws. A
		/// FormatException is then wrapped as a conversion error, and other exceptions such as an
		/// OverflowException are rethrown unchanged.
		/// </summary>
		private sbyte ParseSByte(string text)
		{
			if (text == null || text.Equals(""))
			{
				return 0;
			}
			sbyte result;
			try
			{
				result = sbyte.Parse(text, NumberStyles.Any, this.culture);
			}
			catch (Exception ex)
			{
				try
				{
					if (StringUtil2.ParseBool(text, false))
					{
						return 1;
					}
					return 0;
				}
				catch (Exception)
				{
				}
				if (!(ex is FormatException))
				{
					throw;
				}
				throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex, "Error parsing tiny int value [{0}].", new object[]
				{
					text
				});
			}
			return result;
		}

		/// <summary>
		/// Follows the same steps as ParseSByte for the unsigned range 0 to 255.
		/// </summary>
		private byte ParseByte(string text)
		{
			if (text == null || text.Equals(""))
			{
				return 0;
			}
			byte result;
			try
			{
				result = byte.Parse(text, NumberStyles.Any, this.culture);
			}
			catch (Exception ex)
			{
				try
				{
					if (StringUtil2.ParseBool(text, false))
					{
						return 1;
					}
					return 0;
				}
				catch (Exception)
				{
				}
				if (!(ex is FormatException))
				{
					throw;
				}
				throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex, "Error parsing unsigned tiny int value [{0}].", new object[]
				{
					text
				});
			}
			return result;
		}

		/// <summary>
		/// NumberStyles.Integer allows only whitespace and a sign around the digits, so "1,000"
		/// fails here. On failure, "true" and "false" in any case give 1 and 0. An overflow such as
		/// "70000" is rethrown unchanged, and format errors are wrapped. ParseUInt and ParseULong
		/// follow the same steps for their ranges.
		/// </summary>
		private ushort ParseUShort(string text)
		{
			if (text == null || text.Equals(""))
			{
				return 0;
			}
			ushort result;
			try
			{
				result = ushort.Parse(text, NumberStyles.Integer, this.culture);
			}
			catch (Exception ex)
			{
				if (StringUtil2.EqualsIgnoreCase(text, "true"))
				{
					result = 1;
				}
				else if (StringUtil2.EqualsIgnoreCase(text, "false"))
				{
					result = 0;
				}
				else
				{
					if (!(ex is FormatException))
					{
						throw;
					}
					throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex, "Error parsing unsigned short value [{0}].", new object[]
					{
						text
					});
				}
			}
			return result;
		}

		private uint ParseUInt(string text)
		{
			if (text == null || text.Equals(""))
			{
				return 0u;
			}
			uint result;
			try
			{
				result = uint.Parse(text, NumberStyles.Integer, this.culture);
			}
			catch (Exception ex)
			{
				if (StringUtil2.EqualsIgnoreCase(text, "true"))
				{
					result = 1u;
				}
				else if (StringUtil2.EqualsIgnoreCase(text, "false"))
				{
					result = 0u;
				}
				else
				{
					if (!(ex is FormatException))
					{
						throw;
					}
					throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex, "Error parsing unsigned int value [{0}].", new object[]
					{
						text
					});
				}
			}
			return result;
		}

		private ulong ParseULong(string text)
		{
			if (text == null || text.Equals(""))
			{
				return 0UL;
			}
			ulong result;
			try
			{
				result = ulong.Parse(text, NumberStyles.Integer, this.culture);
			}
			catch (Exception ex)
			{
				if (StringUtil2.EqualsIgnoreCase(text, "true"))
				{
					result = 1uL;
				}
				else if (StringUtil2.EqualsIgnoreCase(text, "false"))
				{
					result = 0UL;
				}
				else
				{
					if (!(ex is FormatException))
					{
						throw;
					}
					throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex, "Error parsing unsigned long value [{0}].", new object[]
					{
						text
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Chooses the pattern by the value's kind before formatting. Kind 1 dates use dateFormat
		/// and kind 2 values use timeFormat when those are set, TimeOfDay values use timeFormat,
		/// and everything else keeps dateTimeFormat.
		/// </summary>
		public string ToText(object value)
		{
			string format = this.dateTimeFormat;
			if (value is DateValue)
			{
				DateValue date = (DateValue)value;
				int kind = date.GetKind();
				if (kind == 1)
				{
					if (!StringUtil2.IsNullOrEmpty(this.dateFormat))
					{
						format = this.dateFormat;
					}
				}
				else if (kind == 2 && !StringUtil2.IsNullOrEmpty(this.timeFormat))
				{
					format = this.timeFormat;
				}
			}
			else if (value is TimeOfDay && !StringUtil2.IsNullOrEmpty(this.timeFormat))
			{
				format = this.timeFormat;
			}
			return this.FormatAs(value, format);
		}

		/// <summary>
		/// Null and DBNull both give null. Decimals use the invariant number format when
		/// invariantDecimalString is set and the converter's culture otherwise; floats and doubles
		/// use the culture. Booleans print as "1" or "0" only with booleanAsBit and otherwise
		/// through ToString. Byte arrays go through StringUtil2.EncodeBytes.
		/// </summary>
		public string FormatAs(object value, string format)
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
				IFormatProvider provider = this.invariantDecimalString ? ValueConverter2.invariantCulture.NumberFormat : this.culture.NumberFormat;
				return ((IFormattable)value).ToString(null, provider);
			}
			if (value is float || value is double)
			{
				IFormatProvider provider2 = this.culture.NumberFormat;
				return ((IFormattable)value).ToString(null, provider2);
			}
			if (value is DateValue)
			{
				DateValue date = (DateValue)value;
				// With useGmtOffset set, kind 0 timestamps are printed in UTC. The loop walks back
				// over the run of 'z' or 'Z' at the end of the pattern and cuts that run off, then
				// "+00:00" is appended. For "yyyy-MM-dd'T'HH:mm:ss.fffzzz" the cut leaves
				// "yyyy-MM-dd'T'HH:mm:ss.fff". A pattern with no trailing zone letters is used
				// whole and gets no suffix.
				if (this.useGmtOffset && date.GetKind() == 0)
				{
					DateValue utcDate = date.ToUniversal();
					int zoneIndex = -1;
					for (int i = format.Length - 1; i >= 0; i--)
					{
						char c = format[i];
						if (c == 'Z' || c == 'z')
						{
							zoneIndex = i;
						}
						else
						{
							break;
						}
					}
					string trimmedFormat = (zoneIndex > -1) ? StringHelper.Slice(format, 0, zoneIndex) : format;
					string text = utcDate.Format(trimmedFormat, false, this.culture);
					if (zoneIndex != -1)
					{
						return text + "+00:00";
					}
					return text;
				}
				return date.Format(format, false, this.culture);
			}
			if (value is TimeOfDay)
			{
				return ((TimeOfDay)value).ToString();
			}
			if (value is bool && this.booleanAsBit)
			{
				return (bool)value ? "1" : "0";
			}
			if (value is byte[])
			{
				return StringUtil2.EncodeBytes((byte[])value);
			}
			return value.ToString();
		}

		/// <summary>
		/// Parses a date and keeps only its year, month and day. It first tries the text with its
		/// time part cut off by TrimTimePart. A cut result shorter than 6 characters, or any
		/// failure, falls back to parsing the whole text. A failure of that fallback is rewrapped
		/// as a conversion error that names the text and the cause.
		/// </summary>
		public DateValue ParseDateLenient(string text)
		{
			if (StringUtil2.IsNullOrEmpty(text))
			{
				return null;
			}
			DateValue result;
			try
			{
				string trimmed;
				DateValue parsed;
				try
				{
					// Text with spaces but no colons can be cut at its first space, leaving only a
					// leading word. The length check sends such short remnants to the full-text
					// parse.
					trimmed = ValueConverter2.TrimTimePart(text);
					if (trimmed.Length < 6)
					{
						throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Trimmed date is invalid, try parsing without being trimmed in the catch block", new object[0]);
					}
					parsed = this.ParseDate(trimmed, false, this.parseFormats, true);
				}
				catch (Exception)
				{
					parsed = this.ParseDate(text, false, this.parseFormats, true);
				}
				result = new DateValue(parsed.Year(), parsed.Month(), parsed.Day());
			}
			catch (Exception ex)
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error convert '{0}' value to Date. Details: {1}", new object[]
				{
					text,
					StringUtil2.DescribeException(ex)
				});
			}
			return result;
		}

		/// <summary>
		/// Only a LogException from reading or parsing the property is turned into the default;
		/// other exceptions propagate.
		/// </summary>
		private static bool GetBoolOption(IConnectionHost host, string name, bool defaultValue)
		{
			bool result;
			try
			{
				result = StringUtil2.ParseBool(host.GetProperty(name), defaultValue);
			}
			catch (LogException)
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// Joins PreferredDateFormats and the DateFormats option into one ';'-separated list,
		/// preferred formats first. A ';' is added between parts only when the text so far does not
		/// already end in one. With PreferredDateFormats "dd.MM.yyyy;" and DateFormats { "yyyyMMdd"
		/// }, the joined text is "dd.MM.yyyy;yyyyMMdd". An empty result returns null rather than an
		/// empty array.
		/// </summary>
		private static string[] GetDateFormats(ConnectionBase connection)
		{
			string[] formats = connection.GetStringArray(OptionKey.DateFormats, new string[0]);
			string text = connection.GetProperty("PreferredDateFormats");
			TextBuilder builder = new TextBuilder();
			builder.Append((text == null) ? "" : text);
			foreach (string format in formats)
			{
				if (builder.Length() > 0 && builder.CharAt(builder.Length() - 1) != ';')
				{
					builder.Append(";");
				}
				builder.Append(format);
			}
			if (builder.Length() == 0)
			{
				return null;
			}
			return StringUtil2.Split(builder.ToString(), ";");
		}

		/// <summary>
		/// Builds the time list the same way as GetDateFormats, from PreferredTimeFormats and the
		/// TimeFormats option.
		/// </summary>
		private static string[] GetTimeFormats(ConnectionBase connection)
		{
			string[] formats = connection.GetStringArray(OptionKey.TimeFormats, new string[0]);
			string text = connection.GetProperty("PreferredTimeFormats");
			TextBuilder builder = new TextBuilder();
			builder.Append((text == null) ? "" : text);
			foreach (string format in formats)
			{
				if (builder.Length() > 0 && builder.CharAt(builder.Length() - 1) != ';')
				{
					builder.Append(";");
				}
				builder.Append(format);
			}
			if (builder.Length() == 0)
			{
				return null;
			}
			return StringUtil2.Split(builder.ToString(), ";");
		}

		/// <summary>
		/// As in GetBoolOption, only a LogException falls back to the default.
		/// </summary>
		private static int GetIntOption(IConnectionHost host, string name, int defaultValue)
		{
			int result;
			try
			{
				result = StringUtil2.ParseInt(host.GetProperty(name), defaultValue);
			}
			catch (LogException)
			{
				result = defaultValue;
			}
			return result;
		}

		/// <summary>
		/// Scans from the end for where the time starts: an uppercase 'T', or whitespace reached
		/// after two colons have been seen, as in "d HH:mm:ss". Other whitespace met on the way is
		/// remembered, the leftmost last, and used when the scan runs past the start. The text
		/// before the chosen position is returned. A cut at position 0, or no cut at all, returns
		/// the trimmed text whole. With "d HH:mm" only one colon is seen, so the cut falls at the
		/// first space and gives "d".
		/// </summary>
		private static string TrimTimePart(string text)
		{
			text = text.Trim();
			int index = text.Length - 1;
			int colonCount = 0;
			int spaceIndex = -1;
			while (index >= 0)
			{
				char c = text[index];
				if (c != 'T')
				{
					if (c == ':')
					{
						colonCount++;
					}
					else if (char.IsWhiteSpace(c))
					{
						if (colonCount == 2)
						{
							break;
						}
						spaceIndex = index;
					}
					index--;
					continue;
				}
				break;
			}
			if (index == -1 && spaceIndex != -1)
			{
				index = spaceIndex;
			}
			if (index > 0)
			{
				return StringHelper.Slice(text, 0, index);
			}
			return text;
		}

		/// <summary>
		/// Tries int first, then uint, whose values above int.MaxValue wrap to negatives
		/// ("4294967295" gives -1). Last comes a decimal in any number style, rounded by
		/// Convert.ToInt32, which rounds halves to even ("2.5" gives 2, "3.5" gives 4). In the
		/// catch, "true" and "false" give 1 and 0. A FormatException becomes a conversion error
		/// with the caller's message, and others such as OverflowException are rethrown.
		/// </summary>
		private int ParseIntValue(string text, string message)
		{
			if (text == null || text.Equals(""))
			{
				return 0;
			}
			int result;
			try
			{
				int value;
				if (int.TryParse(text, NumberStyles.Integer, this.culture, out value))
				{
					result = value;
				}
				else
				{
					uint unsignedValue;
					if (uint.TryParse(text, NumberStyles.Integer, this.culture, out unsignedValue))
					{
						result = (int)unsignedValue;
					}
					else
					{
						decimal decimalValue = decimal.Parse(text, NumberStyles.Any, this.culture);
						result = Convert.ToInt32(decimalValue);
					}
				}
			}
			catch (Exception ex)
			{
				if (StringUtil2.EqualsIgnoreCase(text, "true"))
				{
					result = 1;
				}
				else if (StringUtil2.EqualsIgnoreCase(text, "false"))
				{
					result = 0;
				}
				else
				{
					if (!(ex is FormatException))
					{
						throw;
					}
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, message, new object[]
					{
						text
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same chain as ParseIntValue for 64 bits, without a try block. It tries long,
		/// then ulong with wrapping ("18446744073709551615" gives -1). Then comes a double in
		/// NumberStyles.Number, accepted only when it has no fractional part: "12.0" gives 12,
		/// while "12.5" falls through to the boolean checks and then to the error. A whole number
		/// beyond the ulong range reaches Convert.ToInt64, whose OverflowException propagates.
		/// </summary>
		private long ParseLongValue(string text, string message)
		{
			if (text != null)
			{
				long result;
				if (!text.Equals(""))
				{
					long value;
					if (long.TryParse(text, NumberStyles.Integer, this.culture, out value))
					{
						result = value;
					}
					else
					{
						ulong unsignedValue;
						if (ulong.TryParse(text, NumberStyles.Integer, this.culture, out unsignedValue))
						{
							result = (long)unsignedValue;
						}
						else
						{
							double doubleValue;
							if (double.TryParse(text, NumberStyles.Number, this.culture, out doubleValue) && doubleValue % 1.0 == 0.0)
							{
								result = Convert.ToInt64(doubleValue);
							}
							else if (StringUtil2.EqualsIgnoreCase(text, "true"))
							{
								result = 1L;
							}
							else
							{
								if (!StringUtil2.EqualsIgnoreCase(text, "false"))
								{
									throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, message, new object[]
									{
										text
									});
								}
								result = 0L;
							}
						}
					}
				}
				else
				{
					result = 0L;
				}
				return result;
			}
			return 0L;
		}

		private bool ParseBoolValue(string text)
		{
			return StringUtil2.ParseBool(text, false);
		}

		/// <summary>
		/// Trims first, so surrounding spaces never reach the parser. Empty text gives 0 rather
		/// than null, while "NaN" gives null. "true" and "false" in any case give 1 and 0. The
		/// parsed value is then rounded or padded by ApplyScale.
		/// </summary>
		private decimal? ParseDecimalValue(string text, int scale)
		{
			if (text != null)
			{
				text = text.Trim();
			}
			if (text == null || text.Equals(""))
			{
				return new decimal?(new decimal(0));
			}
			if (StringHelper.SameText(text, "NaN"))
			{
				return null;
			}
			decimal value = new decimal(0);
			if (!decimal.TryParse(text, NumberStyles.Any, this.culture, out value))
			{
				if (StringUtil2.EqualsIgnoreCase(text, "true"))
				{
					value = new decimal(1);
				}
				else
				{
					if (!StringUtil2.EqualsIgnoreCase(text, "false"))
					{
						throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing decimal value [{0}].", new object[]
						{
							text
						});
					}
					value = new decimal(0);
				}
			}
			return new decimal?(this.ApplyScale(scale, ref value));
		}

		/// <summary>
		/// A scale of zero or below leaves the value unrounded. Digits are capped at 7 for floats;
		/// RoundDouble caps them at 15, the Math.Round limit. At scale 2, 1.23456 becomes 1.23.
		/// </summary>
		private static float RoundFloat(int scale, ref float value)
		{
			if (scale <= 0)
			{
				return value;
			}
			return (float)Math.Round((double)value, Math.Min(Math.Max(0, scale), 7));
		}

		private static double RoundDouble(int scale, ref double value)
		{
			if (scale <= 0)
			{
				return value;
			}
			return Math.Round(value, Math.Min(Math.Max(0, scale), 15));
		}

		/// <summary>
		/// Brings a decimal to the requested scale when the scale is between 0 and 28. Extra digits
		/// are rounded with decimalRounding: 1.225 at scale 2 gives 1.22 under HalfEven and 1.23
		/// under HalfUp. Missing digits are padded with trailing zeros unless truncateScale is set
		/// or appendZeroSuffix is off: 1.5 at scale 3 is multiplied by 1.00 and gives 1.500.
		/// Negative scales leave the value untouched, and so do scales above 28, after a warning
		/// when a sink is set.
		/// </summary>
		private decimal ApplyScale(int scale, ref decimal value)
		{
			if (scale <= 28 && scale > -1)
			{
				int currentScale = this.GetScale(value);
				if (currentScale > scale)
				{
					value = Math.Round(value, scale, this.ToMidpointRounding(this.decimalRounding));
				}
				else if (currentScale < scale && !this.truncateScale && this.appendZeroSuffix)
				{
					if (this.scaleFactors == null)
					{
						this.scaleFactors = this.CreateScaleFactors();
					}
					int difference = scale - currentScale;
					// Decimal multiplication adds the scales of its operands, so multiplying by
					// 1.00 raises the scale by two without changing the value.
					value *= this.scaleFactors[difference];
				}
			}
			else if (scale > 28 && this.warningSink != null)
			{
				this.warningSink.Log(2, LogCategory.CoreGeneral, StringUtil2.Format("Warning: Invalid scale {0}, the scale value should be less than or equal to 28.", scale.ToString()), new object[0]);
			}
			return value;
		}

		/// <summary>
		/// The fourth element of decimal.GetBits holds the scale in bits 16 to 23; for 1.50m this
		/// gives 2.
		/// </summary>
		private int GetScale(decimal value)
		{
			return decimal.GetBits(value)[3] >> 16 & 127;
		}

		/// <summary>
		/// Entry n is the value one written with n zeros after the point, so it has scale n. The
		/// entries cover scales 0 to 28, which covers every difference ApplyScale can ask for.
		/// </summary>
		private decimal[] CreateScaleFactors()
		{
			return new decimal[]
			{
				1m,
				1.0m,
				1.00m,
				1.000m,
				1.0000m,
				1.00000m,
				1.000000m,
				1.0000000m,
				1.00000000m,
				1.000000000m,
				1.0000000000m,
				1.00000000000m,
				1.000000000000m,
				1.0000000000000m,
				1.00000000000000m,
				1.000000000000000m,
				1.0000000000000000m,
				1.00000000000000000m,
				1.000000000000000000m,
				1.0000000000000000000m,
				1.00000000000000000000m,
				1.000000000000000000000m,
				1.0000000000000000000000m,
				1.00000000000000000000000m,
				1.000000000000000000000000m,
				1.0000000000000000000000000m,
				1.00000000000000000000000000m,
				1.000000000000000000000000000m,
				1.0000000000000000000000000000m
			};
		}

		/// <summary>
		/// Digit text is mapped to a Type through SizeLimits.TypeForCode. Any other non-empty text
		/// gives typeof(string), and null or empty text gives null. int.TryParse here uses the
		/// current culture.
		/// </summary>
		private static Type ParseType(string text)
		{
			if (text != null && !text.Equals(""))
			{
				int code;
				if (int.TryParse(text, out code))
				{
					return SizeLimits.TypeForCode(code);
				}
				return typeof(string);
			}
			return null;
		}

		/// <summary>
		/// A failed parse throws inside the try so that the catch handles it. There "true" and
		/// "false" give 1 and 0, and anything else ends as an error. Successful parses are rounded
		/// by RoundDouble, which leaves them as they are at scale 0 or below.
		/// </summary>
		private double ParseDoubleValue(string text, int scale)
		{
			if (text == null || text.Equals(""))
			{
				return 0.0;
			}
			double result;
			try
			{
				result = 0.0;
				if (!double.TryParse(text, NumberStyles.Any, this.culture, out result))
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing double value [{0}].", new object[]
					{
						text
					});
				}
				result = ValueConverter2.RoundDouble(scale, ref result);
			}
			catch (Exception ex)
			{
				if (StringUtil2.EqualsIgnoreCase(text, "true"))
				{
					result = 1.0;
				}
				else if (StringUtil2.EqualsIgnoreCase(text, "false"))
				{
					result = 0.0;
				}
				else
				{
					if (!(ex is FormatException))
					{
						throw;
					}
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing double value [{0}].", new object[]
					{
						text
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same flow as ParseDoubleValue, with float parsing and rounding capped at 7
		/// digits.
		/// </summary>
		private float ParseFloatValue(string text, int scale)
		{
			if (text == null || text.Equals(""))
			{
				return 0f;
			}
			float result;
			try
			{
				float value;
				if (!float.TryParse(text, NumberStyles.Any, this.culture, out value))
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing float value [{0}].", new object[]
					{
						text
					});
				}
				result = ValueConverter2.RoundFloat(scale, ref value);
			}
			catch (Exception ex)
			{
				if (StringUtil2.EqualsIgnoreCase(text, "true"))
				{
					result = 1f;
				}
				else if (StringUtil2.EqualsIgnoreCase(text, "false"))
				{
					result = 0f;
				}
				else
				{
					if (!(ex is FormatException))
					{
						throw;
					}
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing float value [{0}].", new object[]
					{
						text
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Tries short, then ushort, so values from 32768 to 65535 wrap ("65535" gives -1).
		/// ushort.Parse throws for anything else. The catch maps "true" and "false" to 1 and 0,
		/// rethrows overflows, and turns format errors into a "ParseException" from
		/// MessageFormatter2 that carries the text and the cause.
		/// </summary>
		private short ParseShortValue(string text, string message)
		{
			if (text == null || text.Equals(""))
			{
				return 0;
			}
			short result;
			try
			{
				short value;
				if (short.TryParse(text, NumberStyles.Integer, this.culture, out value))
				{
					result = value;
				}
				else
				{
					ushort unsignedValue = ushort.Parse(text, NumberStyles.Integer, this.culture);
					result = (short)unsignedValue;
				}
			}
			catch (Exception ex)
			{
				if (StringUtil2.EqualsIgnoreCase(text, "true"))
				{
					result = 1;
				}
				else if (StringUtil2.EqualsIgnoreCase(text, "false"))
				{
					result = 0;
				}
				else
				{
					if (!(ex is FormatException))
					{
						throw;
					}
					throw MessageFormatter2.CreateException("ParseException", message, new object[]
					{
						text,
						ex
					});
				}
			}
			return result;
		}

		/// <summary>
		/// Null or empty text gives null. When ParseDateCore throws for any reason,
		/// FallbackDateParser tries the text and its ticks are used; an error there propagates. The
		/// kind is then set to 1 for date-only parses and to 0 otherwise.
		/// </summary>
		private DateValue ParseDate(string text, bool asUtc, string[] formats, bool dateOnly)
		{
			if (text == null || text.Equals(""))
			{
				return null;
			}
			DateValue date;
			try
			{
				date = this.ParseDateCore(text.ToString(), asUtc, formats, dateOnly);
			}
			catch (Exception)
			{
				FallbackDateParser fallback = FallbackDateParser.Parse(text.ToString());
				date = new DateValue(fallback.GetTicks());
			}
			if (dateOnly)
			{
				date.SetKind(1);
			}
			else
			{
				date.SetKind(0);
			}
			// A timestampScale of 0, 1 or 2 drops the milliseconds below that precision. At scale
			// 1 the divisor is 100, so 456 ms loses its remainder of 56 and becomes 400 ms. A
			// scale of 3 or more, or a negative scale, keeps all the milliseconds.
			if (!dateOnly && this.timestampScale > -1 && this.timestampScale < 3)
			{
				int milliseconds = date.Millisecond();
				double factor = Math.Pow(10.0, (double)(3 - this.timestampScale));
				int divisor = (int)factor;
				int remainder = milliseconds % divisor;
				date.AddMilliseconds(-remainder);
			}
			return date;
		}

		/// <summary>
		/// Tries the parsers in turn, swallowing their exceptions, until one returns a value; if
		/// none does, one conversion error names the text. Without numericDateFormat the result is
		/// a DateValue of kind 2 placed on the empty-date base day. With numericDateFormat the
		/// result is a TimeOfDay, and only that branch tries the given formats, as the last step.
		/// </summary>
		private object ParseTime(string text, string[] formats)
		{
			if (text == null || text.Equals(""))
			{
				return null;
			}
			if (!this.numericDateFormat)
			{
				DateValue date = null;
				// Numeric parsing runs only when parseFormats contained a TIMETICKS or UNIXMILIS
				// marker.
				if (this.numericTimeMode != 0)
				{
					try
					{
						date = ValueConverter2.ParseNumericTime(text, this.GetTicksOrDefault(), this.numericTimeMode);
					}
					catch (Exception)
					{
					}
				}
				if (date == null)
				{
					try
					{
						// assumeLocalTime is passed as applyTimeZone, so am/pm suffixes and
						// offsets in the text count only when it is set.
						date = ValueConverter2.ParseDateText(text, this.GetTicksOrDefault(), this.assumeLocalTime);
					}
					catch (Exception)
					{
					}
				}
				if (date == null)
				{
					try
					{
						date = ValueConverter2.ParseDurationDate(text, this.GetTicksOrDefault());
					}
					catch (Exception)
					{
					}
				}
				if (date == null)
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing date value [{0}].", new object[]
					{
						text
					});
				}
				date.SetKind(2);
				return date;
			}
			else
			{
				TimeOfDay time = null;
				if (this.numericTimeMode != 0)
				{
					try
					{
						time = ValueConverter2.ParseNumericTimeOfDay(text, this.numericTimeMode);
					}
					catch (Exception)
					{
					}
				}
				if (time == null)
				{
					try
					{
						time = TimeOfDay.ParseWithSettings(text, this.parseOptions);
					}
					catch (Exception)
					{
					}
				}
				if (time == null)
				{
					try
					{
						time = ValueConverter2.ParseDurationTime(text);
					}
					catch (Exception)
					{
					}
				}
				if (time == null)
				{
					try
					{
						time = this.ParseTimeFormats(text.ToString(), formats);
					}
					catch (Exception)
					{
					}
				}
				if (time == null)
				{
					throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing date value [{0}].", new object[]
					{
						text
					});
				}
				return time;
			}
		}

		/// <summary>
		/// binaryEncoding decides the decoding and is compared without regard to case. BASE64
		/// decodes Base64, HEXTEXT decodes hex digits taken as ISO-8859-1 bytes, and any other
		/// setting returns the characters' ISO-8859-1 bytes as they are.
		/// </summary>
		private byte[] ParseBinary(string text)
		{
			if (text == null)
			{
				return null;
			}
			if (StringUtil2.EqualsIgnoreCase("BASE64", this.binaryEncoding))
			{
				return StringUtil2.DecodeBase64(text);
			}
			if (StringUtil2.EqualsIgnoreCase("HEXTEXT", this.binaryEncoding))
			{
				return StringUtil2.DecodeHex(StringUtil2.GetBytes(text, "ISO-8859-1"));
			}
			return StringUtil2.GetBytes(text, "ISO-8859-1");
		}

		/// <summary>
		/// Guid's string constructor throws for text it cannot read, and ConvertStringCore's catch
		/// turns that into null or a conversion error.
		/// </summary>
		public Guid ParseGuid(string text)
		{
			return new Guid(text);
		}

		/// <summary>
		/// Forces asUtc for a timestamp parse when strictParsing is set, the date mode is Standard
		/// or Default, and the text has at most 10 characters and no colon. If the format list
		/// throws, the text is retried with its zone stripped, and only a value that
		/// DateTime.TryParse reads as exactly the moment the condition lists, to the second, is
		/// accepted; any other failure is rethrown. A null result from the format list falls back
		/// to DateValue.Parse.
		/// </summary>
		private DateValue ParseDateCore(string text, bool asUtc, string[] formats, bool dateOnly)
		{
			DateValue result = null;
			if (!dateOnly && this.strictParsing && (this.dateMode == DateInterpretation.Standard || this.dateMode == DateInterpretation.Default) && !StringUtil2.IsNullOrEmpty(text) && text.Length <= 10 && text.IndexOf(':') == -1)
			{
				asUtc = true;
			}
			try
			{
				result = DateValue.ParseFormats(text, formats, asUtc, true, true, this.culture, dateOnly, this.allowPartialMatch);
			}
			catch (Exception)
			{
				DateTime dateTime;
				if (DateTime.TryParse(ValueConverter2.StripTimeZone(text), this.culture, DateTimeStyles.None, out dateTime) && dateTime.Year == 9999 && dateTime.Month == 12 && dateTime.Day == 31 && dateTime.Hour == 23 && dateTime.Minute == 59 && dateTime.Second == 59)
				{
					return asUtc ? new DateValue(dateTime.ToUniversalTime()) : new DateValue(dateTime);
				}
				throw;
			}
			if (result == null)
			{
				result = DateValue.Parse(text, asUtc, this.culture);
			}
			return result;
		}

		/// <summary>
		/// Exact formats are tried first, and a null result falls back to parsing with the
		/// converter's culture alone.
		/// </summary>
		private TimeOfDay ParseTimeFormats(string text, string[] formats)
		{
			TimeOfDay time = null;
			try
			{
				time = TimeOfDay.ParseExactFormats(text, formats, true, true, this.culture);
			}
			catch (Exception)
			{
				throw;
			}
			if (time == null)
			{
				time = TimeOfDay.ParseCulture(text, this.culture);
			}
			return time;
		}

		/// <summary>
		/// Resolves the -1 sentinel to TypeMapper.BaseTicks on first use and stores it, so later
		/// calls reuse it and clones made afterward copy it.
		/// </summary>
		public long GetTicksOrDefault()
		{
			if (this.emptyDateTicks < 0L)
			{
				this.emptyDateTicks = TypeMapper.BaseTicks;
			}
			return this.emptyDateTicks;
		}

		/// <summary>
		/// Returns -1 for empty text and for text that throws LogException while parsing; the
		/// sentinel later makes GetTicksOrDefault use its fallback.
		/// </summary>
		private static long ParseEmptyDateTicks(string text)
		{
			if (StringUtil2.IsNullOrEmpty(text))
			{
				return -1L;
			}
			long result;
			try
			{
				result = DateValue.ParseExact(text, "MMM/dd/yyyy").GetTicks();
			}
			catch (LogException)
			{
				result = -1L;
			}
			return result;
		}

		/// <summary>
		/// Reads time text shaped like [date T or date space][days.]H[:mm[:ss[.fff]]] [sign][zone]
		/// and adds the parts to baseTicks. Empty text returns the base itself, and text with no
		/// colon is an error. The method finds the separators first, then slices each field, then
		/// converts with int.Parse; a parse failure is rewrapped as a conversion error naming the
		/// text. For "10:20:30.5 +02:00" the fields are 10, 20, 30 and 500 ms, and the zone text is
		/// "02:00".
		/// </summary>
		public static DateValue ParseDateText(string text, long baseTicks, bool applyTimeZone)
		{
			if (StringUtil2.IsNullOrEmpty(text))
			{
				return new DateValue(baseTicks);
			}
			int length = text.Length;
			int position = 0;
			int hourEnd = text.IndexOf(':');
			if (hourEnd == -1)
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing date value [{0}].", new object[]
				{
					text
				});
			}
			position = hourEnd + 1;
			// A '.' before the first colon separates a day count: in "1.02:03" the days are 1.
			int dayEnd = text.IndexOf('.');
			if (dayEnd > hourEnd)
			{
				dayEnd = -1;
			}
			int minuteEnd = text.IndexOf(':', position);
			if (minuteEnd > -1)
			{
				position = minuteEnd + 1;
			}
			int secondEnd = -1;
			int fractionEnd = -1;
			// Walks the digits after the last colon found. A '.' marks the start of the fraction,
			// and a space or any other character ends the time. The end found becomes the end of
			// the seconds, or of the minutes when there was only one colon.
			while (position < length)
			{
				char c = text[position];
				if (c == '.')
				{
					secondEnd = position;
				}
				else if (c == ' ' || c < '0' || c > '9')
				{
					break;
				}
				position++;
			}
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
			// Skips spaces, takes an optional sign, and keeps the rest as the zone text; for
			// "10:20 pm" the zone text is "pm".
			while (position < length && text[position] == ' ')
			{
				position++;
			}
			char sign = '+';
			if (position < length)
			{
				if (text[position] == '-')
				{
					sign = '-';
					position++;
				}
				else if (text[position] == '+')
				{
					position++;
				}
			}
			string timeZone;
			if (position < length)
			{
				timeZone = StringHelper.Slice(text, position, length);
			}
			else
			{
				timeZone = null;
			}
			position = 0;
			// A 'T' counts as the date separator only when it sits after the start of the text and
			// before the first colon.
			int dateEnd = text.IndexOf('T');
			if (dateEnd > 0 && dateEnd < hourEnd)
			{
				position = dateEnd + 1;
			}
			string minutesText = null;
			string secondsText = null;
			string fractionText = null;
			string daysText = null;
			if (dayEnd > 0)
			{
				daysText = StringHelper.Slice(text, position, dayEnd);
				position = dayEnd + 1;
			}
			string hoursText = StringHelper.Slice(text, position, hourEnd);
			// Any date part before a space is dropped from the hour text, so "d 10:20" gives the
			// hours "10".
			int lastSpace = hoursText.LastIndexOf(" ");
			if (lastSpace > -1)
			{
				hoursText = StringHelper.SliceFrom(hoursText, lastSpace + 1);
			}
			position = hourEnd + 1;
			if (minuteEnd > 0)
			{
				minutesText = StringHelper.Slice(text, position, minuteEnd);
				position = minuteEnd + 1;
			}
			if (secondEnd > 0)
			{
				secondsText = StringHelper.Slice(text, position, secondEnd);
				position = secondEnd + 1;
			}
			if (fractionEnd > 0)
			{
				fractionText = StringHelper.Slice(text, position, fractionEnd);
				// The fraction is padded or cut to three digits so that it reads as milliseconds:
				// ".5" gives 500 and ".123456" gives 123.
				char[] digits = new char[3];
				for (int i = 0; i < 3; i++)
				{
					if (i < fractionText.Length)
					{
						digits[i] = fractionText[i];
					}
					else
					{
						digits[i] = '0';
					}
				}
				fractionText = new string(digits);
			}
			try
			{
				int days = (daysText == null) ? 0 : int.Parse(daysText);
				int totalHours = int.Parse(hoursText) + days * 24;
				int minutes = (minutesText == null) ? 0 : int.Parse(minutesText);
				int seconds = (secondsText == null) ? 0 : int.Parse(secondsText);
				int milliseconds = (fractionText == null) ? 0 : int.Parse(fractionText);
				int hours = totalHours % 24;
				// One second is 10,000,000 ticks and one millisecond is 10,000. Only the hours
				// modulo 24 go into the ticks, and the whole days in totalHours are added next. So
				// "1.02:03" and "26:03" both land at 02:03 one day after the base.
				long ticks = (long)hours * 10000000L * 3600L + (long)minutes * 10000000L * 60L + (long)seconds * 10000000L + (long)milliseconds * 10000L + baseTicks;
				DateValue date = new DateValue(ticks, false);
				date.AddDays(totalHours / 24);
				// Suffixes and offsets are applied only when applyTimeZone is set; otherwise they
				// are ignored.
				if (applyTimeZone && !StringUtil2.IsNullOrEmpty(timeZone))
				{
					// The "pm" suffix adds 12 hours except at hour 12, and "am" takes 12 hours off
					// hour 12 only.
					if (StringUtil2.EqualsIgnoreCase("pm", timeZone))
					{
						if (hours != 12)
						{
							date.AddHours(12);
						}
					}
					else if (StringUtil2.EqualsIgnoreCase("am", timeZone))
					{
						if (hours == 12)
						{
							date.AddHours(-12);
						}
					}
					else
					{
						// A "z" zone means a zero offset. After the colons are removed, the zone
						// is padded to four digits and split into hours and minutes. "+05:30"
						// shifts by 5 hours 30 minutes, and "-0130" by minus 1 hour and minus 30
						// minutes. A zone of more than four characters is an error.
						if (StringUtil2.EqualsIgnoreCase("z", timeZone))
						{
							timeZone = "0000";
						}
						timeZone = StringUtil2.ReplaceAll(timeZone, ":", "");
						if (timeZone.Length > 4)
						{
							throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing date value [{0}].", new object[]
							{
								text
							});
						}
						char[] zoneDigits = new char[4];
						for (int j = 0; j < 4; j++)
						{
							if (j < timeZone.Length)
							{
								zoneDigits[j] = timeZone[j];
							}
							else
							{
								zoneDigits[j] = '0';
							}
						}
						timeZone = new string(zoneDigits);
						int offsetHours = int.Parse(StringHelper.Slice(timeZone, 0, 2));
						int offsetMinutes = int.Parse(StringHelper.Slice(timeZone, 2, 4));
						if (sign == '-')
						{
							offsetHours = -offsetHours;
							offsetMinutes = -offsetMinutes;
						}
						date = date.Shift(offsetHours, offsetMinutes, 0);
					}
				}
				return date;
			}
			catch (Exception ex)
			{
				throw SqlExceptionFactory.WrapException(ErrorCode.ConversionError, ex, "Error parsing date value [{0}].", new object[]
				{
					text
				});
			}
		}

		/// <summary>
		/// NumberStyles.None accepts only digits, so signed or decorated text returns null and lets
		/// ParseTime try its next parser. Mode 1 adds the value as ticks to the base, and mode 2
		/// reads it as Unix epoch milliseconds.
		/// </summary>
		private static DateValue ParseNumericTime(string text, long baseTicks, int mode)
		{
			long value;
			if (!long.TryParse(text, NumberStyles.None, null, out value))
			{
				return null;
			}
			if (1 == mode)
			{
				value += baseTicks;
				return new DateValue(value, false);
			}
			if (2 == mode)
			{
				return DateValue.FromUnixMillis(value, true);
			}
			return null;
		}

		/// <summary>
		/// Mode 1 splits a tick count into hours, minutes, seconds and milliseconds without
		/// wrapping the hours at 24. For example, 452,960,000,000 ticks is 45,296,000 ms, which
		/// gives 12:34:56.000. Mode 2 reads the value as milliseconds through TimeSpan.
		/// </summary>
		private static TimeOfDay ParseNumericTimeOfDay(string text, int mode)
		{
			long value;
			if (!long.TryParse(text, NumberStyles.None, null, out value))
			{
				return null;
			}
			if (1 == mode)
			{
				long totalMilliseconds = value / 10000L;
				int hours = (int)(totalMilliseconds / 1000L / 3600L);
				int minutes = (int)(totalMilliseconds / 1000L % 3600L) / 60;
				int seconds = (int)(totalMilliseconds / 1000L % 3600L) % 60;
				int milliseconds = (int)(totalMilliseconds % 1000L);
				return TimeOfDay.FromHmsMilli(hours, minutes, seconds, milliseconds);
			}
			if (2 == mode)
			{
				return TimeOfDay.FromTimeSpan(TimeSpan.FromMilliseconds((double)value));
			}
			return null;
		}

		/// <summary>
		/// Uses only the hours, minutes, seconds and milliseconds of the parsed duration, placed on
		/// the base day with whole days carried over: "PT26H" gives 02:00 one day after the base.
		/// </summary>
		private static DateValue ParseDurationDate(string text, long baseTicks)
		{
			int[] parts = ValueConverter2.ParseDuration(text);
			int totalHours = parts[4];
			int minutes = parts[5];
			int seconds = parts[6];
			int milliseconds = parts[7];
			int hours = totalHours % 24;
			long ticks = (long)hours * 10000000L * 3600L + (long)minutes * 10000000L * 60L + (long)seconds * 10000000L + (long)milliseconds * 10000L + baseTicks;
			DateValue date = new DateValue(ticks, false);
			date.AddDays(totalHours / 24);
			return date;
		}

		/// <summary>
		/// Uses the same time fields as ParseDurationDate, but passes the hours to
		/// TimeOfDay.FromHmsMilli without wrapping them at 24.
		/// </summary>
		private static TimeOfDay ParseDurationTime(string text)
		{
			int[] parts = ValueConverter2.ParseDuration(text);
			int hours = parts[4];
			int minutes = parts[5];
			int seconds = parts[6];
			int milliseconds = parts[7];
			return TimeOfDay.FromHmsMilli(hours, minutes, seconds, milliseconds);
		}

		public static CultureInfo GetCurrentCulture(string name)
		{
			return ValueConverter2.ResolveCulture(name, CultureInfo.CurrentCulture);
		}

		public static CultureInfo GetInvariantCulture(string name)
		{
			return ValueConverter2.ResolveCulture(name, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// "Current", as matched by StringHelper.SameText, and "invariant" in any case select those
		/// cultures. Any other name goes to CultureInfo.GetCultureInfo, which throws
		/// CultureNotFoundException for unknown names. Null or empty text gives the fallback.
		/// </summary>
		private static CultureInfo ResolveCulture(string name, CultureInfo fallback)
		{
			if (!StringUtil2.IsNullOrEmpty(name))
			{
				if (StringHelper.SameText(name, "Current"))
				{
					return CultureInfo.CurrentCulture;
				}
				if (name.ToLowerInvariant().Equals("invariant"))
				{
					return CultureInfo.InvariantCulture;
				}
				return CultureInfo.GetCultureInfo(name);
			}
			return fallback;
		}

		/// <summary>
		/// Reads an ISO 8601 style duration that begins with "P" or "-P" into eight ints: a sign
		/// flag, years, months, days, hours, minutes, seconds and milliseconds. Characters collect
		/// in a buffer until a designator letter reads it, and 'M' means months before 'T' and
		/// minutes after it. "PT1H30M2.5S" gives hours 1, minutes 30, seconds 2 and 500 ms. An
		/// unknown letter stays in the buffer and makes the next designator's int.Parse throw.
		/// </summary>
		private static int[] ParseDuration(string text)
		{
			if (StringUtil2.IsNullOrEmpty(text))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing date value [{0}].", new object[]
				{
					""
				});
			}
			string upper = text.Trim().ToUpper();
			if (!upper.StartsWith("P") && !upper.StartsWith("-P"))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, "Error parsing date value [{0}].", new object[]
				{
					text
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
			TextBuilder buffer = new TextBuilder();
			char[] chars = upper.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				char c = chars[i];
				if (c == '-')
				{
					negative = 1;
				}
				else if (c != 'P')
				{
					if (c == 'Y')
					{
						years = int.Parse(buffer.ToString());
						buffer.Delete(0, buffer.Length());
					}
					else if (c == 'M' && !inTime)
					{
						months = int.Parse(buffer.ToString());
						buffer.Delete(0, buffer.Length());
					}
					else if (c == 'D')
					{
						days = int.Parse(buffer.ToString());
						buffer.Delete(0, buffer.Length());
					}
					else if (c == 'T')
					{
						inTime = true;
					}
					else if (c == 'H')
					{
						hours = int.Parse(buffer.ToString());
						buffer.Delete(0, buffer.Length());
					}
					else if (c == 'M' && inTime)
					{
						minutes = int.Parse(buffer.ToString());
						buffer.Delete(0, buffer.Length());
					}
					else if (c == 'S')
					{
						string secondsText = buffer.ToString();
						int dotIndex = secondsText.IndexOf(".");
						if (dotIndex > -1)
						{
							seconds = int.Parse(StringHelper.Slice(secondsText, 0, dotIndex));
							// "0" plus the text from the dot, such as ".5", gives "0.5", which is
							// read in the invariant culture and scaled to milliseconds.
							milliseconds = (int)(1000.0 * double.Parse("0" + StringHelper.Slice(secondsText, dotIndex, secondsText.Length),
								CultureInfo.InvariantCulture));
						}
						else
						{
							seconds = int.Parse(secondsText);
						}
						buffer.Delete(0, buffer.Length());
					}
					else
					{
						buffer.Append(c);
					}
				}
			}
			return new int[]
			{
				negative,
				years,
				months,
				days,
				hours,
				minutes,
				seconds,
				milliseconds
			};
		}

		/// <summary>
		/// Removes the text from the last "gmt", 'Z', '+' or '-' onward, scanning from the end. A
		/// '-' counts only after a colon, so the dashes of the date part are kept.
		/// </summary>
		private static string StripTimeZone(string text)
		{
			// For "10:20:30+02:00" the scan stops at '+' and returns "10:20:30".
			int cutIndex = -1;
			for (int i = text.Length - 1; i >= 0; i--)
			{
				char c = text[i];
				if (('t' == c || 'T' == c) && i >= 2 && StringUtil2.RegionMatches(text, i - 2, "gmt", 0, 3))
				{
					cutIndex = i - 2;
					break;
				}
				if ('Z' == c || 'z' == c || '+' == c || ('-' == c && text.LastIndexOf(':', i) > -1))
				{
					cutIndex = i;
					break;
				}
			}
			if (cutIndex > -1)
			{
				return StringHelper.Slice(text, 0, cutIndex);
			}
			return text;
		}

		/// <summary>
		/// Null gives the default, and other values go through ToDecimal. Strings parse under code
		/// 7, so they can come back as null for "NaN".
		/// </summary>
		public object ConvertDecimal(object value, decimal defaultValue, int scale)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 7, scale);
			}
			return this.ToDecimal(value, scale);
		}

		/// <summary>
		/// Date and time values become their tick counts, and short, int and long convert directly.
		/// Anything else goes through Convert.ToDecimal, which throws InvalidCastException for
		/// types that cannot convert. The result then passes through ApplyScale.
		/// </summary>
		public decimal ToDecimal(object value, int scale)
		{
			decimal result;
			if (value is decimal)
			{
				result = (decimal)value;
			}
			else if (value is DateValue)
			{
				result = Convert.ToDecimal(((DateValue)value).GetTicks());
			}
			else if (value is DateTime)
			{
				result = Convert.ToDecimal(((DateTime)value).Ticks);
			}
			else if (value is TimeSpan)
			{
				result = Convert.ToDecimal(((TimeSpan)value).Ticks);
			}
			else if (value is short)
			{
				result = (decimal)((short)value);
			}
			else if (value is int)
			{
				result = (decimal)((int)value);
			}
			else if (value is long)
			{
				result = (decimal)((long)value);
			}
			else
			{
				result = Convert.ToDecimal(value);
			}
			return this.ApplyScale(scale, ref result);
		}

		/// <summary>
		/// Scale 0 leaves the converted double unrounded.
		/// </summary>
		public object ConvertDouble(object value, double defaultValue)
		{
			return this.ConvertDoubleCore(value, defaultValue, 0);
		}

		public object ConvertDoubleCore(object value, double defaultValue, int scale)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 8, scale);
			}
			return this.ToDouble(value, scale);
		}

		public double ToDouble(object value, int scale)
		{
			double result;
			if (value is double)
			{
				result = (double)value;
			}
			else if (value is DateValue)
			{
				result = ((DateValue)value).GetTicks();
			}
			else if (value is DateTime)
			{
				result = Convert.ToDouble(((DateTime)value).Ticks);
			}
			else if (value is TimeSpan)
			{
				result = Convert.ToDouble(((TimeSpan)value).Ticks);
			}
			else
			{
				result = Convert.ToDouble(value);
			}
			return ValueConverter2.RoundDouble(scale, ref result);
		}

		public object ConvertFloat(object value, float defaultValue)
		{
			return this.ConvertFloatCore(value, defaultValue, 0);
		}

		public object ConvertFloatCore(object value, float defaultValue, int scale)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 15, scale);
			}
			return this.ToFloat(value, scale);
		}

		public float ToFloat(object value, int scale)
		{
			float result;
			if (value is float)
			{
				result = (float)value;
			}
			else if (value is DateValue)
			{
				result = ((DateValue)value).GetTicks();
			}
			else if (value is DateTime)
			{
				result = Convert.ToSingle(((DateTime)value).Ticks);
			}
			else if (value is TimeSpan)
			{
				result = Convert.ToSingle(((TimeSpan)value).Ticks);
			}
			else if (value is double)
			{
				result = (float)((double)value);
			}
			else
			{
				result = Convert.ToSingle(value);
			}
			return ValueConverter2.RoundFloat(scale, ref result);
		}

		/// <summary>
		/// Int values pass through unchanged, and strings parse under code 11.
		/// </summary>
		public object ConvertInt(object value, int defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 11, 0);
			}
			if (value is int)
			{
				return value;
			}
			return this.ToInt(value);
		}

		/// <summary>
		/// Under C#'s default unchecked context, the cast of DateValue ticks keeps only the low 32
		/// bits. Convert.ToInt32 throws OverflowException for DateTime or TimeSpan ticks beyond the
		/// int range. ToShort and ToByte split their cases the same way.
		/// </summary>
		public int ToInt(object value)
		{
			int result;
			if (value is DateValue)
			{
				result = (int)((DateValue)value).GetTicks();
			}
			else if (value is DateTime)
			{
				result = Convert.ToInt32(((DateTime)value).Ticks);
			}
			else if (value is TimeSpan)
			{
				result = Convert.ToInt32(((TimeSpan)value).Ticks);
			}
			else
			{
				result = Convert.ToInt32(value);
			}
			return result;
		}

		/// <summary>
		/// Long values pass through. Float and double values reach Convert.ToInt64, which rounds to
		/// the nearest whole number, halves to even.
		/// </summary>
		public object ConvertLong(object value, long defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 12, 0);
			}
			if (value is long)
			{
				return value;
			}
			return this.ToLong(value);
		}

		public long ToLong(object value)
		{
			long result;
			if (value is DateValue)
			{
				result = ((DateValue)value).GetTicks();
			}
			else if (value is DateTime)
			{
				result = Convert.ToInt64(((DateTime)value).Ticks);
			}
			else if (value is TimeSpan)
			{
				result = Convert.ToInt64(((TimeSpan)value).Ticks);
			}
			else
			{
				result = Convert.ToInt64(value);
			}
			return result;
		}

		public object ConvertShort(object value, short defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString((string)value, 10, 0);
			}
			if (value is short)
			{
				return value;
			}
			return this.ToShort(value);
		}

		public short ToShort(object value)
		{
			short result;
			if (value is DateValue)
			{
				result = (short)((DateValue)value).GetTicks();
			}
			else if (value is DateTime)
			{
				result = Convert.ToInt16(((DateTime)value).Ticks);
			}
			else if (value is TimeSpan)
			{
				result = Convert.ToInt16(((TimeSpan)value).Ticks);
			}
			else
			{
				result = Convert.ToInt16(value);
			}
			return result;
		}

		public object ConvertByte(object value, byte defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 14, 0);
			}
			if (value is byte)
			{
				return value;
			}
			return this.ToByte(value);
		}

		public byte ToByte(object value)
		{
			byte result;
			if (value is DateValue)
			{
				result = (byte)((DateValue)value).GetTicks();
			}
			else if (value is DateTime)
			{
				result = Convert.ToByte(((DateTime)value).Ticks);
			}
			else if (value is TimeSpan)
			{
				result = Convert.ToByte(((TimeSpan)value).Ticks);
			}
			else
			{
				result = Convert.ToByte(value);
			}
			return result;
		}

		/// <summary>
		/// A single byte becomes a one-element array. Types other than string, byte array and byte
		/// are refused with a conversion error.
		/// </summary>
		public object ConvertBinary(object value, byte[] defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 1, 0);
			}
			if (value is byte[])
			{
				return value;
			}
			if (!(value is byte))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, MessageFormatter2.Format("It doesn't support to convert the '{0}' to '{1}'.", new object[]
				{
					value.GetType().ToString(),
					"BINARY"
				}), new object[0]);
			}
			return new byte[]
			{
				(byte)value
			};
		}

		/// <summary>
		/// A null encoding falls back to Encoding.Default. Values other than strings and byte
		/// arrays are refused.
		/// </summary>
		public byte[] ConvertBytes(object value, Encoding encoding, byte[] defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is byte[])
			{
				return (byte[])value;
			}
			if (value is string)
			{
				if (encoding == null)
				{
					encoding = Encoding.Default;
				}
				return StringUtil2.EncodeString((string)value, encoding);
			}
			throw MessageFormatter2.CreateException("sql:function", "Unable to cast [{0}] to a binary.", new object[]
			{
				value.ToString()
			});
		}

		public object ConvertBool(object value, bool defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 3, 0);
			}
			if (value is bool)
			{
				return value;
			}
			return this.ToBool(value);
		}

		/// <summary>
		/// A DateValue is true when its ticks are nonzero, and Convert.ToBoolean maps DateTime and
		/// TimeSpan ticks the same way, nonzero to true.
		/// </summary>
		public bool ToBool(object value)
		{
			bool result;
			if (value is DateValue)
			{
				long ticks = ((DateValue)value).GetTicks();
				result = (ticks != 0L);
			}
			else if (value is DateTime)
			{
				result = Convert.ToBoolean(((DateTime)value).Ticks);
			}
			else if (value is TimeSpan)
			{
				result = Convert.ToBoolean(((TimeSpan)value).Ticks);
			}
			else
			{
				result = Convert.ToBoolean(value);
			}
			return result;
		}

		public object ConvertDate(object value, DateValue defaultValue)
		{
			return this.ConvertDateCore(value, defaultValue, false);
		}

		/// <summary>
		/// Strings parse under code 6 with the caller's GMT flag. A TimeOfDay is placed on the same
		/// base day CreateFromTime uses, as a kind 0 value. Numbers are read as ticks through
		/// ConvertLong, which rounds floating values, and TimeSpans supply their ticks;
		/// DateValue.FromTicks receives the inverse of convertToGmt in both cases. DateTime values
		/// are wrapped, and other types are refused.
		/// </summary>
		public object ConvertDateCore(object value, DateValue defaultValue, bool convertToGmt)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertStringCore((string)value, 6, 0, convertToGmt);
			}
			if (value is DateValue)
			{
				return value;
			}
			if (value is TimeOfDay)
			{
				TimeOfDay time = (TimeOfDay)value;
				DateValue result = new DateValue(1970, 1, 1, time.Hours(), time.Minutes(), time.Seconds(), time.Milliseconds());
				result.SetKind(0);
				return result;
			}
			if (value is float || value is double || value is int || value is short || value is byte || value is long)
			{
				long ticks = (long)this.ConvertLong(value, 0L);
				return DateValue.FromTicks(ticks, !convertToGmt);
			}
			if (value is TimeSpan)
			{
				long spanTicks = ((TimeSpan)value).Ticks;
				return DateValue.FromTicks(spanTicks, !convertToGmt);
			}
			if (!(value is DateTime))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, MessageFormatter2.Format("It doesn't support to convert the '{0}' to '{1}'.", new object[]
				{
					value.GetType().ToString(),
					"Date"
				}), new object[0]);
			}
			return new DateValue((DateTime)value);
		}

		/// <summary>
		/// A kind 1 DateValue is returned as it is, and other DateValues are cut to year, month and
		/// day. Types other than strings and DateValues are refused.
		/// </summary>
		public object ConvertToDate(object value, DateValue defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString((string)value, 5, 0);
			}
			if (!(value is DateValue))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, MessageFormatter2.Format("It doesn't support to convert the '{0}' to '{1}'.", new object[]
				{
					value.GetType().ToString(),
					"Date"
				}), new object[0]);
			}
			DateValue date = (DateValue)value;
			if (date.GetKind() == 1)
			{
				return date;
			}
			return new DateValue(date.Year(), date.Month(), date.Day());
		}

		/// <summary>
		/// Strings parse as times under code 17, and DateValue and TimeOfDay values pass through.
		/// Numbers and TimeSpans are read as ticks.
		/// </summary>
		public object ConvertToDateValue(object value, DateValue defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString((string)value, 17, 0);
			}
			if (value is DateValue || value is TimeOfDay)
			{
				return value;
			}
			if (value is float || value is double || value is int || value is short || value is byte || value is long)
			{
				long ticks = (long)this.ConvertLong(value, 0L);
				return new DateValue(ticks);
			}
			if (value is TimeSpan)
			{
				return new DateValue(((TimeSpan)value).Ticks);
			}
			if (!(value is DateTime))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, MessageFormatter2.Format("It doesn't support to convert the '{0}' to '{1}'.", new object[]
				{
					value.GetType().ToString(),
					"Date"
				}), new object[0]);
			}
			return new DateValue((DateTime)value);
		}

		/// <summary>
		/// Reads a 16-byte array with its first four bytes as a big-endian int and the next two
		/// pairs as big-endian shorts, and copies the last eight bytes as they are. So the bytes 00
		/// 11 22 33 44 55 66 77 and onward give a Guid whose text starts "00112233-4455-6677".
		/// Other arrays and types are refused.
		/// </summary>
		public object ConvertToGuid(object value)
		{
			if (value is string)
			{
				return this.ParseGuid((string)value);
			}
			if (value is Guid)
			{
				return value;
			}
			if (value is byte[] && ((byte[])value).Length == 16)
			{
				byte[] bytes = (byte[])value;
				int high = (int)((4278190080u & (uint)((uint)bytes[0] << 24)) | (uint)(16711680 & (int)bytes[1] << 16) | (uint)(65280 & (int)bytes[2] << 8) | (uint)(255 & (int)bytes[3]));
				int middle = 65280 & (int)bytes[4] << 8 | 255 & (int)bytes[5];
				int low = 65280 & (int)bytes[6] << 8 | 255 & (int)bytes[7];
				byte[] tail = new byte[8];
				Array.Copy(bytes, 8, tail, 0, 8);
				return new Guid(high, (short)middle, (short)low, tail);
			}
			throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, MessageFormatter2.Format("It doesn't support to convert the '{0}' to '{1}'.", new object[]
			{
				value.GetType().ToString(),
				"UUID"
			}), new object[0]);
		}

		/// <summary>
		/// Strings come back unchanged through code 16, and other values are printed with ToText.
		/// </summary>
		public string ConvertToString(object value, string defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return (string)this.ConvertString((string)value, 16, 0);
			}
			return this.ToText(value);
		}

		private object ConvertSByte(object value, sbyte defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString(value.ToString(), 14, 0);
			}
			if (value is sbyte)
			{
				return value;
			}
			if (value is DateValue)
			{
				return (sbyte)((DateValue)value).GetTicks();
			}
			if (value is DateTime)
			{
				return Convert.ToSByte(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToSByte(((TimeSpan)value).Ticks);
			}
			return Convert.ToSByte(value);
		}

		/// <summary>
		/// defaultValue is unboxed to byte, so it must hold a boxed byte; a boxed int would throw
		/// InvalidCastException. FormatWithOptions passes (byte)0. ConvertUShort, ConvertUInt and
		/// ConvertULong follow the same rule for their own types.
		/// </summary>
		private object ConvertUByte(object value, object defaultValue)
		{
			if (value == null)
			{
				return (byte)defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString((string)value, 2, 0);
			}
			if (value is byte)
			{
				return value;
			}
			if (value is DateValue)
			{
				return (byte)((DateValue)value).GetTicks();
			}
			if (value is DateTime)
			{
				return Convert.ToByte(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToByte(((TimeSpan)value).Ticks);
			}
			return Convert.ToByte(value);
		}

		private object ConvertUShort(object value, object defaultValue)
		{
			if (value == null)
			{
				return (ushort)defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString((string)value, 18, 0);
			}
			if (value is ushort)
			{
				return value;
			}
			if (value is DateValue)
			{
				return (ushort)((DateValue)value).GetTicks();
			}
			if (value is DateTime)
			{
				return Convert.ToUInt16(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToUInt16(((TimeSpan)value).Ticks);
			}
			return Convert.ToUInt16(value);
		}

		private object ConvertUInt(object value, object defaultValue)
		{
			if (value == null)
			{
				return (uint)defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString((string)value, 19, 0);
			}
			if (value is uint)
			{
				return value;
			}
			if (value is DateValue)
			{
				return (uint)((DateValue)value).GetTicks();
			}
			if (value is DateTime)
			{
				return Convert.ToUInt32(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToUInt32(((TimeSpan)value).Ticks);
			}
			return Convert.ToUInt32(value);
		}

		private object ConvertULong(object value, object defaultValue)
		{
			if (value == null)
			{
				return (ulong)defaultValue;
			}
			if (value is string)
			{
				return this.ConvertString((string)value, 20, 0);
			}
			if (value is ulong)
			{
				return value;
			}
			if (value is DateValue)
			{
				return (ulong)((DateValue)value).GetTicks();
			}
			if (value is DateTime)
			{
				return Convert.ToUInt64(((DateTime)value).Ticks);
			}
			if (value is TimeSpan)
			{
				return Convert.ToUInt64(((TimeSpan)value).Ticks);
			}
			return Convert.ToUInt64(value);
		}

		private object ConvertType(object value)
		{
			if (value == null)
			{
				return null;
			}
			if (value is string)
			{
				return this.ConvertString((string)value, 1001, 0);
			}
			if (!(value is Type))
			{
				throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.ConversionError, MessageFormatter2.Format("It doesn't support to convert the '{0}' to '{1}'.", new object[]
				{
					value.GetType().ToString(),
					"Type"
				}), new object[0]);
			}
			return value;
		}

		/// <summary>
		/// The template that both factories clone; changes to it reach only converters cloned
		/// afterward.
		/// </summary>
		public static ValueConverter2 Default;

		/// <summary>
		/// -1 means no empty-date base is set, and GetTicksOrDefault replaces it.
		/// </summary>
		private long emptyDateTicks = -1L;

		/// <summary>
		/// When true, ApplyScale never pads decimals with trailing zeros.
		/// </summary>
		private bool truncateScale = false;

		private bool appendZeroSuffix = true;

		/// <summary>
		/// The GMT flag that Format and ConvertString pass on for code 6.
		/// </summary>
		private bool convertDateTimeToGmt;

		private RoundingKind decimalRounding = RoundingKind.HalfEven;

		/// <summary>
		/// When set, parsed timestamps move to UTC, and FormatAs prints kind 0 timestamps in UTC
		/// with a "+00:00" suffix.
		/// </summary>
		private bool useGmtOffset;

		/// <summary>
		/// Date formats for codes 5 and 6, and the source from which numericTimeMode is derived.
		/// </summary>
		private string[] parseFormats;

		/// <summary>
		/// Time formats; ParseTime uses them only in its TimeOfDay branch.
		/// </summary>
		private string[] extraFormats;

		private bool trimStrings;

		private bool emptyAsNull;

		private string dateTimeFormat;

		private string dateFormat;

		private string timeFormat;

		/// <summary>
		/// The culture used to parse and print numbers and dates; Default's culture is the
		/// invariant one.
		/// </summary>
		private CultureInfo culture;

		private bool replaceInvalidValues;

		private bool replaceInvalidDates;

		private bool strictParsing;

		/// <summary>
		/// Passed to ParseDateText as applyTimeZone, and negated to set the offset override in the
		/// parse settings.
		/// </summary>
		private bool assumeLocalTime;

		private bool allowPartialMatch;

		private string binaryEncoding;

		private static CultureInfo invariantCulture;

		private DateInterpretation dateMode;

		private bool booleanAsBit;

		private bool invariantDecimalString;

		/// <summary>
		/// The number of millisecond digits kept for timestamps: values 0 to 2 truncate, and other
		/// values keep all three.
		/// </summary>
		private int timestampScale;

		/// <summary>
		/// Built the first time ApplyScale needs padding, then reused.
		/// </summary>
		private decimal[] scaleFactors = null;

		/// <summary>
		/// 0 for none, 1 for TIMETICKS and 2 for UNIXMILIS; SetParseFormats sets it.
		/// </summary>
		private int numericTimeMode;

		/// <summary>
		/// Makes ParseTime return TimeOfDay results instead of DateValue results.
		/// </summary>
		private bool numericDateFormat;

		private TimeOfDay.ParseSettings parseOptions;

		private IOutputSink warningSink;
	}
}
