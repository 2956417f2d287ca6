/*
 * Converts values and strings into typed results chosen by an integer type code, and formats
 * values back to text, with behaviour driven by connection flags and string settings read from a
 * ConfigSource. The static Default instance is cloned by CreateFromConfig or CreateWithFormats,
 * and setters then copy settings onto the clone. ParseValue and ParseValueWithUtc send non-string
 * input to a ConvertX method and strings to ParseString, which calls a typed ParseX routine; the
 * date and time paths try several parsers in turn. Failures become coded parse errors unless
 * replaceInvalidValues or replaceInvalidDates turn them into null. FormatDateValue and FormatValue
 * pick a pattern and culture for output.
 */
using System;

namespace QueryRewriting
{
	partial class ValueParser2 : IDataConverter
	{

		#region static constructor
		/// <summary>
		/// Shared template instance that both factories clone instead of changing it, so any
		/// setting changed on Default itself carries into every later clone for the fields that
		/// Clone copies.
		/// </summary>
		public static ValueParser2 Default;
		/// <summary>
		/// Cached invariant culture; FormatValue uses its number format for decimals when
		/// invariantDecimalString is set.
		/// </summary>
		private static System.Globalization.CultureInfo invariantCulture;
		/// <summary>
		/// Default gets the invariant culture here because the private constructor leaves culture
		/// unset; clones inherit it through Clone.
		/// </summary>
		static ValueParser2() {
			invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
			Default = new ValueParser2();
			Default.culture = invariantCulture;
		}

		/// <summary>
		/// Builds a parser for the plain-format setup: fixed output patterns for date-time, date
		/// and time, empty preferred format lists, DateHandlingMode.NoDefault and a timestamp scale
		/// of 3. Boolean string settings go through GetBooleanSetting, so a value that cannot be
		/// read falls back to the given default instead of throwing.
		/// </summary>
		public static ValueParser2 CreateFromConfig(ConfigSource a)
		{
			ValueParser2 b = Default.Clone();
			b.SetAllowLooseDates(a.dy(ConnectionFlag.AllowLooseDates, false));
			b.SetUseUtc(a.dy(ConnectionFlag.UseUtc, false));
			b.SetConvertToGmt(GetBooleanSetting((ConfigReader)a, "convertdatetimetogmt", false));
			// For each of the three patterns, the configured string is used unless StringUtil.uu
			// returns true for it, in which case the fixed pattern on the next line takes its
			// place.
			string k = a.ym("DateTimeStringFormat");
			if (System.Convert.ToBoolean(StringUtil.uu(k)!=false))
				k = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			b.SetDateTimeFormat(k);
			k = a.ym("DateStringFormat");
			if (System.Convert.ToBoolean(StringUtil.uu(k)!=false))
				k = "yyyy-MM-dd";
			b.SetDateFormat(k);
			k = a.ym("TimeStringFormat");
			if (System.Convert.ToBoolean(StringUtil.uu(k)!=false))
				k = "HH:mm:ss.fff";
			b.SetTimeFormat(k);
			// An empty array leaves epochMode at 0, so ParseTime skips the epoch parsers for
			// parsers built here.
			b.SetEpochFormats(new string[0]);
			b.SetEnableDateFormats(a.dy(ConnectionFlag.EnableDateFormats, true));
			b.SetTimeFormats(new string[0]);
			b.SetEnableTimeFormats(a.dy(ConnectionFlag.EnableTimeFormats, true));
			// NoDefault is one of the two modes under which ParseDateCore may force its kind flag
			// on for short date-only text; see the condition there.
			b.SetDateHandling(DateHandlingMode.NoDefault);
			b.SetBooleanAsBit(GetBooleanSetting((ConfigReader)a, "BooleanAsBit", false));
			b.SetDefaultTimestampScale(3);
			b.SetUseNumericDates(a.dy(ConnectionFlag.UseNumericDates, false));
			b.SetInvariantDecimalString(GetBooleanSetting((ConfigReader)a, "invariantdecimalstring", false));
			b.SetAppendZeroSuffixToDecimal(GetBooleanSetting((ConfigReader)a, "AppendZeroSuffixToDecimal", true));
			// ParseRoundingMode yields Y only for "HalfUp" and J for anything else; ApplyScale
			// later maps the policy to a MidpointRounding.
			b.SetDecimalRoundingMode(ParseRoundingMode(a.ym("DecimalRoundingMode")));
			ValueParser2 l = b;
			return l;
		}


