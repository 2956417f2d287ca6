/*
 * Converts strings to typed values chosen by a numeric type id, and converts values back to text,
 * using per-instance options for culture, date formats and date-time handling. The static
 * constructor builds Default from ConnectorRegistry.ConfigurationLookup, and Clone copies each
 * option into a new instance. Integer parsing tries the signed type first and then the unsigned
 * conversion, keeping its bit pattern. Dates go through each configured format and then a
 * culture-based parse, on one static DateTimeValue guarded by a lock.
 */
namespace QueryEngine
{
	using System;
	using System.Globalization;

	/// <summary>
	/// Converts string values to typed values and typed values back to strings.
	/// </summary>
	internal class ValueConverter
	{
		//-------------------------------------------------------------------------
		// Constructors
		//-------------------------------------------------------------------------
		static ValueConverter()
		{
			Default = new ValueConverter();
			Default.implicitTimes = ConnectorRegistry.ConfigurationLookup.q(SettingKey.ImplicitTimes, true);
			Default.dateFormats = ConnectorRegistry.ConfigurationLookup.n(SettingKey.DateFormats, new string[0]);
			Default.culture = ResolveCulture();
		}

		/// <summary>
		/// Gets the culture for conversion.
		/// </summary>
		public static System.Globalization.CultureInfo ResolveCulture()
		{
			var m = System.Globalization.CultureInfo.InvariantCulture;

			//Get the culture to use based on the global properties.
			if (resolvedCulture == null)
			{
				// The result is cached in a static field, so a Culture setting changed after the
				// first call is not seen.
				var d = ConnectorRegistry.ConfigurationLookup.s(SettingKey.Culture, null);
				if (!MetadataHelper.Hs(d))
				{
					try
					{
						// Only MetadataException is caught here, and in that case the invariant
						// culture is used below.
						resolvedCulture = ResolveCultureName(d);
					}
					catch (MetadataException)
					{
					}
				}
				if (resolvedCulture == null)
				{
					resolvedCulture = m;
				}
			}

			//Return the resolved culture.
			return resolvedCulture;
		}

		private ValueConverter()
		{
			this.implicitTimes = false;
			adjustDateTimes = false;
			dateFormats = new string[0];
			this.nullUnknown = false;
		}

		public ValueConverter Clone()
		{
			ValueConverter o = new ValueConverter();
			o.implicitTimes = this.implicitTimes;
			o.adjustDateTimes = adjustDateTimes;
			// The dateFormats array is shared with the clone, not copied.
			o.dateFormats = dateFormats;
			o.culture = culture;
			o.nullUnknown = this.nullUnknown;
			return o;
		}


		////////////////////
		// Options
		////////////////////

		public void SetStrictParsing(bool b)
		{
			// Sets the implicitTimes flag, which ConvertValue passes to date parsing only for type
			// id 6.
			implicitTimes = b;
		}

		public void SetTimeValueMode(bool b)
		{
			adjustDateTimes = b;
		}

		public void SetNullUnknown(bool b)
		{
			nullUnknown = b;
		}

		public void SetCulture(System.Globalization.CultureInfo b)
		{
			culture = b;
		}


		////////////////////
		// String-to-Dotnet Conversions
		////////////////////

		public object ConvertValue(string b, int dotNetTypeId, int scale)
		{
			//Optimization for most common type:
			if (dotNetTypeId == 16)
				return b;

			//Handle null.
			if (b == null)
				return null;
			
			//Decode the other types from strings.
			switch (dotNetTypeId)
			{
				// The unsigned ids reuse the signed parsers and cast back. For id 19, '4000000000'
				// fails int.TryParse, Convert.ToUInt32 gives 4000000000, the int cast makes
				// -294967296, and the uint cast restores 4000000000.
				case 14:
					return (sbyte)ParseByte(b);
				case 18:
					return (ushort)ParseShort(b);
				case 19:
					return (uint)ParseInt(b);
				case 20:
					return (ulong)ParseLong(b);
				case 2:
					return ParseByte(b);
				case 10:
					return ParseShort(b);
				case 11:
					return ParseInt(b);
				case 12:
					return ParseLong(b);
				case 3:
					return this.ParseBool(b);
				case 7:
					return this.ParseDecimal(b, scale);
				case 8:
					return ParseDouble(b, scale);
				case 15:
					return ParseFloat(b, scale);
				case 5:
					// Id 5 always parses with implicitTimes false, while id 6 uses the instance
					// flag.
					return ParseDate(b, false, dateFormats);
				case 6:
					DateTimeValue d = ParseDate(b, implicitTimes, dateFormats);
					if (adjustDateTimes)
					{
						d = d.y();
					}
					return d;
				case 17:
					return this.ParseTime(b);
				case 1001:
					return this.ParseType(b);
				default:
					if (nullUnknown)
					{
						return null;
					}
					else
					{
						return b;
					}
			}
		}


