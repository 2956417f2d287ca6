/*
 * Reads one value of a given C data type out of an unmanaged buffer at a byte offset, for the same
 * type codes that BELVILOR writes. V returns the BqM reader's result and hands the value out as a
 * boxed object. A length of -1 or a zero buffer returns null with a null value before any read,
 * and unsupported types return Bqv.WA, also with a null value.
 */
using System;
using BOv;

namespace eo160p {
    internal sealed class BTh {
        public BOz V(BTc cType, IntPtr buffer, int offset, int length, out object value, int codePage) {
            value = null;
            BOz result = null;
            string text;
            // The -1 length is checked before the buffer, and both early exits return null rather
            // than a BOz status.
            if (length == -1) {
                return result;
            }
            if (buffer == IntPtr.Zero) {
                return result;
            }
            switch (cType) {
            case BTc.WChar:
            case BTc.Char:
                result = BqM.I(buffer, offset, length, out text, codePage);
                if (text != null)
                    text = text.TrimEnd('\u0000', '\u0004', '\u0006');
                value = text;
                break;
            case BTc.SShort:
            case BTc.Short:
                short shortValue;
                // Fixed-size numbers are read at offset with the matching CLR type and boxed as
                // that type, so a Short comes back as short and a ULong as uint.
                result = BqM.K<short>(buffer, offset, out shortValue, 0);
                value = shortValue;
                break;
            case BTc.UShort:
                ushort ushortValue;
                result = BqM.K<ushort>(buffer, offset, out ushortValue, 0);
                value = ushortValue;
                break;
            case BTc.SLong:
            case BTc.Long:
                int intValue;
                result = BqM.K<int>(buffer, offset, out intValue, 0);
                value = intValue;
                break;
            case BTc.ULong:
                uint uintValue;
                result = BqM.K<uint>(buffer, offset, out uintValue, 0);
                value = uintValue;
                break;
            case BTc.Float:
                float floatValue;
                result = BqM.K<float>(buffer, offset, out floatValue, 0);
                value = floatValue;
                break;
            case BTc.Double:
                double doubleValue;
                result = BqM.K<double>(buffer, offset, out doubleValue, 0);
                value = doubleValue;
                break;
            case BTc.STinyInt:
            case BTc.TinyInt:
                sbyte sbyteValue;
                // Both tiny-int codes come back as sbyte.
                result = BqM.K<sbyte>(buffer, offset, out sbyteValue, 0);
                value = sbyteValue;
                break;
            case BTc.Bit:
                byte byteValue;
                result = BqM.K<byte>(buffer, offset, out byteValue, 0);
                // byteValue & 0x01 is an int expression, so Bit values are boxed as int 0 or 1,
                // while UTinyInt below is boxed as byte.
                value = byteValue & 0x01;
                break;
            case BTc.UTinyInt:
                // byteValue is reused from the Bit case, since switch sections share one scope and
                // the out argument assigns it.
                result = BqM.K<byte>(buffer, offset, out byteValue, 0);
                value = byteValue;
                break;
            case BTc.SBigInt:
                long longValue;
                result = BqM.K<long>(buffer, offset, out longValue, 0);
                value = longValue;
                break;
            case BTc.UBigInt:
                ulong ulongValue;
                result = BqM.K<ulong>(buffer, offset, out ulongValue, 0);
                value = ulongValue;
                break;
            case BTc.Numeric:
                BTx numeric;
                // Structured types come back as raw structs; the caller must convert them, for
                // example numerics through BELVILOR.SS.
                result = BqM.K<BTx>(buffer, offset, out numeric, default(BTx));
                value = numeric;
                break;
            case BTc.Date:
            case BTc.TypeDate:
                BTB date;
                result = BqM.K<BTB>(buffer, offset, out date, default(BTB));
                value = date;
                break;
            case BTc.Time:
            case BTc.TypeTime:
                BTr time;
                result = BqM.K<BTr>(buffer, offset, out time, default(BTr));
                value = time;
                break;
            case BTc.Timestamp:
            case BTc.TypeTimestamp:
                BTM timestamp;
                result = BqM.K<BTM>(buffer, offset, out timestamp, default(BTM));
                value = timestamp;
                break;
            // Interval and Unknown codes leave value null and return Bqv.WA without reading the
            // buffer.
            case BTc.Unknown:
            case BTc.IntervalYear:
            case BTc.IntervalMonth:
            case BTc.IntervalDay:
            case BTc.IntervalHour:
            case BTc.IntervalMinute:
            case BTc.IntervalSecond:
            case BTc.IntervalYearToMonth:
            case BTc.IntervalDayToHour:
            case BTc.IntervalDayToMinute:
            case BTc.IntervalDayToSecond:
            case BTc.IntervalHourToMinute:
            case BTc.IntervalHourToSecond:
            case BTc.IntervalMinuteToSecond:
                return Bqv.WA;
            case BTc.Binary:
                byte[] bytes;
                // Binary reads using length; length is passed only to this reader and the text
                // reader.
                result = BqM.N(buffer, offset, length, out bytes, codePage);
                value = bytes;
                break;
            }
            return result;
        }
    }
}
