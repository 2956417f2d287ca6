/*
 * Chooses per-column converters that turn Arrow result values into text, dates, times and
 * timestamps, and drives them. Create reads the chunk's key/value metadata to pick a converter by
 * logical type. The protected constructor reads the same metadata into an ArrowColumnMetadata that
 * subclasses use for scale. GetValue maps a requested target type code onto one of five abstract
 * conversions. The static helpers supply powers of ten, nanosecond scaling and translation of
 * session format strings into .NET format strings.
 */
using System;

namespace owo240q
{
    internal abstract class ArrowResultChunkConverter
    {
        protected internal RTm chunk;
        protected internal ArrowColumnMetadata precisionAndScale;
        protected internal vc session;
        /// <summary>
        /// Every subclass builds its values by adding to this instant, so results keep Utc kind
        /// unless a subclass changes it.
        /// </summary>
        protected static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        protected static readonly TimeZoneInfo UtcZone = TimeZoneInfo.Utc;
        protected static readonly TimeZoneInfo LocalZone = TimeZoneInfo.Local;
        /// <summary>
        /// Holds 10^0 through 10^9, which all fit in an int, so any index must stay within 0 to 9.
        /// </summary>
        protected internal static int[] PowersOfTen = new int[] { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };

        public static NmJ[] FormatMappings = new NmJ[]
        {
            new NmJ("YY", "yy", "yy"),
            new NmJ("YYYY", "yyyy", "yyyy"),
            new NmJ("MON", "MMM", "MMM"),
            new NmJ("DD", "dd", "dd"),
            new NmJ("DY", "EEE", "ddd"),
            new NmJ("HH24", "HH", "HH"),
            new NmJ("HH12", "hh", "hh"),
            new NmJ("AM", "a", "tt"),
            new NmJ("PM", "a", "tt"),
            new NmJ("MI", "mm", "mm"),
            new NmJ("SS", "ss", "ss"),
            new NmJ("TZH:TZM", "XXX", "zzz"),
            new NmJ("TZHTZM", "XX", "zzz"),
            new NmJ("TZH", "X", "zz"),
            new NmJ("TZD", "z", "zzz"),
        };

        public static ArrowResultChunkConverter Create(RTm resultChunk, vc sessionContext)
        {
            ArrowResultChunkConverter sfArrowResultChunkIterator = null;
            // Every metadata pair is scanned, and if a key repeats, the last value wins. scale
            // stays 0 when the key is absent.
            int columnCount = resultChunk.E();
            int scale = 0;
            string logicalType = null;
            for (int columnOffset = 0; columnOffset < columnCount; ++columnOffset)
            {
                RTN byteBufferView = resultChunk.K(columnOffset);
                string key = byteBufferView.N();
                string val = byteBufferView.a();

                if (JQ.IM(key, "logicalType"))
                {
                    logicalType = val;
                }
                else if (JQ.IM(key, "scale"))
                {
                    scale = JQ.AB(val, 0);
                }
            }

            // Returns null when no logicalType is found, when it matches no branch, or for FIXED
            // with scale 0 or less, so callers must handle a null converter.
            if (!JQ.Wx(logicalType))
            {
                // The convertdatetimetogmt flag affects only the three TIMESTAMP types. For those,
                // the inner converter is handed to a new Nmp, which replaces it as the returned
                // converter.
                bool convertGmt = sessionContext.IM("convertdatetimetogmt", false);

                if (JQ.IM(logicalType, "DATE"))
                {
                    sfArrowResultChunkIterator = new ArrowDateConverter(resultChunk, sessionContext);
                }
                else if (JQ.IM(logicalType, "TIME"))
                {
                    sfArrowResultChunkIterator = new ArrowTimeConverter(resultChunk, sessionContext);
                }
                else if (JQ.IM(logicalType, "TIMESTAMP_LTZ"))
                {
                    sfArrowResultChunkIterator = new ArrowTimestampLtzConverter(resultChunk, sessionContext);
                    if (convertGmt)
                    {
                        sfArrowResultChunkIterator = new Nmp(resultChunk, sfArrowResultChunkIterator, sessionContext);
                    }
                }
                else if (JQ.IM(logicalType, "TIMESTAMP_NTZ"))
                {
                    sfArrowResultChunkIterator = new ArrowTimestampNtzConverter(resultChunk, sessionContext);
                    if (convertGmt)
                    {
                        sfArrowResultChunkIterator = new Nmp(resultChunk, sfArrowResultChunkIterator, sessionContext);
                    }
                }
                else if (JQ.IM(logicalType, "TIMESTAMP_TZ"))
                {
                    sfArrowResultChunkIterator = new ArrowTimestampTzConverter(resultChunk, sessionContext);
                    if (convertGmt)
                    {
                        sfArrowResultChunkIterator = new Nmp(resultChunk, sfArrowResultChunkIterator, sessionContext);
                    }
                }
                else if (JQ.IM(logicalType, "FIXED"))
                {
                    if (scale > 0)
                    {
                        sfArrowResultChunkIterator = new Nmu(resultChunk, sessionContext, scale);
                    }
                }
            }
            return sfArrowResultChunkIterator;
        }

