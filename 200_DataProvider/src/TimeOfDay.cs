using System;
using System.Globalization;

namespace DataProvider
{
	/// <summary> 
	/// Represents a time value, with no reference to a particular calendar, comprising a day count and a nanosecond time-value within the day.
	/// </summary>
	internal class TimeOfDay
	{
		private static TimeOfDay.ParseOptions defaultParseOptions;
		private static TimeOfDay.FormatOptions defaultFormatOptions;
		private static CookieJar globalParserCache;
		/// <summary>
		/// Each thread keeps its own cache, so the formats learned on one thread are not used on
		/// another.
		/// </summary>
		[System.ThreadStatic]
		protected static CookieJar threadParseCache;
		/// <summary>
		/// The order matters: brute-force parsing returns the first format that matches.
		/// </summary>
		protected internal static string[] KnownTimeFormats;

		/// <summary>
		/// These values are single bits so they can be ORed into a set of seen fields; StateEnd
		/// lies outside every field bit.
		/// </summary>
		private const int FieldDays = 1;
		private const int FieldHours = 2;
		private const int FieldMinutes = 4;
		private const int FieldSeconds = 8;
		private const int FieldFraction = 16;
		private const int FieldZone = 32;
		private const int FieldMeridiem = 64;
		private const int StateEnd = 65536;

		static TimeOfDay()
		{
			defaultParseOptions = new TimeOfDay.ParseOptions();
			defaultFormatOptions = new TimeOfDay.FormatOptions();
			globalParserCache = new CookieJar();
			KnownTimeFormats = new System.String[]{"HH:mm:ss zzzz", "HH:mm:ss zzz", "HH:mm:ss zz", 
				"HH:mm:ss z", "HH:mm:sszzzz", "HH:mm:sszzz", "HH:mm:sszz", "HH:mm:ssz", 
				"HH:mm:ss.fffzzzz", "HH:mm:ss.fffzzz", "HH:mm:ss.fffzz", "HH:mm:ss.fffz", 
				"HH:mm:ss.fff", "HH:mm:ss", "HH:mmzzzz", "HH:mmzzz", "HH:mmzz", "HH:mmz", 
				"HH:mm", "H:mm:ss zzzz", "H:mm:ss zzz", "H:mm:ss zz", "H:mm:ss z", "H:mm:sszzzz", 
				"H:mm:sszzz", "H:mm:sszz", "H:mm:ssz", "H:mm:ss.fffzzzz", "H:mm:ss.fffzzz", 
				"H:mm:ss.fffzz", "H:mm:ss.fffz", "H:mm:ss.fff", "H:mm:ss", "H:mmzzzz", 
				"H:mmzzz", "H:mmzz", "H:mmz", "H:mm", "hh:mm:ss a", "HH:mm:ss t", 
				"hh:mm:ss tt", "HH:mma", "HH:mm a", "HH:mm:sszzz", "hh:mmtt", "h:mm:ss a", 
				"H:mm:ss t", "h:mm:ss tt", "H:mma", "H:mm a", "H:mm:sszzz", "h:mmtt", 
				"HH:mm:ss.fffffff zzzz", "HH:mm:ss.ffffff zzzz", "HH:mm:ss.fffff zzzz", 
				"HH:mm:ss.ffff zzzz", "HH:mm:ss.fff zzzz", "HH:mm:ss.ff zzzz", "HH:mm:ss.f zzzz", 
				"HH:mm:ss.f zzz", "HH:mm:ss.f zz", "H:mm:ss.fffffff zzzz", "H:mm:ss.ffffff zzzz", 
				"H:mm:ss.fffff zzzz", "H:mm:ss.ffff zzzz", "H:mm:ss.fff zzzz", "H:mm:ss.ff zzzz", 
				"H:mm:ss.f zzzz", "H:mm:ss.f zzz", "H:mm:ss.f zz", "HH:mm:ss.fff zzz", 
				"HH:mm:ss.fff zz", "H:mm:ss.fff zzz", "H:mm:ss.fff zz", "HH:mm zzzz", 
				"HH:mm zzz", "HH:mm zz", "HH:mm z", "H:mm zzzz", "H:mm zzz", "H:mm zz", 
				"H:mm z"};
		}