		////////////////////
		// Dotnet-to-String Conversions
		////////////////////

		public string ToText(object b)
		{
			//Handle null
			if (b == null)
				return null;
			if (b == System.DBNull.Value)
			{
				return null;
			}

			if (b is DateTimeValue)
			{
				// Dates are formatted with the first configured date format, or with an empty
				// format string when none are configured.
				return ((DateTimeValue)b).Af(dateFormats.Length > 0 ? dateFormats[0] : "");
			}
			else
			{
				return b.ToString();
			}
		}

		private int ParseInt(string b)
		{
			if (b == null || b.Equals(""))
				return 0;

			int i;
			if (int.TryParse(b, System.Globalization.NumberStyles.Integer, culture, out i))
				return i;
			// Text outside the int range but inside the uint range, such as '3000000000', is kept
			// as its bit pattern, and text that fits neither range throws from Convert.
			return (int)(System.Convert.ToUInt32(b, culture));
		}

		private long ParseLong(string b)
		{
			if (b == null || b.Equals(""))
				return 0;

			long l;
			if (long.TryParse(b, System.Globalization.NumberStyles.Integer, culture, out l))
				return l;
			return (long)(System.Convert.ToUInt64(b, culture));
		}

		private bool ParseBool(string b)
		{
			return MetadataHelper.B(b, false);
		}

		private decimal ParseDecimal(string b, int scale)
		{
			// Trimming first makes whitespace-only text give 0 here, whereas the integer parsers
			// pass such text on to Convert, which throws.
			if (b != null)
				b = b.Trim();

			if (b == null || b.Equals(""))
				return (decimal)0;

			decimal dn = decimal.Parse(b, NumberStyles.Any, culture);
			// A negative scale skips rounding, and larger scales are capped at 28, the most
			// decimal.Round allows. Rounding is to even, so '1.225' with scale 2 gives 1.22 and
			// '1.235' gives 1.24.
			if (scale > -1)
			{
				dn = decimal.Round(dn, System.Math.Min(scale, 28));
			}
			return dn;
		}

		private Type ParseType(string b)
		{
			if (b == null || b.Equals(""))
				return null;

			int a;

			//First try to treat the information like a number.
			if (int.TryParse(b, out a))
			{
				// Numeric text, read with int.TryParse under the current culture, is mapped
				// through SchemaHelper2.MapToClrType, and any other non-empty text gives String.
				return SchemaHelper2.MapToClrType(a);
			}
			else
			{
				//Otherwise, just go with string type.
				return typeof(System.String);
			}
		}

		private double ParseDouble(string b, int scale)
		{
			if (b == null || b.Equals(""))
				return (double)0;

			double d = System.Convert.ToDouble(b, culture);
			// A scale of 0 or less returns the value unrounded. Otherwise digits are capped at 15,
			// because Math.Round for double rejects more.
			if (scale <= 0)
			{
				return d;
			}
			else
			{
				return System.Math.Round(d, System.Math.Min(System.Math.Max(0, scale), 15));
			}
		}

		private float ParseFloat(string b, int scale)
		{
			if (b == null || b.Equals(""))
				return (float)0;

			float f = System.Convert.ToSingle(b, culture);
			if (scale <= 0)
			{
				return f;
			}
			else
			{
				// The float is rounded as a double to at most 7 digits and then narrowed back to
				// float.
				return (float)(System.Math.Round((double)f, System.Math.Min(System.Math.Max(0, scale), 7)));
			}
		}

		private short ParseShort(string b)
		{
			if (b == null || b.Equals(""))
				return 0;

			short s;
			if (short.TryParse(b, System.Globalization.NumberStyles.Integer, culture, out s))
				return s;
			return (short)(System.Convert.ToUInt16(b, culture));
		}

		private byte ParseByte(string b)
		{
			if (b == null || b.Equals(""))
				return 0;

			sbyte sb;
			// Trying sbyte first means text from -128 to 255 is accepted, with negatives returned
			// as their byte bit pattern, so '-5' gives 251.
			if (sbyte.TryParse(b, System.Globalization.NumberStyles.Integer, culture, out sb))
				return (byte)sb;
			return (byte)(System.Convert.ToByte(b, culture));
		}

