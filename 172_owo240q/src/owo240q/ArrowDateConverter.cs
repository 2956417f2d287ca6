/*
 * Converts DATE column values, stored as a day count from the Unix epoch, into DateTime values and
 * text. The constructor builds a .NET format string once from the session's date format. ToText,
 * ToDate and ToDateTime all go through ToObject. ToTime always throws, because a date has no
 * time-of-day conversion.
 */
using System;

namespace owo240q
{
    internal sealed class ArrowDateConverter : ArrowResultChunkConverter
    {
        private string dateFormat;

        internal static long EpochDayOffset = 719528L;

        public ArrowDateConverter(RTm resultChunk, vc sessionContext) : base(resultChunk, sessionContext)
        {
            string format = session.dd("_persist_dateformat");
            if (JQ.Wx(format))
            {
                format = "YYYY-MM-DD";
            }
            dateFormat = ArrowResultChunkConverter.ToDotNetFormat(format, precisionAndScale);
        }

        protected internal override string ToText(int column, RvJ row)
        {
            string string1 = ToDate(column, row).ToString(dateFormat);
            return string1;
        }

        protected internal override DateTime ToDate(int column, RvJ row)
        {
            // The unbox cast relies on ToObject returning a DateTime, which it does on every path
            // below.
            DateTime dateTime = (DateTime)ToObject(column, row);
            return dateTime;
        }

        protected internal override TimeSpan ToTime(int column, RvJ row)
        {
            throw new fL("CoreException", JQ.Wg("Failed convert value '{0}' from '{1}' to '{2}'", row.eB(column).ToString(),
                                                            "DATE", "TIME"));
        }

        protected internal override DateTime ToDateTime(int column, RvJ row)
        {
            DateTime dateTime = ToDate(column, row);
            return dateTime;
        }

        public override Object ToObject(int column, RvJ row)
        {
            long num = 0L;

            // For an RTh type, a bit width of 8, 16, 32 or 64 chooses one of four row accessors.
            // For an RTa type, a yA() value of 0 or 1 chooses one of two. Any other width, value
            // or type leaves num at 0.
            RTp bE = RTp.J(row.T());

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
            else if (bE is RTa)
            {
                int valueType = ((RTa)bE).yA();
                switch (valueType)
                {
                    case 0:
                        num = row.ee(column);
                        break;
                    case 1:
                        num = row.eO(column);
                        break;
                    default:
                        break;
                }
            }

            // num counts whole days from the Unix epoch with Utc kind. For example, num = 1 gives
            // the day after the epoch, num = -1 the day before, and num = 0 (also the fallback
            // above) gives the epoch itself.
            object consultDt = ArrowResultChunkConverter.UnixEpoch.AddDays(num);

            return (object)consultDt;
        }
    }
}