        protected internal ArrowResultChunkConverter(RTm resultChunk, vc sessionContext)
        {
            chunk = resultChunk;
            session = sessionContext;
            precisionAndScale = this.ReadPrecisionAndScale(chunk);
        }

        public object GetValue(int column, int targetType, RvJ row)
        {
            object chunkValue;
            int idx = targetType;
            // Codes 16, 5, 17 and 6 select text, date, time and date-time conversion. Every other
            // code falls through to ToObject, so an unknown code yields the converter's native
            // value rather than an error.
            switch (idx)
            {
                case 16:
                    chunkValue = ToText(column, row);
                    break;
                case 5:
                    chunkValue = ToDate(column, row);
                    break;
                // time
                case 17:
                    chunkValue = ToTime(column, row);
                    break;
                case 6:
                    chunkValue = ToDateTime(column, row);
                    break;
                default:
                    chunkValue = ToObject(column, row);
                    break;
            }

            return chunkValue;
        }

        protected internal abstract String ToText(int column, RvJ row);

        protected internal abstract DateTime ToDate(int column, RvJ row);

        protected internal abstract TimeSpan ToTime(int column, RvJ row);

        protected internal abstract DateTime ToDateTime(int column, RvJ row);

        public abstract Object ToObject(int column, RvJ row);

        protected internal static long ScaleToNanos(long value, int scale)
        {
            // Raises a value with scale fractional digits to nanoseconds by multiplying by 10^(9 -
            // scale). For example, 1500 at scale 3 gives 1500 * 10^6 = 1,500,000,000. scale must
            // lie in 0 to 9, or the array index throws.
            int factor = PowersOfTen[9 - scale];
            long d = value * factor;
            return d;
        }

        protected internal static long PowerOfTen(int exponent)
        {
            long d = 1L;
            // Exponents above 9 are built in steps of 10^9 because the table stops there. For
            // example, exponent 12 gives d = 10^9 with exponent 3 left over, so the result is
            // 10^12. A negative exponent throws IndexOutOfRangeException.
            while (exponent > 9)
            {
                d *= PowersOfTen[9];
                exponent -= 9;
            }
            long b = d * PowersOfTen[exponent];
            return b;
        }

        protected internal static string ToDotNetFormat(string sourceFormat, ArrowColumnMetadata scaleInfo)
        {
            string format = sourceFormat;
            for (int idx = 0; idx < FormatMappings.Length; ++idx)
            {
                format = JQ.Yf(format, FormatMappings[idx].m, FormatMappings[idx].E());
            }

            // After the token pass, a fractional-seconds FF marker is expanded into repeated f
            // specifiers. This only happens when IndexOf finds FF after the first character.
            int nanoSecondPrecision = -1;
            int ns_start_idx = format.IndexOf("FF");
            String ns_FF = "FF";
            if (ns_start_idx > 0)
            {
                // FF at the very end means nine digits, and FF followed by a digit uses that
                // digit, so FF3 gives three. FF followed by any other character uses the column
                // scale, and ns_FF then covers FF plus that character.
                if (format.Length == ns_start_idx + 2)
                {
                    nanoSecondPrecision = 9;
                }
                else
                {
                    char r = format[ns_start_idx + 2];
                    if (char.IsDigit(r))
                    {
                        nanoSecondPrecision = r - '0';
                    }
                    else
                    {
                        nanoSecondPrecision = scaleInfo.n;
                    }
                    ns_FF = ns_FF + r;
                }

                // The built string holds nanoSecondPrecision copies of "f" and is passed to JQ.Yf
                // along with ns_FF.
                Ruv V = new Ruv();
                for (int i = 0; i < nanoSecondPrecision; ++i)
                {
                    V.xe("f");
                }
                format = JQ.Yf(format, ns_FF, V.ToString());
            }
            return format;
        }

        private ArrowColumnMetadata ReadPrecisionAndScale(RTm resultChunk)
        {
            ArrowColumnMetadata sfArrowResultChunkIteratorPrecisionAndScale = new ArrowColumnMetadata();
            int columnCount = resultChunk.E();
            for (int columnOffset = 0; columnOffset < columnCount; ++columnOffset)
            {
                RTN byteBufferView = resultChunk.K(columnOffset);
                string key = byteBufferView.N();
                string val = byteBufferView.a();

                if (JQ.IM(key, "byteLength"))
                {
                    sfArrowResultChunkIteratorPrecisionAndScale.v = JQ.AB(val, 0);
                }
                else if (JQ.IM(key, "scale"))
                {
                    sfArrowResultChunkIteratorPrecisionAndScale.n = JQ.AB(val, 0);
                }
                else if (JQ.IM(key, "charLength"))
                {
                    sfArrowResultChunkIteratorPrecisionAndScale.R = JQ.AB(val, 0);
                }
                else if (JQ.IM(key, "logicalType"))
                {
                    sfArrowResultChunkIteratorPrecisionAndScale.k = val;
                }
                else if (JQ.IM(key, "precision"))
                {
                    sfArrowResultChunkIteratorPrecisionAndScale.D = JQ.AB(val, 0);
                }
            }
            return sfArrowResultChunkIteratorPrecisionAndScale;
        }
    }
}
