/*
 * Converts a managed value into the native form for a given C data type, writes it into
 * caller-owned unmanaged memory, and makes calls against an indicator buffer, for either one slot
 * or one row of an array. P addresses the slot by byte offset and S by row index. Both go through
 * Bind, which computes the data and indicator addresses from baseOffset, picks a code page,
 * converts the value with the To* helpers and hands the result to a BqM writer. The constructor's
 * maxLength, precision, scale, wideCodePage and format provider stay fixed across calls, and
 * Truncate uses maxLength to limit character and binary data. SP, SS and the three-argument P are
 * public static helpers that work without an instance.
 */
using System;
using BOv;

namespace eo160p {
    internal sealed class BELVILOR {
        /// <summary>
        /// Byte limit applied by Truncate to character and binary values; a value of 0 or less
        /// turns truncation off.
        /// </summary>
        private int maxLength;
        /// <summary>
        /// Precision and scale are copied into every Numeric struct, and scale also sets how many
        /// decimal places ToNumericStruct keeps before rounding.
        /// </summary>
        private short precision;
        private short scale;
        /// <summary>
        /// Added to every data and indicator position before the buffer address, so all slots move
        /// by the same number of bytes.
        /// </summary>
        private ulong baseOffset;
        /// <summary>
        /// Code page used for WChar values in place of the codePage argument.
        /// </summary>
        private int wideCodePage;
        /// <summary>
        /// Passed to the string formatter for Char and WChar values; with null, string values are
        /// kept as they are.
        /// </summary>
        private IFormatProvider formatProvider = null;

        public BELVILOR(int maxLength, short precision, short scale, ulong baseOffset,
            IFormatProvider formatProvider, int wideCodePage) {
            this.maxLength = maxLength;
            this.precision = precision;
            this.scale = scale;
            this.baseOffset = baseOffset;
            this.formatProvider = formatProvider;
            this.wideCodePage = wideCodePage;
        }

        /// <summary>
        /// Binds a slot given by byte offset. rowIndex and indicatorIndex are passed as -1, so Bind
        /// uses dataOffset and indicatorOffset directly and unscaled.
        /// </summary>
        public BOz P(object value, BTc cType, IntPtr dataBuffer, int dataOffset, int elementSize, out IntPtr dataPointer,
            IntPtr indicatorBuffer, int indicatorOffset, out IntPtr indicatorPointer, int codePage) {
            dataPointer = IntPtr.Zero;
            indicatorPointer = IntPtr.Zero;
            BOz result = Bind(value, cType, dataBuffer, -1, dataOffset, elementSize, out dataPointer,
                indicatorBuffer, -1, indicatorOffset, out indicatorPointer, codePage);
            return result;
        }

        /// <summary>
        /// Binds one row of an array. The offsets are passed as -1, so Bind derives positions from
        /// the indices: rowIndex 2 with Double data lands at baseOffset + 16, and indicatorIndex 2
        /// in a 64-bit process also lands at baseOffset + 16.
        /// </summary>
        public BOz S(object value, BTc cType, IntPtr dataBuffer, int rowIndex, int elementSize, out IntPtr dataPointer,
            IntPtr indicatorBuffer, int indicatorIndex, out IntPtr indicatorPointer, int codePage) {
            dataPointer = IntPtr.Zero;
            indicatorPointer = IntPtr.Zero;
            BOz result = Bind(value, cType, dataBuffer, rowIndex, -1, elementSize, out dataPointer,
                indicatorBuffer, indicatorIndex, -1, out indicatorPointer, codePage);
            return result;
        }

        /// <summary>
        /// Turns a computed address back into an IntPtr. In a 64-bit process the bits are
        /// reinterpreted as a long. In a 32-bit process only the low 32 bits are kept, and if
        /// building the IntPtr throws, IntPtr.Zero is returned instead of the exception.
        /// </summary>
        private static IntPtr ToPointer(ulong address) {
            long lower;
            IntPtr pointer;
            if (IntPtr.Size == 8) {
                pointer = new IntPtr((long)address);
            } else {
                try {
                    lower = 0xffffffff & (long)address;
                    pointer = new IntPtr(lower);
                } catch {
                    pointer = IntPtr.Zero;
                }
            }
            return pointer;
        }

