/*
 * Base type for time values and the parser that produces them. ParseWithOptions reads text through
 * a ParseCursor and moves through stages for days, hours, minutes, seconds, fraction, zone and
 * am/pm marker. A bitmask records which parts were seen. The options' Style and AllowRelaxed,
 * together with whether a day or zone part was read, decide whether the result is a DurationValue,
 * a ZonedTimeValue or a DurationValue2. The getters here return zeros for the subclasses to
 * override, and ToString and comparison go through the overridable FormatWith and ToTimeSpan.
 */
namespace QueryEngine
{
    using System;

    [Serializable]
    internal class TimeValue
    {
        /// <summary>
        /// Shared defaults for Parse and ToString: style 0 without relaxed parsing, and a format
        /// with no pattern and State 1.
        /// </summary>
        private static ParseOptions defaultOptions;
        private static FormatOptions defaultFormat;

        static TimeValue()
        {
            defaultOptions = new ParseOptions();
            defaultFormat = new FormatOptions();
        }

        protected internal TimeValue()
        {
        }

        public static ParseOptions CreateParseOptions() => 
            new ParseOptions();

        /// <summary>
        /// Always builds a millisecond-based value with zero days.
        /// </summary>
        public static TimeValue FromComponents(int hours, int minutes, int seconds, int milliseconds) => 
            new DurationValue2(0, hours, minutes, seconds, milliseconds);

        public static TimeValue FromTimeSpan(TimeSpan span)
        {
            // TimeSpan ticks are 100 ns, so dividing by 10,000,000 gives whole seconds, and the
            // remainder times 100 gives nanoseconds; 15,000,001 ticks gives 1 s and 500,000,100
            // ns, and for negative spans both parts come out negative because division truncates
            // toward zero.
            int num = (int) (span.Ticks / 0x989680L);
            int num2 = (int) ((span.Ticks % 0x989680L) * 100L);
            return new DurationValue(num, num2);
        }

        public static TimeValue Parse(string text) => 
            ParseWithOptions(text, defaultOptions);

