/*
 * Decodes column values from a tabular data stream by building type-specific parsing on abstract
 * primitive readers that a subclass supplies. Almost every reader compares a protocol version
 * against KqF.dlx and picks one of two parallel sets of primitives or KYY helpers. Length-prefixed
 * readers treat a zero length, 65535, or an all-ones four- or eight-byte length as null. When a
 * column's T flag is set, the bytes are read with a TK length and passed with the caller's key to
 * the decryptor field, and the column's N and A are set to 0 and the result length. Many readers
 * only return raw bytes through RJ, and the helpers at the end turn such bytes into DateTime,
 * TimeSpan, string or Guid values. Failures inside try blocks are rethrown as a plain Exception
 * carrying the message from UK.Io.
 */
using System;
using System.Text;

namespace ruo240C
{
    /// <summary>
    /// Subclasses supply the primitive readers declared below. The only mutable state here is the
    /// two fields that follow and the KsE column objects passed in.
    /// </summary>
    internal abstract class Kdl : KYi
    {
        /// <summary>
        /// Scratch array (20 bytes, of which 8 are used) for the header read in G(column, key,
        /// version, maxLength). It is shared by every call on this instance rather than allocated
        /// per value.
        /// </summary>
        private byte[] plpHeader = new byte[20];
        /// <summary>
        /// Single instance whose j(key, bytes) every encrypted-column branch uses.
        /// </summary>
        private KqN decryptor = new KqN();
        /// <summary>
        /// The code pairs these readers by version: below KqF.dlx it calls TR, TN, TF, Tc and Te
        /// where newer versions call TK, Tl, TY, Tg and TV.
        /// </summary>
        public abstract void aP();
        public abstract bool TP();
        public abstract int TX();
        public abstract int TK();
        public abstract int Tw();
        public abstract int Tl();
        public abstract long TY();
        public abstract float Tg();
        public abstract double TV();
        public abstract int TR();
        public abstract int TM();
        public abstract int TN();
        public abstract long TF();
        public abstract float Tc();
        public abstract double Te();
        /// <summary>
        /// uR, wa, RV and RJ take byte counts from the length prefixes decoded below. wa writes
        /// into a caller-supplied array at an offset, which is how up fills column.dlj in place.
        /// </summary>
        public abstract byte[] uR(int count);
        public abstract byte[] wa(int count, byte[] buffer, int offset);
        public abstract string RV(int length, Encoding encoding);
        public abstract byte[] RJ(int length, KsE column);
        public abstract void aX();
        public abstract int aK();

        /// <summary>
        /// Returns null without reading, so the stream position does not move.
        /// </summary>
        public object I(long version)
        {
            return null;
        }

