/*
 * Converts BigQuery values between text forms and tick or microsecond counts. Timestamps given as
 * seconds since the Unix epoch, plain or in E notation, become tick counts from the year-one
 * origin through the offsets below, and datetime text is split into fields and turned into ticks.
 * Interval text such as 'Y-M D H:M:S.f' is split into signed months, days and a time part, which
 * ToIso8601Duration renders as an ISO 8601 duration. Range text '[start, end)' becomes a two-key
 * JSON object, and AppendMicroseconds supplies the six-digit fraction used by both interval
 * formatters.
 */
using System;

namespace BigQueryConnector
{
    class BigQueryValueConverter
    {
        /// <summary>
        /// Offsets from year one to the Unix epoch: 719162 days × 86400 = 62135596800 seconds, and
        /// that times 1,000,000 for the microsecond form.
        /// </summary>
        public static long EpochOffsetMicros = 62135596800000000L;
        public static long EpochOffsetSeconds = 62135596800L;
        // The number of days from Jan. 1, 0001 to Jan. 1, 1970.
        public static long EpochOffsetDays = 719162;

        public static long TicksPerDay = 864000000000L;
        public static long TicksPerMicrosecond = 10;                      // ticks per microsecond
        public static long TicksPerMillisecond = 10000;                   // ticks per millisecond
        public static long TicksPerSecond = 10000000;  // ticks per second

        public static long OneMillion = 1000000;
        public static long MicrosecondsPerSecond = 1000000;                 // micros per second

        public static long MicrosecondsPerMinute = 60 * MicrosecondsPerSecond;         // micros per minute
        public static long MicrosecondsPerHour = 60 * MicrosecondsPerMinute;         // micros per hour

        /// <summary>
        /// Each of these three is 1000 times the unit in its name, so they hold 1,000,000,000 per
        /// second, per minute and per hour; the interval code uses them as nanoseconds per second,
        /// minute and hour.
        /// </summary>
        public static long MicrosecondsPerMillisecond = 1000 * MicrosecondsPerSecond;
        public static long MicrosecondsPerKiloMinute = 1000 * MicrosecondsPerMinute;
        public static long MicrosecondsPerKiloHour = 1000 * MicrosecondsPerHour;

        /// <summary>
        /// Writes micros as six digits with leading zeros. For 42 the loop runs while 42, 420, 4200
        /// and 42000 are below 100000, so four zeros come first and the text is 000042. Values of
        /// 100000 or more are written as they are.
        /// </summary>
        private static void AppendMicroseconds(long micros, IndentBuilder builder)
        {
            if (micros == 0)
            {
                builder.YH("000000");
            }
            else
            {
                for (int scale = 1; micros * scale < 100000; scale *= 10)
                {
                    builder.YH("0");
                }

                builder.YH(micros);
            }
        }

        #region Serialize

        /// <summary>
        /// Turns a decimal in E notation, read as seconds, into whole microseconds by keeping
        /// exponent + 1 + 6 mantissa digits, which assumes one digit before the dot. Only the
        /// digits after the last 'E' are read as the exponent.
        /// </summary>
        public static long ParseScientificNumber(string text)
        {
            int exponentIndex = text.LastIndexOf('E');
            int exponent = 0;

            for (int i = exponentIndex + 1; i < text.Length; i++)
            {
                exponent = exponent * 10 + (text[i] - '0');
            }

            int sign = 1;
            int start = 0;

            if (text[0] == '-')
            {
                start = 1;
                sign = -1;
            }

            long digits = 0;
            // For 1.5E9 the exponent is 9, so 16 digits are kept: reading 1 and 5 leaves 14, which
            // the padding loop fills with zeros, giving 1,500,000,000,000,000 microseconds.
            int remaining = exponent + 1 + 6;
            int roundUp = 0;

            for (int i = start; i < text.Length; i++)
            {
                char ch = text[i];

                if (ch == '.')
                {
                    continue;
                }

                if (ch == 'E')
                {
                    break;
                }

                // Once every wanted digit is taken, the first dropped digit decides rounding: a 5
                // or more adds one microsecond to the magnitude before the sign is applied.
                if (remaining == 0)
                {
                    if (ch >= '5')
                    {
                        roundUp = 1;
                    }

                    break;
                }
                else
                {
                    digits = digits * 10 + (ch - '0');
                    remaining--;
                }
            }

            while (remaining > 0)
            {
                digits *= 10;
                remaining--;
            }

            long result = (digits + roundUp) * sign;
            return result;
        }