        public static TimeValue ParseWithOptions(string text, ParseOptions options)
        {
            // The cursor starts at offset 0 and stage 0; stage 0x10000 means parsing is finished.
            ParseCursor cursor = new ParseCursor(0, 0);
            bool negative = false;
            int days = 0;
            int hours = 0;
            int minutes = 0;
            int seconds = 0;
            int fraction = 0;
            int fractionDigits = 0;
            int hourShift = 0;
            short zone = 0;
            // Bitmask of parts read: 1 days, 2 hours, 4 minutes, 8 seconds, 0x10 fraction, 0x20
            // zone.
            int parts = 0;
            // Styles 0 and 2 allow leading text; the cursor jumps to the digits just before the
            // first colon.
            bool flag = (options.Style == 0) || (options.Style == 2);
            if (flag)
            {
                SeekTimeStart(text, cursor);
            }
            // An optional sign comes first; a digit or the end of text reads as '\0' here, and any
            // other character fails.
            char ch = ReadSeparator(text, cursor);
            negative = ch == '-';
            flag = !negative && (ch != '+') && (ch != '\0');
            if (flag)
            {
                throw ParseError(text);
            }
            int number = ReadNumber(text, cursor);
            ch = ReadSeparator(text, cursor);
            // The first number is days when followed by '.' and hours when followed by ':', so
            // "1.02:03" starts with 1 day and "10:30" with 10 hours.
            if (ch == '.')
            {
                days = number;
                parts |= 1;
                cursor.Stage = 2;
            }
            else if (ch == ':')
            {
                hours = number;
                parts |= 2;
                cursor.Stage = 4;
            }
            else
            {
                throw ParseError(text);
            }
            // Each stage reads one number, marks its part and picks the next stage from the
            // following separator; at the end of input ReadSeparator returns '\0' and sets stage
            // 0x10000, which ends the loop.
            while (cursor.Stage != 0x10000)
            {
                switch (cursor.Stage)
                {
                    case 2:
                        hours = ReadNumber(text, cursor);
                        // ReadNumber returns -1 at the end of input, so a missing number after a
                        // separator fails here.
                        if (hours < 0)
                        {
                            throw ParseError(text);
                        }
                        parts |= 2;
                        ch = ReadSeparator(text, cursor);
                        if (ch == '.')
                        {
                            cursor.Stage = 0x10;
                        }
                        else if (ch == ':')
                        {
                            cursor.Stage = 4;
                        }
                        else if (ch != '\0')
                        {
                            throw ParseError(text);
                        }
                        break;

                    case 4:
                        minutes = ReadNumber(text, cursor);
                        if (minutes < 0)
                        {
                            throw ParseError(text);
                        }
                        parts |= 4;
                        ch = ReadSeparator(text, cursor);
                        if (ch == '.')
                        {
                            cursor.Stage = 0x10;
                        }
                        else if (ch == ':')
                        {
                            cursor.Stage = 8;
                        }
                        else if (ch != '\0')
                        {
                            throw ParseError(text);
                        }
                        break;

                    case 8:
                        seconds = ReadNumber(text, cursor);
                        if (seconds < 0)
                        {
                            throw ParseError(text);
                        }
                        parts |= 8;
                        ch = ReadSeparator(text, cursor);
                        // After seconds, '.' leads to a fraction, a sign or z/Z leads to a zone,
                        // and a/A/p/P leads to an am/pm marker.
                        switch (ch)
                        {
                            case '.':
                                cursor.Stage = 0x10;
                                break;
                            case '+':
                            case '-':
                            case 'z':
                            case 'Z':
                                cursor.Stage = 0x20;
                                break;
                            case 'a':
                            case 'A':
                            case 'p':
                            case 'P':
                                cursor.Stage = 0x40;
                                break;
                            case '\0':
                                break;
                            default:
                                throw ParseError(text);
                        }
                        break;

                    case 0x10:
                        fraction = ReadNumber(text, cursor);
                        if (fraction < 0)
                        {
                            throw ParseError(text);
                        }
                        // The digit count is kept so the fraction can be scaled later: "5" means 5
                        // tenths, while "050" means 50 thousandths.
                        fractionDigits = cursor.Count;
                        parts |= 0x10;
                        ch = ReadSeparator(text, cursor);
                        switch (ch)
                        {
                            case '.':
                            case '+':
                            case '-':
                            case 'z':
                            case 'Z':
                                cursor.Stage = 0x20;
                                break;
                            case 'a':
                            case 'A':
                            case 'p':
                            case 'P':
                                cursor.Stage = 0x40;
                                break;
                            case '\0':
                                break;
                            default:
                                throw ParseError(text);
                        }
                        break;

                    case 0x20:
                    {
                        // ch still holds the character that led here; for "+05:30" the zone is 5 *
                        // 100 + 30 = 530, and without a colon the number is used as read, so
                        // "+0530" also gives 530.
                        bool minus = ch == '-';
                        if (minus || (ch == '+'))
                        {
                            number = ReadNumber(text, cursor);
                            ch = ReadSeparator(text, cursor);
                            if (ch == ':')
                            {
                                zone = (short) ((number * 100) + ReadNumber(text, cursor));
                            }
                            else
                            {
                                zone = (short) number;
                            }
                            if (minus)
                            {
                                zone = (short) -zone;
                            }
                            parts |= 0x20;
                            // A zone ends parsing, so only spaces may follow it.
                            cursor.Stage = 0x10000;
                        }
                        else if ((ch == 'z') || (ch == 'Z'))
                        {
                            zone = 0;
                            parts |= 0x20;
                            cursor.Stage = 0x10000;
                        }
                        else
                        {
                            throw ParseError(text);
                        }
                        break;
                    }

                    case 0x40:
                    {
                        char marker = ch;
                        ch = ReadSeparator(text, cursor);
                        // Only "pm" shifts hours by 12; "am" turns 12 into 0, and a missing
                        // 'm' still consumes the next character.
                        if (((ch == 'm') || (ch == 'M')) && ((marker == 'p') || (marker == 'P')))
                        {
                            hourShift = 12;
                        }
                        else if (((ch == 'm') || (ch == 'M')) && (hours == 12))
                        {
                            hours = 0;
                        }
                        // After the marker, only a zone sign or the end of text may follow.
                        ch = ReadSeparator(text, cursor);
                        if ((ch == '+') || (ch == '-'))
                        {
                            cursor.Stage = 0x20;
                        }
                        else if (ch != '\0')
                        {
                            throw ParseError(text);
                        }
                        break;
                    }
                }
            }
            ExpectEnd(text, cursor);
            int style = options.Style;
            // Style 1 always yields a DurationValue, and style 0 does so when a day part was read;
            // the fraction is scaled to nine digits, so "5" becomes 500000000 ns.
            if (((style == 0) && ((parts & 1) != 0)) || (style == 1))
            {
                int nanoseconds = (int) ScaleFraction((long) fraction, fractionDigits, 9);
                return new DurationValue(negative, days, hours, minutes, seconds, nanoseconds);
            }
            // A zone part yields a ZonedTimeValue unless AllowRelaxed is set, and that value drops
            // the days.
            flag = ((parts & 0x20) != 0) && !options.AllowRelaxed;
            if (flag)
            {
                int nanoseconds = (int) ScaleFraction((long) fraction, fractionDigits, 9);
                return new ZonedTimeValue(AdjustHour(hours, hourShift), minutes, seconds, nanoseconds, zone);
            }
            // Every other case keeps days and drops any zone, scaling the fraction to three
            // digits, so "1234" becomes 123 ms.
            return new DurationValue2(days, AdjustHour(hours, hourShift), minutes, seconds, (int) ScaleFraction((long) fraction, fractionDigits, 3));
        }

