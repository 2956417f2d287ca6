namespace QueryEngine
{
	using System;

    /// <summary>
    /// This class represents a precision time. It is a 4-tuple of
    /// hour, minute, second, and fractional second values along with
    /// variable precision and zone offset.
    /// <br /><br />
    /// See <i>ISO 8601-1:2019 5.2</i> for specification.
    /// </summary>
    internal class TimeValue
    {
        private static TimeValue.ParseOptions defaultParseOptions = new TimeValue.ParseOptions();
        private static TimeValue.FormatOptions defaultFormatOptions = new TimeValue.FormatOptions();

        protected internal TimeValue()
        {
        }

        // Factories

        /// <summary>
        /// Gets a new set of default parse options.
        /// </summary><returns> Parse options </returns>
        public static TimeValue.ParseOptions DefaultOptions()
        {
            TimeValue.ParseOptions tmpPtm = new TimeValue.ParseOptions();
            return tmpPtm;
        }

        /// <summary>
        /// Returns a time from the specified components.
        /// </summary>
        /// <param name="h"> Hour component. </param>
        /// <param name="m"> Minute component. </param>
        /// <param name="s"> Second component. </param>
        /// <param name="f"> Fractional second component. </param>
        /// <returns> Time </returns>
        public static TimeValue FromHmsFraction(int h, int m, int s, int f)
        {
            TimeValue p = new Duration(0, h, m, s, f);
            return p;
        }

        /// <summary>
        /// Returns a time from the specified timespan.
        /// </summary>
        /// <param name="ts"> Time span. </param>
        /// <returns> Time </returns>
        public static TimeValue FromTimeSpan(System.TimeSpan ts)
        {
            // 10^7 ticks/s; 10^9 ns/s
            int s = (int)(ts.Ticks / 10000000L);
            int f = (int)((ts.Ticks % 10000000L) * 100L);
            TimeValue p = new Interval(s, f);
            return p;
        }

        /// <summary>
        /// Parses a string to produce a time. The returned time precision depends upon
        /// what was in the string.
        /// </summary>
        /// <param name="ts"> Time string. </param>
        /// <returns> Time </returns>
        /// <exception cref="CdcException"> If unable to parse. </exception>
        public static TimeValue Parse(string ts)
        {
            TimeValue p = ParseCore(ts, defaultParseOptions);
            return p;
        }

        /// <summary>
        /// Parses a string to produce a time. Unlike the other factories the returned
        /// result depends upon the import options.
        /// </summary>
        /// <param name="ts">     Time string. </param>
        /// <param name="option"> Import options. </param>
        /// <returns> Time </returns>
        /// <exception cref="CdcException"> If unable to parse. </exception>
        public static TimeValue ParseCore(string ts, TimeValue.ParseOptions option)
        {
            // Holds the read position, the state-machine state and the digit count of the last
            // read; the machine stops when State reaches 65536.
            TimeValue.ParseCursor res = new TimeValue.ParseCursor(0, 0);
            bool neg = false;
            int day = 0;
            int hr = 0;
            int min = 0;
            int sec = 0;
            int nsec = 0;
            int digits = 0;
            int mlt = 0;
            short gmt = 0;
            // Records which components were seen, so the result type can depend on whether a day
            // part or an offset was present.
            short flags = 0; // 1 = day, 2 = hour, 4 = min, 8 = sec, 16 = fsec, 32 = gmt

            // For style 0 and 2 any leading text is skipped by moving back from the first colon to
            // the start of its number, so "at 12:30" parses from "12".
            if (option.Style == 0 || option.Style == 2)
            {
                TimeValue.SkipToNumber(ts, res);
            }

            char @ch = TimeValue.ReadSeparator(ts, res);
            // A leading '-' only sets the sign; '+' or no sign character are also accepted. Any
            // other leading non-digit is an error.
            if ((neg = @ch == '-') || @ch == '+' || @ch == '\0')
            {
                ;
            }
            else
            {
                throw TimeValue.ParseError(ts);
            }

            // The first number is a day count when followed by '.', otherwise an hour when
            // followed by ':'. A bare number with no separator is rejected.
            int i = TimeValue.ReadNumber(ts, res);

            @ch = TimeValue.ReadSeparator(ts, res);
            if (@ch == '.')
            {
                day = i;
                flags |= 1;
                // hour.
                res.State = 2;
            }
            else if (@ch == ':')
            {
                hr = i;
                flags |= 2;
                // minute.
                res.State = 4;
            }
            else
            {
                throw TimeValue.ParseError(ts);
            }

            // Each state reads one component and picks the next state from the separator after it.
            // Reaching the end of the text sets State to 65536 and ends the loop.
            while (res.State != 65536)
            {
                switch (res.State)
                {
                    case 2:
                        hr = TimeValue.ReadNumber(ts, res);
                        if (hr < 0)
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        flags |= 2;
                        @ch = TimeValue.ReadSeparator(ts, res);
                        if (@ch == '.')
                        {
                            // fraction.
                            res.State = 16;
                        }
                        else if (@ch == ':')
                        {
                            // minute.
                            res.State = 4;
                        }
                        else if (@ch != '\0')
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        break;

                    case 4:
                        min = TimeValue.ReadNumber(ts, res);
                        if (min < 0)
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        flags |= 4;
                        @ch = TimeValue.ReadSeparator(ts, res);
                        if (@ch == '.')
                        {
                            // fraction.
                            res.State = 16;
                        }
                        else if (@ch == ':')
                        {
                            // second.
                            res.State = 8;
                        }
                        else if (@ch == '+' || @ch == '-' || @ch == 'z' || @ch == 'Z')
                        {
                            // gmt
                            res.State = 32;
                        }
                        else if (@ch == 'a' || @ch == 'A' || @ch == 'p' || @ch == 'P')
                        {
                            // meridien
                            res.State = 64;
                        }
                        else if (@ch != '\0')
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        break;

                    case 8:
                        sec = TimeValue.ReadNumber(ts, res);
                        if (sec < 0)
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        flags |= 8;
                        @ch = TimeValue.ReadSeparator(ts, res);
                        if (@ch == '.')
                        {
                            // fraction.
                            res.State = 16;
                        }
                        else if (@ch == '+' || @ch == '-' || @ch == 'z' || @ch == 'Z')
                        {
                            // gmt
                            res.State = 32;
                        }
                        else if (@ch == 'a' || @ch == 'A' || @ch == 'p' || @ch == 'P')
                        {
                            // meridien
                            res.State = 64;
                        }
                        else if (@ch != '\0')
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        break;

                    case 16:
                        // Consumed holds how many digits were read, so ".5" and ".500" both scale
                        // to the same fraction later.
                        nsec = TimeValue.ReadNumber(ts, res);
                        if (nsec < 0)
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        digits = res.Consumed;
                        flags |= 16;
                        @ch = TimeValue.ReadSeparator(ts, res);
                        if (@ch == '.')
                        {
                            // A second '.' after the fraction leads to the offset state, which
                            // then throws unless the dot was followed by a sign or 'z'.
                            res.State = 32;
                        }
                        else if (@ch == '+' || @ch == '-' || @ch == 'z' || @ch == 'Z')
                        {
                            // gmt
                            res.State = 32;
                        }
                        else if (@ch == 'a' || @ch == 'A' || @ch == 'p' || @ch == 'P')
                        {
                            // meridien
                            res.State = 64;
                        }
                        else if (@ch != '\0')
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        break;

                    case 32:
                        // This reuses the separator that led here, so the sign or 'Z' has already
                        // been consumed.
                        bool m = @ch == '-';
                        if (m || @ch == '+')
                        {
                            i = TimeValue.ReadNumber(ts, res);
                            @ch = TimeValue.ReadSeparator(ts, res);
                            if (@ch == ':')
                            {
                                // "+05:30" gives 5 * 100 + 30 = 530, the hhmm form OffsetTime and
                                // TimeZoneCache expect. Without a colon, "+0530" is read as a
                                // single number, 530.
                                gmt = (short)((i * 100) + TimeValue.ReadNumber(ts, res));
                            }
                            else
                            {
                                gmt = (short)i;
                            }
                            if (m)
                            {
                                gmt = (short)(-gmt);
                            }
                        }
                        else if (@ch == 'z' || @ch == 'Z')
                        {
                            gmt = 0;
                        }
                        else
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        flags |= 32;
                        res.State = 65536;
                        break;

                    case 64:
                        // Only "pm" sets the +12 shift. An 'a' or 'p' without a following 'm' is
                        // still accepted and leaves the hour unchanged.
                        char c = @ch;
                        @ch = TimeValue.ReadSeparator(ts, res);
                        if (@ch == 'm' || @ch == 'M')
                        {
                            if (c == 'p' || c == 'P')
                            {
                                mlt = 12;
                            }
                            else if (hr == 12)
                            {
                                hr = 0;
                            }
                        }
                        @ch = TimeValue.ReadSeparator(ts, res);
                        if (@ch == '+' || @ch == '-')
                        {
                            res.State = 32;
                        }
                        else if (@ch != '\0')
                        {
                            throw TimeValue.ParseError(ts);
                        }
                        else
                        {
                            res.State = 65536;
                        }
                        break;
                }
            }

            // Only spaces may follow the parsed value; any other character makes the whole parse
            // fail.
            TimeValue.CheckTrailing(ts, res);

            int mt = option.Style;
            // Style 1, or style 0 with a day part, gives a signed Interval with nanoseconds.
            // Otherwise an offset gives an OffsetTime, and everything else gives a millisecond
            // Duration.
            if ((mt == 0 && (flags & 1) != 0) || mt == 1)
            {
                // 9 fixed nanosecond precision.
                int tmp = (int)TimeValue.ScaleDigits(nsec, digits, 9);
                TimeValue tms = new Interval(neg, day, hr, min, sec, tmp);
                return tms;
            }
            else if ((flags & 32) != 0 && !option.DiscardOffset)
            {
                // 9 fixed nanosecond precision.
                int tmp = (int)TimeValue.ScaleDigits(nsec, digits, 9);
                TimeValue tms = new OffsetTime(TimeValue.ApplyMeridian(hr, mlt), min, sec, tmp, gmt);
                return tms;
            }
            else
            {
                // 3 fixed millisecond precision.
                TimeValue tms = new Duration(day, TimeValue.ApplyMeridian(hr, mlt), min, sec, (int)TimeValue.ScaleDigits(nsec, digits, 3));
                return tms;
            }
        }

        // Accessors

        /// <summary>
        /// Gets the number of whole days.
        /// </summary>
        /// <returns> Days </returns>
        public virtual int Days()
        {
            int th = 0;
            return th;
        }

        /// <summary>
        /// Gets the hour number indexed by 0.
        /// </summary>
        /// <returns> Hour </returns>
        public virtual int Hours()
        {
            int tn = 0;
            return tn;
        }

        /// <summary>
        /// Gets the minute number indexed by 0.
        /// </summary>
        /// <returns> Minute </returns>
        public virtual int Minutes()
        {
            int ts = 0;
            return ts;
        }

        /// <summary>
        /// Gets the second number indexed by 0.
        /// </summary>
        /// <returns> Second </returns>
        public virtual int Seconds()
        {
            int ms = 0;
            return ms;
        }

        /// <summary>
        /// Gets the millisecond part.
        /// </summary>
        /// <returns> Millisecond </returns>
        public virtual int Milliseconds()
        {
            int us = 0;
            return us;
        }

        /// <summary>
        /// Gets the fractional second part in nanoseconds.
        /// </summary>
        /// <returns> Nanosecond </returns>
        public virtual long FractionalNanoseconds()
        {
            long ns = 0L;
            return ns;
        }

        /// <summary>
        /// Returns the timespan represented by this time.
        /// </summary>
        /// <returns> Time span </returns>
        public virtual System.TimeSpan AsTimeSpan()
        {
            System.TimeSpan ts = System.TimeSpan.MinValue;
            return ts;
        }

        /// <summary>
        /// Returns the string representation of this time.
        /// </summary>
        /// <returns> Time string </returns>
        public override string ToString()
        {
            string ts = Format(defaultFormatOptions);
            return ts;
        }

        /// <summary>
        /// Returns the hash code of this time.
        /// </summary>
        /// <returns> Time hash </returns>
        public override int GetHashCode()
        {
            // Uses object identity; the subclasses override this with value-based hashes.
            int hc = base.GetHashCode();
            return hc;
        }

        /// <summary>
        /// Compares this time against the specified instance by their time spans.
        /// </summary>
        /// <param name="t"> Time. </param>
        /// <returns> Comparison signed int </returns>
        public virtual int CompareTo2(TimeValue t)
        {
            // Types with no override of their own fall back to comparing their TimeSpans.
            int c = this.AsTimeSpan().CompareTo(t.AsTimeSpan());
            return c;
        }

        /// <summary>
        /// Compares this time against a boxed time value. The base implementation
        /// reports equality.
        /// </summary>
        /// <param name="d"> Value to compare against. </param>
        /// <returns> Comparison signed int </returns>
        public virtual int CompareToClock(TimeValueBox d)
        {
            int c = 0;
            return c;
        }

        /// <summary>
        /// Formats this time. The base implementation has no text.
        /// </summary>
        /// <param name="opt"> Format options. </param>
        /// <returns> Time string </returns>
        public virtual string Format(TimeValue.FormatOptions opt)
        {
            string fs = null;
            return fs;
        }

        // Internal and Private

        /// <param name="s"> builder </param>
        /// <param name="o"> nanoseconds </param>
        protected internal static void AppendFraction(SqlBuilder s, int o)
        {
            // o is in nanoseconds, 0 to 999999999, and nothing is written when it is zero or
            // negative.
            if (o > 0)
            {
                s.Py(".");
	
                // Count the digits of the fraction.
                int l = 0;
                int mod = 1;
                // keep track of overflow so it doesn't become negative.
                while (o >= mod && l <= 9)
                {
                    l++;
                    mod *= 10;
                }
    
                // We want .000020000
                for (int i = l; i < 9; i++)
                {
                    s.Py('0');
                }
	
                // Remove trailing zero groups if present.
                if (o % 1000000 == 0)
                {
                    s.Py(o / 1000000);
                }
                else if (o % 1000 == 0)
                {
                    s.Py(o / 1000);
                }
                else
                {
                    s.Py(o);
                }
            }
        }

        /// <summary>
        /// Checks for trailing spaces.
        /// </summary>
        /// <param name="ts"> </param>
        private static void CheckTrailing(string ts, TimeValue.ParseCursor res)
        {
            int ln = ts.Length;
            while (res.Position < ln)
            {
                char @ch = ts[res.Position];
                if (@ch == ' ')
                {
                    res.Position++;
                }
                else
                {
                    throw TimeValue.ParseError(ts);
                }
            }
        }

        /// <summary>
        /// Skips past spaces.
        /// </summary>
        /// <param name="ts"> </param>
        private static void SkipSpaces(string ts, TimeValue.ParseCursor res)
        {
            int ln = ts.Length;
            while (res.Position < ln)
            {
                char @ch = ts[res.Position];
                if (@ch != ' ')
                {
                    break;
                }
                res.Position++;
            }
        }

        /// <summary>
        /// Moves the index back to the start of the number before the first colon.
        /// </summary>
        /// <param name="ts"> </param>
        private static void SkipToNumber(string ts, TimeValue.ParseCursor res)
        {
            // With no colon the position is left unchanged.
            int i = ts.IndexOf(':', res.Position);
            if (i > -1)
            {
                // Steps back over spaces and then over digits, so the position lands on the first
                // digit of the number before the colon.
                while (i > 0)
                {
                    char @ch = ts[i - 1];
                    if (@ch != ' ')
                    {
                        break;
                    }
                    i--;
                }
    
                while (i > 0)
                {
                    char @ch = ts[i - 1];
                    if (@ch < '0' || @ch > '9')
                    {
                        break;
                    }
                    i--;
                }
    
                res.Position = i;
            }
        }

        /// <param name="ts"> string </param>
        private static int ReadNumber(string ts, TimeValue.ParseCursor res)
        {
            // Returns -1 and ends the machine at end of input.
            res.Consumed = 0;
            TimeValue.SkipSpaces(ts, res);
            int vl = 0;
            int ln = ts.Length;
            if (res.Position >= ln)
            {
                res.State = 65536;
                return -1;
            }
            else
            {
                int c = 0;
                int si = res.Position;
                while (res.Position < ln)
                {
                    char @ch = ts[res.Position];
                    if (@ch < '0' || @ch > '9')
                    {
                        if (si == res.Position)
                        {
                            // Fails only when no digit at all is found at the position.
                            throw TimeValue.ParseError(ts);
                        }
                        break;
                    }
                    c++;
                    // Accumulates the negative value and negates it at the end; more than about 10
                    // digits overflows int.
                    vl *= 10;
                    vl -= (int)char.GetNumericValue(@ch);
                    res.Position++;
                }
                res.Consumed = c;
                return -vl;
            }
        }

        /// <param name="ts"> string </param>
        private static char ReadSeparator(string ts, TimeValue.ParseCursor res)
        {
            // Digits are not consumed; the zero char then means "no separator here", while at end
            // of input the state also becomes 65536.
            res.Consumed = 0;
            TimeValue.SkipSpaces(ts, res);
            if (res.Position < ts.Length)
            {
                char @ch = ts[res.Position];
                if (@ch < '0' || @ch > '9')
                {
                    res.Position++;
                    res.Consumed = 1;
                    return @ch;
                }
            }
            else
            {
                res.State = 65536;
            }

            return (char)0;
        }

        /// <param name="h"> i </param>
        /// 
        /// <param name="m"> i </param>
        /// 
        /// <returns> i </returns>
        private static int ApplyMeridian(int h, int m)
        {
            int r;
            // Hours 0 to 11 get the meridian shift (12 for PM, 0 otherwise); hours of 12 and above
            // are returned as given, so "12pm" stays 12.
            if (h >= 0 && h < 12)
            {
                r = h + m;
            }
            else
            {
                r = h;
            }
            return r;
        }

        /// <param name="vl"> l </param>
        /// 
        /// <param name="od"> i </param>
        /// 
        /// <param name="nd"> i </param>
        /// 
        /// <returns> l </returns>
        private static long ScaleDigits(long vl, int od, int nd)
        {
            // Adjusts vl from od digits to nd digits: (5, 1, 3) gives 500 and (12345, 5, 3) gives
            // 123, truncating.
            if (vl == 0 || nd == od)
            {
                return vl;
            }
	
            if (nd > od)
            {
                for (int i = 0; i < (nd - od); i++)
                {
                    vl *= 10;
                }
            }
	
            if (nd < od)
            {
                for (int i = 0; i < (od - nd); i++)
                {
                    vl /= 10;
                }
            }
	
            return vl;
        }

        /// <summary>
        /// Exception factory.
        /// </summary>
        private static CdcException ParseError(string ts)
        {
            CdcException ex = new WrappedException("Error parsing Time value [" + ts + "].");
            return ex;
        }

        /// <summary>
        /// This class is passed during import to control parsing and specify
        /// certain parse constraints. The parser may or may not choose to update this
        /// instance.
        /// </summary>
        public sealed class ParseOptions
        {
            /// <summary>
            /// Target time class. Default is native type.
            /// </summary>
            public int Style = 0;

            /// <summary>
            /// Whether a parsed zone offset is ignored. Default is false.
            /// </summary>
            public bool DiscardOffset = false;
        }

        /// <summary>
        /// This class is passed to the TimeValue format method to fine tune
        /// the formatting. The format method may or may not choose to read or update
        /// this instance.
        /// </summary>
        public sealed class FormatOptions
        {
            /// <summary>
            /// Format pattern standard or custom.
            /// </summary>
            public string CustomFormat;

            /// <summary>
            /// Sets the value of the show date flag. ISO time can have a date part
            /// indicating days from 1.1.1970 and is separated by a dot/full-stop. For
            /// example "42.13:30" represents 42 days, 13 hours, and 30 minutes. <br /><br />
            /// 
            /// If the flag is set the integral and fractional day components will be
            /// shown either using the syntax or custom format. Otherwise these days will
            /// be rolled into the hours part. The default is off.
            /// </summary>
            public int Flags = 0;
            /// <summary>
            /// Sets the GMT bit flag. If set the zulu version is `Z` otherwise it is
            /// `+00:00`. The default value is 1. Syntax options only.
            /// </summary>
            public int MinDigits = 1;
            /// <summary>
            /// Sets the day time separator string when the syntax option is
            /// selected.
            /// </summary>
            public char Separator = ' ';
        }

        /// <summary>
        /// This class stores results of a parse.
        /// </summary>
        internal sealed class ParseCursor
        {
            public int Position;

            /// <summary>
            /// Parse state.
            /// </summary>
            public int State;

            /// <summary>
            /// Number of characters consumed by the last read.
            /// </summary>
            public int Consumed;

            /// <seealso cref="Position"/>
            /// 
            /// <seealso cref="State"/>
            /// 
            /// <param name="i"> </param>
            /// 
            /// <param name="s"> </param>
            public ParseCursor(int i, int s)
            {
                Position = i;
                State = s;
                Consumed = 0;
            }
        }
    }

}