        /// <summary>
        /// Renders the three interval parts as 'Y-M D H:M:S.ffffff', each part keeping its own
        /// sign, with the month sign written once before the years. Months 14, days -3 and micros
        /// 3723000005 give 1-2 -3 1:2:3.000005.
        /// </summary>
        public static string FormatInterval(long months, long days, long micros)
        {
            string monthSign = months < 0 ? "-" : "";
            string daySign = days < 0 ? "-" : "";
            string timeSign = micros < 0 ? "-" : "";
            months = System.Math.Abs(months);
            days = System.Math.Abs(days);
            micros = System.Math.Abs(micros);

            long years = months / 12;
            months %= 12;
            long hours = micros / MicrosecondsPerHour;
            micros %= MicrosecondsPerHour;
            long minutes = micros / MicrosecondsPerMinute;
            micros %= MicrosecondsPerMinute;
            long seconds = micros / MicrosecondsPerSecond;
            micros %= MicrosecondsPerSecond;
            IndentBuilder builder = new IndentBuilder();
            builder.YH(monthSign).YH(years).YH("-").YH(months).YH(" ");
            builder.YH(daySign).YH(days).YH(" ");
            builder.YH(timeSign).YH(hours).YH(":").YH(minutes).YH(":").YH(seconds).YH(".");
            BigQueryValueConverter.AppendMicroseconds(micros, builder);
            string result = builder.ToString();

            return result;
        }

        /// <summary>
        /// Parses interval text into signed months, signed days and a signed time part in
        /// nanoseconds. A first pass counts spaces, colons and dashes, skipping a sign at the start
        /// or right after a space, to find the field the text starts with.
        /// </summary>
        public static long[] ParseIntervalParts(string text)
        {
            int spaces = 0;
            int colons = 0;
            int dashes = 0;
            bool atSignPosition = true;

            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];

                if (atSignPosition)
                {
                    atSignPosition = false;
                    if (ch == '-' || ch == '+')
                    {
                        continue;
                    }
                }

                switch (ch)
                {
                    case ' ':
                        spaces++;
                        atSignPosition = true;
                        break;
                    case ':':
                        colons++;
                        break;
                    case '-':
                        dashes++;
                        break;
                }
            }

            int part, signIndex;

            // With two spaces the text is the full form, starting at years if a dash is left and
            // at months otherwise. With one space it is 'Y-M D' when it has a dash, or 'D H:M:S'
            // when it has colons. With no space it is 'Y-M', or 'H:M:S' when at least two colons
            // appear.
            if (spaces >= 2)
            {
                signIndex = 0;

                if (dashes > 0)
                {
                    part = 0;
                }
                else if (dashes == 0)
                {
                    part = 1;
                }
                else
                {
                    throw new BigQueryException("BigQuery", "Invalid interval '" + text + "'. Please specify as 'YEAR-MONTH DAY HOUR:MINUTE:SECOND.MICROS");
                }
            }
            else if (spaces == 1)
            {
                if (dashes > 0)
                {
                    signIndex = 0;
                    part = 0;
                }
                else if (colons > 0)
                {
                    signIndex = 1;
                    part = 2;
                }
                else
                {
                    throw new BigQueryException("BigQuery", "Invalid interval '" + text + "'. Please specify as 'YEAR-MONTH DAY HOUR:MINUTE:SECOND.MICROS");
                }
            }
            else
            {
                if (dashes > 0)
                {
                    signIndex = 0;
                    part = 0;
                }
                else if (colons > 1)
                {
                    signIndex = 2;
                    part = 3;
                }
                else
                {
                    throw new BigQueryException("BigQuery", "Invalid interval '" + text + "'. Please specify as 'YEAR-MONTH DAY HOUR:MINUTE:SECOND.MICROS");
                }
            }

            long[] signs = new long[] { 1, 1, 1 };
            long[] values = new long[7];
            // Each entry is the character that ends the field at that index: year, month, day,
            // hour, minute, second and fraction. The last is never compared, because the fraction
            // is read by its own branch.
            char[] separators = new char[] { '-', ' ', ' ', ':', ':', '.', 'x' };
            int fractionDigits = 6;
            bool expectSign = true;