		protected internal TimeOfDay()
		{
		}

        /// <summary> Returns the per-thread cache of formats that parsed successfully.
		/// The key is the length of the parsed string, the value a list of formats.
		/// </summary>
		/// <returns> the parser cache
		/// </returns>
		private static CookieJar GetParserCache()
		{
			// Thread-static fields are initialised only on their first thread, so each thread
			// creates its cache lazily here.
			if (threadParseCache == null)
			{
				threadParseCache = new CookieJar();
			}
			CookieJar ret_parserCache = threadParseCache;
			return ret_parserCache;
		}
		
		/// <summary> Returns a new instance of the parse options </summary>
		public static TimeOfDay.ParseOptions CreateOptions()
		{
			TimeOfDay.ParseOptions ret_parse = new TimeOfDay.ParseOptions();
			return ret_parse;
		}
		
		/// <summary> Returns a new instance of the format options </summary>
		public static TimeOfDay.FormatOptions CreateFormatOptions()
		{
			TimeOfDay.FormatOptions ret_render = new TimeOfDay.FormatOptions();
			return ret_render;
		}
		
		/// <summary> A Factory method which creates a Time object using the values from hour, minute, second, and milliseconds.</summary>
		/// <param name="hour">- Hour        [0-23]                              
		/// </param>
		/// <param name="minute">- Minutes     [0-59]                              
		/// </param>
		/// <param name="second">- Seconds     [0-59]                              
		/// </param>
		/// <param name="millis">- Milliseconds[0-999]                             
		/// </param>
		/// <returns> Time - A Time Object representative of the given hour, minute, second, and millis
		/// </returns>
		public static TimeOfDay FromHmsMilliseconds(int hour, int minute, int second, int millis)
		{
			// Milliseconds become nanoseconds: 250 ms is 250,000,000 ns.
			TimeOfDay ret_time = new PreciseTimeOfDay(0, hour, minute, second, millis * 1000000);
			return ret_time;
		}
		
		/// <summary> A Factory method which creates a Time object using the values from hour, minute, second, and nano seconds.
		/// 
		/// Exactly the same as FromHmsMilliseconds() but with with nanoseconds as the argument.
		/// 
		/// </summary>
		/// <param name="hour">- Hour                          [0-23]
		/// </param>
		/// <param name="minute">- Minutes                       [0-59]
		/// </param>
		/// <param name="second">- Seconds                       [0-59]
		/// </param>
		/// <param name="nanos">- Nano seconds                   [0-999999999]
		/// </param>
		/// <returns> Time - A Time Object representative of the given hour, minute, second, and nanos
		/// </returns>
		public static TimeOfDay FromHmsNanoseconds(int hour, int minute, int second, int nanos)
		{
			TimeOfDay ret_time = new PreciseTimeOfDay(0, hour, minute, second, nanos);
			return ret_time;
		}

        /// <summary>
		/// A Factory method which creates an elapsed time from a TimeSpan. </summary>
		/// <param name="timeExpired"> - TimeSpan                   
		/// </param>
		/// <returns> Time - A Time Object representative of the given seconds and nanos
		/// </returns>
		public static TimeOfDay FromTimeSpan(System.TimeSpan timeExpired)
		{
			// A tick is 100 ns; 1.5 s is 15,000,000 ticks, giving 1 s and 5,000,000 ticks × 100 =
			// 500,000,000 ns.
			int totalSeconds = (int) (timeExpired.Ticks / TimeSpan.TicksPerSecond);
			int nanos = (int) ((timeExpired.Ticks % TimeSpan.TicksPerSecond) * 100);
			TimeOfDay ret_time = new ElapsedTime(totalSeconds, nanos);
			return ret_time;
		}