        public virtual int GetDays() => 
            0;

        public virtual int GetHours() => 
            0;

        public virtual int GetMinutes() => 
            0;

        public virtual int GetSeconds() => 
            0;

        public virtual int GetMilliseconds() => 
            0;

        public virtual long GetNanoseconds() => 
            0L;

        /// <summary>
        /// TimeSpan.MinValue is the base result, so a plain TimeValue orders as the smallest value
        /// in CompareTo2.
        /// </summary>
        public virtual TimeSpan ToTimeSpan() => 
            TimeSpan.MinValue;

        public override string ToString() => 
            this.FormatWith(defaultFormat);

        public override int GetHashCode() => 
            base.GetHashCode();

        /// <summary>
        /// The fallback ordering, which subclasses use when the other value is of a different type.
        /// </summary>
        public virtual int CompareTo2(TimeValue other) => 
            this.ToTimeSpan().CompareTo(other.ToTimeSpan());

        public virtual int CompareTo3(DateTimeValue other) => 
            0;

        public virtual string FormatWith(FormatOptions format) => 
            null;

        /// <summary>
        /// Writes '.', pads the nanoseconds with leading zeros to nine digits, then drops trailing
        /// zeros in groups of three: 500000000 gives ".500", 5000000 gives ".005", and 1500 gives
        /// ".000001500"; zero or negative values write nothing.
        /// </summary>
        protected internal static void AppendFraction(TextBuilder builder, int nanoseconds)
        {
            bool flag = nanoseconds > 0;
            if (flag)
            {
                int num;
                builder.Append(".");
                int num2 = 0;
                int num3 = 1;
                while ((nanoseconds >= num3) && (num2 <= 9))
                {
                    num2++;
                    num3 *= 10;
                }
                for (num = num2; num < 9; num++)
                {
                    builder.Append('0');
                }
                flag = (nanoseconds % 0xf4240) == 0;
                if (flag)
                {
                    builder.Append((object) (nanoseconds / 0xf4240));
                }
                else
                {
                    flag = (nanoseconds % 0x3e8) == 0;
                    if (flag)
                    {
                        builder.Append((object) (nanoseconds / 0x3e8));
                    }
                    else
                    {
                        builder.Append((object) nanoseconds);
                    }
                }
            }
        }

        /// <summary>
        /// Consumes trailing spaces and rejects any other leftover character.
        /// </summary>
        private static void ExpectEnd(string text, ParseCursor cursor)
        {
            int length = text.Length;
            while (cursor.Offset < length)
            {
                if (text[cursor.Offset] != ' ')
                {
                    throw ParseError(text);
                }
                cursor.Offset++;
            }
        }

        /// <summary>
        /// Only the space character is skipped; tabs and other whitespace are left for the callers
        /// to reject.
        /// </summary>
        private static void SkipSpaces(string text, ParseCursor cursor)
        {
            int length = text.Length;
            while (true)
            {
                if (cursor.Offset >= length)
                {
                    break;
                }
                else if (text[cursor.Offset] != ' ')
                {
                    break;
                }
                else
                {
                    cursor.Offset++;
                }
            }
        }

        /// <summary>
        /// Moves the cursor to the first digit of the number before the first colon, across any
        /// spaces between them; in "Mon 12 : 30" it lands on "1", and without a colon the cursor
        /// stays where it is.
        /// </summary>
        private static void SeekTimeStart(string text, ParseCursor cursor)
        {
            int index = text.IndexOf(':', cursor.Offset);
            if (index > -1)
            {
                while (index > 0)
                {
                    if (text[index - 1] != ' ')
                    {
                        break;
                    }
                    index--;
                }
                while (index > 0)
                {
                    char ch = text[index - 1];
                    if ((ch < '0') || (ch > '9'))
                    {
                        break;
                    }
                    index--;
                }
                cursor.Offset = index;
            }
        }

