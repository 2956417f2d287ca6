/*
 * Converts one value held in an unmanaged ODBC buffer into a boxed managed value chosen by its C
 * type. ReadValue first checks the length/indicator and the pointer, then dispatches on C_Type to
 * the matching OdbcMarshal read at ptr plus offset. The read's error object is passed back as the
 * result, or 07006 for interval and unknown types, while the out parameter carries the value. A
 * null result means success, and a null value means SQL NULL or a type that yields nothing.
 */
using System;

namespace TorreDex
{
    internal sealed class CTypeReader
    {
        #region Public functions
        /// <summary>
        /// The returned OdbcError is null on success. Only the character and binary cases use
        /// indicator as a byte count and codepage for decoding; fixed-size types read their natural
        /// width at ptr + offset and ignore both.
        /// </summary>
        public OdbcError ReadValue(C_Type cType, IntPtr ptr, Int32 offset, Int32 indicator, out object value, Int32 codepage)
        {
            value = null;
            OdbcError ret = null;

            // A NULL indicator and a null buffer both return before any read, so value stays null
            // and no error is reported.
            if (indicator == OdbcConst.SQL_NULL_DATA)
            {
                return ret;
            }
            else if (ptr == IntPtr.Zero)
            {
                return ret;
            }

            switch (cType)
            {
                // SQL_C_DEFAULT reads nothing, so value stays null and ret stays null.
                case C_Type.SQL_C_DEFAULT:
                    break;
                case C_Type.SQL_C_WCHAR:
                case C_Type.SQL_C_CHAR:
                    string auxValAsString;
                    // ReadMemory may leave the string null, for example on a failed read, hence
                    // the null check before trimming.
                    ret = OdbcMarshal.ReadMemory(ptr, offset, indicator, out auxValAsString, codepage);
                    if (auxValAsString != null)
                    {
                        // Only trailing characters are removed, e.g. "abc\0\0" becomes "abc"; the
                        // same characters inside the text are kept.
                        auxValAsString = auxValAsString.TrimEnd(new char[] { '\0', '\x04', '\x06' });
                    }
                    value = auxValAsString;
                    break;
                case C_Type.SQL_C_SSHORT:
                case C_Type.SQL_C_SHORT:
                    Int16 auxValAsInt16;
                    ret = OdbcMarshal.ReadMemory<Int16>(ptr, offset, out auxValAsInt16);
                    value = auxValAsInt16;
                    break;

                case C_Type.SQL_C_USHORT:
                    UInt16 auxValAsUInt16;
                    ret = OdbcMarshal.ReadMemory<UInt16>(ptr, offset, out auxValAsUInt16);
                    value = auxValAsUInt16;
                    break;
                case C_Type.SQL_C_SLONG:
                case C_Type.SQL_C_LONG:
                    Int32 auxValAsInt32;
                    ret = OdbcMarshal.ReadMemory<Int32>(ptr, offset, out auxValAsInt32);
                    value = auxValAsInt32;
                    break;
                case C_Type.SQL_C_ULONG:
                    UInt32 auxValAsUInt32;
                    ret = OdbcMarshal.ReadMemory<UInt32>(ptr, offset, out auxValAsUInt32);
                    value = auxValAsUInt32;
                    break;
                case C_Type.SQL_C_FLOAT:
                    float auxValAsFloat;
                    ret = OdbcMarshal.ReadMemory<float>(ptr, offset, out auxValAsFloat);
                    value = auxValAsFloat;
                    break;
                case C_Type.SQL_C_DOUBLE:
                    double auxValAsDouble;
                    ret = OdbcMarshal.ReadMemory<double>(ptr, offset, out auxValAsDouble);
                    value = auxValAsDouble;
                    break;
                case C_Type.SQL_C_STINYINT:
                case C_Type.SQL_C_TINYINT:
                    // Both tiny-integer tags are read as a signed byte, so a stored 0xFF comes
                    // back as -1.
                    sbyte auxVal5;
                    ret = OdbcMarshal.ReadMemory<sbyte>(ptr, offset, out auxVal5);
                    value = auxVal5;
                    break;
                case C_Type.SQL_C_BIT:
                    Byte auxValAsByte;
                    ret = OdbcMarshal.ReadMemory<Byte>(ptr, offset, out auxValAsByte);
                    // Masking a byte with an int literal yields an Int32, so BIT values are boxed
                    // as int 0 or 1, e.g. a stored 0xFF gives 1.
                    value = auxValAsByte & 1;
                    break;
                case C_Type.SQL_C_UTINYINT:
                    // Reuses auxValAsByte from the BIT case, since all case labels share one
                    // switch scope; here the full byte is kept, boxed as Byte.
                    ret = OdbcMarshal.ReadMemory<Byte>(ptr, offset, out auxValAsByte);
                    value = auxValAsByte;
                    break;
                case C_Type.SQL_C_SBIGINT:
                    Int64 auxValAsInt64;
                    ret = OdbcMarshal.ReadMemory<Int64>(ptr, offset, out auxValAsInt64);
                    value = auxValAsInt64;
                    break;
                case C_Type.SQL_C_UBIGINT:
                    UInt64 auxValAsUInt64;
                    ret = OdbcMarshal.ReadMemory<UInt64>(ptr, offset, out auxValAsUInt64);
                    value = auxValAsUInt64;
                    break;
                case C_Type.SQL_C_NUMERIC:
                    SQL_NUMERIC_STRUCT numValAsStruct;
                    ret = OdbcMarshal.ReadMemory<SQL_NUMERIC_STRUCT>(ptr, offset, out numValAsStruct);
                    value = numValAsStruct;
                    break;
                case C_Type.SQL_C_DATE:
                case C_Type.SQL_C_TYPE_DATE:
                    DATE_STRUCT dateValAsStruct;
                    ret = OdbcMarshal.ReadMemory<DATE_STRUCT>(ptr, offset, out dateValAsStruct);
                    value = dateValAsStruct;
                    break;
                case C_Type.SQL_C_TIME:
                case C_Type.SQL_C_TYPE_TIME:
                    TIME_STRUCT timeValAsStruct;
                    ret = OdbcMarshal.ReadMemory<TIME_STRUCT>(ptr, offset, out timeValAsStruct);
                    value = timeValAsStruct;
                    break;
                case C_Type.SQL_C_TIMESTAMP:
                case C_Type.SQL_C_TYPE_TIMESTAMP:
                    TIMESTAMP_STRUCT tmstmpValAsStruct;
                    ret = OdbcMarshal.ReadMemory<TIMESTAMP_STRUCT>(ptr, offset, out tmstmpValAsStruct);
                    value = tmstmpValAsStruct;
                    break;
                // Interval and unknown C types are not converted; the 07006 error is returned and
                // value stays null.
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
                    ret = OdbcErrors._07006;
                    break;
                case C_Type.SQL_C_BINARY:
                    byte[] auxVal4;
                    // Binary data is read with indicator as its byte length and returned as a byte
                    // array.
                    ret = OdbcMarshal.ReadMemory(ptr, offset, indicator, out auxVal4, codepage);
                    value = auxVal4;
                    break;
            }

            // A C_Type value not listed in the switch falls through with both ret and value left
            // null.
            return ret;
        }
        #endregion
    }
}
