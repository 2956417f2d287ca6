/*
 * Converts managed values into ODBC C types and stores them in bound unmanaged buffers, together
 * with the length/indicator word for each value. A CTypeWriter holds one column's settings for
 * every write: byte limit, precision, scale, base offset and format provider. WriteValueOffset and
 * WriteValueIndex both funnel into WriteValue, differing only in whether a position is given in
 * bytes or as an element index. WriteValue computes the data and length addresses, converts the
 * value with the To helpers, applies TruncatesValue to text and binary, writes through OdbcMarshal
 * and finally records the length. The numeric converters return a default instead of throwing when
 * Convert fails.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace TorreDex
{
    internal sealed class CTypeWriter
    {
        #region Private properties
        /// <summary>
        /// Byte limit applied by TruncatesValue to text and binary values; zero or a negative value
        /// disables truncation.
        /// </summary>
        private int maxLength;
        /// <summary>
        /// Precision and scale are copied into every SQL_NUMERIC_STRUCT, and scale also sets the
        /// decimal shift in ToNumeric.
        /// </summary>
        private short precision;
        private short scale;
        /// <summary>
        /// Added to both the data address and the length address on every write, on top of the
        /// per-call offset or index.
        /// </summary>
        private UInt64 globalOffset;
        private byte[] lastVal;
        /// <summary>
        /// Used when a value is turned into text for SQL_C_CHAR/WCHAR; with null, string values are
        /// passed through unchanged by ToString.
        /// </summary>
        private IFormatProvider formatProvider = null;
        #endregion

        #region Public functions
        public CTypeWriter(int maxLength, Int16 precision, Int16 scale, UInt64 globalOffset, IFormatProvider formatProvider)
        {
            this.maxLength = maxLength;
            this.precision = (short)precision;
            this.scale = (short)scale;
            this.globalOffset = (ulong)globalOffset;
            this.formatProvider = formatProvider;
        }

        /// <summary>
        /// Positions are raw byte offsets here, so the index arguments are passed as -1 and
        /// WriteValue takes the offset branch of each "&gt; -1" test.
        /// </summary>
        public OdbcError WriteValueOffset(object value, C_Type cType, IntPtr valPtr, Int32 valPtrOffset, Int32 valPtrMax, out IntPtr dataValPtr, IntPtr lenPtr, Int32 lenPtrOffset, out IntPtr lenValPtr, Int32 codepage)
        {
            dataValPtr = IntPtr.Zero;
            lenValPtr = IntPtr.Zero;
            OdbcError ret = WriteValue(value, cType, valPtr, -1, valPtrOffset, valPtrMax, out dataValPtr, lenPtr, -1, lenPtrOffset, out lenValPtr, codepage);
            return ret;
        }

        /// <summary>
        /// Positions are element indexes here, so the offset arguments are passed as -1 and
        /// WriteValue multiplies each index by the element size or by valPtrMax.
        /// </summary>
        public OdbcError WriteValueIndex(object value, C_Type cType, IntPtr valPtr, Int32 valPtrIndex, Int32 valPtrMax, out IntPtr dataValPtr, IntPtr lenPtr, Int32 lenPtrIndex, out IntPtr lenValPtr, Int32 codepage)
        {
            dataValPtr = IntPtr.Zero;
            lenValPtr = IntPtr.Zero;
            OdbcError ret = WriteValue(value, cType, valPtr, valPtrIndex, -1, valPtrMax, out dataValPtr, lenPtr, lenPtrIndex, -1, out lenValPtr, codepage);
            return ret;
        }
        #endregion

        #region Private functions
        /// <summary>
        /// On 64-bit the value converts directly. On 32-bit only the low 32 bits are kept, and a
        /// result that does not fit a signed 32-bit IntPtr makes the constructor throw, which
        /// returns IntPtr.Zero.
        /// </summary>
        private static IntPtr __IntPtr_New(UInt64 val)
        {
            if (IntPtr.Size == 8)
            {
                return new IntPtr((long)val);
            }
            else
            {
                try
                {
                    long val2 = 0xFFFFFFFFL & (Int64)val;
                    return new IntPtr(val2);
                }
                catch
                {
                    return IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// An SQLLEN is as wide as a pointer: 8 bytes on a 64-bit process and 4 on a 32-bit one.
        /// This width sets the stride of the length array.
        /// </summary>
        private static Int32 SizeOf_SQLLEN()
        {
            if (IntPtr.Size == 8)
            {
                return sizeof(Int64);
            }
            else
            {
                return sizeof(Int32);
            }
        }

        /// <summary>
        /// Gives the pointer as an unsigned integer so offsets can be added before __IntPtr_New
        /// turns the sum back into a pointer.
        /// </summary>
        private static UInt64 __IntPtr_ToInt(IntPtr ptr)
        {
            if (IntPtr.Size == 8)
            {
                return (UInt64)ptr.ToInt64();
            }
            else
            {
                return (UInt64)ptr.ToInt32();
            }
        }

        private OdbcError WriteValue(object value, C_Type cType, IntPtr valPtr, Int32 valPtrIndex, Int32 valPtrOffset, Int32 valPtrMax, out IntPtr dataValPtr, IntPtr lenPtr, Int32 lenPtrIndex, Int32 lenPtrOffset, out IntPtr lenValPtr, Int32 codepage)
        {
            OdbcError ret = null;
            // In index mode the stride is the SQLLEN width, e.g. lenPtrIndex 3 on 64-bit gives 24
            // bytes plus globalOffset; in offset mode lenPtrOffset is used as is.
            UInt64 lenOffset = globalOffset + (UInt64)(lenPtrOffset > -1 ? lenPtrOffset : (lenPtrIndex * SizeOf_SQLLEN()));
            UInt64 valOffset = globalOffset;
            dataValPtr = IntPtr.Zero;
            // The length address is computed even when lenPtr is zero; each write through it below
            // is guarded.
            lenValPtr = __IntPtr_New(__IntPtr_ToInt(lenPtr) + lenOffset);

            if (lenPtr != IntPtr.Zero)
            {
                // The length is cleared first, so paths that write no length, such as
                // SQL_C_DEFAULT or the interval types, leave 0 behind.
                OdbcMarshal.WriteSQLLen(0, lenValPtr);
            }

            if (value == null)
            {
                // A NULL value is reported only through the indicator. Without a length buffer
                // there is nowhere to put SQL_NULL_DATA, so the 22002 error is returned instead.
                if (lenPtr != IntPtr.Zero)
                {
                    ret = OdbcMarshal.WriteSQLLen(OdbcConst.SQL_NULL_DATA, lenValPtr);
                }
                else
                {
                    ret = OdbcErrors._22002;
                }
            }
            else
            {
                // A codepage of -1 marks the wide text form; ToBinary maps -1 to Encoding.Unicode,
                // and the same code goes to OdbcMarshal for the text and binary cases.
                Int32 auxCodepage = cType == C_Type.SQL_C_WCHAR ? -1 : codepage;
                Int32 valLength = 0;

                switch (cType)
                {
                    // SQL_C_DEFAULT writes no data and leaves dataValPtr as IntPtr.Zero.
                    case C_Type.SQL_C_DEFAULT:
                        break;
                    case C_Type.SQL_C_WCHAR:
                    case C_Type.SQL_C_CHAR:
                        valLength = 0;
                        // The value is rendered as text with the writer's format provider, and a
                        // failed conversion yields an empty string. The text is then cut to
                        // maxLength bytes.
                        string auxVal = TruncatesValue(ToString(value, String.Empty, formatProvider), auxCodepage) as string;
                        // Text elements are valPtrMax bytes wide, so with valPtrMax 32 and index 2
                        // the string starts 64 bytes past valPtr plus globalOffset.
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valPtrMax));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        // The string write receives lenValPtr itself, and valLength stays 0, so
                        // the fixed-size length step at the end is skipped for text.
                        ret = OdbcMarshal.WriteMemory(auxVal, dataValPtr, valPtrMax, lenValPtr, typeof(Int32), auxCodepage);
                        break;
                    case C_Type.SQL_C_SSHORT:
                    case C_Type.SQL_C_SHORT:
                        valLength = sizeof(Int16);
                        // Fixed-size elements advance by their own size in index mode, e.g. index
                        // 3 of SQL_C_SHORT is 6 bytes in; valPtrMax is not used. The same pattern
                        // repeats for every fixed-size type below.
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_short(ToShort(value, 0), dataValPtr, 0);

                        break;
                    case C_Type.SQL_C_USHORT:
                        valLength = sizeof(UInt16);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_ushort(ToUShort(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_SLONG:
                    case C_Type.SQL_C_LONG:
                        valLength = sizeof(Int32);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_int(ToInt(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_ULONG:
                        valLength = sizeof(UInt32);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_uint(ToUInt(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_FLOAT:
                        valLength = sizeof(float);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_float(ToFloat(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_DOUBLE:
                        valLength = sizeof(double);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_double(ToDouble(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_STINYINT:
                    case C_Type.SQL_C_TINYINT:
                        valLength = sizeof(sbyte);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_sbyte(ToSByte(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_BIT:
                        valLength = sizeof(byte);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        // BIT stores only the low bit of the converted byte, so 3 writes 1 and 2
                        // writes 0.
                        ret = OdbcMarshal.WriteMemory_byte(ToBit(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_UTINYINT:
                        valLength = sizeof(byte);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_byte(ToByte(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_SBIGINT:
                        valLength = sizeof(Int64);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_Int64(ToLong(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_UBIGINT:
                        valLength = sizeof(UInt64);
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_UInt64(ToULong(value, 0), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_NUMERIC:
                        // Struct types use their marshalled size both as the row stride and as the
                        // length reported afterwards.
                        valLength = Marshal.SizeOf(typeof(SQL_NUMERIC_STRUCT));
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory<SQL_NUMERIC_STRUCT>(ToNumeric(value, precision, scale), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_DATE:
                    case C_Type.SQL_C_TYPE_DATE:
                        valLength = Marshal.SizeOf(typeof(DATE_STRUCT));
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_DATE_STRUCT(ToDate(value), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_TIME:
                    case C_Type.SQL_C_TYPE_TIME:
                        valLength = Marshal.SizeOf(typeof(TIME_STRUCT));
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_TIME_STRUCT(ToTime(value), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_TIMESTAMP:
                    case C_Type.SQL_C_TYPE_TIMESTAMP:
                        valLength = Marshal.SizeOf(typeof(TIMESTAMP_STRUCT));
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valLength));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory_TIMESTAMP_STRUCT(ToTimeStamp(value), dataValPtr, 0);
                        break;
                    case C_Type.SQL_C_UNKNOWN_TYPE:
                    case C_Type.SQL_C_INTERVAL_YEAR:
                    case C_Type.SQL_C_INTERVAL_MONTH:
                    case C_Type.SQL_C_INTERVAL_DAY:
                    case C_Type.SQL_C_INTERVAL_HOUR:
                    case C_Type.SQL_C_INTERVAL_MINUTE:
                    case C_Type.SQL_C_INTERVAL_SECOND:
                    case C_Type.SQL_C_INTERVAL_YEAR_TO_MONTH:
                    case C_Type.SQL_C_INTERVAL_DAY_TO_HOUR:
                    case C_Type.SQL_C_INTERVAL_DAY_TO_MINUTE:
                    case C_Type.SQL_C_INTERVAL_DAY_TO_SECOND:
                    case C_Type.SQL_C_INTERVAL_HOUR_TO_MINUTE:
                    case C_Type.SQL_C_INTERVAL_HOUR_TO_SECOND:
                    case C_Type.SQL_C_INTERVAL_MINUTE_TO_SECOND:
                        // Interval and unknown C types write nothing and return 07006; the length
                        // stays at the 0 written earlier.
                        ret = OdbcErrors._07006;
                        break;
                    case C_Type.SQL_C_BINARY:
                        // Binary has no fixed stride, so an indexed row advances by valPtrMax bytes.
                        // The length is reported by the binary write, not by the fixed-size step
                        // below.
                        valLength = 0;
                        byte[] v = TruncatesValue(ToBinary(value, auxCodepage), auxCodepage) as byte[];
                        valOffset += (UInt64)(valPtrOffset > -1 ? valPtrOffset : (valPtrIndex * valPtrMax));
                        dataValPtr = __IntPtr_New(__IntPtr_ToInt(valPtr) + valOffset);
                        ret = OdbcMarshal.WriteMemory(v, dataValPtr, 0, valPtrMax, lenValPtr);
                        break;
                }

                // Only fixed-size types set valLength, and the length is written only if the data
                // write returned no error.
                if (ret == null && valLength > 0 && lenValPtr != IntPtr.Zero)
                {
                    ret = OdbcMarshal.WriteSQLLen(valLength, lenValPtr);
                }
            }

            return ret;
        }

        /// <summary>
        /// Applies only when maxLength is positive and the value is a string or byte array;
        /// anything else, and any value already within the limit, is returned unchanged.
        /// </summary>
        private object TruncatesValue(object value, Int32 codepage)
        {
            try
            {
                if (maxLength > 0)
                {
                    if (value is String)
                    {
                        // The limit counts encoded bytes, not characters, so the string is encoded
                        // with the column's codepage before it is measured.
                        Encoding encoding = OdbcMarshal.GetEncoding(codepage);
                        byte[] buffer = encoding.GetBytes(value as string);

                        if (buffer.Length > maxLength)
                        {
                            byte[] buffer2 = new byte[maxLength];

                            Array.Copy(buffer, buffer2, maxLength);

                            buffer = buffer2;

                            // The first maxLength bytes are decoded back to text, e.g. "ABCDEF" in
                            // an ASCII codepage with maxLength 4 becomes "ABCD".
                            return encoding.GetString(buffer2);
                        }
                    }
                    else if (value is byte[])
                    {
                        byte[] buffer = value as byte[];

                        if (buffer.Length > maxLength)
                        {
                            byte[] buffer2 = new byte[maxLength];

                            Array.Copy(buffer, buffer2, maxLength);

                            // Byte arrays are cut directly to their first maxLength bytes.
                            return buffer2;
                        }
                    }
                }
            }
            catch
            {
            }

            // Any exception, for example from an encoding lookup, is swallowed, and the original
            // value is returned untruncated.
            return value;
        }

        #region ToTypes
        /// <summary>
        /// Strings pass through unchanged when no provider is given. DateTime and TimeSpan use
        /// fixed patterns that ignore the provider, and any other non-null value goes through
        /// Convert.ToString with the provider. Null input or any exception yields defVal.
        /// </summary>
        public static String ToString(object val, String defVal, IFormatProvider formatProvider)
        {
            try
            {
                if (val is String)
                {
                    if (formatProvider == null)
                        return val as String;
                    
                    return Convert.ToString(val, formatProvider);
                }
                else if (val is DateTime)
                {
                    // Milliseconds appear only when non-zero, and FFF drops trailing zeros, so
                    // 12:00:00.500 gives "12:00:00.5".
                    if ((val as DateTime?).Value.Millisecond > 0)
                        return ((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss.FFF");
                    else
                        return ((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else if (val is TimeSpan)
                {
                    // Only hours, minutes and seconds are formatted, so days are dropped:
                    // 1.02:03:04 gives "02:03:04".
                    return ((TimeSpan)val).ToString(@"hh\:mm\:ss");
                }

                return val != null ? Convert.ToString(val, formatProvider) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        /// <summary>
        /// The integral and floating converters share one pattern: null gives defVal, and so does
        /// any exception from Convert, such as overflow, a bad format or an unsupported type.
        /// </summary>
        private static Int64 ToLong(object val, Int64 defVal)
        {
            try
            {
                return val != null ? Convert.ToInt64(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        private static UInt64 ToULong(object val, UInt64 defVal)
        {
            try
            {
                return val != null ? Convert.ToUInt64(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        private static Int32 ToInt(object val, Int32 defVal)
        {
            try
            {
                return val != null ? Convert.ToInt32(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        private static UInt32 ToUInt(object val, UInt32 defVal)
        {
            try
            {
                return val != null ? Convert.ToUInt32(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        /// <summary>
        /// Convert rounds fractional input to the nearest even value, so 2.5 gives 2. An
        /// out-of-range value such as 70000 overflows and falls back to defVal.
        /// </summary>
        private static Int16 ToShort(object val, Int16 defVal)
        {
            try
            {
                return val != null ? Convert.ToInt16(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        private static UInt16 ToUShort(object val, UInt16 defVal)
        {
            try
            {
                return val != null ? Convert.ToUInt16(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        private static double ToDouble(object val, double defVal)
        {
            try
            {
                return val != null ? Convert.ToDouble(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        private static float ToFloat(object val, float defVal)
        {
            try
            {
                return val != null ? Convert.ToSingle(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        /// <summary>
        /// Keeps only the low bit of ToByte's result, so true gives 1 and 300, which overflows a
        /// byte, gives defVal's low bit.
        /// </summary>
        private static byte ToBit(object val, byte defVal)
        {
            Byte b = ToByte(val, defVal);

            return (byte)(b & 1);
        }
        private static byte ToByte(object val, byte defVal)
        {
            try
            {
                return val != null ? Convert.ToByte(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        private static sbyte ToSByte(object val, sbyte defVal)
        {
            try
            {
                return val != null ? Convert.ToSByte(val) : defVal;
            }
            catch
            {
                return defVal;
            }
        }
        /// <summary>
        /// Strings are encoded with the given codepage: -2 selects ASCII, -1 UTF-16 little-endian,
        /// and any other value goes to Encoding.GetEncoding. Byte arrays are returned as they are,
        /// and any other type yields an empty array.
        /// </summary>
        public static byte[] ToBinary(object val, Int32 codepage)
        {
            if (val is String)
            {
                Encoding encoding = null;
                switch (codepage)
                {
                    case -2:
                        encoding = Encoding.ASCII;
                        break;
                    case -1:
                        encoding = Encoding.Unicode;
                        break;
                    default:
                        // An unsupported codepage makes Encoding.GetEncoding throw, and the
                        // exception propagates to the caller because nothing here catches it.
                        encoding = Encoding.GetEncoding(codepage);
                        break;
                }
                return encoding.GetBytes(val as string);
            }
            else if (val is byte[])
            {
                return val as byte[];
            }
            else if (val is DateTime || val is TimeSpan)
            {
                // Dates and times are first rendered with ToString's fixed patterns and no
                // provider, then encoded like any other string.
                return ToBinary(ToString(val, "", null), codepage);
            }
            return new byte[0];
        }
        /// <summary>
        /// Reads val as a little-endian magnitude and negates it when the sign byte is 0. For
        /// example, val {0x39,0x30} with scale 2 gives 12345/100 = 123.45.
        /// </summary>
        public static double ToDouble(SQL_NUMERIC_STRUCT value, Int16 scale)
        {
            double ret = 0;
            // Every byte of val is weighted by 256^i, so all SQL_MAX_NUMERIC_LEN bytes contribute;
            // past 2^53 the double sum is no longer exact.
            for (int i = 0; i < value.val.Length; ++i)
                ret += value.val[i] * Math.Pow(256, i);
            // Only scale shifts the decimal point; the struct's own precision and scale fields are
            // not read.
            ret /= Math.Pow(10, scale);
            if (value.sign == 0)
                ret = -ret;
            return ret;
        }
        /// <summary>
        /// Strings are parsed with DateTime.TryParse under the current culture. An unparseable
        /// string or any other type yields a zeroed DATE_STRUCT, and the time of day is dropped.
        /// </summary>
        private static DATE_STRUCT ToDate(object val)
        {
            DateTime ts;

            if (val is String)
            {
                if (DateTime.TryParse(val as string, out ts))
                {
                    val = ts;
                }
            }

            if (val is DateTime)
            {
                return new DATE_STRUCT()
                {
                    year = (Int16)((DateTime)val).Year,
                    month = (UInt16)((DateTime)val).Month,
                    day = (UInt16)((DateTime)val).Day
                };
            }
            else
            {
                return new DATE_STRUCT();
            }
        }
        private static TIME_STRUCT ToTime(object val)
        {
            TimeSpan ts;
            DateTime dt;

            // TimeSpan parsing is tried first, so "12:30" becomes 12:30:00 as a duration; only
            // text that fails as a TimeSpan is retried as a DateTime.
            if (val is String && TimeSpan.TryParse(val as string, out ts))
            {
                val = ts;
            }
            else if (val is String && DateTime.TryParse(val as string, out dt))
            {
                val = dt;
            }

            if (val is DateTime)
            {
                return new TIME_STRUCT()
                {
                    hour = (UInt16)((DateTime)val).Hour,
                    minute = (UInt16)((DateTime)val).Minute,
                    second = (UInt16)((DateTime)val).Second
                };
            }
            // Only the Hours, Minutes and Seconds components are used, so days and fractions are
            // dropped, e.g. 1.02:03:04 gives 2:03:04.
            if (val is TimeSpan)
            {
                return new TIME_STRUCT()
                {
                    hour = (UInt16)((TimeSpan)val).Hours,
                    minute = (UInt16)((TimeSpan)val).Minutes,
                    second = (UInt16)((TimeSpan)val).Seconds
                };
            }
            else
            {
                return new TIME_STRUCT();
            }
        }
        /// <summary>
        /// Parses strings like ToDate. The fraction is in nanoseconds, built from milliseconds
        /// only, so 250 ms gives 250,000,000 and finer ticks are lost. Anything else yields a
        /// zeroed struct.
        /// </summary>
        private static TIMESTAMP_STRUCT ToTimeStamp(object val)
        {
            DateTime ts;

            if (val is String)
            {
                if (DateTime.TryParse(val as string, out ts))
                {
                    val = ts;
                }
            }

            if (val is DateTime)
            {
                return new TIMESTAMP_STRUCT()
                {
                    year = (Int16)((DateTime)val).Year,
                    month = (UInt16)((DateTime)val).Month,
                    day = (UInt16)((DateTime)val).Day,
                    hour = (UInt16)((DateTime)val).Hour,
                    minute = (UInt16)((DateTime)val).Minute,
                    second = (UInt16)((DateTime)val).Second,
                    fraction = (UInt32)((DateTime)val).Millisecond * 1000000
                };
            }
            else
            {
                return new TIMESTAMP_STRUCT();
            }
        }
        private static SQL_NUMERIC_STRUCT ToNumeric(object value, Int16 precision, Int16 scale)
        {
            try
            {
                double val = Convert.ToDouble(value);
                // The absolute value is scaled by 10^scale and floored, e.g. -123.456 with scale 2
                // gives 12345.
                Int64 val2 = (Int64)Math.Floor(Math.Abs(val) * Math.Pow(10, scale));
                String auxVal = String.Format("{0:d}", val2);
                auxVal = auxVal.Substring(0, Math.Min(auxVal.Length, precision));
                val2 = Int64.Parse(auxVal);

                SQL_NUMERIC_STRUCT ret = new SQL_NUMERIC_STRUCT();
                ret.precision = (byte)precision;
                ret.scale = (byte)scale;
                ret.sign = (byte)(val < 0 ? 0 : 1);
                ret.val = new byte[OdbcConst.SQL_MAX_NUMERIC_LEN];

                Int64 val3 = val2;
                // The magnitude is stored little-endian one byte at a time, e.g. 12345 = 0x3039
                // gives val[0]=0x39 and val[1]=0x30. An Int64 fills at most eight bytes, and the
                // rest are zero.
                for (int i = 0; i < OdbcConst.SQL_MAX_NUMERIC_LEN; ++i)
                {
                    byte b = (byte)(val3 & 0xFF);
                    ret.val[i] = b;
                    val3 >>= 8;
                }

                return ret;
            }
            catch
            {
                // Any failure, such as a value Convert cannot turn into a double, yields a zeroed
                // struct with a null val array.
                return new SQL_NUMERIC_STRUCT();
            }
        }
        #endregion

        #endregion
    }
}