		/// <summary>
		/// Builds a parser for the format-list setup: preferred date and time formats merged from
		/// flags and string settings, DateHandlingMode.ToDateTime, a configurable timestamp scale,
		/// and optional null replacement for invalid values and dates. Unlike CreateFromConfig,
		/// UseUtc and UseLocalDates default to true here.
		/// </summary>
		public static ValueParser2 CreateWithFormats(ConfigSource a)
		{
			ValueParser2 b = Default.Clone();
			b.SetAllowLooseDates(a.dy(ConnectionFlag.AllowLooseDates, false));
			b.SetUseLocalDates(a.dy(ConnectionFlag.UseLocalDates, true));
			b.SetConvertToGmt(GetBooleanSetting((ConfigReader)a, "convertdatetimetogmt", false));
			b.SetUseUtc(a.dy(ConnectionFlag.UseUtc, true));
			// GetPreferredDateFormats returns null when nothing is configured; SetEpochFormats
			// accepts null and keeps epochMode at 0.
			b.SetEpochFormats(GetPreferredDateFormats(a));
			b.SetTimeFormats(GetPreferredTimeFormats(a));
			b.SetEnableDateFormats(a.dy(ConnectionFlag.EnableDateFormats, true));
			b.SetEnableTimeFormats(a.dy(ConnectionFlag.EnableTimeFormats, true));
			b.SetDateFormat("yyyy-MM-dd");
			b.SetReplaceInvalidDates(GetBooleanSetting((ConfigReader)a, "replaceinvaliddateswithnull", false));
			b.SetReplaceInvalidValues(GetBooleanSetting((ConfigReader)a, "ReplaceInvalidValuesWithNull", false));
			b.SetDateHandling(DateHandlingMode.ToDateTime);
			// GetIntSetting falls back to 3 when the setting cannot be read; values 0 to 2 make
			// ParseDate drop fractional digits from date-time results.
			b.SetDefaultTimestampScale(GetIntSetting((ConfigReader)a, "defaulttimestampscale", 3));
			// SetEmptyDateValue stores -1 when the text is absent or does not parse, and
			// GetEmptyDateTicks later replaces -1 with DefaultValues2.n.
			b.SetEmptyDateValue(StringUtil.na(a.ym("EmptyDateValue"), null));
			b.SetUseNumericDates(a.dy(ConnectionFlag.UseNumericDates, false));
			b.SetAllowPartialDates(a.dy(ConnectionFlag.AllowPartialDates, true));
			b.SetAppendZeroSuffixToDecimal(GetBooleanSetting((ConfigReader)a, "AppendZeroSuffixToDecimal", true));
			b.SetDecimalRoundingMode(ParseRoundingMode(a.ym("DecimalRoundingMode")));
			// When the flag is absent, dn's fallback is the same pattern the private constructor
			// already assigned.
			b.SetDateTimeFormat(a.dn(ConnectionFlag.DateTimeFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
			// The time options start from TimeValue.v() and get E set to the inverse of
			// useLocalDates, so SetUseLocalDates above must run before this line.
			TimeValue.TimeFormatOptions l = TimeValue.v();
			l.E = !b.useLocalDates;
			b.SetTimeOptions(l);
			ValueParser2 m = b;
			return m;
		}
		/// <summary>
		/// Returns RoundingPolicy.Y when StringUtil.ni(a, "HalfUp") is true and J otherwise, so a
		/// missing or unknown setting yields J, the same value the roundingMode field starts with.
		/// </summary>
		public static RoundingPolicy ParseRoundingMode(string a)
		{
			RoundingPolicy b;
			if (System.Convert.ToBoolean(StringUtil.ni(a, "HalfUp")))
			{
				b = RoundingPolicy.Y;
			}
			else
			{
				b = RoundingPolicy.J;
			}
			return b;
		}
		/// <summary>
		/// Only a policy whose N() equals RoundingPolicy.h maps to AwayFromZero; every other policy
		/// rounds halves to even. For 2.345 rounded to 2 places, AwayFromZero gives 2.35 and ToEven
		/// gives 2.34.
		/// </summary>
		private System.MidpointRounding ToMidpointRounding(RoundingPolicy a)
		{
			System.MidpointRounding b;
			if (System.Convert.ToBoolean(a.N() == RoundingPolicy.h))
			{
				b = System.MidpointRounding.AwayFromZero;
			}
			else
			{
				b = System.MidpointRounding.ToEven;
			}
			return b;
		}

		/// <summary>
		/// Wraps year, month and day parts and calls Nc(1); 1 is also the sE() value for which
		/// FormatDateValue picks dateFormat.
		/// </summary>
		public static DateTimeParameterValue CreateDate(int a, int b, int k)
		{
			DateTimeParameterValue l = new DateTimeParameterValue(a, b, k);
			l.Nc(1);
			DateTimeParameterValue m = l;
			return m;
		}

		/// <summary>
		/// Builds a time value on a fixed base day. Hours above 23 are split: the time part gets a
		/// % 24 and L receives the whole days, so a = 27 gives hour 3 and L(1). Nc(2) matches the
		/// sE() value FormatDateValue maps to timeFormat.
		/// </summary>
		public static DateTimeParameterValue CreateFromHours(int a, int b, int k, int l)
		{
			DateTimeParameterValue m = new DateTimeParameterValue(1970, 1, 1, a % 24, b, k, l);
			m.L(a / 24);
			m.Nc(2);
			DateTimeParameterValue y = m;
			return y;
		}

		#endregion
		/// <summary>
		/// Default kind flag that ParseValue and the public ParseString pass down; ParseDateCore
		/// hands it to DateTimeParameterValue.H.
		/// </summary>
		private bool useUtc;
		/// <summary>
		/// When set, date-time results pass through VS() after parsing, and FormatValue prints
		/// kind-0 values with a "+00:00" suffix in place of trailing z or Z pattern letters.
		/// </summary>
		private bool convertToGmt;
		/// <summary>
		/// Preferred date formats for ParseDate; SetEpochFormats also scans this list for the epoch
		/// markers.
		/// </summary>
		private string[] dateFormats;
		private string[] timeFormats;
		private bool enableDateFormats;
		private bool enableTimeFormats;
		private string dateTimeFormat;
		private string dateFormat;
		private string timeFormat;
		/// <summary>
		/// Culture for number and date parsing and formatting; the private constructor leaves it
		/// null, so instances get it from Default through Clone or from SetCulture.
		/// </summary>
		private System.Globalization.CultureInfo culture;
		/// <summary>
		/// When set, any parse failure in ParseValueWithUtc or ParseString yields null instead of
		/// an error, and ParseString also returns null for an empty string.
		/// </summary>
		private bool replaceInvalidValues;
		/// <summary>
		/// When set, failures on the date (5) and date-time (6) paths yield null before
		/// replaceInvalidValues is consulted.
		/// </summary>
		private bool replaceInvalidDates;
		/// <summary>
		/// Lets ParseDateCore force its kind flag on for short date-only text; not copied by Clone,
		/// so both factories set it explicitly.
		/// </summary>
		private bool allowLooseDates;
		/// <summary>
		/// Passed to ParseDateTimeWithOffset by ParseTime, where it decides whether a trailing
		/// am/pm or offset suffix is applied.
		/// </summary>
		private bool useLocalDates;
		private bool allowPartialDates;
		/// <summary>
		/// Format name that ParseBinary checks; any name other than the four it handles falls
		/// through to StringUtil.EO with "ISO-8859-1".
		/// </summary>
		private string binaryFormat;
		private DateHandlingMode dateHandling;
		private bool booleanAsBit;
		private bool invariantDecimalString;
		/// <summary>
		/// Fractional digits kept on parsed date-times; only 0, 1 and 2 cause truncation in
		/// ParseDate, while 3 and above keep values as parsed.
		/// </summary>
		private int defaultTimestampScale;
		/// <summary>
		/// 0 means no epoch parsing, 1 is set for "TIMETICKS" and 2 for "UNIXMILIS", by
		/// SetEpochFormats from the first marker found in the date format list.
		/// </summary>
		private int epochMode;
		/// <summary>
		/// Chooses ParseTime's branch: TimeValue results when set, DateTimeParameterValue results
		/// otherwise.
		/// </summary>
		private bool useNumericDates;
		private TimeValue.TimeFormatOptions timeOptions;
		/// <summary>
		/// Optional; ApplyScale writes its oversized-scale warning only when this is set.
		/// </summary>
		private CommandContext logger;
		/// <summary>
		/// -1 means unset; GetEmptyDateTicks substitutes DefaultValues2.n on first use and stores
		/// it.
		/// </summary>
		long emptyDateTicks = -1;
		/// <summary>
		/// ApplyScale widens a decimal's scale only when this is false and
		/// appendZeroSuffixToDecimal is true; either one blocking leaves the value as parsed.
		/// </summary>
		bool preserveScale = false;
		bool appendZeroSuffixToDecimal = true;
		/// <summary>
		/// Starts as J, the same value ParseRoundingMode returns for unrecognised text.
		/// </summary>
		RoundingPolicy roundingMode = RoundingPolicy.J;
		/// <summary>
		/// Built on first need by CreatePowersOfTen and reused by later ApplyScale calls on the
		/// same instance.
		/// </summary>
		decimal[] powersOfTen = null;


		#region constructors
		/// <summary>
		/// Sets per-instance defaults; allowLooseDates and binaryFormat are read from
		/// LdapConnectionFactory.Options each time an instance is built, including inside Clone,
		/// which then overwrites binaryFormat but not allowLooseDates. Culture, dateFormat and
		/// timeFormat are left unset here.
		/// </summary>
		private ValueParser2() {
			this.useUtc = false;
			this.convertToGmt = false;
			this.dateFormats = new string[0];
			this.timeFormats = new string[0];
			this.allowLooseDates = LdapConnectionFactory.Options.N(ConnectionFlag.AllowLooseDates, false);
			this.useLocalDates = true;
			this.timeOptions = TimeValue.v();
			this.replaceInvalidValues = false;
			this.dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
			this.binaryFormat = LdapConnectionFactory.Options.x(ConnectionFlag.BinaryFormat, "BASE64");
			this.defaultTimestampScale = 3;
			this.dateHandling = DateHandlingMode.ToSqlType;
			this.booleanAsBit = false;
			this.epochMode = 0;
		}
		#endregion
		#region methods
		/// <summary>
		/// Creates a fresh instance through the private constructor and copies the listed settings;
		/// the format arrays are assigned by reference, so the clone shares them with its source.
		/// Fields not assigned here, such as allowLooseDates, the enable flags,
		/// replaceInvalidDates, the decimal options, the timestamp scale and the logger, keep
		/// constructor or initializer values, which is why both factories set them again after
		/// cloning.
		/// </summary>
		public ValueParser2 Clone()
		{
			ValueParser2 a = new ValueParser2();
			a.useUtc = this.useUtc;
			a.useLocalDates = this.useLocalDates;
			a.timeOptions = this.timeOptions;
			a.convertToGmt = this.convertToGmt;
			a.dateFormats = this.dateFormats;
			a.timeFormats = this.timeFormats;
			a.culture = this.culture;
			a.replaceInvalidValues = this.replaceInvalidValues;
			a.dateTimeFormat = this.dateTimeFormat;
			a.binaryFormat = this.binaryFormat;
			a.dateHandling = this.dateHandling;
			a.booleanAsBit = this.booleanAsBit;
			a.emptyDateTicks = this.emptyDateTicks;
			a.epochMode = this.epochMode;
			a.dateFormat = this.dateFormat;
			a.timeFormat = this.timeFormat;
			ValueParser2 b = a;
			return b;
		}
		public void SetAllowLooseDates(bool a)
		{
			this.allowLooseDates = a;
		}
		/// <summary>
		/// DateTime values using Strings for updates and inserts.
		/// </summary>
		public void SetUseLocalDates(bool a)
		{
			this.useLocalDates = a;
		}
		public void SetUseUtc(bool a)
		{
			this.useUtc = a;
		}

		public void SetConvertToGmt(bool a)
		{
			this.convertToGmt = a;
		}
		public void SetUseNumericDates(bool a)
		{
			this.useNumericDates = a;
		}
		public void SetAllowPartialDates(bool a)
		{
			this.allowPartialDates = a;
		}
		public void SetTimeOptions(TimeValue.TimeFormatOptions a)
		{
			this.timeOptions = a;
		}
		public void SetReplaceInvalidValues(bool a)
		{
			this.replaceInvalidValues = a;
		}
		public void SetReplaceInvalidDates(bool a)
		{
			this.replaceInvalidDates = a;
		}
		/// <summary>
		/// Stores the list as the preferred date formats and derives epochMode from it: the first
		/// entry equal to "TIMETICKS" or "UNIXMILIS" decides and later entries are not examined. A
		/// null list is stored as it is and leaves epochMode at 0. Example: {"dd/MM/yyyy",
		/// "UNIXMILIS"} gives epochMode 2.
		/// </summary>
		public void SetEpochFormats(string[] a)
		{
			this.dateFormats = a;
			// Reset first so a list with neither marker clears a mode left by an earlier call.
			this.epochMode = 0;
			if (System.Convert.ToBoolean(a != null))
			{
				for (int b = 0; System.Convert.ToBoolean(b < a.Length); b++)
				{
					if (System.Convert.ToBoolean("TIMETICKS".Equals(a[b])))
					{
						this.epochMode = 1;
						break;
					}
					if (System.Convert.ToBoolean("UNIXMILIS".Equals(a[b])))
					{
						this.epochMode = 2;
						break;
					}
				}
			}
		}
		public void SetEnableDateFormats(bool a)
		{
			this.enableDateFormats = a;
		}
		public void SetTimeFormats(string[] a)
		{
			this.timeFormats = a;
		}
		public void SetEnableTimeFormats(bool a)
		{
			this.enableTimeFormats = a;
		}
		public void SetDateTimeFormat(string a)
		{
			this.dateTimeFormat = a;
		}
		public void SetDateFormat(string a)
		{
			this.dateFormat = a;
		}
		public void SetTimeFormat(string a)
		{
			this.timeFormat = a;
		}
		public void SetDefaultTimestampScale(int a)
		{
			this.defaultTimestampScale = a;
		}
		/// <summary>
		/// Parsed with ParseEpochTicks; absent or unparsable text stores -1, the unset marker.
		/// </summary>
		public void SetEmptyDateValue(string a)
		{
			this.emptyDateTicks = ParseEpochTicks(a);
		}
		public void SetDateHandling(DateHandlingMode a)
		{
			this.dateHandling = a;
		}
		/// <summary>
		/// Culture used by every number and date parse and by float, double and non-invariant
		/// decimal formatting.
		/// </summary>
		public void SetCulture(System.Globalization.CultureInfo a)
		{
			this.culture = a;
		}
		public void SetLogger(CommandContext a)
		{
			this.logger = a;
		}
		public void SetBooleanAsBit(bool a)
		{
			this.booleanAsBit = a;
		}
		public void SetInvariantDecimalString(bool a)
		{
			this.invariantDecimalString = a;
		}
		public void SetPreserveScale(bool a)
		{
			this.preserveScale = a;
		}
		public void SetAppendZeroSuffixToDecimal(bool a)
		{
			this.appendZeroSuffixToDecimal = a;
		}
		public void SetDecimalRoundingMode(RoundingPolicy a)
		{
			this.roundingMode = a;
		}

		/// <summary>
		/// Uses the instance's useUtc as the kind flag; call ParseValueWithUtc to choose it per
		/// value.
		/// </summary>
		public System.Object ParseValue(System.Object a, int b, int k)
		{
			System.Object l = this.ParseValueWithUtc(a, b, k, this.useUtc);
			return l;
		}

		/// <summary>
		/// Converts a value to the type selected by code b, with k as the scale for the decimal,
		/// double and float codes and l as the kind flag for code 6. Non-string input goes to the
		/// matching ConvertX method, which itself sends strings on to ParseString. Null input
		/// returns null for every code.
		/// </summary>
		public System.Object ParseValueWithUtc(System.Object a, int b, int k, bool l)
		{
			if (System.Convert.ToBoolean(a == null))
				return null;

			try
			{
				switch (b)
				{
					case 2:
						{
							// Codes 2, 18, 19 and 20 pass a boxed zero of the exact target type as
							// the default, because ConvertByte and the unsigned converters unbox
							// it with a matching cast and a different boxed type would throw
							// InvalidCastException.
							System.Object a1 = this.ConvertByte(a, (System.Object)(byte)0);
							return a1;
						}
					case 18:
						{
							System.Object a2 = this.ConvertUInt16(a, (System.Object)(ushort)0);
							return a2;
						}
					case 19:
						{
							System.Object a3 = this.ConvertUInt32(a, (System.Object)0u);
							return a3;
						}
					case 20:
						{
							System.Object a4 = this.ConvertUInt64(a, (System.Object)0ul);
							return a4;
						}
					case 14:
						{
							System.Object a5 = this.ConvertSByte(a, (sbyte)0);
							return a5;
						}
					case 10:
						{
							System.Object a6 = this.ConvertInt16(a, (short)0);
							return a6;
						}
					case 11:
						{
							System.Object a7 = this.ConvertInt32(a, 0);
							return a7;
						}
					case 12:
						{
							System.Object a8 = this.ConvertInt64(a, 0L);
							return a8;
						}
					case 3: // Boolean
						{
							System.Object a9 = this.ConvertBoolean(a, false);
							return a9;
						}
					// Codes 7 and 21 share decimal conversion and scale handling.
					case 7: // decimal
					case 21:
						{
							System.Object a10 = this.ConvertDecimalValue(a, new decimal(0), k);
							return a10;
						}
					case 8: // double
						{
							System.Object a11 = this.ConvertDouble(a, 0d, k);
							return a11;
						}
					case 15: // float
						{
							System.Object a12 = this.ConvertSingle(a, 0f, k);
							return a12;
						}
					case 5: // Date
						{
							// Date errors get their own handler so replaceInvalidDates can return
							// null; the rethrown error still reaches the outer catch, where
							// replaceInvalidValues can also turn it into null.
							try
							{
								System.Object a13 = this.ConvertDateOnly(a, (DateTimeParameterValue)null);
								return a13;
							}
							catch (System.Exception l79)
							{
								System.Exception l15 = l79;
								if (System.Convert.ToBoolean(this.replaceInvalidDates))
									return null;
								const ErrorCode m = ErrorCode.ParseError;
								System.Exception l16 = l15;
								const string l17 = "Error parsing date value [{0}].";
								System.Object[] l18 = new System.Object[1];
								// The value in the message is rendered through FormatDateValue, so
								// date values appear in the configured output pattern.
								l18[0] = this.FormatDateValue(a);

								throw CacheErrorFactory.t(m, l16, l17, l18);
							}
						}
					case 6: // DateTime
						{
							try
							{
								DateTimeParameterValue y = (DateTimeParameterValue)this.ConvertDateWithKind(a, (DateTimeParameterValue)null, l);
								// String input has already gone through ParseString, which applies
								// VS() when convertToGmt is set; the string test keeps VS() from
								// being applied twice.
								if (System.Convert.ToBoolean(!(a is System.String) && (System.Convert.ToBoolean(this.convertToGmt) && y != null)))
									y = y.VS();
								System.Object a14 = y;
								return a14;
							}
							catch (System.Exception l80)
							{
								System.Exception l19 = l80;
								if (System.Convert.ToBoolean(this.replaceInvalidDates))
									return null;
								const ErrorCode l20 = ErrorCode.ParseError;
								System.Exception l21 = l19;
								const string l22 = "Error parsing date value [{0}].";
								System.Object[] l23 = new System.Object[1];
								l23[0] = this.FormatDateValue(a);
								throw CacheErrorFactory.t(l20, l21, l22, l23);
							}
						}
					case 17:
						{
							// Code 17 goes to ConvertDateTime, whose string path ends in
							// ParseTime.
							System.Object a15 = this.ConvertDateTime(a, (DateTimeParameterValue)null);
							return a15;
						}
					case 16:
					// Codes 16 and 23 keep strings unchanged and render any other value with
					// FormatDateValue.
					case 23:
						{
							System.Object a16 = this.ConvertString(a, (System.String)null);
							return a16;
						}
					case 1: // binary
						{
							System.Object a17 = this.ConvertBinary(a, (byte[])null);
							return a17;
						}
					case 9:
						{
							System.Object a18 = this.ConvertGuid(a);
							return a18;
						}
					case 1001:
						{
							System.Object a19 = this.ConvertType(a);
							return a19;
						}
					default:
						{
							// For unknown codes, non-string values are first rendered with
							// FormatDateValue, and ParseString's default branch then returns that
							// text unchanged.
							System.String z = (a is System.String) ? (System.String)a : this.FormatDateValue(a);
							System.Object a20 = this.ParseString(z, b, k);
							return a20;
						}
				}
			}
			catch (System.Exception l81)
			{
				System.Exception l24 = l81;
				// Catches errors from every case, including the date handlers' rethrows;
				// ExceptionFactory.G wraps the original with ErrorCode.ParseError.
				if (System.Convert.ToBoolean(this.replaceInvalidValues))
					return null;
				throw ExceptionFactory.G(l24, ErrorCode.ParseError);
			}
		}

		/// <summary>
		/// String-only entry point that uses the instance's useUtc as the kind flag.
		/// </summary>
		public System.Object ParseString(System.String a, int b, int k)
		{
			System.Object l = this.ParseString(a, b, k, this.useUtc);
			return l;
		}

		/// <summary>
		/// Parses text for code b. Codes 16 and 23 return the input unchanged, even null, before
		/// any other check. Null otherwise gives null; an empty string gives null only under
		/// replaceInvalidValues and otherwise reaches the typed parser, most of which return zero
		/// for it.
		/// </summary>
		private System.Object ParseString(System.String a, int b, int k, bool l)
		{
			if (System.Convert.ToBoolean(b == 16 || b == 23))
				return a;
			if (System.Convert.ToBoolean(a == null || (System.Convert.ToBoolean(this.replaceInvalidValues) && System.Convert.ToBoolean("".Equals(a)))))
				return null;

			try
			{
				System.Object m;
				switch (b)
				{
					case 2:
						m = this.ParseByte(a);
						break;
					case 18:
						m = this.ParseUInt16(a);
						break;
					case 19:
						m = this.ParseUInt32(a);
						break;
					case 20:
						m = this.ParseUInt64(a);
						break;
					case 14:
						m = this.ParseSByte(a);
						break;
					case 10:
						m = this.ParseInt16(a, "Error parsing short value [{0}].");
						break;
					case 11:
						m = this.ParseInt32(a, "Error parsing int value [{0}].");
						break;
					case 12:
						m = this.ParseInt64(a, "Error parsing long value [{0}].");
						break;
					case 3: // Boolean
						m = this.ParseBoolean(a);
						break;
					case 7: // decimal
					case 21:
						m = this.ParseDecimal(a, k);
						break;
					case 8: // double 
						m = this.ParseDouble(a, k);
						break;
					case 15: // float 
						m = this.ParseSingle(a, k);
						break;
					case 5: // Date
						try
						{
							// Date-only parse: kind flag false and date-only flag true, over the
							// preferred date formats.
							m = this.ParseDate(a, false, this.dateFormats, true);
						}
						catch (CodedException l25)
						{
							CodedException l9 = l25;
							if (System.Convert.ToBoolean(this.replaceInvalidDates))
								return null;
							const ErrorCode l10 = ErrorCode.ParseError;
							CodedException l11 = l9;
							const string l12 = "Error parsing date value [{0}].";
							System.Object[] l13 = new System.Object[1];
							l13[0] = a;

							throw CacheErrorFactory.t(l10, l11, l12, l13);
						}
						break;
					case 6: // DateTime
						try
						{
							// Date-time parse with the caller's kind flag; convertToGmt then
							// applies VS() to a non-null result.
							m = this.ParseDate(a, l, this.dateFormats, false);
							if (System.Convert.ToBoolean(System.Convert.ToBoolean(this.convertToGmt) && m != null))
								m = ((DateTimeParameterValue)m).VS();
						}
						catch (CodedException l26)
						{
							CodedException l14 = l26;
							if (System.Convert.ToBoolean(this.replaceInvalidDates))
								return null;

							const ErrorCode l30 = ErrorCode.ParseError;
							CodedException l31 = l14;
							const string l32 = "Error parsing date value [{0}].";
							System.Object[] l33 = new System.Object[1];
							l33[0] = a;

							throw CacheErrorFactory.t(l30, l31, l32, l33);
						}
						break;
					case 17:
						// Code 17 uses the time format list, not the date list.
						m = this.ParseTime(a, this.timeFormats);
						break;
					case 1001:
						m = this.ParseType(a);
						break;
					case 1: // binary
						m = this.ParseBinary(a);
						break;
					case 9:
						m = this.ParseGuid(a);
						break;
					// Unrecognised codes keep the text unchanged.
					default:
						m = a;
						break;
				}
				return m;
			}
			catch (System.Exception l27)
			{
				System.Exception l8 = l27;
				if (System.Convert.ToBoolean(this.replaceInvalidValues))
					return null;
				throw ExceptionFactory.G(l8, ErrorCode.ParseError);
			}
		}

		/// <summary>
		/// Parses with NumberStyles.Any under the instance culture; null or empty gives 0. On any
		/// failure the text goes to StringUtil.nw, whose true result gives 1 and false gives 0;
		/// only if nw itself throws does the original error surface, as a coded parse error for
		/// FormatException and rethrown otherwise.
		/// </summary>
		private sbyte ParseSByte(System.String a)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0;

			try
			{
				return System.SByte.Parse(a, System.Globalization.NumberStyles.Any, this.culture);
			}
			catch (System.Exception l184)
			{
				System.Exception l147 = l184;
				try
				{
					if (System.Convert.ToBoolean(StringUtil.nw(a, false)))
						return 1;
					return 0;
				}
				catch (System.Exception)
				{
				}
				if (System.Convert.ToBoolean(l147 is System.FormatException))
				{
					const ErrorCode m = ErrorCode.ParseError;
					System.Exception l148 = l147;
					const string l149 = "Error parsing tiny int value [{0}].";
					System.Object[] l150 = new System.Object[1];
					l150[0] = a;
					throw CacheErrorFactory.t(m, l148, l149, l150);
				}
				throw;
			}
		}
		/// <summary>
		/// Same fallback sequence as ParseSByte for an unsigned byte; an out-of-range value such as
		/// "300" also reaches StringUtil.nw before anything is rethrown.
		/// </summary>
		private byte ParseByte(System.String a)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0;

			try
			{
				return System.Byte.Parse(a, System.Globalization.NumberStyles.Any, this.culture);
			}
			catch (System.Exception l187)
			{
				System.Exception l151 = l187;
				try
				{
					if (System.Convert.ToBoolean(StringUtil.nw(a, false)))
						return 1;
					return 0;
				}
				catch (System.Exception)
				{
				}
				if (System.Convert.ToBoolean(l151 is System.FormatException))
				{
					const ErrorCode m = ErrorCode.ParseError;
					System.Exception l152 = l151;
					const string l153 = "Error parsing unsigned tiny int value [{0}].";
					System.Object[] l154 = new System.Object[1];
					l154[0] = a;
					throw CacheErrorFactory.t(m, l152, l153, l154);
				}
				throw;
			}
		}
		/// <summary>
		/// Uses NumberStyles.Integer, so decimal points and thousands separators are rejected,
		/// unlike the byte parsers. On failure the text is checked with StringUtil.nk against
		/// "true" (1) and "false" (0); a FormatException otherwise becomes a coded parse error, and
		/// other exceptions, such as OverflowException for "70000", are rethrown.
		/// </summary>
		private System.UInt16 ParseUInt16(System.String a)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0;

