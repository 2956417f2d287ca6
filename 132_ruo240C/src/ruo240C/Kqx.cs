/*
 * Decodes typed column values from a KYi reader, with one static method per value kind, and
 * returns either a boxed value or null. Most readers take a version and choose between two
 * families of reader calls depending on whether the version is below KqF.dlx. Length-prefixed
 * readers read a length first, where zero or an all-ones value means null. They then hand off to a
 * worker that takes an explicit length; the variant reader je calls those same workers with
 * lengths it derives from its own header. Most methods rewrap any exception as a plain
 * System.Exception that carries the message from UK.Io. The small helpers at the end read raw
 * lengths and length-prefixed strings or byte arrays.
 */
namespace ruo240C
{
    internal class Kqx
    {
        public static object j(KYi reader, long version)
        {
            return null;
        }
        
        public static object H(KYi reader, long version)
        {
            // This try/catch pattern turns every failure inside it, including a KqY raised there,
            // into a System.Exception whose message comes from UK.Io, so callers of these readers
            // never see KqY itself.
            try
            {
                return (byte)reader.TX();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Only the lowest bit decides the result: a raw 2 gives false and a raw 3 gives true.
        /// </summary>
        public static object G(KYi reader, long version)
        {
            try
            {
                return (1 & reader.TX()) > 0;
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object L(KYi reader, long version)
        {
            try
            {
                // This split on KqF.dlx recurs throughout the file. Older versions read with TR,
                // TN, Tc, Te and TF, and newer ones with TK, Tl, Tg, TV and TY.
                if (version < KqF.dlx)
                {
                    return (short)reader.TR();
                }
                return (short)reader.TK();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object I(KYi reader, long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return reader.TN();
                }
                return reader.Tl();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Four raw bytes go to KqE.G together with the version, which builds the DateTime; W does
        /// the same with eight bytes and KqE.C.
        /// </summary>
        public static object U(KYi reader, long version)
        {
            try
            {
                byte[] bytes = reader.uR(4);
                System.DateTime value = KqE.G(bytes, version);
                return value;
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object t(KYi reader, long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return (float)reader.Tc();
                }
                return (float)reader.Tg();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Fixed eight-byte money shares ReadMoney with the length-prefixed reader ja; f is the
        /// four-byte case.
        /// </summary>
        public static object n(KYi reader, long version)
        {
            return ReadMoney(reader, version, 8);
        }
        
        public static object W(KYi reader, long version)
        {
            try
            {
                byte[] bytes = reader.uR(8);
                System.DateTime value = KqE.C(bytes, version);
                return value;
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object b(KYi reader, long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return (double)reader.Te();
                }
                return (double)reader.TV();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object f(KYi reader, long version)
        {
            return ReadMoney(reader, version, 4);
        }
        
        public static object C(KYi reader, long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return reader.TF();
                }
                return reader.TY();
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Reads the length prefix and passes it to z; je also calls z, using a length taken from
        /// its own header.
        /// </summary>
        public static object j(KYi reader)
        {
            int length = reader.TX();
            return z(reader, length);
        }
        
        /// <summary>
        /// Only 0 (null) and 16 are accepted lengths, and the 16 bytes go to KqE.dN; any other
        /// length raises KqY, which the catch rewraps.
        /// </summary>
        public static object z(KYi reader, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 16)
                {
                    byte[] bytes = reader.uR(length);
                    return KqE.dN(bytes);
                }
                throw new KqY(20, ErrorMessages.U(length, "GUIDTYPE"));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// The length prefix picks the integer width: 1 gives a byte, 2 a short, 4 an int and 8 a
        /// long, each read with the version-dependent call. A length of 0 is null, and any other
        /// length fails.
        /// </summary>
        public static object jV(KYi reader, long version)
        {
            try
            {
                int length = reader.TX();
                if (length == 0)
                {
                    return null;
                }
                if (length == 1)
                {
                    return (byte)reader.TX();
                }
                if (length == 2)
                {
                    if (version < KqF.dlx)
                    {
                        return (short)reader.TR();
                    }
                    return (short)reader.TK();
                }
                if (length == 4)
                {
                    if (version < KqF.dlx)
                    {
                        return reader.TN();
                    }
                    return reader.Tl();
                }
                if (length == 8)
                {
                    if (version < KqF.dlx)
                    {
                        return reader.TF();
                    }
                    return reader.TY();
                }
                throw new KqY(1, ErrorMessages.r("INT(" + length + ")"));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Like b and r below, this reader has no success path: it raises KqY, and its own catch
        /// rewraps that error.
        /// </summary>
        public static object v(KYi reader)
        {
            try
            {
                throw new KqY(20, ErrorMessages.r("DECIMALTYPE and NUMERICTYPE"));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Length 1 reads one value and keeps only its lowest bit; length 0 is null.
        /// </summary>
        public static object W(KYi reader)
        {
            try
            {
                int length = reader.TX();
                if (length == 0)
                {
                    return null;
                }
                if (length == 1)
                {
                    return (reader.TX() & 1) > 0;
                }
                throw new KqY(1, ErrorMessages.r("BIT(" + length + ")"));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object O(KYi reader, long version, short precision, short scale)
        {
            int length = reader.TX();
            return n(reader, version, length, precision, scale);
        }
        
        /// <summary>
        /// There is no try block here, so a KqY or OverflowException leaves this method unwrapped
        /// unless a caller such as je wraps it. precision appears only in the error text, while
        /// scale goes straight into the decimal.
        /// </summary>
        public static object n(KYi reader, long version, int length, short precision, short scale)
        {
            int sign;
            decimal value;
            // From KqF.dlx on, a sign value comes before one to four 32-bit words, and sign 0
            // means negative. The length counts the sign plus the words. Example: length 9, sign
            // 1, words 5 and 0, scale 2 gives 0.05.
            if (version >= KqF.dlx)
            {
                if (length == 0)
                {
                    return null;
                }
                sign = reader.TX();
                if (length == 5)
                {
                    int low = reader.Tl();
                    return new decimal(low, 0, 0, sign == 0, (byte)scale);
                }
                if (length == 9)
                {
                    int low = reader.Tl();
                    int middle = reader.Tl();
                    return new decimal(low, middle, 0, sign == 0, (byte)scale);
                }
                if (length == 13 || length == 17)
                {
                    int low = reader.Tl();
                    int middle = reader.Tl();
                    int high = reader.Tl();
                    if (length == 17)
                    {
                        int extra = reader.Tl();
                        if (extra != 0)
                        {
                            throw new System.OverflowException();
                        }
                    }
                    return new decimal(low, middle, high, sign == 0, (byte)scale);
                }
                throw new KqY(1, ErrorMessages.r("DECIMALN(" + precision + ", " + scale + ")VARLEN: " + length));
            }
            // Older versions use the opposite sign rule: 1 means negative. Lengths 2, 5 and 6
            // carry their digits in one small read, and length 6 reads its sign with TR instead of
            // TX.
            if (length == 0)
            {
                return null;
            }
            if (length == 2)
            {
                sign = reader.TX();
                int digits = reader.TX();
                return new decimal(digits, 0, 0, sign == 1, (byte)scale);
            }
            if (length == 5)
            {
                sign = reader.TX();
                int digits = reader.TN();
                return new decimal(digits, 0, 0, sign == 1, (byte)scale);
            }
            if (length == 6)
            {
                sign = reader.TR();
                int digits = reader.TN();
                return new decimal(digits, 0, 0, sign == 1, (byte)scale);
            }
            // For any other length, the sign value is followed by length - 1 bytes, which KYY.vv
            // turns into a decimal at the given scale; the result is negated when the sign is 1.
            sign = reader.TX();
            byte[] bytes = reader.uR(length - 1);
            value = KYY.vv(bytes, scale);
            if (sign == 1)
            {
                value = -value;
            }
            return value;
        }
        
        /// <summary>
        /// Length 4 yields a float and length 8 a double, each read with the version-dependent
        /// call.
        /// </summary>
        public static object jj(KYi reader, long version)
        {
            try
            {
                int length = reader.TX();
                if (length == 0)
                {
                    return null;
                }
                if (length == 4)
                {
                    if (version < KqF.dlx)
                    {
                        return (float)reader.Tc();
                    }
                    return (float)reader.Tg();
                }
                if (length == 8)
                {
                    if (version < KqF.dlx)
                    {
                        return (double)reader.Te();
                    }
                    return (double)reader.TV();
                }
                throw new KqY(1, ErrorMessages.r("FLTN() VARLEN: " + length));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object ja(KYi reader, long version)
        {
            int length = reader.TX();
            return ReadMoney(reader, version, length);
        }
        
        /// <summary>
        /// The final length error sits outside the try, so an unsupported money length raises KqY
        /// unwrapped, unlike most readers here.
        /// </summary>
        private static object ReadMoney(KYi reader, long version, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 4)
                {
                    int value;
                    if (version < KqF.dlx)
                    {
                        value = reader.TN();
                    }
                    else
                    {
                        value = reader.Tl();
                    }
                    return ToMoney(value);
                }
                // Eight-byte money arrives as the high 32 bits, then the low 32 bits. low is
                // widened through uint so its sign bits do not spill into high. Example: high 0
                // and low -1 combine to 4294967295, which ToMoney turns into 429496.7295.
                if (length == 8)
                {
                    int high, low;
                    if (version < KqF.dlx)
                    {
                        high = reader.TN();
                        low = reader.TN();
                    }
                    else
                    {
                        high = reader.Tl();
                        low = reader.Tl();
                    }
                    return ToMoney(unchecked(((long)high << 32) | (uint)low));
                }
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
            throw new KqY(1, ErrorMessages.r("MONEY()VARLEN: " + length));
        }
        
        /// <summary>
        /// Turns a signed 64-bit count of ten-thousandths into a decimal with four places. The
        /// magnitude is computed as -(raw + 1) + 1 so that long.MinValue, whose negation does not
        /// fit in a long, still becomes 2^63. Example: raw -12345 yields -1.2345.
        /// </summary>
        private static decimal ToMoney(long raw)
        {
            unchecked
            {
                bool negative = raw < 0;
                ulong magnitude = negative ? (ulong)(-(raw + 1)) + 1 : (ulong)raw;
                return new decimal((int)(uint)magnitude, (int)(uint)(magnitude >> 32), 0, negative, 4);
            }
        }
        
        /// <summary>
        /// Lengths 4 and 8 reuse KqE.G and KqE.C, the same conversions that U and W use.
        /// </summary>
        public static object jP(KYi reader, long version)
        {
            try
            {
                int length = reader.TX();
                if (length == 0)
                {
                    return null;
                }
                if (length == 4)
                {
                    return KqE.G(reader.uR(4), version);
                }
                if (length == 8)
                {
                    return KqE.C(reader.uR(8), version);
                }
                throw new KqY(1, ErrorMessages.r("DATETIMN(" + length + ")"));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object m(KYi reader)
        {
            int length = reader.TX();
            return jH(reader, length);
        }
        
        /// <summary>
        /// Only lengths 0 (null) and 3 are valid, and the three bytes go to KqE.E.
        /// </summary>
        public static object jH(KYi reader, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length != 3)
                {
                    throw new KqY(1, ErrorMessages.r("DATENTYPE() VARLEN: " + length));
                }
                byte[] bytes = reader.uR(3);
                return KqE.E(bytes);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object js(KYi reader, short scale)
        {
            int length = reader.TX();
            return q(reader, length, scale);
        }
        
        /// <summary>
        /// Accepts 3 to 5 data bytes and passes them, with the scale, to the two-argument KqE.E.
        /// </summary>
        public static object q(KYi reader, int length, short scale)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length != 3 && length != 4 && length != 5)
                {
                    throw new KqY(1, ErrorMessages.r("TIMENTYPE(" + scale + ") VARLEN: " + length));
                }
                byte[] bytes = reader.uR(length);
                return KqE.E(bytes, scale);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object jM(KYi reader, short scale)
        {
            int length = reader.TX();
            return C(reader, length, scale);
        }
        
        /// <summary>
        /// Accepts 6 to 8 data bytes, and KqE.C receives the scale with null as its third argument.
        /// </summary>
        public static object C(KYi reader, int length, short scale)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length != 6 && length != 7 && length != 8)
                {
                    throw new KqY(1, ErrorMessages.r("TIMENTYPE(" + scale + ") VARLEN: " + length));
                }
                byte[] bytes = reader.uR(length);
                return KqE.C(bytes, scale, null);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object jR(KYi reader, short scale)
        {
            int length = reader.TX();
            return E(reader, length, scale);
        }
        
        public static object E(KYi reader, int length, short scale)
        {
            try
            {
                int dataLength = length - 2;
                // The length includes a 2-byte offset that follows the date-time bytes. A raw
                // length of 0 means null.
                if (length == 0)
                {
                    return null;
                }
                // The null test runs before this range check. Example: a raw length of 10 leaves 8
                // data bytes and passes, while a raw length of 5 leaves 3 and fails.
                if (dataLength != 6 && dataLength != 7 && dataLength != 8)
                {
                    throw new KqY(1, ErrorMessages.r("DATETIMEOFFSETN(" + scale + ") VARLEN: " + dataLength));
                }
                // Both the data bytes and the trailing two-byte value are consumed, so the reader
                // ends past the whole value; the method then returns null.
                reader.uR(dataLength);
                reader.TK();
                return null;
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// This reader and the next three (jL, jI, jU) work only below KqF.dlx; newer versions
        /// raise KqY. Here the TX length is followed by text decoded with Kqv.t.
        /// </summary>
        public static object jG(KYi reader, long version)
        {
            try
            {
                if (version >= KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("CHAR"));
                }
                return reader.RV(reader.TX(), Kqv.t);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object jL(KYi reader, long version)
        {
            try
            {
                if (version >= KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("VARCHAR"));
                }
                return reader.RV(reader.TX(), Kqv.t);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object jI(KYi reader, long version)
        {
            try
            {
                if (version >= KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("BINARY"));
                }
                return reader.uR(reader.TX());
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object jU(KYi reader, long version)
        {
            try
            {
                if (version >= KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("VARBINARY"));
                }
                int length = reader.TX();
                return reader.uR(length);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object p(KYi reader, long version, int maxLength)
        {
            try
            {
                // When version is at least o and maxLength is 65535, the value starts with an
                // 8-byte header. All bytes 0xFF mean null. Otherwise chunks follow, each with a
                // 4-byte length, up to a zero-length chunk.
                bool partiallyLengthPrefixed = version >= KqF.o && maxLength == 65535;
                int length;
                if (partiallyLengthPrefixed)
                {
                    byte[] header = reader.uR(8);
                    bool isNull = true;
                    // Any byte other than 255 makes the header non-null, so all eight bytes must
                    // be 255 for the value to be null.
                    for (int index = 0; index < 8; index++)
                    {
                        if (header[index] != 255)
                        {
                            isNull = false;
                        }
                    }
                    if (isNull)
                    {
                        return null;
                    }
                    KYC buffer = new KYC();
                    // A reads each chunk length as an unsigned 32-bit number. Chunks are appended
                    // to buffer in order until a zero length ends the value, and buffer.TT()
                    // yields the joined bytes.
                    while ((length = (int)A(reader)) != 0)
                    {
                        buffer.uV(reader.uR(length));
                    }
                    return buffer.TT();
                }
                // Otherwise a TK length prefix is used, and 65535 means null.
                length = reader.TK();
                if (length == 65535)
                {
                    return null;
                }
                return reader.uR(length);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// A TK length of 65535 means null; otherwise that many bytes are decoded by RV with
        /// collation.b().
        /// </summary>
        public static object jQ(KYi reader, KzR collation)
        {
            try
            {
                int length = reader.TK();
                if (length == 65535)
                {
                    return null;
                }
                return reader.RV(length, collation.b());
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// From KqF.dlx on, the length comes from TK and 65535 means null; older versions read a TN
        /// length and have no null marker.
        /// </summary>
        public static object jY(KYi reader, long version)
        {
            try
            {
                int length;
                if (version >= KqF.dlx)
                {
                    length = reader.TK();
                    if (length == 65535)
                    {
                        return null;
                    }
                    return reader.uR(length);
                }
                length = reader.TN();
                return reader.uR(length);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Text counterpart of jY: newer versions decode with collation.b(), while older versions
        /// read a TN length and decode with Kqv.t.
        /// </summary>
        public static object y(KYi reader, long version, KzR collation)
        {
            try
            {
                int length;
                if (version >= KqF.dlx)
                {
                    length = reader.TK();
                    if (length == 65535)
                    {
                        return null;
                    }
                    return reader.RV(length, collation.b());
                }
                length = reader.TN();
                return reader.RV(length, Kqv.t);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Same steps as k: a TK length, 65535 as null, and decoding with Kqv.l.
        /// </summary>
        public static object E(KYi reader)
        {
            try
            {
                int length = reader.TK();
                if (length == 65535)
                {
                    return null;
                }
                return reader.RV(length, Kqv.l);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object k(KYi reader)
        {
            try
            {
                int length = reader.TK();
                if (length == 65535)
                {
                    return null;
                }
                return reader.RV(length, Kqv.l);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object b(KYi reader)
        {
            try
            {
                throw new KqY(1, ErrorMessages.r("XMLTYPE"));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        public static object r(KYi reader)
        {
            try
            {
                throw new KqY(1, ErrorMessages.r("UDTTYPE"));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// The int length is sign-extended before the mask, so the comparison is true only for -1,
        /// the all-ones 32-bit value that marks null. The bytes are then decoded by collation.p
        /// over the whole array.
        /// </summary>
        public static object O(KYi reader, long version, KzR collation)
        {
            try
            {
                int length;
                if (version >= KqF.dlx)
                {
                    length = reader.Tl();
                    if ((length & 4294967295L) == 4294967295L)
                    {
                        return null;
                    }
                    byte[] bytes = reader.uR(length);
                    return collation.p(bytes, 0, bytes.Length);
                }
                length = reader.TN();
                return reader.RV(length, Kqv.t);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Binary counterpart of O, with the same all-ones null test and the same TN length for
        /// older versions.
        /// </summary>
        public static object jt(KYi reader, long version)
        {
            try
            {
                int length;
                if (version >= KqF.dlx)
                {
                    length = reader.Tl();
                    if ((length & 4294967295L) == 4294967295L)
                    {
                        return null;
                    }
                    return reader.uR(length);
                }
                length = reader.TN();
                return reader.uR(length);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Takes no version: it always reads a Tl length, treats -1 as null and decodes with Kqv.l.
        /// </summary>
        public static object t(KYi reader)
        {
            try
            {
                int length = reader.Tl();
                if ((length & 4294967295L) == 4294967295L)
                {
                    return null;
                }
                return reader.RV(length, Kqv.l);
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// A variant starts with its total length, then a base type code and a property length.
        /// totalLength counts those two header values plus any property bytes, so each branch
        /// subtracts them before passing on the data length. Below KqF.dlx a variant cannot be
        /// read.
        /// </summary>
        public static object je(KYi reader, long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("SSVARIANTTYPE"));
                }
                int totalLength = reader.Tl();
                int baseType = reader.TX();
                int propertyLength = reader.TX();
                // With no properties, each code maps to a fixed-size reader, and only z and jH
                // need the derived length. Example: code 36 with totalLength 18 passes 16 to z,
                // which accepts it.
                if (propertyLength == 0)
                {
                    switch (baseType)
                    {
                        case 36:
                            return z(reader, totalLength - 1 - 1);
                        case 50:
                            return G(reader, version);
                        case 48:
                            return H(reader, version);
                        case 52:
                            return L(reader, version);
                        case 56:
                            return I(reader, version);
                        case 127:
                            return C(reader, version);
                        case 61:
                            return W(reader, version);
                        case 58:
                            return U(reader, version);
                        case 59:
                            return t(reader, version);
                        case 62:
                            return b(reader, version);
                        case 60:
                            return n(reader, version);
                        case 122:
                            return f(reader, version);
                        case 40:
                            return jH(reader, totalLength - 1 - 1);
                    }
                }
                else if (propertyLength == 1)
                {
                    // The single property is the scale, so the data length drops three bytes.
                    // Example: code 41 with totalLength 6 passes 3 bytes to q.
                    int scale = reader.TX();
                    switch (baseType)
                    {
                        case 41:
                            return q(reader, totalLength - 1 - 1 - 1, (short)scale);
                        case 42:
                            return C(reader, totalLength - 1 - 1 - 1, (short)scale);
                        case 43:
                            return E(reader, totalLength - 1 - 1 - 1, (short)scale);
                    }
                }
                else if (propertyLength == 2)
                {
                    switch (baseType)
                    {
                        // Codes 165 and 173 skip their two property bytes with one TK read and
                        // return the rest as raw bytes. Codes 106 and 108 read precision and
                        // scale, then pass the length minus four to the decimal reader n.
                        case 165:
                        case 173:
                            reader.TK();
                            return reader.uR(totalLength - 1 - 1 - 2);
                        case 106:
                        case 108:
                            int precision = reader.TX();
                            int scale = reader.TX();
                            return n(reader, version, totalLength - 1 - 1 - 1 - 1, (short)precision, (short)scale);
                    }
                }
                else if (propertyLength == 7)
                {
                    // KqF.hS reads the collation and TK reads a further value. The data length is
                    // totalLength minus 9: the two header values plus seven property bytes. Codes
                    // 167 and 175 decode with the collation, while 231 and 239 use Kqv.l.
                    KzR collation = KqF.hS(reader, version);
                    reader.TK();
                    switch (baseType)
                    {
                        case 167:
                        case 175:
                            return reader.RV(totalLength - 1 - 5 - 2 - 1, collation.b());
                        case 231:
                        case 239:
                            return reader.RV(totalLength - 1 - 5 - 2 - 1, Kqv.l);
                    }
                }
                // Any pair of code and property length not handled above ends here, and the catch
                // rewraps the KqY.
                throw new KqY(1, ErrorMessages.D(baseType, propertyLength));
            }
            catch (System.Exception e)
            {
                throw new System.Exception(UK.Io(e));
            }
        }
        
        /// <summary>
        /// Reads a chunked value announced by a 64-bit total: ulong.MaxValue means null.
        /// ulong.MaxValue - 1 means the total is unknown, so chunks are collected in a growing KYC
        /// buffer instead of a preallocated array. A known total above int.MaxValue is rejected
        /// before allocation.
        /// </summary>
        public static byte[] y(KYi reader)
        {
            ulong totalLength = (ulong)hg(reader);
            if (totalLength == ulong.MaxValue)
            {
                return null;
            }
            byte[] result;
            KYC buffer = null;
            if (totalLength == 18446744073709551614UL)
            {
                result = null;
                buffer = new KYC();
            }
            else
            {
                if (totalLength > (ulong)int.MaxValue)
                {
                    throw new KqY(1, ErrorMessages.r("PLP VARLEN: " + totalLength));
                }
                result = new byte[(int)totalLength];
            }
            int offset = 0;
            while (true)
            {
                // Chunks continue until a zero length. Each chunk must fit the space left, which
                // is int.MaxValue - offset for the buffer or result.Length - offset for the array.
                // Example: a total of 10 with chunks of 6 and then 5 fails on the second chunk,
                // since only 4 bytes remain.
                long chunkLength = A(reader);
                if (chunkLength == 0L)
                {
                    break;
                }
                long available = buffer != null ? (long)int.MaxValue - offset : (long)result.Length - offset;
                if (chunkLength > available)
                {
                    throw new KqY(1, ErrorMessages.r("PLP CHUNK VARLEN: " + chunkLength));
                }
                byte[] chunk = reader.uR((int)chunkLength);
                if (buffer != null)
                {
                    buffer.uV(chunk);
                }
                else
                {
                    // If the chunks end short of the announced total, the remaining bytes of
                    // result stay zero.
                    KtU.I(chunk, 0, result, offset, chunk.Length);
                }
                offset += chunk.Length;
            }
            if (buffer != null)
            {
                result = buffer.TT();
            }
            return result;
        }
        
        /// <summary>
        /// q, I, O, z, hg, hh and hj each return one raw read; they differ only in which reader
        /// call they make and in their return type.
        /// </summary>
        public static int q(KYi reader)
        {
            int value = reader.TK();
            return value;
        }
        
        public static int I(KYi reader)
        {
            int value = reader.Tl();
            return value;
        }
        
        public static long O(KYi reader)
        {
            long value = reader.Tl();
            return value;
        }
        
        /// <summary>
        /// Masks the signed 32-bit read into the unsigned range, so a raw -1 becomes 4294967295
        /// rather than a negative chunk length.
        /// </summary>
        public static long A(KYi reader)
        {
            long value = 4294967295L & reader.Tl();
            return value;
        }
        
        public static long z(KYi reader)
        {
            long value = reader.TY();
            return value;
        }
        
        public static long hg(KYi reader)
        {
            long value = reader.TY();
            return value;
        }
        
        public static long hh(KYi reader)
        {
            long value = reader.Tl();
            return value;
        }
        
        public static int hj(KYi reader)
        {
            int value = reader.TX();
            return value;
        }
        
        /// <summary>
        /// The length counts characters at two bytes each, so a length of 5 reads 10 bytes for
        /// Kqv.l; hW does the same with a q length.
        /// </summary>
        public static string hv(KYi reader)
        {
            int length = hj(reader);
            string value = reader.RV(length * 2, Kqv.l);
            return value;
        }
        
        public static string hW(KYi reader)
        {
            int length = q(reader);
            string value = reader.RV(length * 2, Kqv.l);
            return value;
        }
        
        /// <summary>
        /// hm and hE return raw bytes instead of text, taking the length from hj or q respectively.
        /// </summary>
        public static byte[] hm(KYi reader)
        {
            int length = hj(reader);
            byte[] value = reader.uR(length);
            return value;
        }
        
        public static byte[] hE(KYi reader)
        {
            int length = q(reader);
            byte[] value = reader.uR(length);
            return value;
        }
    }
}