        /// <summary> A Factory method which creates a Time object by parsing strings using the supplied formats.
		/// Does a "brute-force" try over all supplied formats and falls back to ParseFlexible.
		/// </summary>
		/// <param name="timeString">- The time String to be Parsed
		/// </param>
		/// <param name="formats">- array of format strings
		/// </param>
		/// <param name="lenient">- not used
		/// </param>
		/// <param name="allowFractionalSeconds">not used</param>
		/// <param name="iLoc">culture</param>
		/// <returns> Time - A Time Object representative of the given hour, minute, second, and millis
		/// </returns>
		public static TimeOfDay ParseWithFormats(System.String timeString, System.String[] formats, bool lenient, bool allowFractionalSeconds, System.Globalization.CultureInfo iLoc)
		{
			// A null timeString throws here, before any format is tried.
			int len = timeString.Length;
			
			TimeOfDay ret_time = null;

            
            if (formats != null)
            {
                for(int i = 0; i < formats.Length; i++)
                {
                    System.String df = (System.String) formats[i];

                    try {
                        DateTime dt;
                        if (DateTime.TryParseExact(timeString, df, iLoc, DateTimeStyles.AssumeLocal, out dt))
                        {
                            DateTimeParser jd = new DateTimeParser(dt);
                            ret_time = TimeOfDay.FromHmsMilliseconds(jd.Ew(), jd.Eg(), jd.EQ(), jd.EX());
                            // Only a format that parsed successfully is recorded, keyed by the
                            // input length.
                            TimeOfDay.logParse(len, df);
                            break;
                        }
                        
                    }
                    catch (System.Exception)
                    {                                
                        // An exception from one format discards any result and moves on to the
                        // next format.
                        ret_time = null;
                    }
                }                
            }

			if (ret_time == null)
				ret_time = TimeOfDay.ParseFlexible(timeString, iLoc);
			
			return ret_time;
		}
		
		
		
