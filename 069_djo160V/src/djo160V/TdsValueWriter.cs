/*
 * Encodes parameter values into a QjQ writer, with one static method per column type; the caller
 * picks the method and supplies the type's length, precision, scale or encoding. The nullable
 * writers mark null with a 0 passed to writer.a, or with the QTd.I, QTd.v or QTd.cnc byte arrays.
 * Others, such as WriteInt4 or WriteFloat8, throw on null instead. Every method catches any
 * exception raised in its body, including its own, and rethrows a TdsInternalException built from
 * jOQ.u(e) with code 20 (0 in WriteNVarChar), so the inner codes 1 and 16 never reach the caller.
 */
using System;

namespace djo160V
{
    #pragma warning disable 1591
    internal class TdsValueWriter
    {
        /// <summary>
        /// The length goes to a before the bytes go to y; null gives a zero length and no data.
        /// </summary>
        public static void WriteByteLengthBytes(QjQ writer, byte[] value)
        {
            if (value != null)
            {
                writer.a(value.Length);
                writer.y(value);
            }
            else
            {
                writer.a(0);
            }
        }
        /// <summary>
        /// value.Length counts characters, not encoded bytes, and reaches a before e receives the
        /// string.
        /// </summary>
        public static void WriteByteLengthString(QjQ writer, string value)
        {
            if (value != null)
            {
                writer.a(value.Length);
                writer.e(value);
            }
            else
            {
                writer.a(0);
            }
        }
        /// <summary>
        /// Writes a two byte length; a null value writes a two byte zero length.
        /// </summary>
        public static void WriteUShortLengthString(QjQ writer, string value)
        {
            if (value != null)
            {
                writer.s(value.Length);
                writer.e(value);
            }
            else
            {
                writer.s(0);
            }
        }
        // Null
        public static void WriteNull(QjQ writer, object value)
        {
            // Always throws: the code-1 exception is caught by this same try and replaced by one
            // with code 20.
            try
            {
                throw new TdsInternalException(1, QTQ.d("TYPE_NULLTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        // Fixed types
        public static void WriteInt1(QjQ writer, object value)
        {
            // Null raises the error from QTQ.w; otherwise the int from QTV.w goes to a, with no
            // length sent first.
            try
            {
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("INT1"));
                int val = QTV.w(value);
                writer.a(val);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteBit(QjQ writer, object value)
        {
            // true maps to 1 and false to 0, both passed to a; null throws.
            try
            {
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("BIT"));
                bool val = QTV.j(value);
                writer.a(val ? 1 : 0);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteInt2(QjQ writer, object value)
        {
            // Same pattern as WriteInt1, but the int goes to s.
            try
            {
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("INT2"));
                int val = QTV.w(value);
                writer.s(val);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteInt4(QjQ writer, object value)
        {
            // Same pattern as WriteInt1, but the int goes to w.
            try
            {
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("INT4"));
                int val = QTV.w(value);
                writer.w(val);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteDateTime4(QjQ writer, object value)
        {
            try
            {
                // When QTV.rP(val) holds, only 0 reaches a and the bytes from QTV.e are never
                // built.
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("DATETIM4"));
                DateTime val = QTV.l(value);
                if (QTV.rP(val))
                {
                    writer.a(0);
                    return;
                }
                byte[] val2 = QTV.e(val);
                writer.y(val2);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteFloat4(QjQ writer, object value)
        {
            try
            {
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("FLT4"));
                // The double from QTV.G is narrowed to float before it reaches d, so any precision
                // beyond float is lost.
                float val = (float)QTV.G(value);
                writer.d(val);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteMoney(QjQ writer, object value)
        {
            // Always throws: null through QTQ.w and anything else through QTQ.d, both rewrapped
            // with code 20.
            try
            {
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("MONEY"));
                throw new TdsInternalException(20, QTQ.d("MONEY"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteDateTime(QjQ writer, object value)
        {
            try
            {
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("DATETIME"));
                // Same pattern as WriteDateTime4, but it checks QTV.rr and takes its bytes from
                // QTV.H.
                DateTime val = QTV.l(value);
                if (QTV.rr(val))
                {
                    writer.a(0);
                    return;
                }
                byte[] val2 = QTV.H(val);
                writer.y(val2);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteFloat8(QjQ writer, object value)
        {
            try
            {
                // The double from QTV.G goes to m unchanged; null throws.
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("FLT8"));
                double val = QTV.G(value);
                writer.m(val);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteMoney4(QjQ writer, object value)
        {
            // Like WriteMoney, this always throws, whether or not value is null.
            try
            {
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("MONEY4"));
                throw new TdsInternalException(20, QTQ.d("MONEY4"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteInt8(QjQ writer, object value)
        {
            try
            {
                // The long from QTV.B goes to P; null throws.
                if (value == null)
                    throw new TdsInternalException(20, QTQ.w("INT8"));
                long val = QTV.B(value);
                writer.P(val);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteGuid(QjQ writer, object value)
        {
            try
            {
                // Null sends only 0 to a. Otherwise 16 goes to a first, and a converted array of
                // any other size ends in an exception, so only a 16-byte array reaches y.
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                byte[] val = QTV.x(value);
                writer.a(16);
                if (val.Length != 16)
                {
                    throw new TdsInternalException(20, QTQ.V(value, "GUID"));
                }
                writer.y(val);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteIntN(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                // length reaches a before the switch, and the value is then masked to that width:
                // with length 1, 300 becomes 44 and -1 becomes 255.
                writer.a(length);
                switch (length)
                {
                    case 1:
                        {
                            int val0 = QTV.w(value);
                            writer.a(val0 & 0xff);
                        }
                        break;
                    case 2:
                        {
                            int val0 = QTV.w(value);
                            writer.s(val0 & 0xffff);
                        }
                        break;
                    case 4:
                        {
                            int val = QTV.w(value);
                            writer.w(val);
                        }
                        break;
                    case 8:
                        {
                            long val = QTV.B(value);
                            writer.P(val);
                        }
                        break;
                    // Widths other than 1, 2, 4 and 8 throw with code 16, which the catch below
                    // replaces with 20. By then a has already received the length.
                    default:
                        throw new TdsInternalException(
                                            16,
                                            QTQ.d("int(" + length + ")")
                                        )   ;
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteDecimalN(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                // Null writes 0; any other value ends in an exception.
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                throw new TdsInternalException(20, QTQ.d("DECIMALTYPE and NUMERICTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteBitN(QjQ writer, int length, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                // The conversion runs before anything is written, so a failing QTV.j leaves
                // nothing from this call; then length goes to a, followed by 1 or 0.
                bool val = QTV.j(value);
                writer.a(length);
                writer.a(val ? 1 : 0);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        // Scaled types (decimal and numeric)
        public static void WriteNumericN(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                // The sign is taken off first, so the scaled count stays non-negative and the sign
                // travels separately.
                double val = QTV.G(value);
                bool negative = val < 0d;
                if (negative)
                    val *= -1d;
                // The value is scaled to a whole count: -1.5 with scale 2 becomes 150. Math.Round
                // rounds halves to even, so 0.5 with scale 0 becomes 0.
                val = Math.Pow(10d, (double)scale) * val;
                long n = (long)Math.Round(val);
                byte _length = 0;
                // Counts from 1 to 999999999 take the 4-byte form and all others, including 0,
                // take 8; a receives that width plus one for the sign byte, so 150 gives 5.
                if (1L <= n && n <= 999999999L)
                    _length = 4;
                else
                    _length = 8;
                writer.a(_length + 1);
                // 0 marks a negative value, and 1 marks zero or a positive value.
                writer.a(negative ? 0 : 1);
                if (_length == 4)
                    writer.w((int)n);
                else
                    writer.P(n);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteFloatN(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                }
                else
                {
                    double val = QTV.G(value);
                    // Only length 4 selects the float form; every other length sends 8 and the
                    // full double.
                    if (length == 4)
                    {
                        writer.a(4);
                        writer.d(((float)val));
                    }
                    else
                    {
                        writer.a(8);
                        writer.m(((double)val));
                    }
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteMoneyN(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                // Null writes 0 through a; any other value ends in an exception.
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                throw new TdsInternalException(20, QTQ.d("MONEYNTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteDateTimeN(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                DateTime val = QTV.l(value);
                byte[] bytes;
                int size;
                // Length 4 picks the 4-byte form checked by QTV.rP and built by QTV.e; any other
                // length picks the 8-byte form from QTV.rr and QTV.H. Either check can reduce the
                // output to a single 0.
                if (length == 4)
                {
                    if (QTV.rP(val))
                    {
                        writer.a(0);
                        return;
                    }
                    bytes = QTV.e(val);
                    size = 4;
                }
                else
                {
                    if (QTV.rr(val))
                    {
                        writer.a(0);
                        return;
                    }
                    bytes = QTV.H(val);
                    size = 8;
                }
                writer.a(size);
                // Exactly size bytes are sent, starting at offset 0 of the array.
                writer.N(bytes, 0, size);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteDateN(QjQ writer, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                DateTime val = QTV.l(value);
                // When QTV.ri(val) holds, only 0 is written; otherwise 3 goes to a, followed by
                // the first 3 bytes from QTV.y.
                if (QTV.ri(val))
                {
                    writer.a(0);
                    return;
                }
                byte[] bytes = QTV.y(val);
                writer.a(3);
                writer.N(bytes, 0, 3);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteTimeN(QjQ writer, int length, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                DateTime val = QTV.l(value);
                byte[] time = QTV.j(val, scale);

                // The caller's length goes to a as given, not the size of the array from
                // QTV.j(val, scale).
                writer.a(length);
                writer.y(time);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteDateTime2N(QjQ writer, int length, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                DateTime val = QTV.l(value);
                // Uses the same QTV.ri check as WriteDateN.
                if (QTV.ri(val))
                {
                    writer.a(0);
                    return;
                }
                byte[] bytes = QTV.y(val);
                byte[] time = QTV.j(val, scale);

                // After the caller's length, the time bytes from QTV.j come before the date bytes
                // from QTV.y, so the order of the two y calls sets the layout.
                writer.a(length);
                writer.y(time);
                writer.y(bytes);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        // DateTimeOffset
        public static void WriteDateTimeOffsetN(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                // Null writes 0; any other value ends in an exception.
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                throw new TdsInternalException(20, QTQ.d("DATETIMEOFFSETNTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteChar(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                // Null writes 0; any other value ends in an exception, like WriteVarChar,
                // WriteBinary and WriteVarBinary below.
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                throw new TdsInternalException(20, QTQ.d("CHARTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteVarChar(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                throw new TdsInternalException(20, QTQ.d("VARCHARTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteBinary(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                throw new TdsInternalException(20, QTQ.d("BINARYTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteVarBinary(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                throw new TdsInternalException(20, QTQ.d("VARBINARYTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteBigVarBinary(QjQ writer, long length, int maxLength, short collationValue, short codepage, object value)
        {
            try
            {
                // isBig needs both length at or above QTd.cmz and maxLength of exactly 65535.
                bool isBig = length >= QTd.cmz && maxLength == 65535;
                if (value == null)
                {
                    // Null is marked with the QTd.I array in the big form and with QTd.v
                    // otherwise.
                    if (isBig)
                        writer.y(QTd.I);
                    else
                        writer.y(QTd.v);
                    return;
                }
                byte[] bytes = QTV.F(value);

                // In the big form the byte count goes to P and then to w, followed by the bytes
                // and a final u(0).
                if (isBig)
                {
                    writer.P(bytes.Length);
                    writer.w(bytes.Length);
                    writer.y(bytes);
                    writer.u(0);
                }
                else if (bytes.Length > maxLength)
                {
                    writer.s(maxLength);
                    writer.N(bytes, 0, maxLength);
                }
                else
                {
                    writer.s(bytes.Length);
                    writer.y(bytes);
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteBigVarChar(QjQ writer, long length, Qjd encoding, int maxLength, short collationValue, short codepage, object value)
        {
            try
            {
                // Same isBig rule and the same three layouts as WriteBigVarBinary.
                bool isBig = length >= QTd.cmz && maxLength == 65535;
                if (value == null)
                { // empty value
                    if (isBig)
                        writer.y(QTd.I);
                    else
                        writer.y(QTd.v);
                    return;
                }

                string s = QTV.a(value);
                byte[] bytes ;
                // The string is encoded through the given Qjd's o, or through QjQ.y with jZZ.F
                // when encoding is null. maxLength is then compared with the encoded byte count,
                // not the character count.
                if( encoding != null )
                    bytes = encoding.o ( s)  ;
                else
                    bytes = QjQ.y(s, jZZ.F);
                if (isBig)
                {
                    writer.P(bytes.Length);
                    writer.w(bytes.Length);
                    writer.y(bytes);
                    writer.u(0);
                }
                else if (bytes.Length > maxLength)
                {
                    writer.s(maxLength);
                    writer.N(bytes, 0, maxLength);
                }
                else
                {
                    writer.s(bytes.Length);
                    writer.y(bytes);
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteBigBinary(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.y(QTd.v);
                    return;
                }
                byte[] bytes1 = QTV.F(value);
                // The input is copied into a new zero-filled array, so exactly length bytes go
                // out: length 4 with input 0xAA 0xBB sends 0xAA 0xBB 0x00 0x00, and longer input
                // is cut.
                byte[] bytes2 = new byte[length];
                for (int i = 0; i < bytes1.Length && i < bytes2.Length; i++)
                    bytes2[i] = bytes1[i];
                writer.s(length);
                writer.y(bytes2);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteBigChar(QjQ writer, Qjd encoding, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.y(QTd.v);
                    return;
                }
                string s = QTV.a(value);
                byte[] bytes1;
                if( encoding != null )
                    bytes1 = encoding.o ( s)  ;
                else
                    bytes1 = QjQ.y(s, jZZ.F);
                // s always receives the declared length, whatever the size of the encoded input.
                writer.s(length);
                // Longer input is truncated to length. Shorter input is padded with 0x20 bytes:
                // length 5 with 2 encoded bytes sends those bytes plus three 0x20 bytes.
                if (bytes1.Length >= length)
                    writer.N(bytes1, 0, length);
                else
                {
                    writer.y(bytes1);
                    int i = length - bytes1.Length;
                    byte[] padding = new byte[i];
                    for (int j = 0; j < i; j++)
                        padding[j] = 0x20;
                    writer.y(padding);
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteNVarChar(QjQ writer, long length, int maxLength, short collationValue, short codepage, object value)
        {
            try
            {
                // Same layouts as WriteBigVarChar, but it always encodes with QjQ.y and jZZ.cml,
                // and failures carry code 0 instead of 20.
                bool isBig = length >= QTd.cmz && maxLength == 65535;
                if (value == null)
                { // empty value
                    if (isBig)
                        writer.y(QTd.I);
                    else
                        writer.y(QTd.v);
                    return;
                }
                string s = QTV.a(value);
                byte[] bytes = QjQ.y(s, jZZ.cml);
                if (isBig)
                {
                    writer.P(bytes.Length);
                    writer.w(bytes.Length);
                    writer.y(bytes);
                    writer.u(0);
                }
                else if (bytes.Length > maxLength)
                {
                    writer.s(maxLength);
                    writer.N(bytes, 0, maxLength);
                }
                else
                {
                    writer.s(bytes.Length);
                    writer.y(bytes);
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(0, jOQ.u(e));
            }
        }
        public static void WriteNChar(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.y(QTd.v);
                    return;
                }
                string s = QTV.a(value);
                // length counts bytes, not characters, and is compared with the encoded byte
                // count.
                byte[] bytes1 = QjQ.y(s, jZZ.cml);

                writer.s(length);
                if (bytes1.Length >= length)
                    writer.N(bytes1, 0, length);
                else
                {
                    writer.y(bytes1);
                    int i = length - bytes1.Length;
                    byte[] padding = new byte[i];
                    // Padding goes in two-byte steps of 0x20 then 0x00, so length 8 with 4 encoded
                    // bytes appends 0x20 0x00 0x20 0x00.
                    for (int j = 0; j < i; j += 2)
                    {
                        padding[j] = 0x20;
                        padding[j + 1] = 0x00;
                    }
                    writer.y(padding);
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }

        public static void WriteXml(QjQ writer, int length, short prec, short scale, object value)
        {
            // Always throws, and value is never examined; WriteUdt below does the same.
            try
            {
                throw new TdsInternalException(1, QTQ.d("XMLTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteUdt(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                throw new TdsInternalException(1, QTQ.d("UDTTYPE"));
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteText(QjQ writer, Qjd encoding, int maxLength, short collationValue, short codepage, object value)
        {
            try
            {
                // Null writes 0 through a. Otherwise the encoded byte count goes to w before the
                // bytes, and maxLength is not applied.
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                string s = QTV.a(value);
                byte[] bytes;
                if( encoding != null )
                    bytes = encoding.o ( s)  ;
                else
                    bytes = QjQ.y(s, jZZ.F);
                writer.w(bytes.Length);
                writer.y(bytes);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteImage(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                // Null sends the QTd.cnc array; any other value throws.
                if (value == null)
                {
                    writer.y(QTd.cnc);
                }
                else
                {
                    throw new TdsInternalException(1, QTQ.d("IMAGETYPE"));
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteNText(QjQ writer, int maxLength, short collationValue, short codepage, object value)
        {
            try
            {
                if (value == null)
                {
                    writer.a(0);
                    return;
                }
                // Like WriteText, but the string is always encoded with QjQ.y and jZZ.cml.
                string s = QTV.a(value);
                byte[] bytes = QjQ.y(s, jZZ.cml);
                writer.w(bytes.Length);
                writer.y(bytes);
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
        public static void WriteSqlVariant(QjQ writer, int length, short prec, short scale, object value)
        {
            try
            {
                // Null is marked with u(0) rather than a(0); any other value throws.
                if (value == null)
                {
                    writer.u(0);
                }
                else
                {
                    throw new TdsInternalException(20, QTQ.d("SSVARIANTTYPE"));
                }
            }
            catch (Exception e)
            {
                throw new TdsInternalException(20, jOQ.u(e));
            }
        }
    }
}
#pragma warning restore 1591