            for (int i = 0; i < text.Length;)
            {
                char ch = text[i];

                // A sign may stand at the start and after each space, and each such position moves
                // signIndex on. A single sign in front of the time therefore covers hours, minutes
                // and seconds together.
                if (expectSign)
                {
                    if (ch == '-')
                    {
                        signs[signIndex] = -1;
                        i++;
                    }
                    else if (ch == '+')
                    {
                        i++;
                    }

                    ch = text[i];
                    expectSign = false;
                    signIndex++;
                }

                if (part != 6)
                {
                    if (ch >= '0' && ch <= '9')
                    {
                        values[part] = values[part] * 10 + (ch - '0');
                        i++;
                        continue;
                    }
                    else if (ch == separators[part])
                    {
                        expectSign = ch == ' ';
                        part++;
                        i++;
                        continue;
                    }

                    throw new BigQueryException("BigQuery", "Unexpected '" + ch + "' in interval '" + text + "', expected number or '" + separators[part] + "'.");
                }
                else
                {
                    if (fractionDigits == 0)
                    {
                        throw new BigQueryException("BigQuery", "BigQuery only supports microsecond precision in intervals. Cannot have more than 6 digits after the dot.");
                    }
                    else if (ch >= '0' && ch <= '9')
                    {
                        values[part] = values[part] * 10 + (ch - '0');
                        fractionDigits--;
                        i++;
                        continue;
                    }
                }

                throw new BigQueryException("BigQuery", "Unexpected '" + ch + "' in interval '" + text + "', expected number.");
            }

            // Pads the fraction to six digits, so '.5' becomes 500000 microseconds.
            while (fractionDigits > 0)
            {
                values[6] *= 10;
                fractionDigits--;
            }

            // For '1-2 3 4:5:6.5' the values are 1, 2, 3, 4, 5, 6 and 500000. That gives months
            // 14, days 3 and time 4×3,600,000,000,000 + 5×60,000,000,000 + 6×1,000,000,000 +
            // 500000×1000 = 14,706,500,000,000 nanoseconds.
            long[] result = new long[3];
            result[0] = signs[0] * (values[0] * 12 + values[1]);
            result[1] = signs[1] * values[2];
            result[2] = signs[2] * (values[3] * MicrosecondsPerKiloHour + values[4] * MicrosecondsPerKiloMinute + values[5] * MicrosecondsPerMillisecond + values[6] * 1000);
            long[] parts = result;