		/// <summary> Factory method used when parsing Strings with an unknown format.
		/// Tries the culture's time patterns, then the cached formats for strings of the same length,
		/// then the culture's patterns without a trailing parenthesized part, and then the known time formats.
		/// </summary>
		/// <param name="timeString">- The time String to be Parsed
		/// </param>
		/// <param name="iLoc">culture</param>
		/// <returns> Time - A Time Object representative of the given hour, minute, second, and millis
		/// </returns>
		public static TimeOfDay ParseFlexible(System.String timeString, System.Globalization.CultureInfo iLoc)
		{
			int len;

            // Empty input is rejected before any culture lookup.
            if (StringUtil.vO(timeString))
				throw new ParseException("The time value is null or empty");
										
			String s = timeString;
						
			len = s.Length;

			TimeOfDay ret_time = null;
            if (iLoc != null)
            {
                // Short time patterns ('t') are tried before long ones ('T').
                String[] formats = iLoc.DateTimeFormat.GetAllDateTimePatterns('t');
                foreach (string df in formats)
                {
                    DateTime dt;
                    if (DateTime.TryParseExact(timeString, df, iLoc, DateTimeStyles.AssumeLocal, out dt))
                    {
                        DateTimeParser jd = new DateTimeParser(dt);
                        ret_time = TimeOfDay.FromHmsMilliseconds(jd.Ew(), jd.Eg(), jd.EQ(), jd.EX());
                        break;
                    }

                }

                if (ret_time == null)
                {
                    formats = iLoc.DateTimeFormat.GetAllDateTimePatterns('T');
                    foreach (string df in formats)
                    {
                        DateTime dt;
                        if (DateTime.TryParseExact(timeString, df, iLoc, DateTimeStyles.AssumeLocal, out dt))
                        {
                            DateTimeParser jd = new DateTimeParser(dt);
                            ret_time = TimeOfDay.FromHmsMilliseconds(jd.Ew(), jd.Eg(), jd.EQ(), jd.EX());
                            break;
                        }

                    }
                }
            }

			// code to check the parser cache for formats that worked before
			CookieJar cache = GetParserCache();
			if (cache.ContainsKey(len))
			{
				ResultList<string> parsers = (ResultList<string>) cache.Y(len);
				if (parsers != null)
				{
                    for (int i = 0; i < parsers.d(); i++)
					{
                        System.String df = (String) parsers.K(i);
						
						try
						{
							// ParseExact uses the invariant culture, not iLoc, and records the
							// format again.
							return TimeOfDay.ParseExact(s, df, false, iLoc);
						}
						catch (System.Exception)
						{
                            // No Op. Just trying to get past the error...					
						}
					}
				}
			}
            
            // The trimmed string is used only for the culture retries below, not for the cache or
            // brute-force steps.
            System.String s2 = removeAdditonalTimeZoneInfo(timeString);
            
            if (iLoc != null)
            {
                string[] formats = iLoc.DateTimeFormat.GetAllDateTimePatterns('t');
                foreach (string df in formats)
                {
                    DateTime dt;
                    if (DateTime.TryParseExact(s2, df, iLoc, DateTimeStyles.AssumeLocal, out dt))
                    {
                        DateTimeParser jd = new DateTimeParser(dt);
                        ret_time = TimeOfDay.FromHmsMilliseconds(jd.Ew(), jd.Eg(), jd.EQ(), jd.EX());
                        break;
                    }

                }

                if (ret_time == null)
                {
                    formats = iLoc.DateTimeFormat.GetAllDateTimePatterns('T');
                    foreach (string df in formats)
                    {
                        DateTime dt;
                        if (DateTime.TryParseExact(s2, df, iLoc, DateTimeStyles.AssumeLocal, out dt))
                        {
                            DateTimeParser jd = new DateTimeParser(dt);
                            ret_time = TimeOfDay.FromHmsMilliseconds(jd.Ew(), jd.Eg(), jd.EQ(), jd.EX());
                            break;
                        }

                    }
                }
            }
                        			
			// brute force
			for (int i = 0; i < KnownTimeFormats.Length; i++)
			{
				try
				{
					// The first known format that parses wins and is recorded, even if a culture
					// pattern matched earlier.
					return TimeOfDay.ParseExact(s, KnownTimeFormats[i], false, iLoc);
				}
				catch (System.Exception)
				{
					// No Op.
				}
			}
			
			if (ret_time == null)
				throw new ParseException("Error parsing Time value [" + s + "].");
			
			return ret_time;
		}
				
		/// <summary> Parses the string with the given format using the invariant culture and remembers the format.
		/// Throws when the string does not match the format.</summary>
		/// <param name="timeString">- The time String to be Parsed
		/// </param>
		/// <param name="format">- The format of the timeString.
		/// </param>
		/// <param name="ignorePeriod">- not used
		/// </param>
		/// <param name="iLoc">not used
		/// </param>
		/// <returns> Time - A Time Object representative of the given hour, minute, second, and millis
		/// </returns>
		public static TimeOfDay ParseExact(System.String timeString, System.String format, bool ignorePeriod, System.Globalization.CultureInfo iLoc)
		{
			int len = timeString.Length;
			
			TimeOfDay ret_time = null;
			
			DateTime dt = DateTime.ParseExact(timeString, format, CultureInfo.InvariantCulture);
			DateTimeParser jd = new DateTimeParser(dt);
			
			ret_time = TimeOfDay.FromHmsMilliseconds(jd.Ew(), jd.Eg(), jd.EQ(), jd.EX());
			
			TimeOfDay.logParse(len, format);

            return ret_time;
		}

		/// <summary> Parses the string with the default parse options.</summary>
		public static TimeOfDay Parse(System.String timeString)
		{
			TimeOfDay ret_time = ParseWithOptions(timeString, defaultParseOptions);
			return ret_time;
		}