		private DateTimeValue ParseDate(string b, bool implicitTimes, string[] formats)
		{
			if (b == null || b.Equals(""))
				return new DateTimeValue(1, 1, 1, 0, 0, 0, 0);

			return this.ParseDateTime(b.ToString(), implicitTimes, formats);
		}

		private DateTimeValue ParseTime(string b)
		{
			if (b == null || b.Equals(""))
				return new DateTimeValue(1, 1, 1, 0, 0, 0, 0);

			try
			{
				// Any exception from the strict colon-separated parse falls through to
				// DateTimeValue.E.
				return ParseTimeString(b);
			}
			catch (System.Exception)
			{
				//OK to try to continue parsing...
			}

			//Else just try to parse out the time:
			return DateTimeValue.E(b, "");
		}

		private DateTimeValue ParseDateTime(string b, bool implicitTimes, string[] formats)
		{
			DateTimeValue returnValue = null;

			//Go through the formats one by one to try and parse the date value.
			lock (parser)
			{
				foreach (string pattern in formats)
				{
					try
					{
						// Formats are tried in order under the invariant culture. The first call
						// that does not throw ends the loop, even if it returns null.
						returnValue = parser.a(b, pattern, implicitTimes, true, true, CultureInfo.InvariantCulture, true);
						break;
					}
					catch (System.Exception)
					{
						//OK to try the next format...
					}
				}

				//Try the Culture-specific method:
				if (returnValue == null)
				{
					// Reached when no format matched, none are configured, or a match returned
					// null, and this parse uses the instance culture.
					returnValue = parser.i(b, implicitTimes, culture);
				}
			}

			return returnValue;
		}

		public static DateTimeValue ParseTimeString(string b)
		{
			if (MetadataHelper.Hs(b))
			{
				return new DateTimeValue(1, 1, 1, 0, 0, 0, 0);
			}

			int i1 = b.IndexOf(':');
			if (i1 == -1)
			{
				throw ErrorFactory.w("Error parsing date value [{0}].", b, new object[0]);
			}
			int i2 = b.IndexOf(':', i1 + 1);
			if (i2 == -1)
			{
				throw ErrorFactory.w("Error parsing date value [{0}].", b, new object[0]);
			}
			int i3 = b.IndexOf('.', i2 + 1);
			string f = StringUtil2.q(b, 0, i1);
			string m = StringUtil2.q(b, i1 + 1, i2);
			// Seconds end at the first dot after the second colon, so any fraction is dropped.
			string s = (i3 == -1) ? (StringUtil2.s(b, i2 + 1)) : (StringUtil2.q(b, i2 + 1, i3));
			try
			{
				int fi = int.Parse(f);
				int mi = int.Parse(m);
				int si = int.Parse(s);
				// Hours of 24 or more wrap: an hour part of 26 gives hour 26 % 24 = 2, and 26 / 24
				// = 1 is passed to v.
				DateTimeValue gdt = new DateTimeValue(1, 1, 1, fi % 24, mi, si);
				gdt.v(fi / 24);
				return gdt;
			}
			catch (System.Exception)
			{
				throw new MetadataException("", ErrorFactory.G("Error parsing date value [{0}].", b));
			}
		}

		public static CultureInfo ResolveCultureName(string b)
		{
			var m = System.Globalization.CultureInfo.InvariantCulture;

			if (!MetadataHelper.Hs(b))
			{
				// Current is matched through StringUtil2.n, and invariant is matched
				// case-insensitively. Other names go to GetCultureInfo, which throws
				// CultureNotFoundException for unknown names.
				if (StringUtil2.n(b, "Current"))
				{
					return System.Globalization.CultureInfo.CurrentCulture;
				}
				else if (b.ToLowerInvariant().Equals("invariant"))
				{
					return m;
				}
				return System.Globalization.CultureInfo.GetCultureInfo(b);
			}
			else
			{
				return m;
			}
		}

		//-------------------------------------------------------------------------
		// Members
		//-------------------------------------------------------------------------

		/// <summary>
		/// Shared default instance, configured from the global settings.
		/// </summary>
		public static ValueConverter Default;

		private static DateTimeValue parser = new DateTimeValue();

		private bool implicitTimes;
		private bool adjustDateTimes;
		private string[] dateFormats;
		private System.Globalization.CultureInfo culture;
		private bool nullUnknown;

		private static System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
		private static System.Globalization.CultureInfo resolvedCulture = null;
	}
}