        /// <summary>
        /// Readers that take only a version have no length prefix; the caller must already know the
        /// value's size. The TX result is narrowed to byte here.
        /// </summary>
        public object x(long version)
        {
            try
            {
                return (byte)TX();
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Only the lowest bit counts, so 3 reads as true and 2 reads as false.
        /// </summary>
        public object p(long version)
        {
            try
            {
                return (1 & TX()) > 0;
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// The result is narrowed to short, so only the low 16 bits of TR or TK survive.
        /// </summary>
        public object S(long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return (short)TR();
                }
                return (short)TK();
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object G(long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return TN();
                }
                return Tl();
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Returns four raw bytes through RJ. The variant reader later converts them with I, using
        /// column.N and column.A as start and end.
        /// </summary>
        public object A(KsE column)
        {
            try
            {
                return RJ(4, column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object q(long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return Tc();
                }
                return Tg();
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Eight-byte money with a fixed length, so ReadMoney reads no prefix.
        /// </summary>
        public object b(long version)
        {
            return ReadMoney(version, 8);
        }

        public object E(KsE column)
        {
            try
            {
                return RJ(8, column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object k(long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return Te();
                }
                return TV();
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object r(long version)
        {
            return ReadMoney(version, 4);
        }

        public object f(long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    return TF();
                }
                return TY();
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// When column.T is set, the result of decryptor.j replaces the stream bytes. Otherwise a
        /// TX length prefix is read and x validates it. There is no try block here, so
        /// encrypted-branch failures propagate unchanged.
        /// </summary>
        public byte[] I(KsE column, byte[] key)
        {
            if (column != null && column.T)
            {
                byte[] decrypted = decryptor.j(key, uR(TK()));
                column.N = 0;
                column.A = decrypted.Length;
                return decrypted;
            }
            return x(column, TX());
        }

        /// <summary>
        /// Accepts only 0, which gives null, or 16. Any other length raises KqY, and the catch
        /// turns it into a plain Exception, so callers never see the KqY type from here.
        /// </summary>
        public byte[] x(KsE column, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 16)
                {
                    return RJ(length, column);
                }
                throw new KqY(20, ErrorMessages.U(length, "GUIDTYPE"));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// In the encrypted branch the whole decoded buffer becomes one long through KYY.j or
        /// KYY.q, chosen by version. That long is then narrowed by the buffer length: 1 gives byte,
        /// 2 short, 4 int and 8 long. A null or empty result gives null, and any other length
        /// throws.
        /// </summary>
        public object p(KsE column, byte[] key, long version)
        {
            try
            {
                int length;
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    if (decrypted == null || decrypted.Length == 0)
                    {
                        return null;
                    }
                    length = decrypted.Length;
                    long value;
                    if (version < KqF.dlx)
                    {
                        value = KYY.j(decrypted, 0, length);
                    }
                    else
                    {
                        value = KYY.q(decrypted, 0, length);
                    }
                    switch (length)
                    {
                        case 1:
                            return (byte)value;
                        case 2:
                            return (short)value;
                        case 4:
                            return (int)value;
                        case 8:
                            return value;
                    }
                    throw new KqY(1, ErrorMessages.r("INT(" + length + ")"));
                }
                // In the plain branch the TX prefix picks both the width and the primitive. For
                // example, a prefix of 4 on a newer version reads Tl and returns an int, 0 returns
                // null and 3 throws.
                length = TX();
                switch (length)
                {
                    case 0:
                        return null;
                    case 1:
                        return (byte)TX();
                    case 2:
                        if (version < KqF.dlx)
                        {
                            return (short)TR();
                        }
                        return (short)TK();
                    case 4:
                        if (version < KqF.dlx)
                        {
                            return TN();
                        }
                        return Tl();
                    case 8:
                        if (version < KqF.dlx)
                        {
                            return TF();
                        }
                        return TY();
                }
                throw new KqY(1, ErrorMessages.r("INT(" + length + ")"));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Always throws. The KqY is caught at once and rewrapped, so callers receive a plain
        /// Exception.
        /// </summary>
        public object E()
        {
            try
            {
                throw new KqY(20, ErrorMessages.r("DECIMALTYPE and NUMERICTYPE"));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// The encrypted branch keeps the low bit of the whole decoded buffer. The plain branch
        /// accepts prefix 0 (null) or 1 (the low bit of the next TX value); any other prefix
        /// throws.
        /// </summary>
        public object y(KsE column, byte[] key, long version)
        {
            try
            {
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    column.N = 0;
                    column.A = decrypted.Length;
                    if (version < KqF.dlx)
                    {
                        return (KYY.j(decrypted, 0, decrypted.Length) & 1L) > 0L;
                    }
                    return (KYY.q(decrypted, 0, decrypted.Length) & 1L) > 0L;
                }
                int length = TX();
                if (length == 0)
                {
                    return null;
                }
                if (length == 1)
                {
                    return (TX() & 1) > 0;
                }
                throw new KqY(1, ErrorMessages.r("BIT(" + length + ")"));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Encrypted bytes go to DecodeDecimal with their own length, and plain values go to f with
        /// the TX prefix as length. Precision is used only in error messages. Scale is cast to byte
        /// for the decimal constructor, which rejects scales above 28.
        /// </summary>
        public object S(KsE column, byte[] key, long version, short precision, short scale)
        {
            if (column != null && column.T)
            {
                byte[] decrypted = decryptor.j(key, uR(TK()));
                column.N = 0;
                column.A = decrypted.Length;
                return DecodeDecimal(decrypted, version, decrypted.Length, precision, scale);
            }
            return f(version, TX(), precision, scale);
        }

        /// <summary>
        /// Reads from a byte array with the same length rules as f. Older versions start with a
        /// sign field where 1 means negative. Lengths 2, 5 and 6 have fixed layouts; any other
        /// nonzero length is a sign byte followed by a magnitude that KYY.vv converts with the
        /// scale.
        /// </summary>
        private object DecodeDecimal(byte[] data, long version, int length, short precision, short scale)
        {
            if (version < KqF.dlx)
            {
                if (length == 0)
                {
                    return null;
                }
                int sign;
                switch (length)
                {
                    case 2:
                        sign = data[0];
                        return new decimal((int)KYY.j(data, 1, 1), 0, 0, sign == 1, (byte)scale);
                    case 5:
                        sign = data[0];
                        return new decimal((int)KYY.j(data, 1, 4), 0, 0, sign == 1, (byte)scale);
                    case 6:
                        // With 6 bytes the sign is a 2-byte field, so the 4-byte value is read
                        // from offset 2.
                        sign = (int)KYY.j(data, 0, 2);
                        return new decimal((int)KYY.j(data, 2, 4), 0, 0, sign == 1, (byte)scale);
                }
                // General older form: bytes 1 to length - 1 are copied into magnitude by KtU.I, so
                // length 9 copies 8 bytes.
                sign = data[0];
                byte[] magnitude = new byte[length - 1];
                KtU.I(data, 1, magnitude, 0, length - 1);
                decimal value = KYY.vv(magnitude, scale);
                if (sign == 1)
                {
                    value = -value;
                }
                return value;
            }

            if (length == 0)
            {
                return null;
            }
            // In the newer form, a first byte of 0 means negative, the reverse of the older form.
            // The remaining 4, 8 or 12 bytes fill decimal's low, mid and high 32-bit words. For
            // example, length 9 with sign 1, low 12345, mid 0 and scale 2 gives new decimal(12345,
            // 0, 0, false, 2) = 123.45.
            int bigEndianSign = data[0];
            if (length == 5)
            {
                int low = (int)KYY.q(data, 1, 4);
                return new decimal(low, 0, 0, bigEndianSign == 0, (byte)scale);
            }
            if (length == 9)
            {
                int low = (int)KYY.q(data, 1, 4);
                int mid = (int)KYY.q(data, 5, 4);
                return new decimal(low, mid, 0, bigEndianSign == 0, (byte)scale);
            }
            // Length 17 carries a fourth word. System.Decimal holds only 96 bits, so a nonzero
            // fourth word raises OverflowException here, unwrapped because this method has no try.
            if (length == 13 || length == 17)
            {
                int low = (int)KYY.q(data, 1, 4);
                int mid = (int)KYY.q(data, 5, 4);
                int high = (int)KYY.q(data, 9, 4);
                if (length == 17)
                {
                    int highest = (int)KYY.q(data, 13, 4);
                    if (highest != 0)
                    {
                        throw new OverflowException();
                    }
                }
                return new decimal(low, mid, high, bigEndianSign == 0, (byte)scale);
            }
            // Any other length, such as 7, throws KqY naming precision, scale and length.
            throw new KqY(1, ErrorMessages.r("DECIMALN(" + precision + ", " + scale + ")VARLEN: " + length));
        }

        /// <summary>
        /// Streaming counterpart of DecodeDecimal: the length rules are the same, but each field is
        /// read from the stream in order. The reads must consume exactly the prefix length or every
        /// later value would be misaligned. There is no try block here.
        /// </summary>
        public object f(long version, int length, short precision, short scale)
        {
            int sign;
            int low;
            if (version < KqF.dlx)
            {
                if (length == 0)
                {
                    return null;
                }
                switch (length)
                {
                    // Two-byte form: the sign and then the value are each read with TX.
                    case 2:
                        sign = TX();
                        low = TX();
                        return new decimal(low, 0, 0, sign == 1, (byte)scale);
                    case 5:
                        sign = TX();
                        low = TN();
                        return new decimal(low, 0, 0, sign == 1, (byte)scale);
                    // Six-byte form: the sign is a two-byte TK field, followed by a TN value.
                    case 6:
                        sign = TK();
                        low = TN();
                        return new decimal(low, 0, 0, sign == 1, (byte)scale);
                }
                // General older form: a TX sign, then uR(length - 1) magnitude bytes that KYY.vv
                // scales; a sign of 1 negates the result.
                sign = TX();
                byte[] magnitude = uR(length - 1);
                decimal value = KYY.vv(magnitude, scale);
                if (sign == 1)
                {
                    value = -value;
                }
                return value;
            }

            if (length == 0)
            {
                return null;
            }
            sign = TX();
            if (length == 5)
            {
                low = Tl();
                return new decimal(low, 0, 0, sign == 0, (byte)scale);
            }
            if (length == 9)
            {
                low = Tl();
                int mid = Tl();
                return new decimal(low, mid, 0, sign == 0, (byte)scale);
            }
            if (length == 13 || length == 17)
            {
                low = Tl();
                int mid = Tl();
                int high = Tl();
                if (length == 17)
                {
                    // A nonzero fourth word does not throw here. The four words are laid out most
                    // significant first (highest, high, mid, low), and each 4-byte group is
                    // reversed. On a little-endian machine BitConverter.GetBytes puts the least
                    // significant byte first, so the reversal yields one 16-byte big-endian
                    // magnitude. That magnitude goes to BU with -scale and the sign flag, and
                    // t(29) on the result is returned.
                    int highest = Tl();
                    if (highest != 0)
                    {
                        byte[] magnitude = new byte[16];
                        Array.Copy(BitConverter.GetBytes(highest), 0, magnitude, 0, 4);
                        Array.Copy(BitConverter.GetBytes(high), 0, magnitude, 4, 4);
                        Array.Copy(BitConverter.GetBytes(mid), 0, magnitude, 8, 4);
                        Array.Copy(BitConverter.GetBytes(low), 0, magnitude, 12, 4);
                        Array.Reverse(magnitude, 0, 4);
                        Array.Reverse(magnitude, 4, 4);
                        Array.Reverse(magnitude, 8, 4);
                        Array.Reverse(magnitude, 12, 4);
                        return new BU(new KaE(magnitude), -scale, sign != 0).t(29);
                    }
                }
                return new decimal(low, mid, high, sign == 0, (byte)scale);
            }
            throw new KqY(1, ErrorMessages.r("DECIMALN(" + precision + ", " + scale + ")VARLEN: " + length));
        }

        /// <summary>
        /// The return is a boxed float for a 4-byte value or a boxed double for an 8-byte one. In
        /// the encrypted branch the decoded length chooses this, with KYY helpers picked by
        /// version. In the plain branch the TX prefix chooses it.
        /// </summary>
        public object m(KsE column, byte[] key, long version)
        {
            try
            {
                int length;
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    column.N = 0;
                    column.A = decrypted.Length;
                    length = decrypted.Length;
                    if (length == 0)
                    {
                        return null;
                    }
                    if (length == 4)
                    {
                        if (version < KqF.dlx)
                        {
                            return (float)KYY.x(decrypted);
                        }
                        return (float)KYY.I(decrypted);
                    }
                    if (length == 8)
                    {
                        if (version < KqF.dlx)
                        {
                            return (double)KYY.S(decrypted);
                        }
                        return (double)KYY.p(decrypted);
                    }
                    throw new KqY(1, ErrorMessages.r("FLTN() VARLEN: " + length));
                }
                length = TX();
                if (length == 0)
                {
                    return null;
                }
                if (length == 4)
                {
                    if (version < KqF.dlx)
                    {
                        return Tc();
                    }
                    return Tg();
                }
                if (length == 8)
                {
                    if (version < KqF.dlx)
                    {
                        return Te();
                    }
                    return TV();
                }
                throw new KqY(1, ErrorMessages.r("FLTN() VARLEN: " + length));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Encrypted bytes go to DecodeMoney with their decoded length, and plain values go to
        /// ReadMoney with the TX prefix. There is no try block here.
        /// </summary>
        public object D(KsE column, byte[] key, long version)
        {
            if (column != null && column.T)
            {
                byte[] decrypted = decryptor.j(key, uR(TK()));
                column.N = 0;
                column.A = decrypted.Length;
                return DecodeMoney(decrypted, version, decrypted.Length);
            }
            return ReadMoney(version, TX());
        }

        /// <summary>
        /// Money is an integer scaled by 10000. Length 4 is one signed 32-bit value, so 12345 gives
        /// 1.2345. Length 8 is two 32-bit halves, high half first.
        /// </summary>
        private object DecodeMoney(byte[] data, long version, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 4)
                {
                    if (version < KqF.dlx)
                    {
                        return (decimal)KYY.z(data, 0) / 10000m;
                    }
                    return (decimal)KYY.W(data, 0) / 10000m;
                }
                if (length == 8)
                {
                    long high, low;
                    if (version < KqF.dlx)
                    {
                        // The mask keeps each half unsigned. Without it a negative low half would
                        // sign-extend, and its upper bits would overwrite the high half in the OR.
                        high = KYY.j(data, 0, 4) & 4294967295L;
                        low = KYY.j(data, 4, 4) & 4294967295L;
                    }
                    else
                    {
                        high = KYY.q(data, 0, 4) & 4294967295L;
                        low = KYY.q(data, 4, 4) & 4294967295L;
                    }
                    // A high half with its top bit set makes the shifted long negative, which is
                    // how negative amounts arise. For example, both halves 0xFFFFFFFF give -1,
                    // which is -0.0001. High 0 with low 0xFFFFFFFF gives 429496.7295.
                    return (decimal)((high << 32) | low) / 10000m;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
            // Unsupported lengths throw KqY after the try block, so this exception escapes
            // unwrapped, unlike errors raised inside it.
            throw new KqY(1, ErrorMessages.r("MONEY()VARLEN: " + length));
        }

        /// <summary>
        /// Same rules as DecodeMoney, reading TN or Tl from the stream by version. b and r call it
        /// with fixed lengths; D calls it with a read prefix.
        /// </summary>
        private object ReadMoney(long version, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 4)
                {
                    if (version < KqF.dlx)
                    {
                        return (decimal)TN() / 10000m;
                    }
                    return (decimal)Tl() / 10000m;
                }
                if (length == 8)
                {
                    long high, low;
                    if (version < KqF.dlx)
                    {
                        high = TN() & 4294967295L;
                        low = TN() & 4294967295L;
                    }
                    else
                    {
                        high = Tl() & 4294967295L;
                        low = Tl() & 4294967295L;
                    }
                    return (decimal)((high << 32) | low) / 10000m;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
            throw new KqY(1, ErrorMessages.r("MONEY()VARLEN: " + length));
        }

        /// <summary>
        /// Accepts prefix 4 or 8 and returns raw bytes through RJ. Conversion happens later, for
        /// example in I(data, start, end, version).
        /// </summary>
        public object S(KsE column, byte[] key)
        {
            try
            {
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    column.N = 0;
                    column.A = decrypted.Length;
                    return decrypted;
                }
                int length = TX();
                if (length == 0)
                {
                    return null;
                }
                if (length == 4)
                {
                    return RJ(4, column);
                }
                if (length == 8)
                {
                    return RJ(8, column);
                }
                throw new KqY(1, ErrorMessages.r("DATETIMN(" + length + ")"));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object G(KsE column, byte[] key)
        {
            if (column != null && column.T)
            {
                byte[] decrypted = decryptor.j(key, uR(TK()));
                column.N = 0;
                column.A = decrypted.Length;
                return decrypted;
            }
            return A(column, TX());
        }

        /// <summary>
        /// Accepts 3 or 4 bytes; 0 gives null.
        /// </summary>
        public object A(KsE column, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 3 || length == 4)
                {
                    return RJ(length, column);
                }
                throw new KqY(1, ErrorMessages.r("DATENTYPE() VARLEN: " + length));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object b(KsE column, byte[] key, short scale)
        {
            if (column != null && column.T)
            {
                byte[] decrypted = decryptor.j(key, uR(TK()));
                column.N = 0;
                column.A = decrypted.Length;
                return decrypted;
            }
            return x(column, TX(), scale);
        }

        /// <summary>
        /// Accepts 3, 4 or 5 bytes, the time widths that ReadTimeTicks uses for scale up to 2, up
        /// to 4, and above. Scale appears only in the error text.
        /// </summary>
        public object x(KsE column, int length, short scale)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 3 || length == 4 || length == 5)
                {
                    return RJ(length, column);
                }
                throw new KqY(1, ErrorMessages.r("TIMENTYPE(" + scale + ") VARLEN: " + length));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Has no encrypted branch: reads a TX prefix and lets S validate it.
        /// </summary>
        public object q(KsE column, short scale)
        {
            return S(column, TX(), scale);
        }

        /// <summary>
        /// Accepts 6 to 8 bytes: a 3 to 5 byte time followed by the 3-byte day count that
        /// DecodeDateTime2Parts expects.
        /// </summary>
        public object S(KsE column, int length, short scale)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 6 || length == 7 || length == 8)
                {
                    return RJ(length, column);
                }
                throw new KqY(1, ErrorMessages.r("TIMENTYPE(" + scale + ") VARLEN: " + length));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object j(KsE column, byte[] key, short scale)
        {
            if (column != null && column.T)
            {
                byte[] decrypted = decryptor.j(key, uR(TK()));
                column.N = 0;
                column.A = decrypted.Length;
                return decrypted;
            }
            return U(column, TX(), scale);
        }

        /// <summary>
        /// The length includes two extra bytes beyond the 6 to 8 byte date-time part. For example,
        /// 10 gives 8 and passes. The error message reports the length minus 2. The variant reader
        /// later reads those two bytes at column.A - 2 as offset minutes.
        /// </summary>
        public object U(KsE column, int length, short scale)
        {
            if (length == 0)
            {
                return null;
            }
            try
            {
                int dateTimeLength = length - 2;
                if (dateTimeLength == 6 || dateTimeLength == 7 || dateTimeLength == 8)
                {
                    return RJ(length, column);
                }
                throw new KqY(1, ErrorMessages.r("DATETIMEOFFSETN(" + scale + ") VARLEN: " + dateTimeLength));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Supported only below KqF.dlx; newer versions throw. The length comes from a TX prefix.
        /// </summary>
        public object b(KsE column, long version)
        {
            try
            {
                if (version >= KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("CHAR"));
                }
                return RJ(TX(), column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object E(KsE column, long version)
        {
            try
            {
                if (version >= KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("VARCHAR"));
                }
                return RJ(TX(), column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Like the readers above it, this works only below KqF.dlx. It returns uR bytes rather
        /// than going through RJ.
        /// </summary>
        public object W(long version)
        {
            try
            {
                if (version >= KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("BINARY"));
                }
                return uR(TX());
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object v(long version)
        {
            try
            {
                if (version >= KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("VARBINARY"));
                }
                int length = TX();
                return uR(length);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// The encrypted branch reads a TK length and returns the decryptor.j result without
        /// looking at version or maxLength.
        /// </summary>
        public object G(KsE column, byte[] key, long version, long maxLength)
        {
            try
            {
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    column.N = 0;
                    column.A = decrypted.Length;
                    return decrypted;
                }
                // With the newer protocol and a maximum length of 65535, the value uses an 8-byte
                // header of which all 0xFF means null; otherwise the chunks are read up to the
                // zero-length chunk that ends them.
                if (version >= KqF.o && maxLength == 65535L)
                {
                    // Only the all-0xFF pattern is checked; any other header value does not limit
                    // how much is read.
                    byte[] header = wa(8, plpHeader, 0);
                    bool isNull = header[0] == 255 && header[1] == 255 && header[2] == 255 && header[3] == 255
                        && header[4] == 255 && header[5] == 255 && header[6] == 255 && header[7] == 255;
                    if (isNull)
                    {
                        return null;
                    }
                    KYC builder = new KYC();
                    long chunkLength;
                    // L gives each chunk length as unsigned; a zero length ends the value, and the
                    // length is cast to int for uR.
                    while ((chunkLength = L()) != 0L)
                    {
                        builder.uV(uR((int)chunkLength));
                    }
                    return builder.TT();
                }
                // Older or bounded form: a TK length where 65535 marks null.
                int length = TK();
                if (length == 65535)
                {
                    return null;
                }
                return uR(length);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Unlike the other readers, this one reads the TK length before checking column.T. The
        /// encrypted branch uses that same length, so 65535 gives null even for encrypted columns.
        /// </summary>
        public object k(KsE column, byte[] key)
        {
            try
            {
                int length = TK();
                if (length == 65535)
                {
                    return null;
                }
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(length));
                    column.N = 0;
                    column.A = decrypted.Length;
                    return decrypted;
                }
                return RJ(length, column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Newer versions use a TK prefix with 65535 as null. Older versions use a TN prefix with
        /// no null marker. The bytes come from uR, not RJ.
        /// </summary>
        public object L(KsE column, byte[] key, long version)
        {
            try
            {
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    column.N = 0;
                    column.A = decrypted.Length;
                    return decrypted;
                }
                int length;
                if (version >= KqF.dlx)
                {
                    length = TK();
                    if (length == 65535)
                    {
                        return null;
                    }
                    return uR(length);
                }
                length = TN();
                return uR(length);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Same prefix rules as L, but the bytes are read through RJ with the column.
        /// </summary>
        public object O(long version, KsE column, byte[] key)
        {
            try
            {
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    column.N = 0;
                    column.A = decrypted.Length;
                    return decrypted;
                }
                int length;
                if (version >= KqF.dlx)
                {
                    length = TK();
                    if (length == 65535)
                    {
                        return null;
                    }
                    return RJ(length, column);
                }
                length = TN();
                return RJ(length, column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Newer-style TK prefix with 65535 as null, regardless of version.
        /// </summary>
        public object r(KsE column, byte[] key)
        {
            try
            {
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    column.N = 0;
                    column.A = decrypted.Length;
                    return decrypted;
                }
                int length = TK();
                if (length == 65535)
                {
                    return null;
                }
                return RJ(length, column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object f(KsE column, byte[] key)
        {
            try
            {
                if (column != null && column.T)
                {
                    byte[] decrypted = decryptor.j(key, uR(TK()));
                    column.N = 0;
                    column.A = decrypted.Length;
                    return decrypted;
                }
                int length = TK();
                if (length == 65535)
                {
                    return null;
                }
                return RJ(length, column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Always throws; callers receive the rewrapped plain Exception.
        /// </summary>
        public object A()
        {
            try
            {
                throw new KqY(1, ErrorMessages.r("XMLTYPE"));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object x()
        {
            try
            {
                throw new KqY(1, ErrorMessages.r("UDTTYPE"));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// The mask test is true only when Tl returns -1, with all 32 bits set, which is the null
        /// marker. Older versions read a TN prefix without a null check.
        /// </summary>
        public object W(long version, KsE column)
        {
            try
            {
                int length;
                if (version >= KqF.dlx)
                {
                    length = Tl();
                    if ((length & 4294967295L) == 4294967295L)
                    {
                        return null;
                    }
                    return RJ(length, column);
                }
                length = TN();
                return RJ(length, column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        public object uI(long version)
        {
            try
            {
                int length;
                if (version >= KqF.dlx)
                {
                    length = Tl();
                    if ((length & 4294967295L) == 4294967295L)
                    {
                        return null;
                    }
                    return uR(length);
                }
                length = TN();
                return uR(length);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Reads a Tl prefix whatever the version, with -1 as null.
        /// </summary>
        public object ux(KsE column)
        {
            try
            {
                int length = Tl();
                if ((length & 4294967295L) == 4294967295L)
                {
                    return null;
                }
                return RJ(length, column);
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// Works only on newer versions. It reads a total length, a base-type byte and a
        /// property-length byte, and the total includes those two bytes. The value length is
        /// therefore total - 2, or total - 3 with one scale byte, total - 4 with two property
        /// bytes, and total - 9 with seven. Any unmatched base type and property count throws KqY
        /// built by ErrorMessages.D.
        /// </summary>
        public object v(KsE column, long version)
        {
            try
            {
                if (version < KqF.dlx)
                {
                    throw new KqY(1, ErrorMessages.r("SSVARIANTTYPE"));
                }
                int totalLength = Tl();
                int baseType = TX();
                int propertyLength = TX();
                byte[] raw;
                if (propertyLength == 0)
                {
                    // With no property bytes, most cases call fixed-size readers that ignore
                    // totalLength; only cases 36 and 40 pass totalLength - 2.
                    switch (baseType)
                    {
                        case 36:
                            return x(column, totalLength - 2);
                        case 50:
                            return p(version);
                        case 48:
                            return x(version);
                        case 52:
                            return S(version);
                        case 56:
                            return G(version);
                        case 127:
                            return f(version);
                        case 61:
                            raw = (byte[])E(column);
                            if (raw == null)
                            {
                                return null;
                            }
                            return I(raw, column.N, column.A, version);
                        case 58:
                            raw = (byte[])A(column);
                            if (raw == null)
                            {
                                return null;
                            }
                            return I(raw, column.N, column.A, version);
                        case 59:
                            return q(version);
                        case 62:
                            return k(version);
                        case 60:
                            return b(version);
                        case 122:
                            return r(version);
                        case 40:
                            raw = (byte[])A(column, totalLength - 2);
                            if (raw == null)
                            {
                                return null;
                            }
                            // uI decodes three bytes starting at column.N.
                            return uI(raw, column.N);
                    }
                }
                else if (propertyLength == 1)
                {
                    // This scale byte is the single property byte, which is why 3 is subtracted
                    // from totalLength.
                    int scale = TX();
                    switch (baseType)
                    {
                        case 41:
                            raw = (byte[])x(column, totalLength - 3, (short)scale);
                            if (raw == null)
                            {
                                return null;
                            }
                            return q(raw, column.N, (short)scale);
                        case 42:
                            raw = (byte[])S(column, totalLength - 3, (short)scale);
                            if (raw == null)
                            {
                                return null;
                            }
                            // An offsetMinutes of -1 tells W to add no offset.
                            return y(raw, column.N, (short)scale, -1);
                        case 43:
                            raw = (byte[])U(column, totalLength - 3, (short)scale);
                            if (raw == null)
                            {
                                return null;
                            }
                            // The offset minutes come from the two bytes at column.A - 2, read by
                            // KYY.m, after the date and time decoded from column.N.
                            return y(raw, column.N, (short)scale, KYY.m(raw, column.A - 2));
                    }
                }
                else if (propertyLength == 2)
                {
                    switch (baseType)
                    {
                        case 165:
                        case 173:
                            // TK's value is discarded; it accounts for the two property bytes.
                            TK();
                            return uR(totalLength - 4);
                        case 106:
                        case 108:
                            {
                                // Precision and scale are the two property bytes; f then decodes
                                // totalLength - 4 bytes.
                                int precision = TX();
                                int scale = TX();
                                return f(version, totalLength - 4, (short)precision, (short)scale);
                            }
                    }
                }
                else if (propertyLength == 7)
                {
                    // KqF.hS and the discarded TK read consume the seven property bytes. Cases 167
                    // and 175 decode text with the collation's b() encoding, and cases 231 and 239
                    // use Kqv.l.
                    KzR collation = KqF.hS(this, version);
                    TK();
                    switch (baseType)
                    {
                        case 167:
                        case 175:
                            return RV(totalLength - 9, collation.b());
                        case 231:
                        case 239:
                            return RV(totalLength - 9, Kqv.l);
                    }
                }
                throw new KqY(1, ErrorMessages.D(baseType, propertyLength));
            }
            catch (Exception ex)
            {
                throw new Exception(UK.Io(ex));
            }
        }

        /// <summary>
        /// The eight-byte total from n() is viewed as ulong. All ones means null, and all ones
        /// minus one means the total is unknown, so chunks accumulate in a KYC builder. Otherwise
        /// an exact-size array is allocated and chunks are copied in at a running offset. Chunks
        /// are read with L lengths until a zero length.
        /// </summary>
        public byte[] W()
        {
            ulong totalLength = (ulong)n();
            if (totalLength == ulong.MaxValue)
            {
                return null;
            }
            byte[] result = null;
            KYC builder = null;
            if (totalLength == 18446744073709551614ul)
            {
                builder = new KYC();
            }
            else
            {
                result = new byte[(int)totalLength];
            }
            int offset = 0;
            while (true)
            {
                long chunkLength = L();
                if (chunkLength == 0L)
                {
                    break;
                }
                byte[] chunk = uR((int)chunkLength);
                if (builder != null)
                {
                    builder.uV(chunk);
                }
                else
                {
                    KtU.I(chunk, 0, result, offset, chunk.Length);
                }
                offset += chunk.Length;
            }
            if (builder != null)
            {
                result = builder.TT();
            }
            return result;
        }

        /// <summary>
        /// Same chunk protocol as W(), but a known total reuses column.dlj across values. The array
        /// starts at 4096 and doubles until it holds the total, so 10000 grows 4096, 8192, 16384.
        /// The returned array can be longer than the value; column.N = 0 and column.A give its
        /// extent.
        /// </summary>
        public byte[] up(KsE column)
        {
            ulong totalLength = (ulong)n();
            if (totalLength == ulong.MaxValue)
            {
                return null;
            }
            KYC builder = null;
            if (totalLength == 18446744073709551614ul)
            {
                builder = new KYC();
            }
            else
            {
                if (column.dlj == null)
                {
                    column.dlj = new byte[4096];
                }
                while (column.dlj.Length < (int)totalLength)
                {
                    column.dlj = new byte[column.dlj.Length * 2];
                }
                column.N = 0;
            }
            int offset = 0;
            while (true)
            {
                long chunkLength = L();
                if (chunkLength == 0L)
                {
                    break;
                }
                if (builder != null)
                {
                    byte[] chunk = uR((int)chunkLength);
                    builder.uV(chunk);
                    offset += chunk.Length;
                }
                else
                {
                    // With a known total, each chunk is written straight into column.dlj at the
                    // running offset, with no per-chunk array.
                    wa((int)chunkLength, column.dlj, offset);
                    offset += (int)chunkLength;
                }
            }
            byte[] result;
            if (builder != null)
            {
                result = builder.TT();
                column.N = 0;
                column.A = offset;
            }
            else
            {
                // Here column.A is the declared total; in the builder path it is the sum of the
                // chunk lengths.
                result = column.dlj;
                column.A = (int)totalLength;
            }
            return result;
        }

        /// <summary>
        /// Tl's int read as unsigned, so -1 becomes 4294967295 and chunk lengths never come out
        /// negative.
        /// </summary>
        public long L()
        {
            return 4294967295L & Tl();
        }

        /// <summary>
        /// The eight-byte total for W() and up, which both callers reinterpret as ulong.
        /// </summary>
        public long n()
        {
            return TY();
        }

        /// <summary>
        /// Three bytes form the day count, least significant first; for example 0x0A 0x00 0x00 is
        /// 10 days. The count is measured from DateTime's zero tick. Each shifted byte is an int,
        /// and the masks keep only its intended bits. Failures are wrapped in KqY(0, ...).
        /// </summary>
        public DateTime uI(byte[] data, int offset)
        {
            try
            {
                long days = (255L & data[offset])
                    | (65280L & (data[offset + 1] << 8))
                    | (16711680L & (data[offset + 2] << 16));
                return new DateTime(days * TicksPerDay);
            }
            catch (Exception ex)
            {
                throw new KqY(0, UK.Io(ex));
            }
        }

        public TimeSpan q(byte[] data, int offset, short scale)
        {
            try
            {
                long ticks = ReadTimeTicks(data, offset, scale);
                return new TimeSpan(ticks);
            }
            catch (Exception ex)
            {
                throw new KqY(0, UK.Io(ex));
            }
        }

        /// <summary>
        /// Null data gives null. The ticks are formatted as hh:mm:ss.fffffff, and KOR.G receives an
        /// end index that drops 7 - scale digits. For example, ticks 452967890000 give hours 12,
        /// minutes 34, seconds 56 and fraction 7890000. That makes "12:34:56.7890000", and with
        /// scale 3 the end index is 16 - 4 = 12. Hours are not reduced modulo 24.
        /// </summary>
        public string f(byte[] data, int offset, short scale)
        {
            if (data == null)
            {
                return null;
            }
            long ticks = ReadTimeTicks(data, offset, scale);
            long fraction = ticks % 10000000L;
            long seconds = ticks / 10000000L % 60L;
            long minutes = ticks / 10000000L / 60L % 60L;
            long hours = ticks / 60L / 60L / 10000000L;
            string text = (hours < 10L ? "0" + hours + ":" : hours + ":")
                + (minutes < 10L ? "0" + minutes + ":" : minutes + ":")
                + (seconds < 10L ? "0" + seconds + "." : seconds + ".")
                + fraction.ToString("D7");
            return KOR.G(text, 0, text.Length - (7 - scale));
        }

        /// <summary>
        /// The value is 3 bytes for scale up to 2, 4 up to 4, and 5 otherwise, least significant
        /// byte first. It counts units of 10^-scale seconds and is multiplied by 10^(7 - scale) to
        /// give 100 ns ticks. For example, scale 3 and value 45296789 give 452967890000 ticks,
        /// which is 12:34:56.789.
        /// </summary>
        private long ReadTimeTicks(byte[] data, int offset, short scale)
        {
            long value;
            if (scale <= 2)
            {
                value = (255L & data[offset])
                    | (65280L & (data[offset + 1] << 8))
                    | (16711680L & (data[offset + 2] << 16));
            }
            else if (scale <= 4)
            {
                value = (255L & data[offset])
                    | (65280L & (data[offset + 1] << 8))
                    | (16711680L & (data[offset + 2] << 16))
                    | (4278190080L & (data[offset + 3] << 24));
            }
            else
            {
                // The fourth byte shifted by 24 as an int turns negative at 0x80 or above, and the
                // long mask drops the sign-extended bits. The fifth byte is cast to long before
                // shifting by 32, because an int shift uses only the low five bits of the count
                // and would not move it.
                value = (255L & data[offset])
                    | (65280L & (data[offset + 1] << 8))
                    | (16711680L & (data[offset + 2] << 16))
                    | (4278190080L & (data[offset + 3] << 24))
                    | (1095216660480L & ((long)data[offset + 4] << 32));
            }
            // Math.Pow returns double, so the product is computed in double and then truncated to
            // long.
            return (long)(value * Math.Pow(10, 7 - scale));
        }

        /// <summary>
        /// Adds days × TicksPerDay and milliseconds × 10000 to BaseDateTicks. For example, days 1
        /// and milliseconds 1000 add 864000000000 + 10000000 ticks.
        /// </summary>
        public DateTime I(byte[] data, int start, int end, long version)
        {
            try
            {
                int[] parts = DecodeDateTimeParts(data, start, end, version);
                int days = parts[0];
                int milliseconds = parts[1];
                return new DateTime(BaseDateTicks + TicksPerDay * days + milliseconds * 10000L);
            }
            catch (Exception ex)
            {
                throw new KqY(0, UK.Io(ex));
            }
        }

        /// <summary>
        /// When end - start is 4, a day count at start and a minute count at start + 2 are read,
        /// and minutes become milliseconds via × 60000. Any other span is read as a day count at
        /// start plus a count at start + 4, converted by (n × 10 + 1) / 3. That conversion maps 300
        /// to 1000 ms, 1 to 3 and 2 to 7. KYY.C and KYY.z serve older versions; KYY.m and KYY.W
        /// serve newer ones.
        /// </summary>
        private static int[] DecodeDateTimeParts(byte[] data, int start, int end, long version)
        {
            int days, milliseconds;
            try
            {
                if (end - start == 4)
                {
                    if (version < KqF.dlx)
                    {
                        days = KYY.C(data, start);
                        milliseconds = KYY.C(data, start + 2) * 60 * 1000;
                    }
                    else
                    {
                        days = KYY.m(data, start);
                        milliseconds = KYY.m(data, start + 2) * 60 * 1000;
                    }
                }
                else
                {
                    if (version < KqF.dlx)
                    {
                        days = KYY.z(data, start);
                        milliseconds = (KYY.z(data, start + 4) * 10 + 1) / 3;
                    }
                    else
                    {
                        days = KYY.W(data, start);
                        milliseconds = (KYY.W(data, start + 4) * 10 + 1) / 3;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new KqY(0, UK.Io(ex));
            }
            return new int[] { days, milliseconds };
        }

        /// <summary>
        /// The time comes first, with widths by scale as in ReadTimeTicks, and a three-byte day
        /// count follows directly; at scale 7 it starts at offset + 5. The time is scaled to ticks
        /// and then multiplied by 100, which W divides out again.
        /// </summary>
        private long[] DecodeDateTime2Parts(byte[] data, int offset, short scale)
        {
            long time, days;
            try
            {
                int dateOffset;
                if (scale <= 2)
                {
                    time = (255L & data[offset])
                        | (65280L & (data[offset + 1] << 8))
                        | (16711680L & (data[offset + 2] << 16));
                    dateOffset = offset + 3;
                }
                else if (scale <= 4)
                {
                    time = (255L & data[offset])
                        | (65280L & (data[offset + 1] << 8))
                        | (16711680L & (data[offset + 2] << 16))
                        | (4278190080L & (data[offset + 3] << 24));
                    dateOffset = offset + 4;
                }
                else
                {
                    time = (255L & data[offset])
                        | (65280L & (data[offset + 1] << 8))
                        | (16711680L & (data[offset + 2] << 16))
                        | (4278190080L & (data[offset + 3] << 24))
                        | (1095216660480L & ((long)data[offset + 4] << 32));
                    dateOffset = offset + 5;
                }
                time = (long)(time * Math.Pow(10, 7 - scale)) * 100L;
                days = (255L & data[dateOffset])
                    | (65280L & (data[dateOffset + 1] << 8))
                    | (16711680L & (data[dateOffset + 2] << 16));
            }
            catch (Exception ex)
            {
                throw new KqY(0, UK.Io(ex));
            }
            return new long[] { days, time };
        }

        /// <summary>
        /// Never converts to local time; any offset is added as minutes.
        /// </summary>
        public DateTime y(byte[] data, int offset, short scale, int offsetMinutes)
        {
            return W(data, offset, scale, offsetMinutes, false);
        }

        /// <summary>
        /// When toLocalTime is set and an offset is present, the value is treated as UTC and
        /// converted to the local zone, and offsetMinutes is not added. Otherwise offsetMinutes,
        /// narrowed to short, is added in TicksPerMinute units unless it is -1. For example, 60
        /// adds 36000000000 ticks.
        /// </summary>
        public DateTime W(byte[] data, int offset, short scale, int offsetMinutes, bool toLocalTime)
        {
            try
            {
                long[] parts = DecodeDateTime2Parts(data, offset, scale);
                long days = parts[0];
                long time = parts[1];
                if (toLocalTime && offsetMinutes != -1)
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(new DateTime(time / 100L + days * TicksPerDay), TimeZoneInfo.Local);
                }
                long ticks = time / 100L + days * TicksPerDay + (offsetMinutes != -1 ? (short)offsetMinutes * TicksPerMinute : 0L);
                return new DateTime(ticks);
            }
            catch (Exception ex)
            {
                throw new KqY(0, UK.Io(ex));
            }
        }

        /// <summary>
        /// The first four bytes form a little-endian int and the next two pairs form little-endian
        /// shorts. The last eight bytes are passed in order, matching the Guid(int, short, short,
        /// eight bytes) layout; for example 01 00 00 00 makes the first field 1. There is no null
        /// check, and 16 bytes must exist from offset.
        /// </summary>
        public Guid uu(byte[] data, int offset)
        {
            var guid = new Guid((int)(4278190080L & data[offset + 3] << 24 | 16711680 & data[offset + 2] << 16 | 65280 & data[offset + 1] << 8 | 255 & data[offset]), (short)(65280 & data[offset + 5] << 8 | 255 & data[offset + 4]), (short)(65280 & data[offset + 7] << 8 | 255 & data[offset + 6]),
            data[offset + 8], data[offset + 9], data[offset + 10], data[offset + 11], data[offset + 12], data[offset + 13], data[offset + 14], data[offset + 15]);
            return guid;
        }

        private static int[] DaysInMonth = new int[12] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
        private static int[] DaysInMonthLeapYear = new int[12] { 31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
        /// <summary>
        /// TicksPerDay is 24 × 60 × 60 × 10^7 and TicksPerMinute is 60 × 10^7, in 100 ns ticks.
        /// </summary>
        private static long TicksPerDay = 864000000000L;
        private static long TicksPerMinute = 600000000L;
        private static long BaseDateTicks = 599266080000000000L;
    }
}