        /// <summary>
        /// Builds the value as a negative sum and negates it at the end, storing the digit count in
        /// Count; a non-digit where a number must start throws, and at the end of input the method
        /// sets stage 0x10000 and returns -1.
        /// </summary>
        private static int ReadNumber(string text, ParseCursor cursor)
        {
            cursor.Count = 0;
            SkipSpaces(text, cursor);
            int num = 0;
            int length = text.Length;
            if (cursor.Offset < length)
            {
                int num2 = 0;
                int index = cursor.Offset;
                while (cursor.Offset < length)
                {
                    char ch = text[cursor.Offset];
                    if ((ch < '0') || (ch > '9'))
                    {
                        if (index == cursor.Offset)
                        {
                            throw ParseError(text);
                        }
                        break;
                    }
                    num2++;
                    num *= 10;
                    num -= (int) char.GetNumericValue(ch);
                    cursor.Offset++;
                }
                cursor.Count = num2;
                return -num;
            }
            cursor.Stage = 0x10000;
            return -1;
        }

        /// <summary>
        /// Consumes and returns the next non-space character, or returns '\0' without consuming
        /// when a digit comes next; at the end of input it also sets stage 0x10000, and Count is 1
        /// only when a character was consumed.
        /// </summary>
        private static char ReadSeparator(string text, ParseCursor cursor)
        {
            cursor.Count = 0;
            SkipSpaces(text, cursor);
            if (cursor.Offset >= text.Length)
            {
                cursor.Stage = 0x10000;
                return '\0';
            }
            char ch = text[cursor.Offset];
            if ((ch >= '0') && (ch <= '9'))
            {
                return '\0';
            }
            cursor.Offset++;
            cursor.Count = 1;
            return ch;
        }

        /// <summary>
        /// Adds the pm shift only to hours 0 through 11, so 12 pm stays 12 and 3 pm becomes 15;
        /// negative hours pass through unchanged.
        /// </summary>
        private static int AdjustHour(int hour, int shift) => 
            (((hour < 0) || (hour >= 12)) ? hour : (hour + shift));

        /// <summary>
        /// Rescales a fraction written with the given number of digits to targetDigits by
        /// multiplying or dividing by 10, dropping extra digits: (25, 2, 3) gives 250, and (1234,
        /// 4, 3) gives 123.
        /// </summary>
        private static long ScaleFraction(long value, int digits, int targetDigits)
        {
            if ((value == 0L) || (targetDigits == digits))
            {
                return value;
            }
            for (int num = 0; num < (targetDigits - digits); num++)
            {
                value *= 10L;
            }
            for (int num = 0; num < (digits - targetDigits); num++)
            {
                value /= 10L;
            }
            return value;
        }

        private static SinkException ParseError(string text)
        {
            SinkException error = new TimeParseException("Error parsing Time value [" + text + "].");
            return error;
        }

        [Serializable]
        public sealed class ParseOptions
        {
            /// <summary>
            /// Styles 0 and 2 seek the time start; style 1 always yields a DurationValue, and style
            /// 0 does so when days are present.
            /// </summary>
            public int Style;
            /// <summary>
            /// When true, a parsed zone does not produce a ZonedTimeValue and the zone is
            /// discarded.
            /// </summary>
            public bool AllowRelaxed;
        }

        [Serializable]
        public sealed class FormatOptions
        {
            /// <summary>
            /// Pattern is used by DurationValue2, and bit 2 of State makes ZonedTimeValue print a
            /// zero offset as "Z".
            /// </summary>
            public string Pattern;
            public int Position;
            public int State;
            public char Separator;

            public FormatOptions()
            {
                this.Position = 0;
                this.State = 1;
                this.Separator = ' ';
            }
        }

        [Serializable]
        internal sealed class ParseCursor
        {
            /// <summary>
            /// Offset is the next character to read, Stage is the parser's next step, and Count is
            /// the length of the last number or separator read.
            /// </summary>
            public int Offset;
            public int Stage;
            public int Count;

            public ParseCursor(int offset, int stage)
            {
                this.Offset = offset;
                this.Stage = stage;
                this.Count = 0;
            }
        }
    }
}
