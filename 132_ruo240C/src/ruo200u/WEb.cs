/*
 * Decodes column values from a byte stream into .NET objects: integers, floats, decimals, money,
 * GUIDs, dates, times, text and byte arrays. Subclasses supply the primitive readers declared
 * abstract at the end. Each decoder here reads a length or null marker, checks it against the
 * widths it accepts, and then reads the payload, often choosing between two readers by comparing
 * tdsVersion with WRl.dmf. Date and time payloads come back as raw byte arrays, and bI, H, j, K
 * and v turn them into DateTime or TimeSpan; Z chains both steps for variant values. Most decoders
 * catch every exception, including their own WRj, and rethrow it as a plain Exception built by
 * Xz.eP.
 */
namespace ruo200u
{
    using System;
	using System.Text;
    /// <summary>
    /// Base for stream readers. This class adds the per-type length checks and conversions on top
    /// of the abstract primitives. The plpHeader array belongs to the instance and is reused on
    /// every call to R.
    /// </summary>
    internal abstract class WEb : WER
    {
        /// <summary>
        /// Month lengths for common and leap years, starting with January, so index 1 holds
        /// February with 28 and 29 days.
        /// </summary>
        private static int[] DaysInMonth = { 0x1f, 0x1c, 0x1f, 30, 0x1f, 30, 0x1f, 0x1f, 30, 0x1f, 30, 0x1f };
        private static int[] DaysInLeapMonth = { 0x1f, 0x1d, 0x1f, 30, 0x1f, 30, 0x1f, 0x1f, 30, 0x1f, 30, 0x1f };
        /// <summary>
        /// 24 × 60 × 60 × 10,000,000: the number of 100-nanosecond DateTime ticks in one day.
        /// </summary>
        private static long TicksPerDay = 864000000000L;
        /// <summary>
        /// 60 × 10,000,000 ticks; v uses it to add offset minutes.
        /// </summary>
        private static long TicksPerMinute = 600000000L;
        /// <summary>
        /// Equals 693,595 × TicksPerDay. j and K add their day counts to this base, while bI and v
        /// count days from DateTime tick zero.
        /// </summary>
        private static long TicksAt1900 = 599266080000000000L;
        /// <summary>
        /// A 20-byte scratch target handed to PP when R reads its eight-byte chunked-form header.
        /// </summary>
        private byte[] plpHeader;

        protected WEb()
        {
            this.plpHeader = new byte[20];
        }

        /// <summary>
        /// Returns null without reading anything, so the stream position does not move.
        /// </summary>
        public object i(long tdsVersion)
        {
            return null;
        }