            return parts;
        }

        /// <summary>
        /// Splits the nanosecond time part back into hours, minutes, seconds and microseconds and
        /// writes every component even when it is zero, each preceded by its group's sign. '1-2 3
        /// 4:5:6.5' becomes P1Y2M3DT4H5M6.500000S, and '-4:5:6' becomes P0Y0M0DT-4H-5M-6.000000S.
        /// </summary>
        public static string ToIso8601Duration(string text)
        {
            long[] parts = ParseIntervalParts(text);
            long months = parts[0];
            long days = parts[1];
            long nanos = parts[2];
            string monthSign = months < 0 ? "-" : "";
            string daySign = days < 0 ? "-" : "";
            string timeSign = nanos < 0 ? "-" : "";
            months = System.Math.Abs(months);
            days = System.Math.Abs(days);
            nanos = System.Math.Abs(nanos);

            long years = months / 12;
            months %= 12;
            long hours = nanos / MicrosecondsPerKiloHour;
            nanos %= MicrosecondsPerKiloHour;
            long minutes = nanos / MicrosecondsPerKiloMinute;
            nanos %= MicrosecondsPerKiloMinute;
            long seconds = nanos / MicrosecondsPerMillisecond;
            nanos %= MicrosecondsPerMillisecond;
            // The parser fills only whole microseconds, so dividing by 1000 loses nothing.
            long micros = nanos / 1000;
            IndentBuilder builder = new IndentBuilder();
            builder.YH("P");
            builder.YH(monthSign).YH(years).YH("Y");
            builder.YH(monthSign).YH(months).YH("M");
            builder.YH(daySign).YH(days).YH("D");
            builder.YH("T");
            builder.YH(timeSign).YH(hours).YH("H");
            builder.YH(timeSign).YH(minutes).YH("M");
            builder.YH(timeSign).YH(seconds).YH(".");
            AppendMicroseconds(micros, builder);
            builder.YH("S");
            string result = builder.ToString();

            return result;
        }

        public static string RangeToJson(string text)
        {
            string[] bounds = ParseRangeBounds(text);

            string result = "{\"start\": \"" + bounds[0] + "\", \"end\": \"" + bounds[1] + "\"}";

            return result;
        }

        /// <summary>
        /// The first slice runs from after '[' up to the comma. The second starts two characters
        /// past the comma, skipping ', ', and runs up to ')'. '[10, 20)' gives 10 and 20.
        /// </summary>
        public static string[] ParseRangeBounds(string text)
        {
            int openIndex = text.IndexOf("[");
            int commaIndex = text.IndexOf(",");
            int closeIndex = text.IndexOf(")");
            string[] bounds = new string[] {
			StringHelper.m(text, openIndex + 1, commaIndex),
            StringHelper.m(text, commaIndex + 2, closeIndex)
		};

            return bounds;
        }

        /// <summary>
        /// Reads 'YYYY-MM-DDTHH:MM:SS.ffffff' field by field: digits build up the current field,
        /// each expected separator moves to the next one, and every character after the dot goes
        /// into the fraction.
        /// </summary>
        public static long ParseDateTimeMicros(string text)
        {
            int part = 0;
            int[] values = new int[7];
            char[] separators = new char[] { '-', '-', 'T', ':', ':', '.', 'x' };
            int fractionDigits = 6;

            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];

                if (part == 6)
                {
                    values[6] = (values[6] * 10) + (ch - '0');
                    fractionDigits--;
                    continue;
                }
                else if (ch == separators[part])
                {
                    part++;
                    continue;
                }
                else
                {
                    values[part] = (values[part] * 10) + (ch - '0');
                }
            }

            // For '.25', four rounds of scaling turn 25 into 250000 microseconds, which are then
            // added as ticks at ten per microsecond.
            while (fractionDigits > 0)
            {
                values[6] *= 10;
                fractionDigits--;
            }

            long ticks = new CacheableResult(values[0], values[1], values[2], values[3], values[4], values[5]).jM().s();
            ticks += values[6] * TicksPerMicrosecond;

            return ticks;
        }

        /// <summary>
        /// Turns seconds since the Unix epoch into ticks from the year-one origin and returns them
        /// as text.
        /// </summary>
        public static string ConvertDateTimeString(string text)
        {
            // Check for E in string, to handle cases where BQ sends timestamp as E notation
            if (text.Contains("E"))
            {
                // E-notation input takes its own path: the microseconds since the epoch plus
                // EpochOffsetMicros, times ten ticks per microsecond.
                long ticks = (BigQueryValueConverter.ParseScientificNumber(text) + EpochOffsetMicros) * BigQueryValueConverter.TicksPerMicrosecond;
                string value = "" + ticks;

                return value;
            }
            try
            {
                int dotIndex = text.IndexOf('.');
                long seconds;
                int micros;
                int padding;

                if (dotIndex == -1)
                {
                    seconds = StringUtils.BF(text, 0);
                    micros = 0;
                    padding = 0;
                }
                else
                {
                    // padding is six minus the number of fraction digits. '1.5' has one digit, so
                    // padding 5 scales 5 up to 500000. Longer fractions give a negative padding
                    // and are cut to six digits instead.
                    padding = 6 - (text.Length - dotIndex) + 1;
                    seconds = StringUtils.BF(StringHelper.m(text, 0, dotIndex), 0);
                    string fraction = StringHelper.m(text, dotIndex + 1);
                    bool roundUp = false;

                    if (fraction.Length > 6)
                    {
                        // The seventh fraction digit rounds, so '1.1234567' yields 123457. A
                        // fraction of 999999 rounded up becomes 1000000, which adds a full
                        // second's ticks.
                        roundUp = fraction[6] - '0' >= 5;
                        fraction = StringHelper.m(fraction, 0, 6);
                    }

                    micros = StringUtils.Bs(fraction, 0) + (roundUp ? 1 : 0);
                }

                while (padding > 0)
                {
                    micros *= 10;
                    padding--;
                }

                // The fraction is negated for a leading '-', so '-1.5' contributes -500000
                // microseconds.
                if (text.StartsWith("-"))
                {
                    micros = -micros;
                }

                // For '1.5': (62135596800 + 1) × 10,000,000 + 500000 × 10 =
                // 621,355,968,015,000,000.
                long ticks = (BigQueryValueConverter.EpochOffsetSeconds + seconds) * BigQueryValueConverter.TicksPerSecond + micros * BigQueryValueConverter.TicksPerMicrosecond;
                string value = "" + ticks;

                return value;
            }
            catch (BigQueryException)
            {
                return text;
            }
        }
        #endregion
    }
}
