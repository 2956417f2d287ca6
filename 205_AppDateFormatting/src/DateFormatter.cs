namespace App.DateFormatting
{
    internal sealed class DateFormatter
    {
        /// <summary>
        /// The order of every list matters: months go January to December and days go Sunday to
        /// Saturday. Format and the parsers address these names by position.
        /// </summary>
        public void InitializeNames()
        {
            this.MonthNames.c();
            ShortMonthNames.c();
            TwoLetterDayNames.c();
            ShortDayNames.c();
            DayNames.c();
            this.MonthNames.x("January");
            this.MonthNames.x("February");
            this.MonthNames.x("March");
            this.MonthNames.x("April");
            this.MonthNames.x("May");
            this.MonthNames.x("June");
            this.MonthNames.x("July");
            this.MonthNames.x("August");
            this.MonthNames.x("September");
            this.MonthNames.x("October");
            this.MonthNames.x("November");
            this.MonthNames.x("December");
            ShortMonthNames.x("Jan");
            ShortMonthNames.x("Feb");
            ShortMonthNames.x("Mar");
            ShortMonthNames.x("Apr");
            ShortMonthNames.x("May");
            ShortMonthNames.x("Jun");
            ShortMonthNames.x("Jul");
            ShortMonthNames.x("Aug");
            ShortMonthNames.x("Sep");
            ShortMonthNames.x("Oct");
            ShortMonthNames.x("Nov");
            ShortMonthNames.x("Dec");
            TwoLetterDayNames.x("Su");
            TwoLetterDayNames.x("Mo");
            TwoLetterDayNames.x("Tu");
            TwoLetterDayNames.x("We");
            TwoLetterDayNames.x("Th");
            TwoLetterDayNames.x("Fr");
            TwoLetterDayNames.x("Sa");
            ShortDayNames.x("Sun");
            ShortDayNames.x("Mon");
            ShortDayNames.x("Tue");
            ShortDayNames.x("Wed");
            ShortDayNames.x("Thu");
            ShortDayNames.x("Fri");
            ShortDayNames.x("Sat");
            DayNames.x("Sunday");
            DayNames.x("Monday");
            DayNames.x("Tuesday");
            DayNames.x("Wednesday");
            DayNames.x("Thursday");
            DayNames.x("Friday");
            DayNames.x("Saturday");
        }

        public int Format(TextBuffer output, string pattern)
        {
            int result = 0;
            int hour12 = 0;
            TextBuffer patternBuffer = new TextBuffer();
            patternBuffer.D(pattern);
            if (patternBuffer.a() == 0)
            {
                output.D(ScratchBuffer.c());
            }
            for (int index = 0; index < patternBuffer.a(); index++)
            {
                int count = 1;
                char letter;
                letter = patternBuffer.PF(index);
                // A run of the same letter is read as one field, and its length selects the width
                // or style. For example, "yyyy" gives count 4.
                while (index + 1 < patternBuffer.a() && patternBuffer.PF(index + 1) == letter)
                {
                    index++;
                    count++;
                }
                char symbol;
                symbol = letter;
                switch (symbol)
                {
                    case 'y':
                    case 'Y':
                        switch (count)
                        {
                            case 1:
                            case 2:
                            case 3:
                                // Year counts of 1 to 3 all mean two digits, with higher digits
                                // cut off, so 2024 prints "24". Four or more letters print four
                                // digits.
                                AppendPadded(output, this.Year, 2, '0');
                                break;
                            default:
                                AppendPadded(output, this.Year, Min(count, 4), '0');
                                break;
                        }
                        break;
                    case 'M':
                        switch (count)
                        {
                            case 1:
                            case 2:
                                // Months from 10 up always use two digits, so "M" prints 3 as "3"
                                // but 11 as "11".
                                if (this.Month > 9)
                                {
                                    count = 2;
                                }
                                AppendPadded(output, this.Month, Min(count, 2), '0');
                                break;
                            case 3:
                                // Name lookups use Month - 1, so Month must be in 1 to 12 here.
                                output.o(ShortMonthNames.j(this.Month - 1));
                                break;
                            default:
                                output.o(this.MonthNames.j(this.Month - 1));
                                break;
                        }
                        break;
                    case 'd':
                        // Because truncate is false, a value wider than the width still prints all
                        // its digits. Only shorter values get padded, so 5 with "dd" prints "05".
                        AppendNumber(output, this.Day, Min(count, 2), '0', false);
                        break;
                    case 'D':
                        switch (count)
                        {
                            case 1:
                                output.o(TwoLetterDayNames.j(WeekDay));
                                break;
                            case 2:
                                output.o(ShortDayNames.j(WeekDay));
                                break;
                            default:
                                output.o(DayNames.j(WeekDay));
                                break;
                        }
                        break;
                    case 'h':
                        // Hours 13 to 23 map to 1 to 11. Both 0 and 12 end up printing 12, which
                        // gives 12 AM and 12 PM.
                        hour12 = Hour > 12 ? Hour - 12 : Hour;
                        if (hour12 == 0)
                        {
                            AppendNumber(output, 12, Min(count, 2), '0', false);
                        }
                        else
                        {
                            AppendNumber(output, hour12, Min(count, 2), '0', false);
                        }
                        break;
                    case 'H':
                        AppendNumber(output, Hour, Min(count, 2), '0', false);
                        break;
                    case 'm':
                        AppendNumber(output, Minute, Min(count, 2), '0', false);
                        break;
                    case 's':
                        AppendNumber(output, Second, Min(count, 2), '0', false);
                        break;
                    case 'z':
                    case 'Z':
                        // The zone is always written as GMT, whatever the stored time was parsed
                        // from.
                        output.o("GMT");
                        break;
                    case 'a':
                    case 'A':
                        switch (count)
                        {
                            case 1:
                                output.o(Hour < 12 ? "A" : "P");
                                break;
                            default:
                                output.o(Hour < 12 ? "AM" : "PM");
                                break;
                        }
                        break;
                    default:
                        // Any unrecognised letter, including punctuation and spaces, is copied as
                        // many times as it repeats.
                        while (count-- > 0)
                        {
                            output.s(letter);
                        }
                        break;
                }
            }
            return result;
        }

        private static int Min(int value, int limit)
        {
            int smaller = value <= limit ? value : limit;
            return smaller;
        }

        private int AppendPadded(TextBuffer output, int value, int width, char padding)
        {
            int length = AppendNumber(output, value, width, padding, true);
            return length;
        }

        private int AppendNumber(TextBuffer output, int value, int width, char padding, bool truncate)
        {
            TextBuffer digits = new TextBuffer();
            int pad, length;
            // The minus sign is written before any padding, so -5 at width 3 prints "-005".
            if (value < 0)
            {
                output.o("-");
                value = -value;
            }
            digits.r(value);
            for (pad = 0; pad < width - digits.a(); pad++)
            {
                output.s(padding);
            }
            // Only AppendPadded asks for truncation. The leading digits beyond the width are
            // dropped, keeping the rightmost ones.
            if (truncate && width < digits.a())
            {
                digits.Py(digits.a() - width);
            }
            length = output.o(digits.c());
            return length;
        }

        public void Parse(string text, bool rfc1123)
        {
            if (rfc1123)
            {
                ParseRfc1123(text);
            }
            else
            {
                ParseIso8601(text);
            }
        }

        private void ParseRfc1123(string text)
        {
            ScratchBuffer.D(text);
            TextBuffer token = new TextBuffer();
            // Resetting the position makes each parse fill fields from the first slot again.
            TokenIndex = 0;
            // A token is stored only when a separator follows it. In "Sun, 06 Nov 1994 08:49:37
            // GMT" the seconds are closed by the space, and the trailing zone text is never
            // stored.
            for (int index = 0; index < ScratchBuffer.a(); index++)
            {
                char current = ScratchBuffer.PF(index);
                if ((current == ',') || (current == ' ') || (current == ':'))
                {
                    StoreRfc1123Token(token);
                }
                else
                {
                    token.s(current);
                }
            }
        }

        private void ParseIso8601(string text)
        {
            ScratchBuffer.D(text);
            TextBuffer token = new TextBuffer();
            TokenIndex = 0;
            // The same rule applies here. In "2024-03-05T10:20:30Z" the seconds are stored only
            // because the closing 'Z' follows them.
            for (int index = 0; index < ScratchBuffer.a(); index++)
            {
                char current = ScratchBuffer.PF(index);
                if ((current == '-') || (current == 'T') || (current == ':') || (current == 'Z'))
                {
                    StoreIso8601Token(token);
                }
                else
                {
                    token.s(current);
                }
            }
        }

        private void StoreRfc1123Token(TextBuffer token)
        {
            // Empty tokens are dropped without advancing TokenIndex. This lets doubled separators
            // such as ", " in "Sun, 06 Nov 1994" count as one.
            if (token.a() == 0)
            {
                return;
            }
            switch (TokenIndex)
            {
                case 0:
                    // This holds only if ShortDayNames was filled Sunday first, matching the 0 to
                    // 6 numbering used by ComputeWeekDay and Format.
                    WeekDay = ShortDayNames.r(token.c());
                    break;
                case 1:
                    this.Day = token.h();
                    break;
                case 2:
                    // The table lookup is zero-based, so adding 1 gives the month number 1 to 12.
                    // This depends on InitializeNames adding the short month names in calendar
                    // order.
                    this.Month = ShortMonthNames.r(token.c()) + 1;
                    break;
                case 3:
                    this.Year = token.h();
                    break;
                case 4:
                    Hour = token.h();
                    break;
                case 5:
                    Minute = token.h();
                    break;
                case 6:
                    Second = token.h();
                    break;
            }
            token.r();
            TokenIndex++;
        }

        private void StoreIso8601Token(TextBuffer token)
        {
            if (token.a() == 0)
            {
                return;
            }
            switch (TokenIndex)
            {
                case 0:
                    this.Year = token.h();
                    break;
                case 1:
                    this.Month = token.h();
                    break;
                case 2:
                    this.Day = token.h();
                    // The weekday is worked out as soon as the day arrives. Year and month must
                    // already have been stored, which the ISO order year-month-day guarantees.
                    WeekDay = ComputeWeekDay(this.Year, this.Month, this.Day);
                    break;
                case 3:
                    Hour = token.h();
                    break;
                case 4:
                    Minute = token.h();
                    break;
                case 5:
                    Second = token.h();
                    break;
            }
            token.r();
            TokenIndex++;
        }

        private static int ComputeWeekDay(int year, int month, int day)
        {
            // Returns 0 for Sunday through 6 for Saturday, the same order DayNames uses. Month
            // must be 1 to 12 because it indexes monthOffsets directly. Example: 2000-01-01 counts
            // as year 1999, giving 1999 + 499 - 19 + 4 + 0 + 1 = 2484, and 2484 % 7 = 6, which is
            // Saturday.
            int[] monthOffsets = new int[]
            {
                0,
                3,
                2,
                5,
                0,
                3,
                5,
                1,
                4,
                6,
                2,
                4
            };
            int weekDay;
            // January and February are counted as the end of the year before, so the leap-day
            // terms in the sum only take effect from March on.
            if (month < 3)
            {
                year--;
            }
            weekDay = (year + year / 4 - year / 100 + year / 400 + monthOffsets[month - 1] + day) % 7;
            return weekDay;
        }

        protected internal TextBuffer ScratchBuffer = new TextBuffer();
        protected internal NameTable TwoLetterDayNames = new NameTable();
        protected internal NameTable DayNames = new NameTable();
        protected internal NameTable ShortDayNames = new NameTable();
        protected internal NameTable ShortMonthNames = new NameTable();
        protected internal NameTable MonthNames = new NameTable();
        protected internal int Year;
        protected internal int Month;
        protected internal int Day;
        protected internal int Hour;
        protected internal int Minute;
        protected internal int Second;
        protected internal int WeekDay;
        protected internal int TokenIndex;
    }
}