		/// <summary> Parses strings of the form [d.]h:m[:s][.fraction][AM|PM][zone].
		/// Depending on the options the result is an elapsed time, a time with zone offset or a plain time.
		/// </summary>
		public static TimeOfDay ParseWithOptions(System.String input, TimeOfDay.ParseOptions options)
		{
			TimeOfDay.ParseState pos = new TimeOfDay.ParseState(0, 0);
			bool negative = false;
			int days = 0;
			int hours = 0;
			int minutes = 0;
			int seconds = 0;
			int fraction = 0;
			int fractionDigits = 0;
			int hourOffset = 0;
			short zoneOffset = 0;
			int fields = 0;
			char ch;
			int number;

			// In modes 0 and 2, leading text before the number in front of the first ':' is
			// skipped.
			if (options.CheckColons && (options.Mode == 0 || options.Mode == 2))
				prepareParse(input, pos);

			ch = peek(input, pos);
			// peek consumes a sign; at a digit it returns '\0' and consumes nothing, so unsigned
			// input is allowed.
			negative = ch == '-';
			if (!negative && ch != '+' && ch != '\0')
				throw genTimeFormatException(input);

			number = parseNumber(input, pos);
			ch = peek(input, pos);
			// A '.' after the first number marks it as a day count, as in "1.12:30".
			if (ch == '.')
			{
				days = number;
				fields |= FieldDays;
				pos.State = FieldHours;
			}
			else if (ch == ':')
			{
				hours = number;
				fields |= FieldHours;
				pos.State = FieldMinutes;
			}
			else
			{
				throw genTimeFormatException(input);
			}

			while (pos.State != StateEnd)
			{
				switch (pos.State)
				{
					case FieldHours:
						hours = parseNumber(input, pos);
						if (hours < 0)
							throw genTimeFormatException(input);
						fields |= FieldHours;
						ch = peek(input, pos);
						if (ch == '.')
							pos.State = FieldFraction;
						else if (ch == ':')
							pos.State = FieldMinutes;
						else if (ch != '\0')
							throw genTimeFormatException(input);
						break;

					case FieldMinutes:
						minutes = parseNumber(input, pos);
						if (minutes < 0)
							throw genTimeFormatException(input);
						fields |= FieldMinutes;
						ch = peek(input, pos);
						if (ch == '.')
							pos.State = FieldFraction;
						else if (ch == ':')
							pos.State = FieldSeconds;
						else if (isZoneStart(ch))
							pos.State = FieldZone;
						else if (isMeridiemStart(ch))
							pos.State = FieldMeridiem;
						else if (ch != '\0')
							throw genTimeFormatException(input);
						break;

					case FieldSeconds:
						seconds = parseNumber(input, pos);
						if (seconds < 0)
							throw genTimeFormatException(input);
						fields |= FieldSeconds;
						ch = peek(input, pos);
						if (ch == '.')
							pos.State = FieldFraction;
						else if (isZoneStart(ch))
							pos.State = FieldZone;
						else if (isMeridiemStart(ch))
							pos.State = FieldMeridiem;
						else if (ch != '\0')
							throw genTimeFormatException(input);
						break;

					case FieldFraction:
						fraction = parseNumber(input, pos);
						if (fraction < 0)
							throw genTimeFormatException(input);
						fractionDigits = pos.DigitCount;
						fields |= FieldFraction;
						ch = peek(input, pos);
						if (ch == '.' || isZoneStart(ch))
							pos.State = FieldZone;
						else if (isMeridiemStart(ch))
							pos.State = FieldMeridiem;
						else if (ch != '\0')
							throw genTimeFormatException(input);
						break;

					case FieldZone:
						// ch is still the character consumed by the previous state, so the sign or
						// 'Z' that ended that field is tested here.
						bool zoneNegative = ch == '-';
						if (zoneNegative || ch == '+')
						{
							number = parseNumber(input, pos);
							ch = peek(input, pos);
							if (ch == ':')
								zoneOffset = (short)(number * 100 + parseNumber(input, pos));
							else
								zoneOffset = (short)number;
							if (zoneNegative)
								zoneOffset = (short)(-zoneOffset);
							fields |= FieldZone;
							pos.State = StateEnd;
						}
						else if (ch == 'z' || ch == 'Z')
						{
							zoneOffset = 0;
							fields |= FieldZone;
							pos.State = StateEnd;
						}
						else
						{
							throw genTimeFormatException(input);
						}
						break;

					case FieldMeridiem:
						char marker = ch;
						ch = peek(input, pos);
						// A 'P' followed by 'M' adds 12 hours; the second character is consumed
						// even when it is not 'm'.
						if ((ch == 'm' || ch == 'M') && (marker == 'p' || marker == 'P'))
							hourOffset = 12;
						else if ((ch == 'm' || ch == 'M') && hours == 12)
							hours = 0;
						ch = peek(input, pos);
						if (ch == '+' || ch == '-')
							pos.State = FieldZone;
						else if (ch == '\0')
							pos.State = StateEnd;
						else
							throw genTimeFormatException(input);
						break;
				}
			}

			// Only blanks may follow the last field.
			skipSecDot(input, pos);

			int mode = options.Mode;
			TimeOfDay ret_time;
			// Mode 1 always gives an elapsed time; mode 0 gives one only when a day count was
			// present.
			if ((mode == 0 && (fields & FieldDays) != 0) || mode == 1)
			{
				// Fraction digits are scaled to 9 digits, so ".5" becomes 500,000,000 ns.
				ret_time = new ElapsedTime(negative, days, hours, minutes, seconds, (int)adjustToMillis(fraction, fractionDigits, 9));
			}
			else if ((fields & FieldZone) != 0 && !options.UseOffset)
			{
				ret_time = new ZonedTimeOfDay(adjustHour(hours, hourOffset), minutes, seconds, (int)adjustToMillis(fraction, fractionDigits, 9), zoneOffset);
			}
			else
			{
				ret_time = new PreciseTimeOfDay(days, adjustHour(hours, hourOffset), minutes, seconds, (int)adjustToMillis(fraction, fractionDigits, 9));
			}
			return ret_time;
		}

