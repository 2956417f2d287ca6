/*
 * Converts TIMESTAMP_LTZ column values into local DateTime values, and into text rendered in the
 * session's time zone. chunkType, read once from the chunk, selects one of two decoding paths: a
 * single scaled epoch value, or separate epoch and fraction fields. Both paths add to the Unix
 * epoch in UTC and then convert to the machine's local time. ToText then moves that instant into
 * the session zone before formatting.
 */
using System;

namespace owo240q
{
    internal sealed class ArrowTimestampLtzConverter : ArrowResultChunkConverter
    {
        private int chunkType;

        private TimeZoneInfo sessionTimeZone;

        private string timestampFormat;

        public ArrowTimestampLtzConverter(RTm resultChunk, vc sessionContext) : base(resultChunk, sessionContext)
        {
            // Only chunk types 0 and 2 are decoded. Any other type makes ToObject return null, and
            // the DateTime unbox in ToDateTime then throws NullReferenceException.
            chunkType = chunk.f();
            // Construct TIMESTAMP_LTZ Format
            string string1 = session.dd("");
            if (JQ.Wx(string1))
            {
                string1 = session.dd("_persist_timestampformat");
            }
            this.timestampFormat = ArrowResultChunkConverter.ToDotNetFormat(string1, precisionAndScale);

            // Resolve the session time zone
            try
            {
                // The zone id is first passed through uB.nX. If that lookup throws for any reason,
                // the raw session value is tried, and a failure there propagates out of the
                // constructor.
                sessionTimeZone = TimeZoneInfo.FindSystemTimeZoneById(uB.nX(session.dd("_persist_timezone")));
            }
            catch (Exception)
            {
                sessionTimeZone = TimeZoneInfo.FindSystemTimeZoneById(session.dd("_persist_timezone"));
            }
        }

        protected internal override string ToText(int column, RvJ row)
        {
            // ToDateTime yields Local kind, so the DateTimeOffset takes the local offset before
            // ConvertTime moves the same instant into sessionTimeZone.
            string string1 = TimeZoneInfo.ConvertTime(new DateTimeOffset(ToDateTime(column, row)), sessionTimeZone).ToString(this.timestampFormat);
            return string1;
        }

        protected internal override DateTime ToDate(int column, RvJ row)
        {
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
                case 0:
                    chunkValue = FromScaledEpoch(column, row);
                    break;
                case 2:
                    chunkValue = FromEpochAndFraction(column, row);
                    break;
                default:
                    chunkValue = null;
                    break;
            }
            return chunkValue;
        }

        private DateTime FromScaledEpoch(int column, RvJ row)
        {
            long num1 = row.eO(column);
            long num2 = num1 / ArrowResultChunkConverter.PowerOfTen(precisionAndScale.n);
            // Splits the scaled value into whole seconds and nanoseconds. At scale 3, -1500 gives
            // num2 = -1 and a remainder of -500, scaled to -500,000,000 ns. The fix-up turns that
            // into -2 seconds plus 500,000,000 ns: still -1.5 seconds, but with a non-negative
            // fraction.
            int num4 = (int)(num1 % ArrowResultChunkConverter.PowerOfTen(precisionAndScale.n) * ArrowResultChunkConverter.PowerOfTen(9 - precisionAndScale.n));
            if (num4 < 0)
            {
                --num2;
                num4 += 1000000000;
            }

            DateTime dateTime2 = ArrowResultChunkConverter.UnixEpoch;
            dateTime2 = dateTime2.AddMilliseconds((double)(num2 * ArrowResultChunkConverter.PowerOfTen(3)));
            // One tick is 100 nanoseconds, so dividing by 100 drops the last two nanosecond
            // digits.
            dateTime2 = dateTime2.AddTicks((long)(num4 / 100));
            DateTime dateTime1 = dateTime2.ToLocalTime();
            return dateTime1;
        }

        private DateTime FromEpochAndFraction(int column, RvJ row)
        {
            long num1 = row.HV(column, "epoch");
            int num2 = row.HC(column, "fraction");

            DateTime dateTime2 = ArrowResultChunkConverter.UnixEpoch;
            dateTime2 = dateTime2.AddMilliseconds((double)(num1 * ArrowResultChunkConverter.PowerOfTen(3)));
            dateTime2 = dateTime2.AddTicks((long)(num2 / 100));

            DateTime dateTime1 = dateTime2.ToLocalTime();
            return dateTime1;
        }
    }
}
