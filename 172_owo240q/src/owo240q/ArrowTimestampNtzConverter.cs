/*
 * Converts TIMESTAMP_NTZ column values into DateTime values and formatted text without shifting
 * them between zones. chunkType chooses between a single scaled epoch value and separate epoch and
 * fraction fields, and both paths add to the Unix epoch. The constructor fixes honorClientTimeZone
 * once. When it is set, results are relabelled as Local kind; otherwise they keep the Utc kind of
 * UnixEpoch. The clock value is the same either way.
 */
using System;

namespace owo240q
{
    internal sealed class ArrowTimestampNtzConverter : ArrowResultChunkConverter
    {
        private int chunkType;

        private string timestampFormat;
        private bool honorClientTimeZone;

        public ArrowTimestampNtzConverter(RTm resultChunk, vc sessionContext) : base(resultChunk, sessionContext)
        {
            chunkType = resultChunk.f();
            // When convertdatetimetogmt is on, the _persist_hornorclientz2ntz setting is not read
            // and honorClientTimeZone stays false.
            bool useDefaultTimeZone = sessionContext.IM("convertdatetimetogmt", false);
            if (useDefaultTimeZone)
            {
                this.honorClientTimeZone = false;
            }
            else
            {
                this.honorClientTimeZone = sessionContext.IM("_persist_hornorclientz2ntz", false);
            }

            // Construct TIMESTAMP_NTZ Format
            string tsFormat = session.dd("");
            if (JQ.Wx(tsFormat))
            {
                tsFormat = session.dd("_persist_timestampformat");
            }
            this.timestampFormat = ArrowResultChunkConverter.ToDotNetFormat(tsFormat, precisionAndScale);
        }

        protected internal override string ToText(int column, RvJ row)
        {
            // The decoded value is formatted directly, with no time zone conversion.
            string string1 = ToDateTime(column, row).ToString(this.timestampFormat);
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

        /// <summary>
        /// ToObject always passes false for keepUnspecified, so honorClientTimeZone alone decides
        /// the resulting Kind. Chunk types other than 0 and 2 produce null, which the unbox in
        /// ToDateTime turns into a NullReferenceException.
        /// </summary>
        public override Object ToObject(int column, RvJ row)
        {
            object chunkValue;
            switch (chunkType)
            {
                case 0:
                    chunkValue = this.FromScaledEpoch(column, row, false);
                    break;
                case 2:
                    chunkValue = this.FromEpochAndFraction(column, row, false);
                    break;
                default:
                    chunkValue = null;
                    break;
            }

            return chunkValue;
        }

        private DateTime FromScaledEpoch(int column, RvJ row, bool keepUnspecified)
        {
            long num1 = row.eO(column);
            long num2 = num1 / ArrowResultChunkConverter.PowerOfTen(precisionAndScale.n);
            // At scale 6, the value 1,000,000 gives num2 = 1 and num4 = 0. The value -1 gives num2
            // = 0 and a remainder of -1 * 1000 = -1000 ns, which the fix-up corrects to num2 = -1
            // and num4 = 999,999,000.
            int num4 = (int)(num1 % ArrowResultChunkConverter.PowerOfTen(precisionAndScale.n) * ArrowResultChunkConverter.PowerOfTen(9 - precisionAndScale.n));
            if (num4 < 0)
            {
                --num2;
                num4 += 1000000000;
            }

            DateTime dateTime = ArrowResultChunkConverter.UnixEpoch;
            dateTime = dateTime.AddMilliseconds((double)(num2 * ArrowResultChunkConverter.PowerOfTen(3)));
            dateTime = dateTime.AddTicks((long)(num4 / 100));

            if (!keepUnspecified && this.honorClientTimeZone)
            {
                // SpecifyKind changes only the Kind label, not the ticks, so the wall-clock value
                // read from the column is kept.
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
            }

            DateTime dateTime1 = dateTime;
            return dateTime1;
        }

        private DateTime FromEpochAndFraction(int column, RvJ row, bool keepUnspecified)
        {
            long num1 = row.HV(column, "epoch");
            int num2 = row.HC(column, "fraction");

            DateTime dateTime = ArrowResultChunkConverter.UnixEpoch;
            dateTime = dateTime.AddMilliseconds((double)(num1 * ArrowResultChunkConverter.PowerOfTen(3)));
            // The fraction is divided by 100 to give 100-nanosecond ticks, so its last two digits
            // are dropped.
            dateTime = dateTime.AddTicks((long)(num2 / 100));

            if (!keepUnspecified && this.honorClientTimeZone)
            {
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
            }

            DateTime dateTime1 = dateTime;
            return dateTime1;
        }
    }
}