		private static bool isZoneStart(char ch)
		{
			return ch == '+' || ch == '-' || ch == 'z' || ch == 'Z';
		}

		private static bool isMeridiemStart(char ch)
		{
			return ch == 'a' || ch == 'A' || ch == 'p' || ch == 'P';
		}
		
		public virtual bool IsNegative()
		{
            bool ret_Nulltime = false;
			return ret_Nulltime;
		}
		
		public virtual int GetDays()
		{
			int ret_e = 0;
			return ret_e;
		}
		
		public virtual int GetHours()
		{
			int ret_h = 0;
			return ret_h;
		}
		
		public virtual int GetMinutes()
		{
			int ret_s = 0;
			return ret_s;
		}
		
		public virtual int GetSeconds()
		{
			int ret_st = 0;
			return ret_st;
		}
		
		public virtual int GetMilliseconds()
		{
			int ret_millis = 0;
			return ret_millis;
		}
		
		public virtual long GetNanoseconds()
		{
			long ret_nano = 0;
			return ret_nano;
		}
		
		public virtual System.TimeSpan ToTimeSpan()
		{
			// The base type has no value and reports TimeSpan.MinValue, which sorts before every
			// real time.
			System.TimeSpan ret_towd = TimeSpan.MinValue;
			return ret_towd;
		}
		
		/// <summary> Returns a String value of the Time object using the default format options.
		/// 
		/// </summary>
		/// <returns> String
		/// </returns>
		public override System.String ToString()
		{
			System.String ret_string = this.FormatWith(defaultFormatOptions);
			return ret_string;
		}
		
