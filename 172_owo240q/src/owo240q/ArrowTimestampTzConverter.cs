/*
 * Converts TIMESTAMP_TZ column values into UTC DateTime values, and into text shown at each
 * value's own stored offset. Unlike the other timestamp converters, it decodes chunk types 2 and
 * 3. Both read named fields of the row: a scaled epoch field, or epoch plus fraction. ToDate,
 * ToTime and ToDateTime work on the UTC instant; only ToText reads the timezone field and applies
 * it through OffsetFromMinutes.
 */
using System;

namespace owo240q
{
    internal sealed class ArrowTimestampTzConverter : ArrowResultChunkConverter
    {
        private int chunkType;

        private string timestampFormat;

        public ArrowTimestampTzConverter(RTm resultChunk, vc sessionContext) : base(resultChunk, sessionContext)
        {
            chunkType = chunk.f();
            // Construct TIMESTAMP_TZ Format
            string format = session.dd("");
            if (JQ.Wx(format))
            {
                format = session.dd("_persist_timestampformat");
            }
            this.timestampFormat = ArrowResultChunkConverter.ToDotNetFormat(format, precisionAndScale);
        }

        protected internal override string ToText(int column, RvJ row)
        {
            // The DateTime from ToDateTime has Utc kind, so the DateTimeOffset starts at offset
            // zero. ToOffset then moves it to the stored zone before the session format is
            // applied.
            int timezoneOffsetInMins = row.HC(column, "timezone");
            TimeSpan timeSpan = OffsetFromMinutes(timezoneOffsetInMins);
            string string1 = new DateTimeOffset(ToDateTime(column, row)).ToOffset(timeSpan).ToString(this.timestampFormat);
            return string1;
        }

        protected internal override DateTime ToDate(int column, RvJ row)
        {
            // Date and TimeOfDay here belong to the UTC instant, not to the stored offset.
            DateTime dateTime = ToDateTime(column, row).Date;
            return dateTime;
        }

        protected internal override TimeSpan ToTime(int column, RvJ row)
        {
            TimeSpan timeOfDay = ToDateTime(column, row).TimeOfDay;
            return timeOfDay;
        }

        protected internal override DateTime ToDateTime(int column, RvJ row)
        {
            DateTime dateTime = (DateTime)ToObject(column, row);
            return dateTime;
        }

        public override Object ToObject(int column, RvJ row)
        {
            object chunkValue;
            switch (chunkType)
            {
                // Chunk types other than 2 and 3 give null, and the unbox in ToDateTime then
                // throws NullReferenceException.
                case 2:
                    chunkValue = this.FromScaledEpoch(column, row);
                    break;
                case 3:
                    chunkValue = this.FromEpochAndFraction(column, row);
                    break;
                default:
                    chunkValue = null;
                    break;
            }
            return chunkValue;
        }

        private DateTime FromScaledEpoch(int column, RvJ row)
        {
            // The epoch field holds the whole value with scale fractional digits. It is split into
            // seconds and a non-negative nanosecond remainder, the same way the other timestamp
            // converters do it.
            long num1 = row.HV(column, "epoch");
            long num2 = num1 / ArrowResultChunkConverter.PowerOfTen(precisionAndScale.n);
            int num4 = (int)(num1 % ArrowResultChunkConverter.PowerOfTen(precisionAndScale.n) * ArrowResultChunkConverter.PowerOfTen(9 - precisionAndScale.n));
            if (num4 < 0)
            {
                --num2;
                num4 += 1000000000;
            }

            DateTime dateTime2 = ArrowResultChunkConverter.UnixEpoch;
            dateTime2 = dateTime2.AddMilliseconds((double)(num2 * ArrowResultChunkConverter.PowerOfTen(3)));
            dateTime2 = dateTime2.AddTicks(num4 / 100);
            DateTime dateTime1 = dateTime2;
            return dateTime1;
        }

        private DateTime FromEpochAndFraction(int column, RvJ row)
        {
            long num1 = row.HV(column, "epoch");
            long num2 = row.HC(column, "fraction");

            DateTime dateTime2 = ArrowResultChunkConverter.UnixEpoch;
            dateTime2 = dateTime2.AddMilliseconds((double)(num1 * ArrowResultChunkConverter.PowerOfTen(3)));
            dateTime2 = dateTime2.AddTicks(num2 / 100);

            DateTime dateTime1 = dateTime2;
            return dateTime1;
        }

        private static TimeSpan OffsetFromMinutes(int minutes)
        {
            // The timezone field stores the offset in minutes plus 1440, so 1440 itself is UTC.
            // For example, 1920 becomes 480, giving +08:00, and 1080 becomes -360, giving -06:00.
            // Math.Abs before the split and Negate after keep hours and minutes the same sign:
            // -330 becomes -05:30.
            minutes -= 1440;
            bool negative = minutes < 0;
            minutes = Math.Abs(minutes);

            int hours = minutes / 60;
            int mins = minutes % 60;
            TimeSpan timeSpan = new TimeSpan(hours, mins, 0);
            TimeSpan negate;

            if (negative)
            {
                negate = timeSpan.Negate();
            }
            else
            {
                negate = timeSpan;
            }

            return negate;
        }
    }
}