			try
			{
				return System.UInt16.Parse(a, System.Globalization.NumberStyles.Integer, this.culture);
			}
			catch (System.Exception l189)
			{
				System.Exception l155 = l189;
				if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
					return 1;
				else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
					return 0;
				if (System.Convert.ToBoolean(l155 is System.FormatException))
				{
					const ErrorCode m = ErrorCode.ParseError;
					System.Exception l156 = l155;
					const string l157 = "Error parsing unsigned short value [{0}].";
					System.Object[] l158 = new System.Object[1];
					l158[0] = a;

					throw CacheErrorFactory.t(m, l156, l157, l158);
				}

				throw;
			}
		}
		/// <summary>
		/// Same pattern as ParseUInt16 over the 32-bit unsigned range; a negative input such as
		/// "-1" throws OverflowException, which is rethrown rather than converted.
		/// </summary>
		private System.UInt32 ParseUInt32(System.String a)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return (uint)0;

			try
			{
				return System.UInt32.Parse(a, System.Globalization.NumberStyles.Integer, this.culture);
			}
			catch (System.Exception l190)
			{
				System.Exception l159 = l190;
				if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
					return 1;
				else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
					return 0;
				if (System.Convert.ToBoolean(l159 is System.FormatException))
				{
					const ErrorCode m = ErrorCode.ParseError;
					System.Exception l160 = l159;
					const string l161 = "Error parsing unsigned int value [{0}].";
					System.Object[] l162 = new System.Object[1];
					l162[0] = a;

					throw CacheErrorFactory.t(m, l160, l161, l162);
				}

				throw;
			}
		}
		/// <summary>
		/// Same pattern as ParseUInt16 over the 64-bit unsigned range.
		/// </summary>
		private System.UInt64 ParseUInt64(System.String a)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0UL;

			try
			{
				return System.UInt64.Parse(a, System.Globalization.NumberStyles.Integer, this.culture);
			}
			catch (System.Exception l191)
			{
				System.Exception l163 = l191;
				if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
					return 1;
				else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
					return 0;
				if (System.Convert.ToBoolean(l163 is System.FormatException))
				{
					const ErrorCode m = ErrorCode.ParseError;
					System.Exception l164 = l163;
					const string l165 = "Error parsing unsigned long value [{0}].";
					System.Object[] l166 = new System.Object[1];
					l166[0] = a;

					throw CacheErrorFactory.t(m, l164, l165, l166);
				}

				throw;
			}
		}

		/// <summary>
		/// Chooses the output pattern from the value's kind and passes it to FormatValue:
		/// dateTimeFormat by default, dateFormat when a DateTimeParameterValue reports sE() == 1,
		/// timeFormat when it reports 2 or the value is a TimeValue. A chosen pattern is used only
		/// when StringUtil.uu is false for it. Non-date values also get dateTimeFormat, which
		/// FormatValue ignores for them.
		/// </summary>
		public System.String FormatDateValue(System.Object a)
		{
			System.String b = this.dateTimeFormat;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				DateTimeParameterValue a1 = (DateTimeParameterValue) a;
				int c = a1.sE();
				if (System.Convert.ToBoolean(c == 1))
				{
					if (System.Convert.ToBoolean(!StringUtil.uu(this.dateFormat)))
						b = this.dateFormat;
				}
				else if (System.Convert.ToBoolean(c == 2))
				{
					if (System.Convert.ToBoolean(!StringUtil.uu(this.timeFormat)))
						b = this.timeFormat;
				}
			}
			else if (System.Convert.ToBoolean(a is TimeValue))
			{
				if (System.Convert.ToBoolean(!StringUtil.uu(this.timeFormat)))
					b = this.timeFormat;
			}
			System.String d = this.FormatValue(a, b);
			return d;
		}
		/// <summary>
		/// Renders a value as text, using pattern b only for DateTimeParameterValue. Null and
		/// DBNull give null; decimals use the invariant or instance number format depending on
		/// invariantDecimalString; float and double use the instance culture; booleans become "1"
		/// or "0" only with booleanAsBit; byte arrays go to StringUtil.up; everything else uses
		/// ToString().
		/// </summary>
		public System.String FormatValue(System.Object a, System.String b)
		{
			if (System.Convert.ToBoolean(a == null))
				return null;

			if (System.Convert.ToBoolean(a == System.DBNull.Value))
				return null;

			if (System.Convert.ToBoolean(a is decimal))
			{
				System.IFormatProvider a1 = this.invariantDecimalString ? invariantCulture.NumberFormat : this.culture.NumberFormat;
				return ((System.IFormattable) a).ToString(null, a1);
			}
			else if (System.Convert.ToBoolean(a is System.Single || a is System.Double))
			{
				System.IFormatProvider a1 = this.culture.NumberFormat;
				return ((System.IFormattable) a).ToString(null, a1);
			}
			else if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				DateTimeParameterValue a1 = (DateTimeParameterValue) a;
				// GMT output applies only to values whose sE() is 0; date-only and time-only kinds
				// are printed as stored.
				if (System.Convert.ToBoolean(this.convertToGmt && a1.sE() == 0))
				{
					DateTimeParameterValue f = a1.VS();
					int g = -1;
					// Finds where the run of trailing z or Z letters starts. For the default
					// pattern ending in "zzz", g points at the first z, the pattern before it
					// formats the VS() result, and "+00:00" is appended in place of the zone
					// letters.
					for (int h = b.Length - 1; h >= 0; --h)
					{
						char i = b[h];
						if (System.Convert.ToBoolean(i == 'Z' || i == 'z'))
							g = h;
						else
							break;
					}
					System.String j = g > -1 ? StringSlice.s(b, 0, g) : b;
					System.String k = f.Vp(j, false, this.culture);
					if (System.Convert.ToBoolean(g != -1))
						return k + "+00:00";
					return k;
				}
				else
					return a1.Vp(b, false, this.culture);
			}
			else if (System.Convert.ToBoolean(a is TimeValue))
				return a.ToString();
			else if (System.Convert.ToBoolean(a is System.Boolean) && (System.Convert.ToBoolean(this.booleanAsBit)))
				return (System.Boolean) a ? "1" : "0";
			else if (System.Convert.ToBoolean(a is System.Byte[]))
				return StringUtil.up((System.Byte[])a);
			return a.ToString();
		}

		/// <summary>
		/// Parses text into a date-only value; text for which StringUtil.uu is true gives null. It
		/// first tries the text with its time part cut off by TrimTimePart, and if that text is
		/// shorter than 6 characters or fails to parse, retries with the full text. The result is
		/// rebuilt from u(), v() and o() into a new DateTimeParameterValue, and any failure is
		/// reported with the input and StringUtil.hR of the cause.
		/// </summary>
		public DateTimeParameterValue ParseDateSafely(System.String a)
		{
			if (System.Convert.ToBoolean(StringUtil.uu(a)))
				return null;

			try
			{
				System.Object c;
				try
				{
					System.String b = TrimTimePart(a);
					if (System.Convert.ToBoolean(b.Length < 6))
						throw CacheErrorFactory.W(ErrorCode.ParseError, "Trimmed date is invalid, try parsing without being trimmed in the catch block", new System.Object[0]);

					c = this.ParseDate(b, false, this.dateFormats, true);
				}
				catch (System.Exception l192)
				{
					System.Exception l167 = l192;
					c = this.ParseDate(a, false, this.dateFormats, true);
				}
				return new DateTimeParameterValue(((DateTimeParameterValue) c).u(), ((DateTimeParameterValue) c).v(), ((DateTimeParameterValue) c).o());
			}
			catch (System.Exception l193)
			{
				System.Exception l168 = l193;
				const ErrorCode l169 = ErrorCode.ParseError;
				const string l170 = "Error convert '{0}' value to Date. Details: {1}";
				System.Object[] l171 = new System.Object[2];
				l171[0] = a;
				l171[1] = StringUtil.hR(l168);
				throw CacheErrorFactory.W(l169, l170, l171);
			}
		}
		/// <summary>
		/// Reads a string setting and converts it with StringUtil.nw using k as the default; a
		/// CodedException from either call yields k, and other exceptions propagate.
		/// </summary>
		private static bool GetBooleanSetting(ConfigReader a, System.String b, bool k)
		{
			try
			{
				return StringUtil.nw(a.ym(b), k);
			}
			catch (CodedException)
			{
				return k;
			}
		}

		/// <summary>
		/// Merges the PreferredDateFormats string setting with the flag array into one
		/// ';'-separated text: the string goes in first, and before each flag entry a ";" is added
		/// through ZT when Y() is positive and A(Y() - 1) is not ';'. When Y() is 0 at the end the
		/// result is null; otherwise the text and ";" go to StringUtil.FQ.
		/// </summary>
		private static System.String[] GetPreferredDateFormats(ConfigSource a)
		{
			System.String[] b = a.dg(ConnectionFlag.PreferredDateFormats, new System.String[0]);
			System.String k = a.ym("PreferredDateFormats");
			TextBuilder l = new TextBuilder();
			l.ZT(k == null ? "" : k);
			System.String[] l16 = b;
			int l17 = 0;
			for (; System.Convert.ToBoolean(l17 < l16.Length); l17++)
			{
				System.String m = l16[l17];
				if (System.Convert.ToBoolean(l.Y() > 0 && l.A(l.Y() - 1) != ';'))
					l.ZT(";");
				l.ZT(m);
			}
			if (System.Convert.ToBoolean(l.Y() == 0))
				return null;
			return StringUtil.FQ(l.ToString(), ";");
		}

		/// <summary>
		/// Same merging as GetPreferredDateFormats, for the time format setting and flag.
		/// </summary>
		private static System.String[] GetPreferredTimeFormats(ConfigSource a)
		{
			System.String[] b = a.dg(ConnectionFlag.PreferredTimeFormats, new System.String[0]);
			System.String k = a.ym("PreferredTimeFormats");
			TextBuilder l = new TextBuilder();
			l.ZT(k == null ? "" : k);
			System.String[] l16 = b;
			int l17 = 0;
			for (; System.Convert.ToBoolean(l17 < l16.Length); l17++)
			{
				System.String m = l16[l17];
				if (System.Convert.ToBoolean(l.Y() > 0 && l.A(l.Y() - 1) != ';'))
					l.ZT(";");
				l.ZT(m);
			}
			if (System.Convert.ToBoolean(l.Y() == 0))
				return null;
			return StringUtil.FQ(l.ToString(), ";");
		}
		/// <summary>
		/// Like GetBooleanSetting, converting with StringUtil.nJ and falling back to k.
		/// </summary>
		private static int GetIntSetting(ConfigReader a, System.String b, int k)
		{
			try
			{
				return StringUtil.nJ(a.ym(b), k);
			}
			catch (CodedException)
			{
				return k;
			}
		}
		/// <summary>
		/// Cuts a time part off the trimmed text by scanning backward: it stops at a 'T', or at
		/// whitespace once two colons have been seen, and returns everything before that position.
		/// Without such a stop, the leftmost whitespace seen becomes the cut point. Example: "D
		/// 10:20:30", with D as date text, counts two colons, reaches the space and cuts there.
		/// Text with no stop and no whitespace, or a stop at position 0, is returned whole.
		/// </summary>
		private static System.String TrimTimePart(System.String a)
		{
			a = a.Trim();
			int b = a.Length - 1;
			int k = 0;
			int l = -1;
			for (; System.Convert.ToBoolean(b >= 0); b--)
			{
				char m = a[b];
				if (System.Convert.ToBoolean('T' == m))
					break;
				else if (System.Convert.ToBoolean(':' == m))
					k++;
				else if (System.Convert.ToBoolean(System.Char.IsWhiteSpace(m)))
				{
					// Two colons mean an hh:mm:ss part lies to the right, so this whitespace is
					// the separator to cut at.
					if (System.Convert.ToBoolean(k == 2))
					{
						break;
					}
					l = b;
				}
			}
			if (System.Convert.ToBoolean(b == -1 && l != -1))
				b = l;
			if (System.Convert.ToBoolean(b > 0))
				return StringSlice.s(a, 0, b);
			return a;
		}
		/// <summary>
		/// Tries, in order, a signed 32-bit parse, an unsigned 32-bit parse cast to int, and a
		/// decimal parse with NumberStyles.Any converted by Convert.ToInt32. The unsigned step
		/// returns "4294967295" as -1; the decimal step turns "2.5" into 2 and "3.5" into 4, since
		/// Convert rounds halves to even. Null or empty gives 0; failures fall back to
		/// StringUtil.nk checks for "true" and "false", then to a coded error built from message b.
		/// </summary>
		private int ParseInt32(System.String a, System.String b)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0;

			try
			{
				int k;
				if (System.Convert.ToBoolean(System.Int32.TryParse(a, System.Globalization.NumberStyles.Integer, this.culture, out k)))
					return k;
				uint l;
				if (System.Convert.ToBoolean(System.UInt32.TryParse(a, System.Globalization.NumberStyles.Integer, this.culture, out l)))
					return (int) l;
				decimal m = decimal.Parse(a, System.Globalization.NumberStyles.Any, this.culture);
				return System.Convert.ToInt32(m);
			}
			catch (System.Exception l196)
			{
				System.Exception l172 = l196;
				if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
					return 1;
				else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
					return 0;
				if (System.Convert.ToBoolean(l172 is System.FormatException))
				{
					const ErrorCode m = ErrorCode.ParseError;
					System.String l173 = b;
					System.Object[] l174 = new System.Object[1];
					l174[0] = a;

					throw CacheErrorFactory.W(m, l173, l174);
				}
				throw;
			}
		}

		/// <summary>
		/// Same order as ParseInt32 at 64 bits, except that the last numeric attempt is a double
		/// parse with NumberStyles.Number, accepted only when the value has no fractional part, so
		/// "12.0" gives 12 and "12.5" falls through. It uses TryParse throughout with no catch, so
		/// text that no step accepts ends in the coded error built from message b.
		/// </summary>
		private long ParseInt64(System.String a, System.String b)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0L;

			long k;
			if (System.Convert.ToBoolean(System.Int64.TryParse(a, System.Globalization.NumberStyles.Integer, this.culture, out k)))
				return k;
			ulong l;
			if (System.Convert.ToBoolean(System.UInt64.TryParse(a, System.Globalization.NumberStyles.Integer, this.culture, out l)))
				return (long) l;
			double m;
			if (System.Convert.ToBoolean(System.Double.TryParse(a, System.Globalization.NumberStyles.Number, this.culture, out m) && (System.Convert.ToBoolean(m % 1 == 0))))
				return System.Convert.ToInt64(m);
			if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
				return 1;
			else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
				return 0;
			const ErrorCode y = ErrorCode.ParseError;
			System.String z = b;
			System.Object[] ab = new System.Object[1];
			ab[0] = a;
			throw CacheErrorFactory.W(y, z, ab);
		}

		/// <summary>
		/// Delegates to StringUtil.nw with false as its second argument.
		/// </summary>
		private bool ParseBoolean(System.String a)
		{
			bool b = StringUtil.nw(a, false);
			return b;
		}

		/// <summary>
		/// Trims first; null or empty after trimming gives 0, and text for which StringSlice.F(a,
		/// "NaN") is true gives a null decimal. Otherwise it parses with NumberStyles.Any, falls
		/// back to StringUtil.nk checks for "true" (1) and "false" (0), and throws a coded error
		/// for anything else. A parsed result passes through ApplyScale with scale b.
		/// </summary>
		private System.Nullable<decimal> ParseDecimal(System.String a, int b)
		{
			if (System.Convert.ToBoolean(a != null))
				a = a.Trim();
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return new System.Nullable<decimal>(0);
			else if (System.Convert.ToBoolean(StringSlice.F(a, "NaN")))
				return default(System.Nullable<decimal>);
			decimal k = 0;
			if (System.Convert.ToBoolean(!(decimal.TryParse(a, System.Globalization.NumberStyles.Any, this.culture, out k))))
			{
				if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
					k = 1;
				else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
					k = 0;
				else
				{
					const ErrorCode m = ErrorCode.ParseError;
					const string l = "Error parsing decimal value [{0}].";
					System.Object[] l16 = new System.Object[1];
					l16[0] = a;

					throw CacheErrorFactory.W(m, l, l16);
				}
			}
			return new System.Nullable<decimal>(this.ApplyScale(b, ref k));
		}

		/// <summary>
		/// Scales of 0 or less leave the value untouched; larger ones round to at most 7 digits
		/// through the double overload of Math.Round, which rounds halves to even.
		/// </summary>
		private static float RoundSingle(int a, ref float b)
		{
			if (System.Convert.ToBoolean(a <= 0))
				return b;
			return (float) System.Math.Round(b, System.Math.Min(System.Math.Max(0, a), 7));
		}
		/// <summary>
		/// Same as RoundSingle with a cap of 15 digits, the largest count Math.Round(double, int)
		/// accepts without ArgumentOutOfRangeException.
		/// </summary>
		private static double RoundDouble(int a, ref double b)
		{
			if (System.Convert.ToBoolean(a <= 0))
				return b;
			return System.Math.Round(b, System.Math.Min(System.Math.Max(0, a), 15));
		}
		/// <summary>
		/// Adjusts a decimal to scale a, writing it back through the ref and returning it. A scale
		/// above 28 only logs a warning when a logger is set, and a scale below 0 changes nothing.
		/// If the value has more fractional digits than a, it is rounded with the configured
		/// midpoint mode, so 2.345 at scale 2 gives 2.34 under ToEven. If it has fewer, it is
		/// multiplied by the table entry at index a minus its current scale, e.g. index 2 for a
		/// value of scale 1 and a = 3.
		/// </summary>
		private decimal ApplyScale(int a, ref decimal b)
		{
			if (System.Convert.ToBoolean(a > 28))
			{
				if (System.Convert.ToBoolean(this.logger != null))
					this.logger.VV(2, LogCategory.Core, StringUtil.ED("Warning: Invalid scale {0}, the scale value should be less than or equal to 28.", a.ToString()), new System.Object[0]);
			}
			else if (System.Convert.ToBoolean(a > -1))
			{
				int b1 = this.GetScale(b);
				if (System.Convert.ToBoolean(b1 > a))
				{
					b = System.Math.Round(b, a, this.ToMidpointRounding(this.roundingMode));
				}
				else if (System.Convert.ToBoolean(b1 < a))
				{
					if (System.Convert.ToBoolean(((this.preserveScale || !(this.appendZeroSuffixToDecimal)) ? false : true)))
					{
						if (System.Convert.ToBoolean(this.powersOfTen == null))
						{
							this.powersOfTen = this.CreatePowersOfTen();
						}
						int b2 = a - b1;
						b = b * this.powersOfTen[b2];
					}
				}
			}
			decimal k = b;
			return k;
		}

		/// <summary>
		/// Reads the scale from decimal.GetBits: bits 16 to 23 of the fourth element hold it, so
		/// 1.50m yields 2; the 7-bit mask covers the 0 to 28 range.
		/// </summary>
		private int GetScale(decimal a)
		{
			int[] b = decimal.GetBits(a);
			int k = (((((b[3]) >> (16)) & (127))));
			return k;
		}

		/// <summary>
		/// Returns a 29-entry table of fixed decimal constants, indexed by the scale difference
		/// ApplyScale computes, which is at most 28; ApplyScale caches it in powersOfTen.
		/// </summary>
		private decimal[] CreatePowersOfTen()
		{
			decimal[] a;
			decimal[] b = new decimal[29];
			b[0] = new decimal(1, 0, 0, false, 0);
			b[1] = new decimal(10, 0, 0, false, 1);
			b[2] = new decimal(100, 0, 0, false, 2);
			b[3] = new decimal(1000, 0, 0, false, 3);
			b[4] = new decimal(10000, 0, 0, false, 4);
			b[5] = new decimal(100000, 0, 0, false, 5);
			b[6] = new decimal(1000000, 0, 0, false, 6);
			b[7] = new decimal(10000000, 0, 0, false, 7);
			b[8] = new decimal(100000000, 0, 0, false, 8);
			b[9] = new decimal(1000000000, 0, 0, false, 9);
			b[10] = new decimal(1410065408, 2, 0, false, 10);
			b[11] = new decimal(1215752192, 23, 0, false, 11);
			b[12] = new decimal(-727379968, 232, 0, false, 12);
			b[13] = new decimal(1316134912, 2328, 0, false, 13);
			b[14] = new decimal(276447232, 23283, 0, false, 14);
			b[15] = new decimal(-1530494976, 232830, 0, false, 15);
			b[16] = new decimal(1874919424, 2328306, 0, false, 16);
			b[17] = new decimal(1569325056, 23283064, 0, false, 17);
			b[18] = new decimal(-1981284352, -1966660860, 0, false, 19);
			b[19] = new decimal(1661992960, 1808227885, 5, false, 20);
			b[20] = new decimal(-559939584, 902409669, 54, false, 21);
			b[21] = new decimal(-1304428544, 434162106, 542, false, 22);
			b[22] = new decimal(-159383552, 46653770, 5421, false, 23);
			b[23] = new decimal(-1593835520, 466537709, 54210, false, 24);
			b[24] = new decimal(1241513984, 370409800, 542101, false, 25);
			b[25] = new decimal(-469762048, -590869294, 5421010, false, 26);
			b[26] = new decimal(-402653184, -1613725636, 54210108, false, 27);
			b[27] = new decimal(268435456, 1042612833, 542101086, false, 28);
			b[28] = new decimal(268435456, 1042612833, 542101086, false, 28);
			a = b;
			return a;
		}
		/// <summary>
		/// Null or empty gives null; integer text is looked up with DefaultValues.L, and any other
		/// text maps to System.String.
		/// </summary>
		private System.Type ParseType(System.String a)
		{
			int b;
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return null;
			if (System.Convert.ToBoolean(int.TryParse(a, out b)))
				return DefaultValues.L(b);
			return typeof(System.String);
		}

		/// <summary>
		/// Parses with NumberStyles.Any under the instance culture and rounds with RoundDouble to
		/// scale b; null or empty gives 0. A failed TryParse throws inside the try, so text such as
		/// "true" still reaches the StringUtil.nk checks in the catch and yields 1 or 0 before any
		/// error is rethrown.
		/// </summary>
		private double ParseDouble(System.String a, int b)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0;

			try
			{
				double k = 0;
				if (System.Convert.ToBoolean(!(System.Double.TryParse(a, System.Globalization.NumberStyles.Any, this.culture, out k))))
				{
					const ErrorCode l = ErrorCode.ParseError;
					const string m = "Error parsing double value [{0}].";
					System.Object[] l16 = new System.Object[1];
					l16[0] = a;
					throw CacheErrorFactory.W(l, m, l16);
				}
				return RoundDouble(b, ref k);
			}
			catch (System.Exception l197)
			{
				System.Exception l175 = l197;
				if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
					return 1;
				else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
					return 0;
				if (System.Convert.ToBoolean(l175 is System.FormatException))
				{
					const ErrorCode l176 = ErrorCode.ParseError;
					const string l177 = "Error parsing double value [{0}].";
					System.Object[] l178 = new System.Object[1];
					l178[0] = a;
					throw CacheErrorFactory.W(l176, l177, l178);
				}
				throw;
			}
		}

		/// <summary>
		/// Same flow as ParseDouble for float, rounded with RoundSingle.
		/// </summary>
		private float ParseSingle(System.String a, int b)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0;
			try
			{
				float k;
				if (System.Convert.ToBoolean(!(System.Single.TryParse(a, System.Globalization.NumberStyles.Any, this.culture, out k))))
				{
					const ErrorCode l = ErrorCode.ParseError;
					const string m = "Error parsing float value [{0}].";
					System.Object[] l16 = new System.Object[1];
					l16[0] = a;
					throw CacheErrorFactory.W(l, m, l16);
				}
				return RoundSingle(b, ref k);
			}
			catch (System.Exception l198)
			{
				System.Exception l179 = l198;
				if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
					return 1;
				else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
					return 0;
				if (System.Convert.ToBoolean(l179 is System.FormatException))
				{
					const ErrorCode l180 = ErrorCode.ParseError;
					const string l181 = "Error parsing float value [{0}].";
					System.Object[] l182 = new System.Object[1];
					l182[0] = a;
					throw CacheErrorFactory.W(l180, l181, l182);
				}
				throw;
			}
		}
		/// <summary>
		/// Tries a signed 16-bit parse, then an unsigned 16-bit parse cast to short, so "65535"
		/// gives -1; null or empty gives 0. Failures fall back to the "true" and "false" checks, a
		/// FormatException is reported through MessageFormatter.i with the "ParseException" key,
		/// message b, the input and the cause, and other exceptions such as OverflowException are
		/// rethrown.
		/// </summary>
		private short ParseInt16(System.String a, System.String b)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return 0;
			try
			{
				short k;
				if (System.Convert.ToBoolean(System.Int16.TryParse(a, System.Globalization.NumberStyles.Integer, this.culture, out k)))
					return k;
				System.UInt16 l = System.UInt16.Parse(a, System.Globalization.NumberStyles.Integer, this.culture);
				return (short) l;
			}
			catch (System.Exception l183)
			{
				System.Exception l144 = l183;
				if (System.Convert.ToBoolean(StringUtil.nk(a, "true")))
					return 1;
				else if (System.Convert.ToBoolean(StringUtil.nk(a, "false")))
					return 0;
				if (System.Convert.ToBoolean(l144 is System.FormatException))
				{
					const string m = "ParseException";

					System.String l145 = b;
					System.Object[] l146 = new System.Object[2];
					l146[0] = a;
					l146[1] = l144;
					throw MessageFormatter.i(m, l145, l146);
				}
				throw;
			}
		}

		/// <summary>
		/// Parses text with ParseDateCore and, if that throws, retries through EpochValue.j, whose
		/// u() seeds a new DateTimeParameterValue. The date-only flag l picks Nc(1) for date-only
		/// results and Nc(0) otherwise. Null or empty text gives null.
		/// </summary>
		private DateTimeParameterValue ParseDate(System.String a, bool b, System.String[] k, bool l)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return null;
			DateTimeParameterValue m;
			try
			{
				m = this.ParseDateCore(a.ToString(), b, k, l);
			}
			catch (System.Exception)
			{
				EpochValue z = EpochValue.j(a.ToString());
				m = new DateTimeParameterValue(z.u());
			}
			if (System.Convert.ToBoolean(l))
				m.Nc(1);
			else
				m.Nc(0);
			// For date-times with a default timestamp scale of 0, 1 or 2, the digits beyond that
			// scale are removed: with scale 1 and sp() returning 456, the divisor is 100, o is 56
			// and F(-56) is called.
			if (System.Convert.ToBoolean(!l && (System.Convert.ToBoolean(this.defaultTimestampScale > -1 && (System.Convert.ToBoolean(this.defaultTimestampScale < 3))))))
			{
				System.Int32 n = m.sp();
				System.Int32 o = n % (int)System.Math.Pow(10d, (double)(3 - this.defaultTimestampScale));
				m.F(-o);
			}
			return m;
		}

		/// <summary>
		/// Parses text for code 17. With useNumericDates it returns a TimeValue, trying in order
		/// the epoch form when epochMode is set, TimeValue.x with timeOptions, an ISO 8601-style
		/// duration, and the time format list. Otherwise it returns a DateTimeParameterValue from
		/// the epoch form, ParseDateTimeWithOffset or a duration, each based on GetEmptyDateTicks.
		/// Each attempt's exception is swallowed so the next one runs; only when all give null is a
		/// coded error thrown.
		/// </summary>
		private System.Object ParseTime(System.String a, System.String[] b)
		{
			if (System.Convert.ToBoolean(a == null || a.Equals("")))
				return null;
			if (System.Convert.ToBoolean(this.useNumericDates))
			{
				TimeValue c = null;
				if (this.epochMode != 0)
				{
					try
					{
						c = ParseEpochTime(a, this.epochMode);
					}
					catch (System.Exception)
					{
					}
				}
				if (System.Convert.ToBoolean(c == null))
				{
					try
					{
						c = TimeValue.x(a, this.timeOptions);
					}
					catch (System.Exception)
					{
					}
				}
				if (System.Convert.ToBoolean(c == null))
				{
					try
					{
						c = ParseDurationTime(a);
					}
					catch (System.Exception)
					{
					}
				}
				if (System.Convert.ToBoolean(c == null))
				{
					try
					{
						c = this.ParseTimeValue(a.ToString(), b);
					}
					catch (System.Exception)
					{
					}
				}
				if (System.Convert.ToBoolean(c == null))
				{
					const ErrorCode l13 = ErrorCode.ParseError;
					const string l37 = "Error parsing date value [{0}].";
					System.Object[] l38 = new System.Object[1];
					l38[0] = a;
					throw CacheErrorFactory.W(l13, l37, l38);
				}
				return c;
			}
			else
			{
				DateTimeParameterValue c = null;
				if (this.epochMode != 0)
				{
					try
					{
						c = ParseEpochDate(a, this.GetEmptyDateTicks(), this.epochMode);
					}
					catch (System.Exception)
					{
					}
				}
				if (System.Convert.ToBoolean(c == null))
				{
					try
					{
						c = ParseDateTimeWithOffset(a, this.GetEmptyDateTicks(), this.useLocalDates);
					}
					catch (System.Exception)
					{
					}
				}
				if (System.Convert.ToBoolean(c == null))
				{
					try
					{
						c = ParseDurationDate(a, this.GetEmptyDateTicks());
					}
					catch (System.Exception)
					{
					}
				}
				if (System.Convert.ToBoolean(c == null))
				{
					const ErrorCode l2 = ErrorCode.ParseError;
					const string l3 = "Error parsing date value [{0}].";
					System.Object[] l4 = new System.Object[1];
					l4[0] = a;
					throw CacheErrorFactory.W(l2, l3, l4);
				}
				// Nc(2) on the result matches the sE() value FormatDateValue maps to timeFormat.
				c.Nc(2);
				return c;
			}
		}

		/// <summary>
		/// Decodes text according to binaryFormat, checked with StringUtil.nk against "BASE64",
		/// "BASE64URL", "HEXTEXT" and "HEXTEXT_SPACE_SEPARATED"; the two hex forms differ only in
		/// the flag passed to StringUtil.Fh. Any other setting sends the text with "ISO-8859-1" to
		/// StringUtil.EO. Null gives null.
		/// </summary>
		private byte[] ParseBinary(System.String a)
		{
			if (System.Convert.ToBoolean(a == null))
				return null;

			if (System.Convert.ToBoolean(StringUtil.nk("BASE64", this.binaryFormat)))
				return StringUtil.uZ(a);
			if (System.Convert.ToBoolean(StringUtil.nk("BASE64URL", this.binaryFormat)))
				return StringUtil.hM(a);
			if (System.Convert.ToBoolean(StringUtil.nk("HEXTEXT", this.binaryFormat)))
				return StringUtil.Fh(a, false);
			if (System.Convert.ToBoolean(StringUtil.nk("HEXTEXT_SPACE_SEPARATED", this.binaryFormat)))
				return StringUtil.Fh(a, true);
			return StringUtil.EO(a, "ISO-8859-1");
		}

		/// <summary>
		/// Uses the Guid string constructor, which throws ArgumentNullException for null and
		/// FormatException for text it cannot read; ParseString's outer catch handles either.
		/// </summary>
		public System.Guid ParseGuid(System.String a)
		{
			System.Guid b;
			b = new System.Guid(a);
			return b;
		}

		/// <summary>
		/// Parses date text through DateTimeParameterValue.H with the format list, kind flag b,
		/// culture, date-only flag l and allowPartialDates. If H throws, the text is parsed again
		/// with DateTime.TryParse after RemoveTimeZone, and only a result of year 9999, month 12,
		/// day 31 at 23:59:59 is returned; any other outcome rethrows H's exception. If H returns
		/// null, DateTimeParameterValue.VU is used instead.
		/// </summary>
		private DateTimeParameterValue ParseDateCore(System.String a, bool b, System.String[] k, bool l)
		{
			DateTimeParameterValue m = null;
			System.DateTime z;
			// Forces the kind flag to true only when all of these hold: not date-only,
			// allowLooseDates on, dateHandling NoDefault or ToSqlType, StringUtil.uu false for the
			// text, at most 10 characters, and no colon; in other words, short text with no time
			// part.
			if (!(l || !(this.allowLooseDates)
					|| (this.dateHandling != DateHandlingMode.NoDefault && this.dateHandling != DateHandlingMode.ToSqlType)
					|| (StringUtil.uu(a) || a.Length > 10) || a.IndexOf(':') != -1))
			{
				b = true;
			}
			try
			{
				m = DateTimeParameterValue.H(a, k, b, true, true, this.culture, l, this.allowPartialDates);
			}
			catch (System.Exception)
			{
				if (System.Convert.ToBoolean(System.DateTime.TryParse(RemoveTimeZone(a), this.culture, System.Globalization.DateTimeStyles.None, out z)))
				{
					System.Boolean bGmt = b;
					if (z.Year == 9999 && z.Month == 12 && z.Day == 31
							&& z.Hour == 23 && z.Minute == 59 && z.Second == 59)
					{
						// With the kind flag set, the maximum value found by DateTime.TryParse is
						// converted with ToUniversalTime before it is wrapped.
						if (System.Convert.ToBoolean(bGmt))
							return new DateTimeParameterValue(z.ToUniversalTime());
						else
							return new DateTimeParameterValue(z);
					}
				}
				throw;
			}
			if (m == null)
				m = DateTimeParameterValue.VU(a, b, this.culture);
			return m;
		}

		/// <summary>
		/// Tries TimeValue.j with the format list and, when that returns null, TimeValue.v with the
		/// culture; exceptions from either propagate to ParseTime, which moves on to its next
		/// attempt.
		/// </summary>
		private TimeValue ParseTimeValue(System.String a, System.String[] b)
		{
			TimeValue k = TimeValue.j(a, b, true, true, this.culture);
			if (System.Convert.ToBoolean(k == null))
				k = TimeValue.v(a, this.culture);
			return k;
		}
		/// <summary>
		/// Returns the base tick count added to parsed times; a negative stored value is replaced
		/// once by DefaultValues2.n and kept for later calls.
		/// </summary>
		public long GetEmptyDateTicks()
		{
			if (System.Convert.ToBoolean(this.emptyDateTicks < 0))
				this.emptyDateTicks = DefaultValues2.n;
			return this.emptyDateTicks;
		}

		/// <summary>
		/// Converts a configured empty-date string with DateTimeParameterValue.u and the pattern
		/// "MMM/dd/yyyy", returning its x() ticks; text for which StringUtil.uu is true, or a
		/// CodedException, gives -1, the unset marker GetEmptyDateTicks checks for.
		/// </summary>
		private static long ParseEpochTicks(System.String a)
		{
			if (System.Convert.ToBoolean(StringUtil.uu(a)))
				return -1;

			try
			{
				DateTimeParameterValue b = DateTimeParameterValue.u(a, "MMM/dd/yyyy");
				return b.x();
			}
			catch (CodedException)
			{
				return -1;
			}
		}

		/// <summary>
		/// Parses time text shaped like [days.]hours:minutes[:seconds[.fraction]] with an optional
		/// trailing suffix into ticks added to base b; whole days from hours above 23 go to L. Text
		/// for which StringUtil.uu is true gives a value built from b alone, and text without a
		/// colon is an error. When k is set, a "pm" or "am" suffix adjusts through u(12) or u(-12),
		/// and any other suffix is read as an offset applied through Vn; when k is false the suffix
		/// is ignored.
		/// </summary>
		public static DateTimeParameterValue ParseDateTimeWithOffset(System.String a, long b, bool k)
		{
			if (System.Convert.ToBoolean(StringUtil.uu(a)))
				return new DateTimeParameterValue(b);

			int l = a.Length;
			int m = 0;
			int y = a.IndexOf(':');
			if (System.Convert.ToBoolean(y == -1))
			{
				const ErrorCode z = ErrorCode.ParseError;
				const string ab = "Error parsing date value [{0}].";
				System.Object[] ad = new System.Object[1];
				ad[0] = a;
				throw CacheErrorFactory.W(z, ab, ad);
			}

			m = y + 1;
			int ah = a.IndexOf('.');
			// A '.' before the first colon separates days from hours; one after it belongs to the
			// seconds and is found by the scan below instead.
			if (System.Convert.ToBoolean(ah > y))
				ah = -1;
			int ak = a.IndexOf(':', m);
			if (System.Convert.ToBoolean(ak > -1))
				m = ak + 1;

			// Example "10:30:15.5 PM": y is 2, the '.' at 8 lies after the colon so ah becomes -1,
			// ak is 5, the scan from 6 sets am to 8 and stops at the space at 10, so ao is 10 and
			// the suffix starts at 11. The parts then read hours "10", minutes "30", seconds "15"
			// and a fraction padded to "500".
			int am = -1;
			int ao = -1;
			for (; System.Convert.ToBoolean(m < l); m++)
			{
				char aq = a[m];
				if (System.Convert.ToBoolean(aq == '.'))
				{
					am = m;
				}
				else if (System.Convert.ToBoolean(aq == ' '))
				{
					break;
				}
				else if (System.Convert.ToBoolean(aq < '0' || aq > '9'))
				{
					break;
				}
			}

			// Without a fraction dot, the scan's stop position ends the last field: it closes the
			// minutes when there was no second colon and the seconds otherwise; with a dot it
			// closes the fraction.
			if (System.Convert.ToBoolean(am == -1))
			{
				if (System.Convert.ToBoolean(ak == -1))
					ak = m;
				else
					am = m;
			}
			else
			{
				ao = m;
			}

			for (; System.Convert.ToBoolean(m < l); m++)
			{
				if (System.Convert.ToBoolean(a[m] != ' '))
					break;
			}

			// Default sign for an offset suffix; a leading '-' later negates both offset hours and
			// minutes.
			char ar = '+';
			if (System.Convert.ToBoolean(m < l))
			{
				if (System.Convert.ToBoolean(a[m] == '-'))
				{
					ar = '-';
					++m;
				}
				else if (System.Convert.ToBoolean(a[m] == '+'))
				{
					++m;
				}
			}

			System.String at = null;
			if (System.Convert.ToBoolean(m < l))
				at = StringSlice.s(a, m, l);
			m = 0;
			// A 'T' before the first colon marks where the time text starts, so a date prefix in
			// front of it is skipped.
			int au = a.IndexOf('T');
			if (System.Convert.ToBoolean(au > 0 && (System.Convert.ToBoolean(au < y))))
				m = au + 1;
			System.String ax = null;
			System.String ay = null;
			System.String ba = null;
			System.String bb = null;
			if (System.Convert.ToBoolean(ah > 0))
			{
				bb = StringSlice.s(a, m, ah);
				m = ah + 1;
			}
			System.String bc = StringSlice.s(a, m, y);
			// Only the text after the last space before the first colon is read as hours, so a
			// date prefix separated by a space is dropped as well.
			int bd = bc.LastIndexOf(" ");
			if (System.Convert.ToBoolean(bd > -1))
				bc = StringSlice.h(bc, bd + 1);
			m = y + 1;

			if (System.Convert.ToBoolean(ak > 0))
			{
				ax = StringSlice.s(a, m, ak);
				m = ak + 1;
			}
			if (System.Convert.ToBoolean(am > 0))
			{
				ay = StringSlice.s(a, m, am);
				m = am + 1;
			}
			if (System.Convert.ToBoolean(ao > 0))
			{
				ba = StringSlice.s(a, m, ao);
				// The fraction is padded or cut to three digits so it reads as milliseconds: "5"
				// becomes "500" and "12345" becomes "123".
				char[] be = new char[3];
				int bf = 0;
				for (; System.Convert.ToBoolean(bf < 3); bf++)
				{
					if (System.Convert.ToBoolean(bf < ba.Length))
						be[bf] = ba[bf];
					else
						be[bf] = '0';
				}
				ba = new string(be);
			}
			try
			{
				int bg = bb == null ? 0 : int.Parse(bb);
				int bh = int.Parse(bc) + bg * 24;
				int bi = ax == null ? 0 : int.Parse(ax);
				int bj = ay == null ? 0 : int.Parse(ay);
				int bk = ba == null ? 0 : int.Parse(ba);
				int bl = bh % 24;
				// Ticks at 10,000,000 per second and 10,000 per millisecond, plus base b; only
				// hours modulo 24 go into the ticks, and the whole days are passed to L.
				long bm = bl * 10000000L * 3600L + bi * 10000000L * 60L +
					bj * 10000000L + bk * 10000L + b;
				DateTimeParameterValue bn = new DateTimeParameterValue(bm, false);
				bn.L(bh / 24);
				if (System.Convert.ToBoolean(k && !StringUtil.uu(at)))
				{
					if (System.Convert.ToBoolean(StringUtil.nk("pm", at)))
					{
						// A "pm" suffix calls u(12) unless the hour is already 12; an "am" suffix
						// calls u(-12) only for hour 12.
						if (bl != 12)
							bn.u(12);
					}
					else if (System.Convert.ToBoolean(StringUtil.nk("am", at)))
					{
						if (bl == 12)
							bn.u(-12);
					}
					else
					{
						// Other suffixes are offsets: "z" becomes "0000", colons are removed, more
						// than four characters is an error, and shorter text is padded with '0' on
						// the right. Example "+05:30" becomes "0530", giving 5 hours and 30
						// minutes for Vn; "-05:30" negates both.
						if (System.Convert.ToBoolean(StringUtil.nk("z", at)))
							at = "0000";
						at = StringUtil.aE(at, ":", "");
						if (System.Convert.ToBoolean(at.Length > 4))
						{
							const ErrorCode bo = ErrorCode.ParseError;
							const string bp = "Error parsing date value [{0}].";
							System.Object[] bq = new System.Object[1];
							bq[0] = a;
							throw CacheErrorFactory.W(bo, bp, bq);
						}
						char[] br = new char[4];
						int bs = 0;
						for (; System.Convert.ToBoolean(bs < 4); bs++)
						{
							if (System.Convert.ToBoolean(bs < at.Length))
								br[bs] = at[bs];
							else
								br[bs] = '0';
						}
						at = new string(br);
						int bt = int.Parse(StringSlice.s(at, 0, 2));
						int bu = int.Parse(StringSlice.s(at, 2, 4));
						if (System.Convert.ToBoolean(ar == '-'))
						{
							bt = -bt;
							bu = -bu;
						}
						bn = bn.Vn(bt, bu, 0);
					}
				}
				return bn;
			}
			catch (System.Exception bv)
			{
				// Any failure while reading the parts, including the length check above, is
				// rewrapped as a coded parse error with the original text.
				System.Exception l4 = bv;
				const ErrorCode l5 = ErrorCode.ParseError;
				System.Exception l6 = l4;
				const string l7 = "Error parsing date value [{0}].";
				System.Object[] l8 = new System.Object[1];
				l8[0] = a;

				throw CacheErrorFactory.t(l5, l6, l7, l8);
			}
		}

		/// <summary>
		/// Accepts only plain digits, since NumberStyles.None rejects signs, spaces and separators;
		/// other text gives null so ParseTime tries its next form. Mode 1 adds the number to base b
		/// as ticks, mode 2 passes it to DateTimeParameterValue.k with true, and any other mode
		/// gives null.
		/// </summary>
		private static DateTimeParameterValue ParseEpochDate(System.String a, long b, int k)
		{
			long l;
			if (System.Convert.ToBoolean(!System.Int64.TryParse(a, System.Globalization.NumberStyles.None, null, out l)))
				return null;
			if (System.Convert.ToBoolean(1 == k))
			{
				l += b;
				return new DateTimeParameterValue(l, false);
			}
			else if (System.Convert.ToBoolean(2 == k))
			{
				return DateTimeParameterValue.k(l, true);
			}
			return null;
		}

		/// <summary>
		/// Same digit check as ParseEpochDate. Mode 1 reads the number as ticks, divides by 10,000
		/// to get milliseconds and splits them: 36,610,000,000 ticks give 3,661,000 ms, so 1 hour,
		/// 1 minute, 1 second and 0 ms. Mode 2 reads it as milliseconds through
		/// TimeSpan.FromMilliseconds.
		/// </summary>
		private static TimeValue ParseEpochTime(System.String a, int b)
		{
			long k;
			if (System.Convert.ToBoolean(!System.Int64.TryParse(a, System.Globalization.NumberStyles.None, null, out k)))
				return null;
			if (System.Convert.ToBoolean(1 == b))
			{
				long l = k / 10000L;
				int m = (int) (l / 1000L / 3600L);
				int y = (int) (l / 1000L % 3600L) / 60;
				int z = (int) (l / 1000L % 3600L) % 60;
				int ab = (int) (l % 1000L);
				return TimeValue.N(m, y, z, ab);
			}
			else if (System.Convert.ToBoolean(2 == b))
			{
				return TimeValue.Y(System.TimeSpan.FromMilliseconds(k));
			}
			return null;
		}

		/// <summary>
		/// Uses only the hours, minutes, seconds and milliseconds of ParseDuration's result
		/// (indexes 4 to 7), adding them as ticks to base b; whole days from hours above 23 go to
		/// L, so an hours value of 26 puts 2 hours in the ticks and calls L(1).
		/// </summary>
		private static DateTimeParameterValue ParseDurationDate(System.String a, long b)
		{
			int[] k = ParseDuration(a);
			int l = k[4];
			int m = k[5];
			int y = k[6];
			int z = k[7];
			int ab = l % 24;
			long ad = ab * 10000000L * 3600L + m * 10000000L * 60L +
				y * 10000000L + z * 10000L + b;
			DateTimeParameterValue ah = new DateTimeParameterValue(ad, false);
			ah.L(l / 24);
			return ah;
		}

		/// <summary>
		/// Passes the same four duration parts, indexes 4 to 7, straight to TimeValue.N.
		/// </summary>
		private static TimeValue ParseDurationTime(System.String a)
		{
			int[] b = ParseDuration(a);
			int k = b[4];
			int l = b[5];
			int m = b[6];
			int y = b[7];
			return TimeValue.N(k, l, m, y);
		}

		/// <summary>
		/// Resolves a culture name, falling back to the current culture when StringUtil.uu is true
		/// for it.
		/// </summary>
		public static System.Globalization.CultureInfo GetCurrentCulture(System.String a)
		{
			return GetCulture(a, System.Globalization.CultureInfo.CurrentCulture);
		}
		/// <summary>
		/// As GetCurrentCulture, with the invariant culture as the fallback.
		/// </summary>
		public static System.Globalization.CultureInfo GetInvariantCulture(System.String a)
		{
			return GetCulture(a, System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Returns b when StringUtil.uu is true for the name, the current culture when
		/// StringSlice.F(a, "Current") is true, the invariant culture for "invariant" in any letter
		/// case, and otherwise CultureInfo.GetCultureInfo(a), which throws CultureNotFoundException
		/// for unknown names.
		/// </summary>
		private static System.Globalization.CultureInfo GetCulture(System.String a, System.Globalization.CultureInfo b)
		{
			if (System.Convert.ToBoolean(StringUtil.uu(a)))
				return b;
			if (System.Convert.ToBoolean(StringSlice.F(a, "Current")))
				return System.Globalization.CultureInfo.CurrentCulture;
			if (System.Convert.ToBoolean(a.ToLowerInvariant().Equals("invariant")))
				return System.Globalization.CultureInfo.InvariantCulture;
			return System.Globalization.CultureInfo.GetCultureInfo(a);
		}

		/// <summary>
		/// Reads an ISO 8601-style duration into eight integers: a sign flag set to 1 when any '-'
		/// appears, years, months, days, hours, minutes, seconds and milliseconds. The input is
		/// trimmed and upper-cased and must start with "P" or "-P". Other characters go to the
		/// TextBuilder through ZT, and each designator letter parses its text with Int32.Parse and
		/// then calls B(0, Y()); 'M' means months before a 'T' and minutes after it.
		/// </summary>
		private static int[] ParseDuration(System.String a)
		{
			if (System.Convert.ToBoolean(StringUtil.uu(a)))
			{
				System.Object[] l1 = new System.Object[1];
				l1[0] = "";
				throw CacheErrorFactory.W(ErrorCode.ParseError, "Error parsing date value [{0}].", l1);
			}
			String b = a.Trim().ToUpper();
			if (System.Convert.ToBoolean(!(b.StartsWith("P")) && (!(b.StartsWith("-P")))))
			{
				System.Object[] l2 = new System.Object[1];
				l2[0] = a;
				throw CacheErrorFactory.W(ErrorCode.ParseError, "Error parsing date value [{0}].", l2);
			}
			int k = 0;
			int l = 0;
			int m = 0;
			int y = 0;
			int z = 0;
			int ab = 0;
			int ad = 0;
			int ah = 0;
			bool ak = false;
			TextBuilder am = new TextBuilder();
			char[] ao = b.ToCharArray();
			foreach (char aq in ao)
			{
				if (System.Convert.ToBoolean(aq == '-'))
				{
					k = 1;
				}
				else if (System.Convert.ToBoolean(aq == 'P'))
				{
					continue;
				}
				else if (System.Convert.ToBoolean(aq == 'Y'))
				{
					l = System.Int32.Parse(am.ToString());
					am.B(0, am.Y());
				}
				else if (System.Convert.ToBoolean(aq == 'M' && !ak))
				{
					m = System.Int32.Parse(am.ToString());
					am.B(0, am.Y());
				}
				else if (System.Convert.ToBoolean(aq == 'D'))
				{
					y = System.Int32.Parse(am.ToString());
					am.B(0, am.Y());
				}
				else if (System.Convert.ToBoolean(aq == 'T'))
				{
					ak = true;
				}
				else if (System.Convert.ToBoolean(aq == 'H'))
				{
					z = System.Int32.Parse(am.ToString());
					am.B(0, am.Y());
				}
				else if (System.Convert.ToBoolean(aq == 'M' && ak))
				{
					ab = System.Int32.Parse(am.ToString());
					am.B(0, am.Y());
				}
				else if (System.Convert.ToBoolean(aq == 'S'))
				{
					String ar = am.ToString();
					int at = ar.IndexOf(".");
					if (System.Convert.ToBoolean(at > -1))
					{
						ad = System.Int32.Parse(StringSlice.s(ar, 0, at));
						// The part from the dot onward is prefixed with "0", parsed with the
						// invariant culture, scaled by 1000 and truncated, so a fraction of .25
						// yields 250 milliseconds.
						ah = (int) (1000 * System.Double.Parse("0" + StringSlice.s(ar, at, ar.Length), System.Globalization.CultureInfo.InvariantCulture));
					}
					else
					{
						ad = System.Int32.Parse(ar);
					}
					am.B(0, am.Y());
				}
				else
				{
					am.ZT(aq);
				}
			}

			int[] au = new int[] { k, l, m, y, z, ab, ad, ah };
			return au;
		}

		/// <summary>
		/// Returns the date without its timezone. Zulu or GMT are considered timezones.
		/// </summary>
		private static System.String RemoveTimeZone(System.String a)
		{
			// Scans from the end for the last zone marker: 'Z', 'z', '+', a '-' with a colon at or
			// before it, or a 't'/'T' for which StringUtil.F reports "gmt" over the three
			// characters ending there; the text before the marker is returned. Requiring a colon
			// for '-' keeps the hyphens of a date with no time from being read as an offset.
			// Example "10:20:30+02:00" cuts at '+' and returns "10:20:30".
			int b = -1;
			for (int k = a.Length - 1; System.Convert.ToBoolean(k >= 0); k--)
			{
				char l = a[k];
				if (System.Convert.ToBoolean(l == 't' || l == 'T'))
				{
					if (System.Convert.ToBoolean(k >= 2))
					{
						if (System.Convert.ToBoolean(StringUtil.F(a, k - 2, "gmt", 0, 3)))
						{
							b = k - 2;
							break;
						}
					}
				}
				else if (System.Convert.ToBoolean(l == 'Z' || l == 'z' || l == '+' || (l == '-' && a.LastIndexOf(':', k) > -1)))
				{
					b = k;
					break;
				}
			}

			if (System.Convert.ToBoolean(b > -1))
				return StringSlice.s(a, 0, b);
			return a;
		}

		/// <summary>
		/// Null gives default b without scaling; strings go through ParseString with code 7, so
		/// ParseDecimal's NaN, empty and replaceInvalidValues rules apply; other values go through
		/// ToDecimal.
		/// </summary>
		public System.Object ConvertDecimalValue(System.Object a, decimal b, int k)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 7, k);
			return this.ToDecimal(a, k);
		}


		/// <summary>
		/// Converts to decimal and applies scale b: date values contribute tick counts (x() for
		/// DateTimeParameterValue, Ticks for DateTime and TimeSpan), short, int and long are cast
		/// directly, and anything else goes through Convert.ToDecimal, which throws for types it
		/// cannot convert.
		/// </summary>
		public decimal ToDecimal(System.Object a, int b)
		{
			decimal k;
			if (System.Convert.ToBoolean(a is decimal))
			{
				k = (decimal) a;
			}
			else if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				k = System.Convert.ToDecimal(((DateTimeParameterValue) a).x());
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				k = System.Convert.ToDecimal(((System.DateTime) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				k = System.Convert.ToDecimal(((System.TimeSpan) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.Int16))
			{
				k = (decimal) ((short) a);
			}
			else if (System.Convert.ToBoolean(a is System.Int32))
			{
				k = (decimal) ((int) a);
			}
			else if (System.Convert.ToBoolean(a is System.Int64))
			{
				k = (decimal) ((long) a);
			}
			else
				k = System.Convert.ToDecimal(a);
			return this.ApplyScale(b, ref k);
		}

		/// <summary>
		/// Scale 0 makes RoundDouble return the value unrounded.
		/// </summary>
		public System.Object ConvertDoubleValue(System.Object a, double b)
		{
			return this.ConvertDouble(a, b, 0);
		}
		public System.Object ConvertDouble(System.Object a, double b, int k)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 8, k);
			return this.ToDouble(a, k);
		}
		/// <summary>
		/// Date values become their tick counts; the result is rounded to scale b by RoundDouble.
		/// </summary>
		public double ToDouble(System.Object a, int b)
		{
			double k;
			if (System.Convert.ToBoolean(a is System.Double))
			{
				k = (double) a;
			}
			else if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				k = ((DateTimeParameterValue) a).x();
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				k = System.Convert.ToDouble(((System.DateTime) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				k = System.Convert.ToDouble(((System.TimeSpan) a).Ticks);
			}
			else
				k = System.Convert.ToDouble(a);
			return RoundDouble(b, ref k);
		}
		/// <summary>
		/// Scale 0 makes RoundSingle return the value unrounded.
		/// </summary>
		public System.Object ConvertSingleValue(System.Object a, float b)
		{
			return this.ConvertSingle(a, b, 0);
		}
		public System.Object ConvertSingle(System.Object a, float b, int k)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 15, k);
			return this.ToSingle(a, k);
		}
		public float ToSingle(System.Object a, int b)
		{
			float k;
			if (System.Convert.ToBoolean(a is System.Single))
			{
				k = (float) a;
			}
			else if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				k = ((DateTimeParameterValue) a).x();
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				k = System.Convert.ToSingle(((System.DateTime) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				k = System.Convert.ToSingle(((System.TimeSpan) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.Double))
			{
				k = (float) (double) a;
			}
			else
				k = System.Convert.ToSingle(a);
			return RoundSingle(b, ref k);
		}
		/// <summary>
		/// Null gives b, strings use ParseString code 11, boxed ints are returned unchanged, and
		/// other values go through ToInt32.
		/// </summary>
		public System.Object ConvertInt32(System.Object a, int b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 11, 0);
			if (System.Convert.ToBoolean(a is System.Int32))
				return a;
			return this.ToInt32(a);
		}
		/// <summary>
		/// Date values contribute tick counts; DateTime and TimeSpan ticks go through
		/// Convert.ToInt32, which throws OverflowException for counts outside the int range.
		/// </summary>
		public int ToInt32(System.Object a)
		{
			int b;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				b = (int) ((DateTimeParameterValue) a).x();
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				b = System.Convert.ToInt32(((System.DateTime) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				b = System.Convert.ToInt32(((System.TimeSpan) a).Ticks);
			}
			else
				b = System.Convert.ToInt32(a);
			return b;
		}
		/// <summary>
		/// Null gives b, strings use ParseString code 12, boxed longs are returned unchanged, and
		/// other values go through ToInt64.
		/// </summary>
		public System.Object ConvertInt64(System.Object a, long b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 12, 0);
			if (System.Convert.ToBoolean(a is System.Int64))
				return a;
			return this.ToInt64(a);
		}
		/// <summary>
		/// Date values contribute tick counts; other values go through Convert.ToInt64, which
		/// rounds floating-point input to the nearest integer, halves to even.
		/// </summary>
		public long ToInt64(System.Object a)
		{
			long b;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				b = ((DateTimeParameterValue) a).x();
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				b = System.Convert.ToInt64(((System.DateTime) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				b = System.Convert.ToInt64(((System.TimeSpan) a).Ticks);
			}
			else
				b = System.Convert.ToInt64(a);
			return b;
		}
		/// <summary>
		/// Null gives b, strings use ParseString code 10, boxed shorts are returned unchanged, and
		/// other values go through ToInt16.
		/// </summary>
		public System.Object ConvertInt16(System.Object a, short b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 10, 0);
			if (System.Convert.ToBoolean(a is System.Int16))
				return a;
			return this.ToInt16(a);
		}
		public short ToInt16(System.Object a)
		{
			short b;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				b = (short) ((DateTimeParameterValue) a).x();
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				b = System.Convert.ToInt16(((System.DateTime) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				b = System.Convert.ToInt16(((System.TimeSpan) a).Ticks);
			}
			else
				b = System.Convert.ToInt16(a);
			return b;
		}
		/// <summary>
		/// Null gives b and boxed bytes are returned unchanged; strings are sent to ParseString
		/// with code 14, and other values go through ToByte.
		/// </summary>
		public System.Object ConvertByteOrDefault(System.Object a, byte b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 14, 0);
			if (System.Convert.ToBoolean(a is System.Byte))
				return a;
			return this.ToByte(a);
		}
		public byte ToByte(System.Object a)
		{
			byte b;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				b = (byte) ((DateTimeParameterValue) a).x();
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				b = System.Convert.ToByte(((System.DateTime) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				b = System.Convert.ToByte(((System.TimeSpan) a).Ticks);
			}
			else
				b = System.Convert.ToByte(a);
			return b;
		}
		/// <summary>
		/// Null gives b; strings are decoded per binaryFormat through ParseString code 1; a byte
		/// array is returned unchanged and a single byte becomes a one-element array; other types
		/// get a coded error.
		/// </summary>
		public System.Object ConvertBinary(System.Object a, byte[] b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 1, 0);
			if (System.Convert.ToBoolean(a is System.Byte[]))
				return a;
			if (System.Convert.ToBoolean(a is System.Byte))
			{
				byte[] k = new byte[1];
				k[0] = (byte) a;
				return k;
			}
			const ErrorCode l = ErrorCode.ParseError;
			System.String l16 = MessageFormatter.Op("It doesn't support to convert the '{0}' to '{1}'.", new System.Object[] { a.GetType().ToString(), "BINARY" });
			throw CacheErrorFactory.W(l, l16, new System.Object[0]);
		}
		/// <summary>
		/// Null gives k and byte arrays pass through; strings go to StringUtil.Ew with encoding b,
		/// or Encoding.Default when b is null; anything else throws through MessageFormatter.i.
		/// </summary>
		public System.Byte[] ConvertToBytes(System.Object a, System.Text.Encoding b, byte[] k)
		{
			if (System.Convert.ToBoolean(a == null))
				return k;
			if (System.Convert.ToBoolean(a is System.Byte[]))
				return (System.Byte[]) a;
			if (System.Convert.ToBoolean(a is System.String))
			{
				if (System.Convert.ToBoolean(b == null))
					b = System.Text.Encoding.Default;
				return StringUtil.Ew((System.String) a, b);
			}
			const string l = "sql:function";
			const string l16 = "Unable to cast [{0}] to a binary.";
			System.Object[] l17 = new System.Object[1];
			l17[0] = a.ToString();
			throw MessageFormatter.i(l, l16, l17);
		}

		/// <summary>
		/// Null gives b, strings use ParseString code 3, boxed booleans are returned unchanged, and
		/// other values go through ToBoolean.
		/// </summary>
		public System.Object ConvertBoolean(System.Object a, bool b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 3, 0);
			if (System.Convert.ToBoolean(a is System.Boolean))
				return a;
			return this.ToBoolean(a);
		}
		/// <summary>
		/// Date values are true when their tick count is non-zero; numeric values go through
		/// Convert.ToBoolean, which also treats non-zero as true.
		/// </summary>
		public bool ToBoolean(System.Object a)
		{
			bool b;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				long k = ((DateTimeParameterValue)a).x();
				b = Convert.ToBoolean(k!=0);
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				b = System.Convert.ToBoolean(((System.DateTime) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				b = System.Convert.ToBoolean(((System.TimeSpan) a).Ticks);
			}
			else
				b = System.Convert.ToBoolean(a);
			return b;
		}

		public System.Object ConvertDate(System.Object a, DateTimeParameterValue b)
		{
			return this.ConvertDateWithKind(a, b, false);
		}
		/// <summary>
		/// Converts to a date-time value with kind flag k: strings go through ParseString code 6
		/// with k, DateTimeParameterValue passes through, a TimeValue is placed on a fixed base
		/// day, numbers are converted to long by ConvertInt64 and, like TimeSpan ticks, handed to
		/// DateTimeParameterValue.Y with !k, and a DateTime is wrapped. Other types get a coded
		/// error.
		/// </summary>
		public System.Object ConvertDateWithKind(System.Object a, DateTimeParameterValue b, bool k)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 6, 0, k);
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
				return a;
			else if (System.Convert.ToBoolean(a is TimeValue))
			{
				TimeValue l = (TimeValue) a;
				DateTimeParameterValue m = new DateTimeParameterValue(1970, 1, 1, l.Kn(), l.Kg(), l.Ky(), l.Kl());
				m.Nc(0); // force to be time
				return m;
			}
			else if (System.Convert.ToBoolean(a is System.Single || a is System.Double || a is System.Int32 || a is System.Int16 || a is System.Byte || a is System.Int64))
			{
				long y = (long)ConvertInt64(a, 0L);
				return DateTimeParameterValue.Y(y, !k);
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				return new DateTimeParameterValue((System.DateTime) a);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				long y = ((System.TimeSpan) a).Ticks;
				return DateTimeParameterValue.Y(y, !k);
			}
			const ErrorCode l16 = ErrorCode.ParseError;
			System.String l17 = MessageFormatter.Op("It doesn't support to convert the '{0}' to '{1}'.", new System.Object[] { a.GetType().ToString(), "Date" });
			throw CacheErrorFactory.W(l16, l17, new System.Object[0]);
		}

		/// <summary>
		/// Strings are parsed with code 5; a DateTimeParameterValue whose sE() is 1 is returned
		/// unchanged and any other is rebuilt from its u(), v() and o() parts; other types get a
		/// coded error.
		/// </summary>
		public System.Object ConvertDateOnly(System.Object a, DateTimeParameterValue b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 5, 0);
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
			{
				DateTimeParameterValue k = (DateTimeParameterValue) a;
				if (System.Convert.ToBoolean(k.sE() == 1))
					return k;
				return new DateTimeParameterValue(k.u(), k.v(), k.o());
			}
			const ErrorCode l = ErrorCode.ParseError;
			System.String l16 = MessageFormatter.Op("It doesn't support to convert the '{0}' to '{1}'.", new System.Object[] { a.GetType().ToString(), "Date" });
			throw CacheErrorFactory.W(l, l16, new System.Object[0]);
		}
		/// <summary>
		/// Backs code 17: strings go to ParseTime through ParseString, DateTimeParameterValue and
		/// TimeValue pass through, numbers and TimeSpan ticks become a DateTimeParameterValue built
		/// from a long, and a DateTime is wrapped.
		/// </summary>
		public System.Object ConvertDateTime(System.Object a, DateTimeParameterValue b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;

			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 17, 0);
			if (System.Convert.ToBoolean(a is DateTimeParameterValue || a is TimeValue))
				return a;
			if (System.Convert.ToBoolean(a is System.Single || a is System.Double || a is System.Int32 || a is System.Int16 || a is System.Byte || a is System.Int64))
			{
				long k = (long)ConvertInt64(a, 0L);
				return new DateTimeParameterValue(k);
			}
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
			{
				return new DateTimeParameterValue(((System.TimeSpan) a).Ticks);
			}
			else if (System.Convert.ToBoolean(a is System.DateTime))
			{
				return new DateTimeParameterValue((System.DateTime) a);
			}
			const ErrorCode l16 = ErrorCode.ParseError;
			System.String l17 = MessageFormatter.Op("It doesn't support to convert the '{0}' to '{1}'.", new System.Object[] { a.GetType().ToString(), "Date" });
			throw CacheErrorFactory.W(l16, l17, new System.Object[0]);
		}
		/// <summary>
		/// Strings go to ParseGuid and Guids pass through. A 16-byte array is read as big-endian
		/// integers for the first three fields (four, two and two bytes) with the last eight bytes
		/// copied in order, so bytes 00 01 02 03 give a first field of 0x00010203. Other types get
		/// a coded error.
		/// </summary>
		public System.Object ConvertGuid(System.Object a)
		{
			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseGuid((System.String) a);
			if (System.Convert.ToBoolean(a is System.Guid))
				return a;
			if (System.Convert.ToBoolean(a is System.Byte[] && ((System.Byte[]) a).Length == 16))
			{
				byte[] k = (byte[]) a;
				int l = (int) (4278190080L & (k[0] << 24)) | (16711680 & (k[1] << 16)) | (65280 & (k[2] << 8)) | (255 & k[3]);
				int m = (65280 & (k[4] << 8)) | (255 & k[5]);
				int y = (65280 & (k[6] << 8)) | (255 & k[7]);
				byte[] z = new byte[8];
				System.Array.Copy(k, 8, z, 0, 8);
				return new System.Guid(l, (short) m, (short) y, z);
			}
			const ErrorCode l16 = ErrorCode.ParseError;
			System.String l17 = MessageFormatter.Op("It doesn't support to convert the '{0}' to '{1}'.", new System.Object[] { a.GetType().ToString(), "UUID" });
			throw CacheErrorFactory.W(l16, l17, new System.Object[0]);
		}

		/// <summary>
		/// Strings pass unchanged through ParseString code 16; other values are rendered by
		/// FormatDateValue with the pattern suited to their kind.
		/// </summary>
		public System.String ConvertString(System.Object a, System.String b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;
			if (System.Convert.ToBoolean(a is System.String))
				return (string)this.ParseString((System.String) a, 16, 0);
			return this.FormatDateValue(a);
		}

		/// <summary>
		/// Null gives b, strings use ParseString code 14, and boxed sbytes pass through; other
		/// values follow the same tick rules as the ToX helpers, inline, before Convert.ToSByte.
		/// </summary>
		private System.Object ConvertSByte(System.Object a, sbyte b)
		{
			if (System.Convert.ToBoolean(a == null))
				return b;
			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString(a.ToString(), 14, 0);
			if (System.Convert.ToBoolean(a is System.SByte))
				return a;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
				return (sbyte) ((DateTimeParameterValue) a).x();
			else if (System.Convert.ToBoolean(a is System.DateTime))
				return System.Convert.ToSByte(((System.DateTime) a).Ticks);
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
				return System.Convert.ToSByte(((System.TimeSpan) a).Ticks);
			return System.Convert.ToSByte(a);
		}
		/// <summary>
		/// Default b arrives boxed and is unboxed with a byte cast, so callers must box a byte
		/// exactly; other inputs follow the same rules as ConvertSByte with byte conversions.
		/// </summary>
		private System.Object ConvertByte(System.Object a, System.Object b)
		{
			if (System.Convert.ToBoolean(a == null))
				return (byte) b;
			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 2, 0);
			if (System.Convert.ToBoolean(a is System.Byte))
				return a;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
				return (byte) ((DateTimeParameterValue) a).x();
			else if (System.Convert.ToBoolean(a is System.DateTime))
				return System.Convert.ToByte(((System.DateTime) a).Ticks);
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
				return System.Convert.ToByte(((System.TimeSpan) a).Ticks);
			return System.Convert.ToByte(a);
		}
		/// <summary>
		/// Same pattern as ConvertByte for ushort; ParseValueWithUtc boxes (ushort)0 to match the
		/// unboxing cast, and ConvertUInt32 and ConvertUInt64 below follow it with uint and ulong.
		/// </summary>
		private System.Object ConvertUInt16(System.Object a, System.Object b)
		{
			if (System.Convert.ToBoolean(a == null))
				return (ushort) b;
			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 18, 0);
			if (System.Convert.ToBoolean(a is System.UInt16))
				return a;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
				return (ushort) ((DateTimeParameterValue) a).x();
			else if (System.Convert.ToBoolean(a is System.DateTime))
				return System.Convert.ToUInt16(((System.DateTime) a).Ticks);
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
				return System.Convert.ToUInt16(((System.TimeSpan) a).Ticks);
			return System.Convert.ToUInt16(a);
		}
		private System.Object ConvertUInt32(System.Object a, System.Object b)
		{
			if (System.Convert.ToBoolean(a == null))
				return(uint) b;
			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 19, 0);
			if (System.Convert.ToBoolean(a is System.UInt32))
				return a;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
				return(uint) ((DateTimeParameterValue) a).x();
			else if (System.Convert.ToBoolean(a is System.DateTime))
				return System.Convert.ToUInt32(((System.DateTime) a).Ticks);
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
				return System.Convert.ToUInt32(((System.TimeSpan) a).Ticks);
			return System.Convert.ToUInt32(a);
		}
		private System.Object ConvertUInt64(System.Object a, System.Object b)
		{
			if (System.Convert.ToBoolean(a == null))
				return(ulong) b;
			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 20, 0);
			if (System.Convert.ToBoolean(a is System.UInt64))
				return a;
			if (System.Convert.ToBoolean(a is DateTimeParameterValue))
				return(ulong) ((DateTimeParameterValue) a).x();
			else if (System.Convert.ToBoolean(a is System.DateTime))
				return System.Convert.ToUInt64(((System.DateTime) a).Ticks);
			else if (System.Convert.ToBoolean(a is System.TimeSpan))
				return System.Convert.ToUInt64(((System.TimeSpan) a).Ticks);
			return System.Convert.ToUInt64(a);
		}

		/// <summary>
		/// Strings map through ParseString code 1001 to ParseType, Type objects pass through, and
		/// anything else gets a coded error.
		/// </summary>
		private System.Object ConvertType(System.Object a)
		{
			if (System.Convert.ToBoolean(a == null))
				return null;
			if (System.Convert.ToBoolean(a is System.String))
				return this.ParseString((System.String) a, 1001, 0);
			if (System.Convert.ToBoolean(a is System.Type))
				return a;
			const ErrorCode l = ErrorCode.ParseError;
			System.String l16 = MessageFormatter.Op("It doesn't support to convert the '{0}' to '{1}'.", new System.Object[] { a.GetType().ToString(), "Type" });
			throw CacheErrorFactory.W(l, l16, new System.Object[0]);
		}
		#endregion
	}
}