		/// <summary> Returns a hashcode value of the Time object. </summary>
		/// <returns> int
		/// </returns>
		public override int GetHashCode()
		{
			// This is the object's identity hash, so base instances hash equal only to themselves.
			int ret_hashcode = base.GetHashCode();
			return ret_hashcode;
		}
		
		/// <summary> Compares two Time objects by their TimeSpan values. </summary>
		/// <param name="toCompare">- Time object to compare to
		/// </param>
		/// <returns> int 
		/// less than 0 if this object is the lesser of the two, 
		/// 0 if the two are equal or greater than 0 if this object is the greater of the two.
		/// </returns>
		public virtual int CompareToTimeOfDay(TimeOfDay toCompare)
		{
			// Mixed subtypes are compared through their TimeSpan values, which are precise to 100
			// ns.
			int ret_compare = this.ToTimeSpan().CompareTo(toCompare.ToTimeSpan());
			return ret_compare;
		}
		
		/// <summary> Compares with a parsed date/time value. The base implementation returns 0. </summary>
		/// <param name="c">- value to compare to
		/// </param>
		/// <returns> int 
		/// </returns>
		public virtual int CompareToDateTimeParts(DateTimeParser c)
		{
			int ret_compare = 0;
			return ret_compare;
		}
		
		#region    "Render Functions"
		
		public virtual System.String FormatWith(TimeOfDay.FormatOptions a)
		{
			System.String ret_TimeAsString = null;
			return ret_TimeAsString;
		}
		
  
		protected internal static void AppendFraction(SqlBuilder a, int b)
		{
			if (b > 0)
			{
				a.NM(".");
				int digits = 0;
				int pow = 1;
				// This counts the digits of b; for b = 5,000 it gives 4, so 5 zeros are added
				// first.
				while ((b >= pow) && (digits <= 9))
				{
					digits++;
					pow *= 10;
				}
				
				for (int i = digits; i < 9; i++)
				{
					a.NM('0');
				}
				// Trailing zeros are dropped in groups of 3: b = 5,000,000 writes ".005", and b =
				// 5,000 writes ".000005".
				if (b%1000000 == 0)
					a.NM((object) (b/1000000));
				else if (b%1000 == 0)
					a.NM((object) (b/1000));
				else
					a.NM((object) (b));
			}
		}
		
		#endregion

		/// <summary> Returns the input without a parenthesized part and the blank before it. </summary>
		private static System.String removeAdditonalTimeZoneInfo(System.String a)
		{
			System.String s = a;
			if (a.IndexOf('(') > -1)
			{
				// Everything from the first '(' on is cut away, and then at most one blank before
				// it.
				s = StringSlicer.g(a, 0, a.IndexOf("("));
				if (s.EndsWith(" "))
					s = StringSlicer.g(s, 0, s.Length - 1);
			}
			return s;
		}
		
		private static void logParse(int a, String b)
		{
            CookieJar c = GetParserCache();
			ResultList<string> lists;
            if (!c.ContainsKey(a))
			{
				lists = new ResultList<string>();
				lists.Add(b);
				c.U(a, lists);
			}
			else
			{
                lists = (ResultList<string>)c.Y(a);
				// Formats are added in the order they first succeed, and that is the order used to
				// retry them.
				if (!lists.Contains(b)) // Make sure there are no dup (does not really
					// matter other than efficiency or memory footprint)
					lists.Add(b);
			}
		}

		/// <summary>Moves the start position back from the first ':' over blanks and digits.</summary>
		private static void prepareParse(String a, ParseState b)
		{
			int i = a.IndexOf(':', b.Position);
			if (i > -1)
			{
				// Blanks directly before the ':' are stepped over first, then the digits before
				// them.
				while (i > 0)
				{
					char c = a[i - 1];
					if (c != ' ')
						break;
					i--;
				}
				while (i > 0)
				{
					char c = a[i - 1];
					if (c >= '0' && c <= '9')
						i--;
					else
						break;
				}
				b.Position = i;
			}
		}

