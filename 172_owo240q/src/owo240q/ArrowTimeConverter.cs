/*
 * Converts TIME column values, integers carrying scale fractional-second digits, into TimeSpan
 * values, text and epoch-based DateTimes. ToObject does the arithmetic, and ToTime, ToText and
 * ToDateTime build on it. ToDate always throws. The time format is prepared once in the
 * constructor for TimeSpan formatting.
 */
using System;

namespace owo240q
{
    internal sealed class ArrowTimeConverter : ArrowResultChunkConverter
    {
        private string timeFormat;

        private static System.TimeZone defaultTimeZone = null;

        public ArrowTimeConverter(RTm resultChunk, vc sessionContext) : base(resultChunk, sessionContext)
        {
            // Construct TIME Format for TIME
            string format = session.dd("_persist_timeformat");
            if (JQ.Wx(format))
            {
                format = "HH24:MI:SS";
            }
            timeFormat = ArrowResultChunkConverter.ToDotNetFormat(format, precisionAndScale);
            // TimeSpan custom formats reject unescaped literal characters and have no HH
            // specifier. So the colons are escaped and HH is lowered to hh, the TimeSpan hours
            // specifier.
            timeFormat = JQ.Yf(timeFormat, ":", "\\:");
            timeFormat = JQ.Yf(timeFormat, "HH", "hh");
        }

        protected internal override string ToText(int column, RvJ row)
        {
            string string1 = ToTime(column, row).ToString(timeFormat);
            return string1;
        }

        protected internal override DateTime ToDate(int column, RvJ row)
        {
            throw new fL("CoreException", JQ.Wg("Failed convert value '{0}' from '{1}' to '{2}'", row.eB(column).ToString(),
                                "TIME", "DATE"));
        }

        protected internal override TimeSpan ToTime(int column, RvJ row)
        {
            TimeSpan timeSpan = (TimeSpan)ToObject(column, row);
            return timeSpan;
        }

        protected internal override DateTime ToDateTime(int column, RvJ row)
        {
            TimeSpan timeSpan = ToTime(column, row);
            // The stored duration is added to the Unix epoch, so the result falls on the epoch
            // date and has Utc kind.
            DateTime dateTime = ArrowResultChunkConverter.UnixEpoch.AddTicks(timeSpan.Ticks);
            return dateTime;
        }

        public override Object ToObject(int column, RvJ row)
        {
            long num = 0L;

            RTp bE = RTp.J(row.T());

            // Any width other than 8, 16, 32 or 64 leaves num at 0, which yields midnight.
            if (bE is RTh)
            {
                int r = ((RTh)bE).v();
                switch (r)
                {
                    case 8:
                        num = row.ej(column);
                        break;
                    case 16:
                        num = row.ex(column);
                        break;
                    case 32:
                        num = row.ee(column);
                        break;
                    case 64:
                        num = row.eO(column);
                        break;
                    default:
                        break;
                }
            }

            // Traced at scale 3: value 5000 becomes 5,000,000,000 nanoseconds, dividing by 10^6
            // gives 5000 milliseconds, and TimeOfDay is 00:00:05. The integer division drops
            // anything below a millisecond, and TimeOfDay wraps totals of 24 hours or more.
            long num1 = ArrowResultChunkConverter.ScaleToNanos(num, precisionAndScale.n);
            System.DateTime dateTime = ArrowResultChunkConverter.UnixEpoch;
            dateTime = dateTime.AddMilliseconds((double)(num1 / ArrowResultChunkConverter.PowersOfTen[6]));
            object timeOfDay = dateTime.TimeOfDay;
            return timeOfDay;
        }
    }
}