        /// <summary>
        /// The value from oQ is narrowed to a byte, so only its low eight bits survive; for
        /// example, 0x1FF becomes 255.
        /// </summary>
        public object b(long tdsVersion)
        {
            try
            {
                return (byte)this.oQ();
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Only bit 0 decides the result: 3 gives true and 2 gives false.
        /// </summary>
        public object H(long tdsVersion)
        {
            try
            {
                return ((1 & this.oQ()) > 0);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Versions at or above WRl.dmf read through oE, and older ones through tw. Either result
        /// is cast to short, so 0xFFFF becomes -1.
        /// </summary>
        public object O(long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    return (short)this.oE();
                }
                return (short)this.tw();
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Same version split as O, with tI for newer versions and ts for older. No length prefix
        /// is read.
        /// </summary>
        public object T(long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    return this.tI();
                }
                return this.ts();
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Reads a fixed four-byte block into buffer with no prefix. Z decodes it with j(byte[],
        /// int, long).
        /// </summary>
        public object j(WXg buffer)
        {
            try
            {
                return this.PP(4, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Float counterpart of T: tV for newer versions and tP for older.
        /// </summary>
        public object K(long tdsVersion)
        {
            try {
            if (tdsVersion >= WRl.dmf) {
                return (float)this.tV();
            }
            return (float)this.tP();
            }
            catch (Exception exception) {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Fixed eight-byte money. The length is passed in rather than read, so the null branch in
        /// ReadMoney is never taken from here.
        /// </summary>
        public object F(long tdsVersion)
        {
            return this.ReadMoney(tdsVersion, 8);
        }

        /// <summary>
        /// Eight-byte counterpart of j(WXg). Z decodes the result with K(byte[], int, long).
        /// </summary>
        public object W(WXg buffer)
        {
            try
            {
                return this.PP(8, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Double counterpart of T: tC for newer versions and ty for older.
        /// </summary>
        public object R(long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    return (double)this.tC();
                }
                return (double)this.ty();
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Fixed four-byte money, scaled by ReadMoney.
        /// </summary>
        public object e(long tdsVersion)
        {
            return this.ReadMoney(tdsVersion, 4);
        }

        /// <summary>
        /// Long counterpart of T: th for newer versions and tk for older.
        /// </summary>
        public object a(long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    return this.th();
                }
                return this.tk();
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// The prefix from oQ goes straight to b(WXg, int), so 0 means null and only 16 is
        /// accepted. This read sits outside any try, so an error from oQ escapes unwrapped.
        /// </summary>
        public byte[] x(WXg buffer)
        {
            int len = this.oQ();
            return this.b(buffer, len);
        }

        /// <summary>
        /// Accepts only 0 (null) or 16. Any other width throws WRj before a payload byte is read,
        /// and the catch below rewraps it as a plain Exception. bb can turn a 16-byte result into a
        /// Guid.
        /// </summary>
        public byte[] b(WXg buffer, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 0x10)
                {
                    return this.PP(length, buffer);
                }
                throw new WRj(20, ErrorMessages.N(length, "GUIDTYPE"));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Integer with a width prefix: 1 gives a byte, 2 a short, 4 an int and 8 a long, each
        /// through the version-dependent reader. A width of 0 means null; any other width, such as
        /// 3, throws without reading the payload.
        /// </summary>
        public object im(long tdsVersion)
        {
            try
            {
                int typelen = this.oQ();
                if (typelen == 0)
                {
                    return null;
                }
                if (typelen == 1)
                {
                    return (byte)this.oQ();
                }
                if (typelen == 2)
                {
                    if (tdsVersion >= WRl.dmf)
                    {
                        return (short)this.oE();
                    }
                    return (short)this.tw();
                }
                if (typelen == 4)
                {
                    if (tdsVersion >= WRl.dmf)
                    {
                        return this.tI();
                    }
                    return this.ts();
                }
                if (typelen == 8)
                {
                    if (tdsVersion >= WRl.dmf)
                    {
                        return this.th();
                    }
                    return this.tk();
                }
                throw new WRj(1, ErrorMessages.v("INT(" + typelen + ")"));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Always throws. The WRj is caught immediately and leaves as a plain Exception.
        /// </summary>
        public object x()
        {
            try
            {
                throw new WRj(20, ErrorMessages.v("DECIMALTYPE and NUMERICTYPE"));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Bit with a width prefix: 0 is null, 1 reads the value and tests its low bit, and any
        /// other width throws.
        /// </summary>
        public object N()
        {
            try
            {
                int typelen = this.oQ();
                if (typelen == 0)
                {
                    return null;
                }
                if (typelen == 1)
                {
                    return ((this.oQ() & 1) > 0);
                }
                throw new WRj(1, ErrorMessages.v("BIT(" + typelen + ")"));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// The width from oQ is read outside any try and handed to c with the precision and scale
        /// unchanged.
        /// </summary>
        public object Y(long tdsVersion, short precision, short scale)
        {
            int length = this.oQ();
            return this.c(tdsVersion, length, precision, scale);
        }

        /// <summary>
        /// There is no try block here, so WRj, OverflowException and errors from the decimal
        /// constructor reach the caller unwrapped. The byte layout and the meaning of the sign
        /// value both depend on the version branch.
        /// </summary>
        public object c(long tdsVersion, int length, short precision, short scale)
        {
            if (tdsVersion >= WRl.dmf)
            {
                if (length == 0)
                {
                    return null;
                }
                // The sign is read before the width is checked, so an unsupported width such as 7
                // still consumes one value before the throw at the end. In this branch a sign of 0
                // means negative.
                int sign = this.oQ();
                // The width counts the sign plus the magnitude, so 5 = 1 + 4. Example: sign 1, low
                // 12345 and scale 2 give 123.45; sign 0 gives -123.45.
                if (length == 5)
                {
                    int low = this.tI();
                    return new decimal(low, 0, 0, sign == 0, (byte)scale);
                }
                // 9 = 1 + 8 holds the low and middle 32-bit words, and the high word is zero.
                if (length == 9)
                {
                    int low = this.tI();
                    int mid = this.tI();
                    return new decimal(low, mid, 0, sign == 0, (byte)scale);
                }
                // 13 = 1 + 12 fills all 96 bits of a decimal. 17 = 1 + 16 carries a fourth 32-bit
                // word.
                if ((length == 13) || (length == 0x11))
                {
                    int low = this.tI();
                    int mid = this.tI();
                    int high = this.tI();
                    if (length == 0x11)
                    {
                        // A decimal holds only 96 bits, so a non-zero fourth word cannot be stored
                        // and raises OverflowException.
                        int overflow = this.tI();
                        if (overflow != 0)
                        {
                            throw new OverflowException();
                        }
                    }
                    // The (byte)scale cast feeds the decimal constructor, which throws
                    // ArgumentOutOfRangeException for scales above 28.
                    return new decimal(low, mid, high, sign == 0, (byte)scale);
                }
            }
            else
            {
                // Here a sign of 1 means negative, the reverse of the newer branch. Every non-zero
                // width returns a value, so the throw at the end can only be reached from the
                // newer branch.
                if (length == 0)
                {
                    return null;
                }
                // Width 2 is the sign plus one more value from oQ, used as the whole magnitude.
                if (length == 2)
                {
                    int sign = this.oQ();
                    int value = this.oQ();
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }
                if (length == 5)
                {
                    int sign = this.oQ();
                    int value = this.ts();
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }
                // Width 6 reads the sign through tw instead of oQ, then the magnitude through ts.
                if (length == 6)
                {
                    int sign = this.tw();
                    int value = this.ts();
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }
                // Width 9 is the sign plus eight raw bytes. WXY.v builds the magnitude from them
                // with the given scale, and negation is applied afterwards.
                if (length == 9)
                {
                    int sign = this.oQ();
                    byte[] magnitude = this.XX(8);
                    decimal value = WXY.v(magnitude, scale);
                    if (sign == 1)
                    {
                        value = -value;
                    }
                    return value;
                }
                if ((length == 13) || (length == 0x11))
                {
                    int sign = this.oQ();
                    byte[] magnitude = this.XX(length - 1);
                    decimal value = WXY.v(magnitude, scale);
                    if (sign == 1)
                    {
                        value = -value;
                    }
                    return value;
                }
                // Every other width follows the same steps as 13 and 17: the sign, then length - 1
                // raw bytes. A width of 1 therefore asks XX for zero bytes.
                int signByte = this.oQ();
                byte[] digits = this.XX(length - 1);
                decimal result = WXY.v(digits, scale);
                if (signByte == 1)
                {
                    result = -result;
                }
                return result;
            }
            throw new WRj(1, ErrorMessages.v("DECIMALN(" + precision + ", " + scale + ")VARLEN: " + length));
        }

        /// <summary>
        /// Floating value with a width prefix: 4 gives float, 8 gives double, 0 gives null, and
        /// other widths throw.
        /// </summary>
        public object ii(long tdsVersion)
        {
            try
            {
                int typlen = this.oQ();
                if (typlen == 0)
                {
                    return null;
                }
                if (typlen == 4)
                {
                    if (tdsVersion >= WRl.dmf)
                    {
                        return (float)this.tV();
                    }
                    return (float)this.tP();
                }
                if (typlen == 8)
                {
                    if (tdsVersion >= WRl.dmf)
                    {
                        return (double)this.tC();
                    }
                    return (double)this.ty();
                }
                throw new WRj(1, ErrorMessages.v("FLTN() VARLEN: " + typlen));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// The width from oQ is read outside the try and selects 4- or 8-byte handling in
        /// ReadMoney.
        /// </summary>
        public object ib(long tdsVersion)
        {
            int datalen = this.oQ();
            return this.ReadMoney(tdsVersion, datalen);
        }

        /// <summary>
        /// Money is an integer in units of 1/10,000, so each result is divided by 10000 (0x2710) to
        /// give four decimal places. Widths other than 0, 4 and 8 leave the try without an
        /// exception and reach the WRj at the end, which is thrown unwrapped.
        /// </summary>
        private object ReadMoney(long tdsVersion, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 4)
                {
                    if (tdsVersion >= WRl.dmf)
                    {
                        // Example: 12345 becomes 1.2345, and -1 becomes -0.0001.
                        return (decimal)this.tI() / 0x2710;
                    }
                    return (decimal)this.ts() / 0x2710;
                }
                if (length == 8)
                {
                    // The eight-byte form arrives high 32 bits first, then low 32 bits. Both
                    // halves are masked to unsigned before they are joined, so a negative low word
                    // cannot spread sign bits into the high half. Example: high 1, low 0 gives
                    // 4294967296 / 10000 = 429496.7296.
                    long high;
                    long low;
                    if (tdsVersion >= WRl.dmf)
                    {
                        high = this.tI() & 0xffffffffL;
                        low = this.tI() & 0xffffffffL;
                        return (decimal)((high << 0x20) | low) / 0x2710;
                    }
                    high = this.ts() & 0xffffffffL;
                    low = this.ts() & 0xffffffffL;
                    return (decimal)((high << 0x20) | low) / 0x2710;
                }
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
            throw new WRj(1, ErrorMessages.v("MONEY()VARLEN: " + length));
        }

        /// <summary>
        /// A width of 4 or 8 copies the raw bytes into buffer for the caller to decode, and 0 means
        /// null. No number is decoded here.
        /// </summary>
        public object iH(WXg buffer)
        {
            try
            {
                int datalen = this.oQ();
                if (datalen == 0)
                {
                    return null;
                }
                if (datalen == 4)
                {
                    byte[] shortValue = this.PP(4, buffer);
                    return shortValue;
                }
                if (datalen == 8)
                {
                    byte[] longValue = this.PP(8, buffer);
                    return longValue;
                }
                throw new WRj(1, ErrorMessages.v("DATETIMN(" + datalen + ")"));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// The width is read with oQ outside the try, then p checks it.
        /// </summary>
        public object id(WXg buffer)
        {
            int typlen = this.oQ();
            return this.p(buffer, typlen);
        }

        /// <summary>
        /// Date payload: 3 or 4 bytes are returned raw, and 0 means null. Z decodes a 4-byte result
        /// as a short datetime and any other result with bI.
        /// </summary>
        public object p(WXg buffer, int length)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 3)
                {
                    return this.PP(3, buffer);
                }
                if (length == 4)
                {
                    return this.PP(4, buffer);
                }
                throw new WRj(1, ErrorMessages.v("DATENTYPE() VARLEN: " + length));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// The width from oQ is read outside the try, then M checks it.
        /// </summary>
        public object K(WXg buffer, short scale)
        {
            int length = this.oQ();
            return this.M(buffer, length, scale);
        }

        /// <summary>
        /// The widths 3, 4 and 5 match the three size bands H decodes: scale 0–2, 3–4, and 5 or
        /// more. The width is not checked against scale here; scale only appears in the error
        /// message.
        /// </summary>
        public object M(WXg buffer, int length, short scale)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 3)
                {
                    return this.PP(3, buffer);
                }
                if (length == 4)
                {
                    return this.PP(4, buffer);
                }
                if (length == 5)
                {
                    return this.PP(5, buffer);
                }
                throw new WRj(1, ErrorMessages.v("TIMENTYPE(" + scale + ") VARLEN: " + length));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// The width from oQ is read outside the try, then v checks it.
        /// </summary>
        public object a(WXg buffer, short scale)
        {
            int length = this.oQ();
            return this.v(buffer, length, scale);
        }

        /// <summary>
        /// 6, 7 and 8 are the time widths 3, 4 and 5 plus three day bytes, the layout v(byte[],
        /// int, short, int) expects.
        /// </summary>
        public object v(WXg buffer, int length, short scale)
        {
            try
            {
                if (length == 0)
                {
                    return null;
                }
                if (length == 6)
                {
                    return this.PP(6, buffer);
                }
                if (length == 7)
                {
                    return this.PP(7, buffer);
                }
                if (length == 8)
                {
                    return this.PP(8, buffer);
                }
                throw new WRj(1, ErrorMessages.v("TIMENTYPE(" + scale + ") VARLEN: " + length));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// The width from oQ is read outside the try, then c(WXg, int, short) checks it.
        /// </summary>
        public object O(WXg buffer, short scale)
        {
            int length = this.oQ();
            return this.c(buffer, length, scale);
        }

        public object c(WXg buffer, int length, short scale)
        {
            try
            {
                // A length of 0 means null. The length counts two offset bytes after the date and
                // time, so they are taken away before checking the date and time width. Each
                // accepted width then reads those two extra bytes back: 6 + 2, 7 + 2, 8 + 2.
                int timeLength = length - 2;
                if (length == 0)
                {
                    return null;
                }
                if (timeLength == 6)
                {
                    return this.PP(8, buffer);
                }
                if (timeLength == 7)
                {
                    return this.PP(9, buffer);
                }
                if (timeLength == 8)
                {
                    return this.PP(10, buffer);
                }
                // The message reports the width with the two offset bytes already removed.
                throw new WRj(1, ErrorMessages.v("DATETIMEOFFSETN(" + scale + ") VARLEN: " + timeLength));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Only versions below WRl.dmf are handled; newer versions throw. The raw bytes go into
        /// buffer with no character decoding.
        /// </summary>
        public object D(WXg buffer, long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    throw new WRj(1, ErrorMessages.v("CHAR"));
                }
                int length = this.oQ();
                return this.PP(length, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Same rule as D: newer versions throw, and older ones copy a prefixed run of bytes into
        /// buffer.
        /// </summary>
        public object u(WXg buffer, long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    throw new WRj(1, ErrorMessages.v("VARCHAR"));
                }
                int length = this.oQ();
                return this.PP(length, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Binary counterpart of D. It returns a new array from XX instead of filling buffer.
        /// </summary>
        public object il(long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    throw new WRj(1, ErrorMessages.v("BINARY"));
                }
                int length = this.oQ();
                return this.XX(length);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Same as il: newer versions throw, and older ones read a prefixed run through XX.
        /// </summary>
        public object iO(long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    throw new WRj(1, ErrorMessages.v("VARBINARY"));
                }
                int length = this.oQ();
                return this.XX(length);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Binary read with two layouts. The chunked one is used only when tdsVersion is at least
        /// WRl.dmi and maxLength is exactly 0xffff. Otherwise a length from oE comes first, and
        /// 0xffff means null.
        /// </summary>
        public object R(long tdsVersion, long maxLength)
        {
            try
            {
                int dataLen;
                if ((tdsVersion >= WRl.dmi)
                		&& (maxLength == 0xffffL))
                {
                    // When the max length is 0xffff the value is sent in the chunked form. Eight
                    // 0xff bytes in the header mean null; otherwise the chunks are read up to the
                    // zero-length terminator. The header reuses plpHeader, so the returned array is
                    // overwritten by the next call.
                    byte[] header = this.PP(8, this.plpHeader);
                    if ((((((((header[0] == 0xff) 
                    		&& (header[1] == 0xff)) 
                    		&& (header[2] == 0xff)) 
                    		&& (header[3] == 0xff)) 
                    		&& (header[4] == 0xff)) 
                    		&& (header[5] == 0xff)) 
                    		&& (header[6] == 0xff)) 
                    		&& (header[7] == 0xff))
                    {
                        return null;
                    }
                    // Chunks are appended to a WXR until D returns zero. D yields each chunk
                    // length as an unsigned 32-bit value.
                    WXR chunks = new WXR();
                    long chunkLen;
                    while ((chunkLen = this.D()) != 0L)
                    {
                        chunks.Xs(this.XX((int)chunkLen));
                    }
                    return chunks.tJ();
                }
                // Also the path for maxLength 0xffff on versions below WRl.dmi, where the chunked
                // form is not used.
                dataLen = this.oE();
                if (dataLen == 0xffff)
                {
                    return null;
                }
                return this.XX(dataLen);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// The length comes from oE, 0xffff means null, and the payload goes into buffer.
        /// </summary>
        public object iT(WXg buffer)
        {
            try
            {
                int dataLen = this.oE();
                if (dataLen == 0xffff)
                {
                    return null;
                }
                return this.PP(dataLen, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Newer versions read the length with oE and treat 0xffff as null. Older versions read it
        /// with ts and have no null marker here.
        /// </summary>
        public object iP(long tdsVersion)
        {
            try
            {
                int dataLen;
                if (tdsVersion >= WRl.dmf)
                {
                    dataLen = this.oE();
                    if (dataLen == 0xffff)
                    {
                        return null;
                    }
                    return this.XX(dataLen);
                }
                dataLen = this.ts();
                return this.XX(dataLen);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Same version split as iP, but fills buffer instead of allocating.
        /// </summary>
        public object M(long tdsVersion, WXg buffer)
        {
            try
            {
                int dataLen;
                if (tdsVersion >= WRl.dmf)
                {
                    dataLen = this.oE();
                    if (dataLen == 0xffff)
                    {
                        return null;
                    }
                    return this.PP(dataLen, buffer);
                }
                dataLen = this.ts();
                return this.PP(dataLen, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Same steps as iT: the length from oE, 0xffff as null, and the payload into buffer.
        /// </summary>
        public object iV(WXg buffer)
        {
            try
            {
                int dataLen = this.oE();
                if (dataLen == 0xffff)
                {
                    return null;
                }
                return this.PP(dataLen, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Same steps as iT and iV.
        /// </summary>
        public object ij(WXg buffer)
        {
            try
            {
                int dataLen = this.oE();
                if (dataLen == 0xffff)
                {
                    return null;
                }
                return this.PP(dataLen, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Always throws, and the WRj is rewrapped as in x().
        /// </summary>
        public object v()
        {
            try
            {
                throw new WRj(1, ErrorMessages.v("XMLTYPE"));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Always throws, and the WRj is rewrapped as in x().
        /// </summary>
        public object L()
        {
            try
            {
                throw new WRj(1, ErrorMessages.v("UDTTYPE"));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Newer versions treat -1 from tI (0xffffffff once masked) as null. Older versions read
        /// the length with ts and have no null check.
        /// </summary>
        public object F(long tdsVersion, WXg buffer)
        {
            try
            {
                int datalen;
                if (tdsVersion >= WRl.dmf)
                {
                    datalen = this.tI();
                    if ((datalen & 0xffffffffL) == 0xffffffffL)
                    {
                        return null;
                    }
                    return this.PP(datalen, buffer);
                }
                datalen = this.ts();
                return this.PP(datalen, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Same null rule as F(long, WXg), but allocates the result through XX.
        /// </summary>
        public object @is(long tdsVersion)
        {
            try
            {
                int datalen;
                if (tdsVersion >= WRl.dmf)
                {
                    datalen = this.tI();
                    if ((datalen & 0xffffffffL) == 0xffffffffL)
                    {
                        return null;
                    }
                    return this.XX(datalen);
                }
                datalen = this.ts();
                return this.XX(datalen);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Version-independent form: -1 from tI means null, and any other length is copied into
        /// buffer.
        /// </summary>
        public object iC(WXg buffer)
        {
            try
            {
                int datalen = this.tI();
                if ((datalen & 0xffffffffL) == 0xffffffffL)
                {
                    return null;
                }
                return this.PP(datalen, buffer);
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /// <summary>
        /// Variant value. totalLength covers everything after it, baseType picks the stored type,
        /// and propertyLength counts the type-specific bytes before the value. Each case subtracts
        /// the header bytes read so far from totalLength: 2 for baseType and propertyLength, plus
        /// the property bytes. Versions below WRl.dmf always throw.
        /// </summary>
        public object Z(WXg buffer, long tdsVersion)
        {
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    int totalLength = this.tI();
                    int baseType = this.oQ();
                    int propertyLength = this.oQ();
                    object value;
                    if (propertyLength == 0)
                    {
                        // Types with no properties. Fixed-width readers ignore totalLength, while
                        // 36 and 40 pass totalLength - 2 as the width, so 36 must leave exactly
                        // 16.
                        switch (baseType)
                        {
                            case 36:
                                return this.b(buffer, totalLength - 2);
                            case 50:
                                return this.H(tdsVersion);
                            case 48:
                                return this.b(tdsVersion);
                            case 52:
                                return this.O(tdsVersion);
                            case 56:
                                return this.T(tdsVersion);
                            case 127:
                                return this.a(tdsVersion);
                            case 61:
                                // 61 reads eight bytes and decodes them with K (days plus
                                // 1/300-second units). 58 reads four and decodes them with j (days
                                // plus minutes).
                                value = this.W(buffer);
                                if (value != null)
                                {
                                    value = this.K((byte[])value, buffer.I, tdsVersion);
                                }
                                return value;
                            case 58:
                                value = this.j(buffer);
                                if (value != null)
                                {
                                    value = this.j((byte[])value, buffer.I, tdsVersion);
                                }
                                return value;
                            case 59:
                                return this.K(tdsVersion);
                            case 62:
                                return this.R(tdsVersion);
                            case 60:
                                return this.F(tdsVersion);
                            case 122:
                                return this.e(tdsVersion);
                            case 40:
                                value = this.p(buffer, totalLength - 2);
                                if (value != null)
                                {
                                    // A 4-byte result is decoded as the short datetime form, and
                                    // any other length as the 3-byte date form.
                                    if (buffer.M - buffer.I == 4)
                                    {
                                        value = this.j((byte[])value, buffer.I, tdsVersion);
                                    }
                                    else
                                    {
                                        value = this.bI((byte[])value, buffer.I);
                                    }
                                }
                                return value;
                        }
                    }
                    // One property byte, the scale, leaves totalLength - 3 bytes of value.
                    // Example: base type 41 with totalLength 8 leaves 5 bytes, a time at scale 5
                    // to 7.
                    if (propertyLength == 1)
                    {
                        int scale = this.oQ();
                        switch (baseType)
                        {
                            case 41:
                                value = this.M(buffer, totalLength - 3, (short)scale);
                                if (value != null)
                                {
                                    value = this.H((byte[])value, buffer.I, (short)scale);
                                }
                                return value;
                            case 42:
                                value = this.v(buffer, totalLength - 3, (short)scale);
                                if (value != null)
                                {
                                    // -1 tells v that no offset is added.
                                    value = this.v((byte[])value, buffer.I, (short)scale, -1);
                                }
                                return value;
                            case 43:
                                value = this.c(buffer, totalLength - 3, (short)scale);
                                if (value != null)
                                {
                                    // The offset is taken by WXY.M at buffer.M - 2 and passed to v
                                    // as minutes.
                                    value = this.v((byte[])value, buffer.I, (short)scale, WXY.M((byte[])value, buffer.M - 2));
                                }
                                return value;
                        }
                    }
                    // Two property bytes. For 165 and 173 they are skipped with oE and totalLength
                    // - 4 raw bytes follow. For 106 and 108 they are the precision and scale
                    // handed to c.
                    if (propertyLength == 2)
                    {
                        switch (baseType)
                        {
                            case 165:
                            case 173:
                                this.oE();
                                return this.XX(totalLength - 4);
                            case 106:
                            case 108:
                                {
                                    int precision = this.oQ();
                                    int scale = this.oQ();
                                    return this.c(tdsVersion, totalLength - 4, (short)precision, (short)scale);
                                }
                        }
                    }
                    if (propertyLength == 7)
                    {
                        // Seven property bytes: the WbW from WRl.ll, then two bytes skipped by oE,
                        // leaving totalLength - 9 bytes of text. 167 and 175 decode with the WbW's
                        // encoding, and 231 and 239 with WRX.l.
                        WbW collation = WRl.ll(this, tdsVersion);
                        this.oE();
                        switch (baseType)
                        {
                            case 167:
                            case 175:
                                return this.Pk(totalLength - 9, collation.G());
                            case 231:
                            case 239:
                                return this.Pk(totalLength - 9, WRX.l);
                        }
                    }
                    // Reached for any pair not matched above, including a known propertyLength
                    // whose switch has no case for the base type.
                    throw new WRj(1, ErrorMessages.D(baseType, propertyLength));
                }
                throw new WRj(1, ErrorMessages.v("SSVARIANTTYPE"));
            }
            catch (Exception exception)
            {
                throw new Exception(Xz.eP(exception));
            }
        }

        /*
        * Reads a value sent in length-prefixed chunks. Returns null when the
        * total length marks a null value.
        */
        public byte[] i()
        {
            // The 64-bit total is reinterpreted as unsigned, so the two markers are the top
            // values: all ones means null, and all ones except the lowest bit means the total is
            // unknown.
            ulong dataLen = (ulong)this.T();
            byte[] buf;
            WXR cBuffer = null;
            if (dataLen == 0xffffffffffffffffL)
            {
                return null;
            }
            // Unknown total: chunks collect in a growable WXR and are joined at the end.
            if (dataLen == 0xfffffffffffffffeL)
            {
                buf = null;
                cBuffer = new WXR();
            }
            else
            {
                // A known total above int.MaxValue cannot fit in one array, so it is rejected
                // before allocating.
                if (dataLen > (ulong)int.MaxValue)
                {
                    throw new WRj(1, ErrorMessages.v("PLP VARLEN: " + dataLen));
                }
                buf = new byte[(int)dataLen];
            }
            int offset = 0;
            while (true)
            {
                long chunkLen = this.D();
                if (chunkLen == 0L)
                {
                    break;
                }
                // With a known total each chunk must fit the space left; for example, buf of 100
                // with offset 90 rejects a chunk of 11. With an unknown total only the
                // int.MaxValue limit applies.
                if ((chunkLen > int.MaxValue)
                        || ((cBuffer == null) && (chunkLen > (long)(buf.Length - offset))))
                {
                    throw new WRj(1, ErrorMessages.v("PLP CHUNK VARLEN: " + chunkLen));
                }
                byte[] chunk = this.XX((int)chunkLen);
                if (cBuffer != null)
                {
                    cBuffer.Xs(chunk);
                }
                else
                {
                    FCu.M(chunk, 0, buf, offset, chunk.Length);
                }
                // The offset grows in both modes, but it only guards writes in the fixed-size
                // mode.
                offset += chunk.Length;
            }
            if (cBuffer != null)
            {
                buf = cBuffer.tJ();
            }
            // With a known total the array comes back at its declared size even if the chunks held
            // fewer bytes; the unwritten tail stays zero.
            return buf;
        }

        /// <summary>
        /// Masks the 32-bit value from tI to 0..4294967295, so -1 becomes 4294967295 and a chunk
        /// length is never negative.
        /// </summary>
        public long D()
        {
            return (tI() & 0xffffffffL);
        }

        /*
        * Reads a 64 bit integer
        */
        public long T()
        {
            long value = th();
            return value;
        }

        /// <summary>
        /// Three little-endian bytes give a day count added to DateTime tick zero; bytes 01 00 00
        /// give one day. A count past DateTime's range makes the constructor throw, and that error
        /// is rethrown as WRj with code 0.
        /// </summary>
        public DateTime bI(byte[] data, int offset)
        {
            try
            {
                long byte0 = 0xffL & data[offset];
                long byte1 = 0xff00L & (data[offset + 1] << 8);
                long byte2 = 0xff0000L & (data[offset + 2] << 0x10);
                long ticks = ((byte0 | byte1) | byte2) * TicksPerDay;
                return new DateTime(ticks);
            }
            catch (Exception exception)
            {
                throw new WRj(0, Xz.eP(exception));
            }
        }

        /// <summary>
        /// Time of day in units of 10^-scale seconds, stored little-endian in 3 bytes for scale
        /// 0–2, 4 for 3–4 and 5 otherwise. Multiplying by 10^(7 - scale) gives 100-nanosecond
        /// ticks. Example: scale 0 with bytes 10 0E 00 is 3600 seconds, which is 3600 × 10^7 ticks,
        /// one hour.
        /// </summary>
        public TimeSpan H(byte[] data,  int offset,  short scale)
        {
            long byte3;
            long byte0;
            long byte1;
            long byte2;
            long byte4;
            TimeSpan span;
            try
            {
                long ticks;
                if (scale <= 2)
                {
                    byte0 = 0xffL & data[offset];
                    byte1 = 0xff00L & (data[offset + 1] << 8);
                    byte2 = 0xff0000L & (data[offset + 2] << 0x10);
                    ticks = ((byte0 | byte1) | byte2);
                }
                else if (scale <= 4)
                {
                    byte0 = 0xffL & data[offset];
                    byte1 = 0xff00L & (data[offset + 1] << 8);
                    byte2 = 0xff0000L & (data[offset + 2] << 0x10);
                    byte3 = 0xff000000L & (data[offset + 3] << 0x18);
                    ticks = (((byte0 | byte1) | byte2) | byte3);
                }
                else
                {
                    byte0 = 0xffL & data[offset];
                    byte1 = 0xff00L & (data[offset + 1] << 8);
                    byte2 = 0xff0000L & (data[offset + 2] << 0x10);
                    byte3 = 0xff000000L & (data[offset + 3] << 0x18);
                    // The fifth byte is widened to long before the 32-bit shift, because a shift
                    // of an int by 32 would act as a shift of 0.
                    byte4 = 0xff00000000L & ((long)data[offset + 4] << 0x20);
                    ticks = ((((byte0 | byte1) | byte2) | byte3) | byte4);
                }
                // Math.Pow works in double. For scale 7 the factor is 1 and the count is already
                // in ticks; any fractional factor is truncated by the cast.
                ticks = (long)(ticks * Math.Pow(10.0, 7 - scale));
                span = new TimeSpan(ticks);
            }
            catch (Exception exception)
            {
                throw new WRj(0, Xz.eP(exception));
            }
            return span;
        }

        /// <summary>
        /// Short datetime: a day count at offset and whole minutes at offset + 2, read with WXY.M
        /// for newer versions and WXY.c for older ones. Example: days 1 and minutes 90 give one day
        /// and 5,400,000 ms after TicksAt1900.
        /// </summary>
        public DateTime j( byte[] data,  int offset,  long tdsVersion)
        {
            int days;
            int milliseconds;
            try
            {
                if (tdsVersion >= WRl.dmf)
                {
                    days = WXY.M(data, offset);
                    // Minutes × 60 × 1000 gives milliseconds; in the return below, × 10000
                    // (0x2710) turns them into ticks.
                    milliseconds = WXY.M(data, offset + 2) * 60 * 0x3e8;
                }
                else
                {
                    days = WXY.c(data, offset);
                    milliseconds = WXY.c(data, offset + 2) * 60 * 0x3e8;
                }
                return new DateTime((TicksAt1900 + (TicksPerDay * days)) + (milliseconds * 0x2710L));
            }
            catch (Exception exception)
            {
                throw new WRj(0, Xz.eP(exception));
            }
        }

        /// <summary>
        /// Datetime: a day count at offset and a time count at offset + 4, read with WXY.K for
        /// newer versions and WXY.F for older ones, both added to TicksAt1900.
        /// </summary>
        public DateTime K( byte[] data,  int offset,  long tdsVersion)
        {
        	int days;
        	int milliseconds;
            try {
            if (tdsVersion >= WRl.dmf) {
                days = WXY.K(data, offset);
                // The time count is in 1/300 second, so × 10 / 3 gives milliseconds, and the + 1
                // rounds: 300 becomes 1000 ms, 1 becomes 3 ms and 2 becomes 7 ms.
                milliseconds = ((WXY.K(data, offset + 4) * 10) + 1) / 3;
            }
            else {
                days = WXY.F(data, offset);
                milliseconds = ((WXY.F(data, offset + 4) * 10) + 1) / 3;
            }
            return new DateTime((TicksAt1900 + (TicksPerDay * days)) + (milliseconds * 0x2710L));
            }
            catch (Exception exception) {
                throw new WRj(0, Xz.eP(exception));
            }
        }

        /// <summary>
        /// Block of 3, 4 or 5 time bytes chosen by scale as in H, followed by three little-endian
        /// day bytes counted from DateTime tick zero. An offsetMinutes of -1 adds nothing; any
        /// other value is cast to short and added as minutes.
        /// </summary>
        public DateTime v(byte[] data, int offset, short scale, int offsetMinutes)
        {
            long byte0;
            long byte1;
            long byte2;
            DateTime time;
            try
            {
                long ticks;
                int dateOffset;
                if (scale <= 2)
                {
                    byte0 = 0xffL & data[offset];
                    byte1 = 0xff00L & (data[offset + 1] << 8);
                    byte2 = 0xff0000L & (data[offset + 2] << 0x10);
                    dateOffset = offset + 3;
                    ticks = ((byte0 | byte1) | byte2);
                }
                else if (scale <= 4)
                {
                    byte0 = 0xffL & data[offset];
                    byte1 = 0xff00L & (data[offset + 1] << 8);
                    byte2 = 0xff0000L & (data[offset + 2] << 0x10);
                    long byte3 = 0xff000000L & (data[offset + 3] << 0x18);
                    ticks = (((byte0 | byte1) | byte2) | byte3);
                    dateOffset = offset + 4;
                }
                else
                {
                    byte0 = 0xffL & data[offset];
                    byte1 = 0xff00L & (data[offset + 1] << 8);
                    byte2 = 0xff0000L & (data[offset + 2] << 0x10);
                    long byte3 = 0xff000000L & (data[offset + 3] << 0x18);
                    long byte4 = 0xff00000000L & ((long)data[offset + 4] << 0x20);
                    ticks = ((((byte0 | byte1) | byte2) | byte3) | byte4);
                    dateOffset = offset + 5;
                }
                ticks = ((long)(ticks * Math.Pow(10.0, 7 - scale))) * 100L;
                long dayByte0 = 0xffL & data[dateOffset];
                long dayByte1 = 0xff00L & (data[dateOffset + 1] << 8);
                long dayByte2 = 0xff0000L & (data[dateOffset + 2] << 0x10);
                int days = (int)((dayByte0 | dayByte1) | dayByte2);
                // Example: scale 7, time 0, days 1 and offsetMinutes 60 give TicksPerDay + 60 ×
                // TicksPerMinute, one day and one hour after tick zero.
                ticks = ((ticks / 100L) + (days * TicksPerDay)) + ((offsetMinutes != -1) ? (((short)offsetMinutes) * TicksPerMinute) : 0L);
                time = new DateTime(ticks);
            }
            catch (Exception exception)
            {
                throw new WRj(0, Xz.eP(exception));
            }
            return time;
        }

        /// <summary>
        /// Builds a Guid from 16 bytes at offset: the first four as a little-endian int, the next
        /// two pairs as little-endian shorts, and the last eight in order. This is the same layout
        /// new Guid(byte[]) uses. The array must hold offset + 16 bytes.
        /// </summary>
        public Guid bb(byte[] data,  int offset)
        {
            int first = (int)((((0xff000000L & (data[offset + 3] << 0x18)) | (0xff0000 & (data[offset + 2] << 0x10))) | (0xff00 & (data[offset + 1] << 8))) | (0xff & data[offset]));
            short second = (short)((0xff00 & (data[offset + 5] << 8)) | (0xff & data[offset + 4]));
            short third = (short)((0xff00 & (data[offset + 7] << 8)) | (0xff & data[offset + 6]));
            return new Guid(first, second, third, data[offset + 8], data[offset + 9], data[offset + 10], data[offset + 11], data[offset + 12], data[offset + 13], data[offset + 14], data[offset + 15]);
        }

        /// <summary>
        /// Primitive operations supplied by subclasses; every decoder above is built on them. PP
        /// has two overloads, one taking a byte array target and one taking a WXg.
        /// </summary>
        public abstract void tA();
        public abstract bool og();
        public abstract int oQ();
        public abstract int oE();
        public abstract int oz();
        public abstract int tI();
        public abstract long th();
        public abstract float tV();
        public abstract double tC();
        public abstract int tw();
        public abstract int tU();
        public abstract int ts();
        public abstract long tk();
        public abstract float tP();
        public abstract double ty();
        public abstract byte[] XX(int length);
        public abstract byte[] PP(int length, byte[] target);
        public abstract String Pk(int length, Encoding encoding);
        public abstract byte[] PP(int length, WXg buffer);
        public abstract void tn();
    }
}