		/// <summary>Skips the remaining input, which may only contain blanks.</summary>
		private static void skipSecDot(System.String a, ParseState b)
		{
			int len = a.Length;
			while (b.Position < len)
			{
				char tmp = a[b.Position];
				if (tmp != ' ')
					throw genTimeFormatException(a);
				b.Position++;
			}
		}

		private static void skipWhiteSpace(System.String a, ParseState b)
		{
			int len = a.Length;
			while (b.Position < len)
			{
				char tmp = a[b.Position];
				if (tmp != ' ')
					break;
				b.Position++;
			}
		}

		private static int parseNumber(System.String a, ParseState b)
		{
			b.DigitCount = 0;
			skipWhiteSpace(a, b);
			int len = a.Length;
			if (b.Position >= len)
			{
				b.State = StateEnd;
				// End of input gives -1 and moves the state to StateEnd.
				return -1;
			}
			int ret = 0;
			int start = b.Position;
			while (b.Position < len)
			{
				char ch = a[b.Position];
				if (ch < '0' || ch > '9')
				{
					if (start == b.Position)
						throw genTimeFormatException(a);
					break;
				}
				b.DigitCount++;
				ret *= 10;
				// The value is built as a negative number and its sign is flipped at the end.
				ret -= (int) System.Char.GetNumericValue(ch);
				b.Position++;
			}
			return -ret;
		}

        /**
		 * Returns and consumes the next character if it is not a digit.
		 * Returns '\0' at a digit or at the end of the input.
		 */
        private static char peek(String str, ParseState pos)
        {
            pos.DigitCount = 0;
            skipWhiteSpace(str, pos);

            if (pos.Position < str.Length)
            {
                char c = str[pos.Position];
                if (c < '0' || c > '9')
                {
                    pos.Position++;
                    pos.DigitCount = 1;
                    return c;
                }
            }
            else
            {
                pos.State = StateEnd;
            }
            return '\0';
        }

        /**
		 * Adds the offset to hours from 0 to 11.
		 */
        private static int adjustHour(int hour, int offset)
        {
            // Only hours 0 to 11 are shifted, so "12:00 PM" stays 12.
            if (hour >= 0 && hour < 12)
            {
                return hour + offset;
            }
            return hour;
        }

		/// <summary>Scales a fraction with the given number of digits to the given precision.</summary>
		private static long adjustToMillis(long nanos, int decimals, int nanos_precision)
		{
			// A zero fraction or an absent fraction stays 0 whatever the digit count.
			if (nanos == 0) return nanos;
			if (nanos_precision > decimals)
			{
				for (int i = 0; i < nanos_precision - decimals; i++)
				{
					// Example: 5 with 1 digit at precision 9 gives 500,000,000; digits past the
					// ninth are cut off.
					nanos = nanos*10;
				}
			}
			if (nanos_precision < decimals)
			{
				for (int i = 0; i < decimals - nanos_precision; i++)
				{
					nanos = nanos/10;
				}
			}
			return nanos;
		}

        /**
         * Creates the exception reported for a time string that cannot be parsed.
         */
        private static DetailedException genTimeFormatException(String a)
        {
            DetailedException ret_ex = new ParseException("Error parsing Time value [" + a + "].");
			return ret_ex;
		}
		
		public sealed class ParseOptions
		{
			/// <summary>Parse option to control the kind of result </summary>
			public int Mode = 0;
			
			public bool UseOffset = false;
			public bool CheckColons = true;
		}
		
		public sealed class FormatOptions
		{
			public System.String Pattern = null;
			public int MinimumWidth = 0;
			
			public int Step = 1;
			
			public char PaddingCharacter = ' ';
		}
		
		/// <summary>
		/// Parser position and state
		/// </summary>
		private sealed class ParseState
		{
			public ParseState(int start, int fl)
			{
				Position = start;
				this.State = fl;
				
				this.DigitCount = 0;
			}
			public int Position;
			public int State;
			public int DigitCount;
		}
	}
}