        /// <summary>
        /// Width of one indicator slot when indicators are addressed by index: 8 bytes in a 64-bit
        /// process and 4 in a 32-bit one.
        /// </summary>
        private static int PointerSize() {
            int size;
            if (IntPtr.Size == 8) {
                size = 8;
            } else {
                size = 4;
            }
            return size;
        }

        /// <summary>
        /// Reads a pointer as an unsigned number so that offsets can be added in ulong arithmetic
        /// before ToPointer converts the sum back.
        /// </summary>
        private static ulong AddressOf(IntPtr pointer) {
            ulong address;
            if (IntPtr.Size == 8) {
                address = (ulong)pointer.ToInt64();
            } else {
                address = (ulong)pointer.ToInt32();
            }
            return address;
        }

        /// <summary>
        /// Shared body of P and S. In each offset and index pair, a non-negative offset wins;
        /// otherwise the index is scaled by the element size or the pointer size. The returned BOz
        /// is whatever the BqM writer, the indicator call or an early return produced. For
        /// fixed-size types, a null result triggers one more indicator call with the byte size.
        /// </summary>
        private BOz Bind(object value, BTc cType, IntPtr dataBuffer, int rowIndex, int dataOffset,
            int elementSize, out IntPtr dataPointer, IntPtr indicatorBuffer, int indicatorIndex, int indicatorOffset,
            out IntPtr indicatorPointer, int codePage) {
            BOz result = null;
            // Indicator slots are pointer-sized when indexed, so indicatorIndex 3 in a 64-bit
            // process gives baseOffset + 24; an explicit indicatorOffset is added as given.
            ulong indicatorPosition = baseOffset + (ulong)(indicatorOffset > -1 ? indicatorOffset : indicatorIndex * PointerSize());
            ulong dataPosition = baseOffset;
            dataPointer = IntPtr.Zero;
            indicatorPointer = ToPointer(AddressOf(indicatorBuffer) + indicatorPosition);
            // BqM.gS is called with 0 before the value is examined. The null case then calls it
            // again with -1, and fixed-size types may call it once more with their size at the
            // end.
            if (indicatorBuffer != IntPtr.Zero) {
                BqM.gS(0, indicatorPointer, 0);
            }
            // A null value writes no data and leaves dataPointer at zero. Without an indicator
            // buffer, Bqv.Wk is returned and no indicator call is made.
            if (value == null) {
                if (indicatorBuffer != IntPtr.Zero) {
                    return BqM.gS(-1, indicatorPointer, 0);
                } else {
                    return Bqv.Wk;
                }
            }
            // Char always uses BOi.I and WChar uses the wideCodePage field. Every other type keeps
            // the codePage argument, and among those types only the Binary branch uses it, for
            // encoding strings.
            int targetCodePage = codePage;
            if (cType == BTc.Char) {
                targetCodePage = BOi.I;
            } else if (cType == BTc.WChar) {
                targetCodePage = wideCodePage;
            }
            // size is both the byte stride per row and the value passed to the final indicator
            // call. It stays 0 for Char, WChar and Binary, whose rows are spaced by elementSize
            // instead.
            int size = 0;
            switch (cType) {
            case BTc.WChar:
            case BTc.Char:
                size = 0;
                // The value is first formatted as text with the format provider, then cut to
                // maxLength bytes in the target code page. Row placement uses elementSize, so
                // rowIndex 2 with elementSize 50 writes at baseOffset + 100.
                string text = Truncate(P(value, string.Empty, formatProvider), targetCodePage) as string;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * elementSize);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                // BqM.E receives elementSize and the indicator pointer, so any indicator value for
                // text comes from this call and not from the size-based call at the end.
                result = BqM.E(text, dataPointer, elementSize, indicatorPointer, targetCodePage);
                break;
            case BTc.SShort:
            case BTc.Short:
                size = 2;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                // The To* helpers do not throw. Values that cannot be converted or are out of
                // range are written as 0; for example, 40000 bound as Short writes 0.
                result = BqM.P(ToInt16(value, 0), dataPointer, 0);
                break;
            case BTc.UShort:
                size = 2;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.I(ToUInt16(value, 0), dataPointer, 0);
                break;
            case BTc.SLong:
            case BTc.Long:
                size = 4;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.Y(ToInt32(value, 0), dataPointer, 0);
                break;
            case BTc.ULong:
                size = 4;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.N(ToUInt32(value, 0), dataPointer, 0);
                break;
            case BTc.Float:
                size = 4;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.o(ToSingle(value, 0), dataPointer, 0);
                break;
            case BTc.Double:
                size = 8;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.j(ToDouble(value, 0), dataPointer, 0);
                break;
            case BTc.STinyInt:
            case BTc.TinyInt:
                size = 1;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                // Both tiny-int codes convert through ToSByte, whose range is -128 to 127, and 0
                // is written for anything outside it.
                result = BqM.Q(ToSByte(value, 0), dataPointer, 0);
                break;
            case BTc.Bit:
                size = 1;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                // Bit and UTinyInt share the same byte writer; Bit first keeps only the lowest bit
                // of the converted byte.
                result = BqM.t(ToBit(value, 0), dataPointer, 0);
                break;
            case BTc.UTinyInt:
                size = 1;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.t(ToByte(value, 0), dataPointer, 0);
                break;
            case BTc.SBigInt:
                size = 8;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.H(ToInt64(value, 0), dataPointer, 0);
                break;
            case BTc.UBigInt:
                size = 8;
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.A(ToUInt64(value, 0), dataPointer, 0);
                break;
            case BTc.Numeric:
                // For structured types the stride is the marshalled size of the struct, so rows of
                // Numeric values are spaced by Marshal.SizeOf of BTx.
                size = System.Runtime.InteropServices.
                    Marshal.SizeOf(typeof(BTx));
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                // Precision and scale come from the constructor, not from the value being bound.
                result = BqM.gg<BTx>(ToNumericStruct(value, precision, scale), dataPointer, 0);
                break;
            case BTc.Date:
            case BTc.TypeDate:
                size = System.Runtime.InteropServices.
                    Marshal.SizeOf(typeof(BTB));
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                // Date values have to be strings or an instances; any other type writes a default
                // struct.
                result = BqM.X(ToDateStruct(value), dataPointer, 0);
                break;
            case BTc.Time:
            case BTc.TypeTime:
                size = System.Runtime.InteropServices.
                    Marshal.SizeOf(typeof(BTr));
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.m(ToTimeStruct(value), dataPointer, 0);
                break;
            case BTc.Timestamp:
            case BTc.TypeTimestamp:
                size = System.Runtime.InteropServices.
                    Marshal.SizeOf(typeof(BTM));
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * size);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.V(ToTimestampStruct(value), dataPointer, 0);
                break;
            // Unsupported types return Bqv.WA without touching the data buffer, so dataPointer
            // stays zero. The earlier indicator call with 0 has already been made.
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
                size = 0;
                // Size stays 0 so the fixed-size indicator write is skipped; rows are spaced by
                // elementSize, and BqM.j receives elementSize and the indicator pointer.
                byte[] bytes = Truncate(SP(value, targetCodePage), targetCodePage) as byte[];
                dataPosition += (ulong)(dataOffset > -1 ? dataOffset : rowIndex * elementSize);
                dataPointer = ToPointer(AddressOf(dataBuffer) + dataPosition);
                result = BqM.j(bytes, dataPointer, 0, elementSize, indicatorPointer, 0);
                break;
            }
            // Only fixed-size types reach this call, and only when their writer returned null; for
            // example, a Double bound with an indicator buffer passes 8.
            if (result == null && size > 0 && indicatorBuffer != IntPtr.Zero) {
                result = BqM.gS(size, indicatorPointer, 0);
            }
            return result;
        }

        /// <summary>
        /// Applies maxLength as a byte limit. Strings are encoded with BqM.P(codePage), cut to
        /// maxLength bytes and decoded back; with one byte per character, maxLength 3 turns abcdef
        /// into abc. Byte arrays keep their first maxLength bytes. Shorter values, other types, a
        /// maxLength of 0 or less, and any exception all return the value unchanged.
        /// </summary>
        private object Truncate(object value, int codePage) {
            System.Text.Encoding encoding;
            byte[] bytes, truncated;
            object result;
            try {
                if (maxLength > 0) {
                    if (value is string) {
                        encoding = BqM.P(codePage);
                        bytes = encoding.GetBytes(value as string);
                        if (bytes.Length > maxLength) {
                            truncated = new byte[maxLength];
                            Array.Copy(bytes, truncated, maxLength);
                            return encoding.GetString(truncated);
                        }
                    } else if (value is byte[]) {
                        bytes = value as byte[];
                        if (bytes.Length > maxLength) {
                            truncated = new byte[maxLength];
                            Array.Copy(bytes, truncated, maxLength);
                            return truncated;
                        }
                    }
                }
                result = value;
            } catch {
                result = value;
            }
            return result;
        }

        /// <summary>
        /// Formats a value as text. Strings pass through unchanged when provider is null and go
        /// through Convert.ToString otherwise. DateTime and TimeSpan use fixed patterns, null gives
        /// defaultValue, and any exception also gives defaultValue.
        /// </summary>
        public static string P(object value, string defaultValue, IFormatProvider provider) {
            DateTime dateTime;
            string result;
            try {
                if (value is string) {
                    if (provider == null) {
                        result = value as string;
                    } else {
                        result = Convert.ToString(value, provider);
                    }
                } else if (value is DateTime) {
                    dateTime = (DateTime)value;
                    // The .FFF part is added only when the milliseconds are non-zero, and FFF
                    // drops trailing zeros, so 500 ms prints as .5.
                    if (dateTime.Millisecond > 0) {
                        result = dateTime.ToString("yyyy-MM-dd HH:mm:ss.FFF");
                    } else {
                        result = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                } else if (value is TimeSpan) {
                    // hh is the hours component only, so days and fractions of a second are not
                    // printed; 1 day 2 h 3 min 4 s prints as 02:03:04.
                    result = ((TimeSpan)value).ToString(@"hh\:mm\:ss");
                } else {
                    result = value == null ? defaultValue : Convert.ToString(value, provider);
                }
            } catch {
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// Like every To* converter below it, returns defaultValue for null and for any exception
        /// Convert raises, such as a value that is out of range or cannot be parsed. Convert rounds
        /// fractions to even, so 2.5 becomes 2.
        /// </summary>
        private static long ToInt64(object value, long defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToInt64(value);
            } catch {
                return defaultValue;
            }
        }

        private static ulong ToUInt64(object value, ulong defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToUInt64(value);
            } catch {
                return defaultValue;
            }
        }

        private static int ToInt32(object value, int defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToInt32(value);
            } catch {
                return defaultValue;
            }
        }

        private static uint ToUInt32(object value, uint defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToUInt32(value);
            } catch {
                return defaultValue;
            }
        }

        private static short ToInt16(object value, short defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToInt16(value);
            } catch {
                return defaultValue;
            }
        }

        private static ushort ToUInt16(object value, ushort defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToUInt16(value);
            } catch {
                return defaultValue;
            }
        }

        private static double ToDouble(object value, double defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToDouble(value);
            } catch {
                return defaultValue;
            }
        }

        private static float ToSingle(object value, float defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToSingle(value);
            } catch {
                return defaultValue;
            }
        }

        /// <summary>
        /// Keeps only bit 0 of the byte conversion, so 3 and true both give 1. A value outside 0 to
        /// 255 falls back to defaultValue and then to its lowest bit.
        /// </summary>
        private static byte ToBit(object value, byte defaultValue) {
            byte number = ToByte(value, defaultValue);
            byte bits = (byte)(number & 1);
            return bits;
        }

        private static byte ToByte(object value, byte defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToByte(value);
            } catch {
                return defaultValue;
            }
        }

        private static sbyte ToSByte(object value, sbyte defaultValue) {
            try {
                return value == null ? defaultValue : Convert.ToSByte(value);
            } catch {
                return defaultValue;
            }
        }

        /// <summary>
        /// Produces raw bytes for the Binary path. For strings, code pages -3, -1 and -2 select
        /// ASCII, UTF-16 and UTF-32, and any other number goes to Encoding.GetEncoding, which
        /// throws for an unknown page; nothing here catches that, so the exception reaches the
        /// caller. Byte arrays are returned as given, DateTime and TimeSpan are formatted by P and
        /// then encoded, and everything else, null included, becomes an empty array.
        /// </summary>
        public static byte[] SP(object value, int codePage) {
            System.Text.Encoding encoding;
            byte[] bytes;
            if (value is string) {
                encoding = null;
                switch (codePage) {
                    case -3:
                        encoding = System.Text.Encoding.ASCII;
                        break;
                    case -1:
                        encoding = System.Text.Encoding.Unicode;
                        break;
                    case -2:
                        encoding = System.Text.Encoding.UTF32;
                        break;
                    default:
                        encoding = System.Text.Encoding.GetEncoding(codePage);
                        break;
                }
                bytes = encoding.GetBytes(value as string);
            } else if (value is byte[]) {
                bytes = value as byte[];
            } else if (value is DateTime || value is TimeSpan) {
                bytes = SP(P(value, "", null), codePage);
            } else {
                bytes = new byte[0];
            }
            return bytes;
        }

        /// <summary>
        /// Reads the mantissa bytes as a little-endian unsigned integer and divides by 10 to the
        /// power of scale. Bytes D2 04 with scale 2 give 210 + 4 × 256 = 1234, then 12.34. Only the
        /// mantissa and the scale argument enter the result.
        /// </summary>
        public static double SS(BTx numeric, short scale) {
            double number = 0.0;
            int index = 0;
            while (index < numeric.m.Length) {
                number += numeric.m[index] * Math.Pow(2, 8 * index);
                index++;
            }
            number /= (Math.Pow(10, scale));
            double result = number;
            return result;
        }

        /// <summary>
        /// Strings are parsed by an.D first. An an instance fills the three fields from its
        /// accessors; any other type, or a string that an.D does not turn into an an, gives
        /// default(BTB).
        /// </summary>
        private static BTB ToDateStruct(object value) {
            BTB result;
            if (value is string) {
                value = an.D(value as string);
            }
            if (value is an) {
                result = new BTB {
                    P = (short)((an)value).Y(),
                    a = (ushort)((an)value).t(),
                    C = (ushort)((an)value).w()
                };
            } else {
                result = default(BTB);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as ToDateStruct: strings go through an.D, and three other accessors of an
        /// fill the fields.
        /// </summary>
        private static BTr ToTimeStruct(object value) {
            BTr result;
            if (value is string) {
                value = an.D(value as string);
            }
            if (value is an) {
                result = new BTr {
                    L = (ushort)((an)value).H(),
                    M = (ushort)((an)value).K(),
                    a = (ushort)((an)value).A()
                };
            } else {
                result = default(BTr);
            }
            return result;
        }

        /// <summary>
        /// Same pattern again with seven fields; the first is cast to short and the rest to ushort.
        /// </summary>
        private static BTM ToTimestampStruct(object value) {
            BTM result;
            if (value is string) {
                value = an.D(value as string);
            }
            if (value is an) {
                result = new BTM {
                    g = (short)((an)value).Y(),
                    K = (ushort)((an)value).t(),
                    a = (ushort)((an)value).w(),
                    o = (ushort)((an)value).H(),
                    P = (ushort)((an)value).K(),
                    S = (ushort)((an)value).A(),
                    N = (ushort)((an)value).U()
                };
            } else {
                result = default(BTM);
            }
            return result;
        }

        /// <summary>
        /// Builds the numeric struct from a double. Example: 12.34 with scale 2 rounds to
        /// 1234, stored as bytes {0xD2,0x04}.
        /// </summary>
        private static BTx ToNumericStruct(object value, short precision, short scale) {
            double number;
            long scaled;
            string digits;
            BTx numeric;
            long remaining;
            int index;
            byte digit;
            BTx result;
            try {
                number = Convert.ToDouble(value);
                // Rounding is to the nearest integer, halves away from zero, so -1.239 at scale 2
                // gives -124.
                scaled = (long)Math.Round(number * Math.Pow(10, scale), MidpointRounding.AwayFromZero);
                digits = string.Format("{0:d}", Math.Abs(scaled));
                // All digits are kept, so the magnitude is not changed; the sign is not a digit.
                scaled = Int64.Parse(digits);
                // B and f store precision and scale truncated to a byte. A is 1 for zero or
                // positive numbers and 0 for negative ones.
                numeric = new BTx {
                    B = (byte)precision,
                    f = (byte)scale,
                    A = (byte)(number >= 0 ? 1 : 0),
                    m = new byte[16]
                };
                // The mantissa holds the magnitude and the sign byte carries the sign; bytes 8 to
                // 15 stay zero.
                remaining = scaled;
                index = 0;
                // Each pass stores the lowest byte and shifts right by 8. Because remaining is
                // non-negative, it reaches 0 after at most 8 passes, and the later passes store
                // zeros.
                while (index < 16) {
                    digit = (byte)(remaining & 0xff);
                    numeric.m[index] = digit;
                    remaining >>= 8;
                    index++;
                }
                result = numeric;
            } catch {
                result = default(BTx);
            }
            return result;
        }
    }
}
