/*
 * Serializes single parameter values into a buffer, with one static writer per value kind, each
 * emitting a prefix or marker followed by payload bytes. The KYP overloads at the top forward
 * directly to the buffer's calls, while the KWU writers first convert the incoming object through
 * KqE or an encoding. Most KWU writers wrap their body in try/catch and rethrow any exception,
 * including a KqY they raised themselves, as a new KqY built by KaK.E, usually with code 20. Null
 * handling varies: some writers throw, most sized ones write a 0, and the character writers write
 * a KqF marker.
 */
using System;
using System.Globalization;
using System.Text;
using ruo240C.Common;
using EvdeFen.Sql.Impl;

namespace ruo240C {
    internal class Kqs {
        /// <summary>
        /// Hands the array to uV unchanged; the KYP forwarders below likewise add no prefix and no
        /// null check.
        /// </summary>
        public static void I (KYP c, byte[] d) {
            c.uV(d);
        }

        public static void x (KYP c, int d) {
            c.iQ (d);
        }

        public static void p (KYP c, int d) {
            c.iZ(d);
        }

        /// <summary>
        /// The mask keeps only the low 32 bits before the cast, e.g. 0x100000005 becomes 5 and
        /// 4294967295 becomes -1 as an int.
        /// </summary>
        public static void S (KYP c, long d) {
            c.iZ((int)(0xFFFFFFFF & d));
        }

        public static void G (KYP c, byte d) {
            c.ia(d);
        }

        /// <summary>
        /// The string is encoded with Kqv.l through KWU.I, and the bytes are passed on with no
        /// length prefix.
        /// </summary>
        public static void A (KYP c, string d) {
            byte[] t = KWU.I(d, Kqv.l);
            c.uV(t);
        }

        /// <summary>
        /// Writes a short length prefixed byte stream to this buffer.
        /// </summary>
        public static void q (KWU c, string d) {
            // The prefix is d.Length, a count of UTF-16 chars rather than of encoded bytes; a null
            // string gets a 0 prefix and no payload call, the same prefix an empty string gets.
            if (d != null) {
                c.ia(d.Length);
                c.D(d);
            } else {
                c.ia(0);
            }
        }

        /// <summary>
        /// Writes a int length prefixed byte stream to this buffer.
        /// </summary>
        public static void b (KWU c, string d) {
            if (d != null) {
                // Same layout as q, except the prefix goes through iQ instead of ia.
                c.iQ(d.Length);
                c.D(d);
            } else {
                // Null writes a zero int-width prefix, the same width as the non-null branch.
                c.iQ(0);            
            }
        }

        /// <summary>
        /// Rejects a NULLTYPE value, which is not supported.
        /// </summary>
        public static void E (KWU c, object d) {
            // The throw is unconditional and neither argument is read; the inner KqY with code 1
            // is caught at once and rethrown as code 20, so callers only ever see code 20.
            try {
                throw new KqY(1, ErrorMessages.r("TYPE_NULLTYPE"));
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a byte to this buffer.
        /// </summary>
        public static void k (KWU c, object d) {
            try {
                // The explicit null check selects the ErrorMessages.v message naming INT1; because
                // it is thrown inside the try, it is also rewrapped with code 20.
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("INT1"));
                }
                int h = KqE.C(d);
                c.ia(h);
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a bit to this buffer.
        /// </summary>
        public static void r (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("BIT"));
                }
                // true is sent as 1 and false as 0, through the same ia call that the INT1 writer
                // uses.
                bool h = KqE.S(d);
                c.ia(h ? 1 : 0);
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a short to this buffer.
        /// </summary>
        public static void f (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("INT2"));
                }
                // Same conversion as the INT1 writer; only the buffer call differs, with iQ here
                // and iZ in the INT4 writer.
                int h = KqE.C(d);
                c.iQ(h);
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes an int to this buffer.
        /// </summary>
        public static void W (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("INT4"));
                }
                int h = KqE.C(d);
                c.iZ(h);
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }            
        }

        /// <summary>
        /// Writes a datetim4 integer to this buffer.
        /// </summary>
        public static void v (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("DATETIM4"));
                }
                DateTime date = KqE.dF(d);
                // Out-of-range dates cannot be written in the fixed width and are rejected.
                if (KqE.dq(date)) {
                    throw new KqY(20, ErrorMessages.m(d, "DATETIM4"));
                } else {
                    // The nullable DATETIME writer handles a date flagged by KqE.dq differently:
                    // it writes a 0 byte instead of raising an error.
                    byte[] l = KqE.q(date);
                    c.uV(l);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }             
        }

        /// <summary>
        /// Writes an IEEE754 real (java.lang.Float) to this buffer.
        /// </summary>
        public static void uI (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("FLT4"));
                }
                // The double from KqE.dX is narrowed to float before writing, so digits beyond
                // float precision are lost; e.g. 0.1 reads back as 0.100000001490116.
                float l = (float)KqE.dX(d);
                c.n(l);
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }            
        }

        /// <summary>
        /// Writes a MONEY value to this buffer.
        /// </summary>
        public static void uu (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("MONEY"));
                }
                // Non-null values also fail; null and non-null differ only in the message, which
                // comes from ErrorMessages.v for null and ErrorMessages.r otherwise.
                throw new KqY(20, ErrorMessages.r("MONEY"));
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }             
        }

        /// <summary>
        /// Writes a datetime to this buffer.
        /// </summary>
        public static void ux (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("DATETIME"));
                }
                DateTime date = KqE.dF(d);
                // KqE.dj does for DATETIME what KqE.dq does for DATETIM4, and KqE.O takes the
                // place of KqE.q for the bytes.
                if (KqE.dj(date)) {
                    throw new KqY(20, ErrorMessages.m(d, "DATETIME"));
                } else {
                    byte[] l = KqE.O(date);
                    c.uV(l);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }             
        }

        /// <summary>
        /// Writes an IEEE754 double (java.lang.Double) to this buffer.
        /// </summary>
        public static void uo (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("FLT8"));
                }
                double l = KqE.dX(d);
                c.E(l);
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }             
        }

        /// <summary>
        /// Writes a 4 byte MONEY value to this buffer.
        /// </summary>
        public static void up (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("MONEY4"));
                }
                // As in the MONEY writer, any non-null value ends in a KqY.
                throw new KqY(20, ErrorMessages.r("MONEY4"));
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }             
        }

        /// <summary>
        /// Writes a long integer to this buffer.
        /// </summary>
        public static void uN (KWU c, object d) {
            try {
                if (d == null) {
                    throw new KqY(20, ErrorMessages.v("INT8"));
                }
                // KqE.dE yields a long, so the full 64-bit value reaches ud without going through
                // the int conversion that the smaller writers use.
                long l = KqE.dE(d);
                c.ud(l);
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a GUID value to this buffer.
        /// </summary>
        public static void uT (KWU c, object d) {
            try {
                if (d == null) {
                    c.ia(0x00);
                } else {
                    byte[] guid = KqE.dd(d);
                    // 0x10 is 16, the only array length the check below accepts.
                    c.ia(0x10);
                    if (guid.Length != 16) {
                        throw new KqY(20, ErrorMessages.m(d, "GUID"));
                    }
                    c.uV(guid);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes the specified integer type to this buffer.
        /// </summary>
        public static void E (KWU c, int d, short e ,short f, object g) {
            try {
                if (g == null) {
                    c.ia(0);
                } else {
                    // d is written first and then selects the payload width: 1, 2, 4 or 8.
                    c.ia(d);
                    switch (d) {
                        case 0x01: {
                            int val = KqE.C(g);
                            // Masking keeps the low 8 bits, e.g. 300 becomes 44 and -1 becomes
                            // 255.
                            c.ia(val & 0xFF);
                            break;
                        }
                        case 0x02: {
                            int val = KqE.C(g);
                            // Masking keeps the low 16 bits, e.g. -1 becomes 65535 and 70000
                            // becomes 4464.
                            c.iQ(val & 0xFFFF);
                            break;
                        }
                        case 0x04: {
                            int val = KqE.C(g); 
                            c.iZ(val);
                            break;
                        }
                        case 0x08: {
                            // Width 8 is the only branch that converts through KqE.dE, so values
                            // outside the int range survive only here.
                            long val = KqE.dE(g);
                            c.ud(val);
                            break;
                        }
                        default: {
                            // Any other width raises code 16, which the catch below rewraps as
                            // code 20.
                            throw new KqY(16, ErrorMessages.r("int(" + d + ")"));
                        }
                    }
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }             
        }

        /// <summary>
        /// Writes a DECIMAL_N or NUMERIC_N value to this buffer.
        /// </summary>
        public static void q (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0);
                } else {
                    // Only null can be written; any value raises a KqY.
                    throw new KqY(20, ErrorMessages.r("DECIMALTYPE and NUMERICTYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }            
        }

        /// <summary>
        /// Writes a BIT_N value to this buffer.
        /// </summary>
        public static void I (KWU c, int d, object e) {
            try {
                if (e == null) {
                    c.ia(0);
                } else {
                    // Unlike the BIT writer, this one accepts null and writes it as a single 0; a
                    // value writes d, then 1 or 0.
                    bool val = KqE.S(e);
                    c.ia(d);
                    c.ia(val ? 1 : 0);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a DECIMAL_N or NUMERIC_N value to this buffer.
        /// </summary>
        public static void j (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0);
                } else {
                    byte scale = 16;
                    bool isNegative = false;
                    int length = 0;
                    // The cast unboxes, so g must hold a decimal; any other boxed type throws
                    // InvalidCastException, which the catch rewraps as code 20.
                    decimal dec = (decimal)g;
                    // decimal.GetBits returns the 96-bit integer in elements 0 to 2, and the sign
                    // and scale in element 3; the sign is bit 31, which is why a negative int
                    // means a negative value.
                    int[] decOne = decimal.GetBits(dec);
                    length = 29;
                    isNegative = (decOne[3] < 0);
                    // The shift and mask read the scale from bits 16 and up, e.g. 1.25 has scale 2
                    // and integer 125.
                    int scale1 = (decOne[3] >> 16) & 0x1F;

                    if (scale1 > f) {
                        // A scale larger than f is cut by Math.Round, which by default rounds half
                        // to even: with f = 2, 1.2345 becomes 1.23 and 1.225 becomes 1.22.
                        dec = Math.Round(dec, f);
                        decOne = decimal.GetBits(dec);
                    } else {
                        if (scale1 < f) {
                            // Currently digits are stored as a string object, so to increase the
                            // scale the easiest is to add '0' at the right hand side.
                            String newSig = dec.ToString(CultureInfo.InvariantCulture.NumberFormat);
                            // With 1.5 and f = 3, diff is 2 and the text becomes 1.500, which
                            // parses back as the integer 1500 at scale 3; an integer 7 first gets
                            // a point, giving 7.00 for f = 2.
                            int diff = f - scale1;
                            StringBuilder sb1 = new StringBuilder();
                            sb1.Append(newSig);
                            if (newSig.IndexOf('.') < 0) {
                                sb1.Append(".");
                            }
                            while (diff-- > 0) {
                                sb1.Append("0");
                            }
                            dec = decimal.Parse(sb1.ToString(), System.Globalization.NumberStyles.AllowLeadingSign
                                | System.Globalization.NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture.NumberFormat);
                            decOne = decimal.GetBits(dec);
                        }
                    }

                    // length is fixed at 29 above, so this chain always settles on 16 payload
                    // bytes, and the byte written next is 17.
                    if (length >= 1 && length <= 9) {
                        scale = 4;
                    } else {
                        if (length >= 10 && length <= 19) {
                            scale = 8;
                        } else {
                            if (length >= 20 && length <= 28) {
                                scale = 12;
                            } else {
                                if (length >= 29 && length <= 38) {
                                    scale = 16;
                                }
                            }
                        }
                    }
                    // DB precision + sign byte
                    c.ia(scale + 1);
                    // The sign byte is 1 for zero or positive values and 0 for negative ones,
                    // using the sign read before any rounding or padding.
                    c.ia(isNegative ? 0 : 1);
                    // The three integer words from GetBits go to KYx.y at offsets 0, 4 and 8; this
                    // method does not touch bytes 12 to 15 of the 16-byte array, so they stay
                    // zero.
                    byte[] bytes = new byte[scale];
                    KYx.y(bytes, 0, decOne[0]);
                    KYx.y(bytes, 4, decOne[1]);
                    KYx.y(bytes, 8, decOne[2]);
                    c.uV(bytes);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a FLT<i>n</i> value to this buffer.
        /// </summary>
        public static void O (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0);
                } else {
                    double flt = KqE.dX(g);
                    // Only a d of 4 selects the float form; every other d, not just 8, writes 8
                    // and then the full double through E.
                    if (d == 4) {
                        c.ia(4);
                        c.n((float)flt);
                    } else {
                        c.ia(8);
                        c.E(flt);
                    }
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a MONEY<i>N</i> value to this buffer.
        /// </summary>
        public static void L (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0);
                } else {
                    throw new KqY(20, ErrorMessages.r("MONEYNTYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a DATETIME<i>N</i> value to this buffer.
        /// </summary>
        public static void I (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0x00);
                } else {
                    // For a ti whose uS() returns 2, the DateTime conversion is skipped, and the
                    // first eight bytes from KqE.L are written directly.
                    if (g is ruo240r.ti && ((ruo240r.ti)g).uS() == 2) {
                        byte[] l = KqE.L((ruo240r.ti)g);
                        int tdsLength = 0x08;
                        c.ia(tdsLength);
                        c.wV(l, 0, tdsLength);
                    } else {
                        DateTime date = KqE.dF(g);
                        byte[] l;
                        int tdsLength;
                        // smalldatetime
                        if (d == 4) {
                            // Here an out-of-range date gets the same single 0 byte that null
                            // gets, rather than the error the DATETIM4 writer raises.
                            if (KqE.dq(date)) {
                                c.ia(0x00);
                                return;
                            }
                            l = KqE.q(date);
                            tdsLength = 0x04;
                        }
                        // datetime
                        else {
                            // The same rule applies to any d other than 4, with the check done by
                            // KqE.dj and the encoding by KqE.O.
                            if (KqE.dj(date)) {
                                c.ia(0x00);
                                return;
                            }
                            l = KqE.O(date);
                            tdsLength = 0x08;
                        }
                        c.ia(tdsLength);
                        c.wV(l, 0, tdsLength);
                    }
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a TIME value to this buffer.
        /// </summary>
        public static void uY (KWU c, object d) {
            try {
                if (d == null) {
                    c.ia(0x00);
                } else {
                    DateTime time = KqE.dF(d);
                    // A time flagged by KqE.dV is written like null, as one 0 byte.
                    if (KqE.dV(time)) {
                        c.ia(0x00);
                        return;
                    }
                    byte[] t = KqE.j(time);
                    // The tag and the slice count are both 3, so wV is asked for only the first
                    // three bytes of the result from KqE.j.
                    c.ia(0x03);
                    c.wV(t, 0, 0x03);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a TIME_N value to this buffer.
        /// </summary>
        public static void H (KWU c, int d, short e, object f) {
            try {
                if (f == null) {
                    c.ia(0x00);
                } else {
                    DateTime time = KqE.dF(f);
                    // e is forwarded to KqE.b, and d is written as the tag before the whole array.
                    byte[] t = KqE.b(time, e);
                    c.ia(d);
                    c.uV(t);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a DATETIME_N value to this buffer.
        /// </summary>
        public static void v (KWU c, int d, short e, object f) {
            try {
                if (f == null) {
                    c.ia(0x00);
                } else {
                    DateTime date = KqE.dF(f);
                    if (KqE.dV(date)) {
                        c.ia(0x00);
                        return;
                    }
                    // Both parts are computed first, but d2 from KqE.b is written before t from
                    // KqE.j; e only affects d2.
                    byte[] t = KqE.j(date);
                    byte[] d2 = KqE.b(date, e);
                    c.ia(d);
                    c.uV(d2);
                    c.uV(t);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a DATETIMEOFFSET<i>N</i> value to this buffer.
        /// </summary>
        public static void b (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0x00);
                } else {
                    // Only null can be written here; this writer and the CHAR, VARCHAR, BINARY and
                    // VARBINARY writers after it throw for any value.
                    throw new KqY(20, ErrorMessages.r("DATETIMEOFFSETNTYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a string to this buffer. If the given string is
        /// <code>null</code>, its length is 0.
        /// </summary>
        public static void S (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0x00);
                } else {
                    throw new KqY(20, ErrorMessages.r("CHARTYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a string to this buffer. If the given string is
        /// <code>null</code>, its length is 0.
        /// </summary>
        public static void C (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0x00);
                } else {
                    throw new KqY(20, ErrorMessages.r("VARCHARTYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a binary value to this buffer. If the given value is
        /// <code>null</code>, its length is 0.
        /// </summary>
        public static void dE (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0x00);
                } else {
                    throw new KqY(20, ErrorMessages.r("BINARYTYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a varbinary value to this buffer. If the given value is
        /// <code>null</code>, its length is 0.
        /// </summary>
        public static void dd (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0x00);
                } else {
                    throw new KqY(20, ErrorMessages.r("VARBINARYTYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Write a BIG_CHAR_TYPE value to this buffer.
        /// </summary>
        public static void H (KWU c, long d, int e, short f, short g, object h) {
            try {
                // The long form needs both a d of at least KqF.o and an e of exactly 0xFFFF
                // (65535); a large d with an e of 8000 still takes the truncating short form.
                bool isShileh = (d >= KqF.o) && (e == 0xFFFF);
                if (h == null) {
                    if (isShileh) {
                        c.uV(KqF.dmd);
                    } else {
                        c.uV(KqF.dmb);
                    }
                } else {
                    byte[] buf = KqE.b(h);
                    if (isShileh) {
                        // In the long form, KqF.Y goes through ud, then the byte count through iZ,
                        // then the bytes, and finally a trailing uw(0).
                        c.ud(KqF.Y);
                        c.iZ(buf.Length);
                        c.uV(buf);
                        c.uw(0);
                    } else {
                        // The short form truncates without error: with e = 10 and 15 bytes, the
                        // prefix is 10 and only the first 10 bytes go out.
                        if (buf.Length > e) {
                            c.iQ(e);
                            c.wV(buf, 0, e);
                        } else {
                            c.iQ(buf.Length);
                            c.uV(buf);
                        }
                    }

                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Write a BIG_CHAR_TYPE value to this buffer.
        /// </summary>
        public static void H (KWU c, long d, KzR collation, int e, short f, short g, object h) {
            try {
                bool isShileh = (d >= KqF.o) && (e == 0xFFFF);
                if (h == null) {
                    if (isShileh) {
                        c.uV(KqF.dmd);
                    } else {
                        c.uV(KqF.dmb);
                    }
                } else {
                    string stringValue = KqE.I(h);
                    byte[] buf;
                    // The collation's own encoding is used when one is given; otherwise the string
                    // is encoded with Kqv.t. The framing below matches the overload without a
                    // collation.
                    if (collation != null) {
                        buf = collation.W(stringValue);
                    } else {
                        buf = KWU.I(stringValue, Kqv.t);
                    }
                    if (isShileh) {
                        c.ud(KqF.Y);
                        c.iZ(buf.Length);
                        c.uV(buf);
                        c.uw(0);
                    } else {
                        if (buf.Length > e) {
                            c.iQ(e);
                            c.wV(buf, 0, e);
                        } else {
                            c.iQ(buf.Length);
                            c.uV(buf);
                        }
                    }

                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Write a CHAR value to this buffer.
        /// </summary>
        public static void dX (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.uV(KqF.dmb);
                } else {
                    byte[] buf = KqE.b(g);
                    // newbuf is always d bytes long, so shorter input is padded with zero bytes
                    // and longer input is cut; e.g. with d = 5, 3 bytes gain two zeros and 8 bytes
                    // keep only the first 5.
                    byte[] newbuf = new byte[d];
                    int i = 0;
                    while (i < buf.Length && i < newbuf.Length) {
                        newbuf[i] = buf[i];
                        i++;
                    }
                    // The prefix is d rather than the source length, so it matches newbuf.
                    c.iQ(d);
                    c.uV(newbuf);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Write a CHAR value to this buffer.
        /// </summary>
        public static void v (KWU c, KzR collation, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.uV(KqF.dmb);
                } else {
                    string stringValue = KqE.I(g);
                    byte[] buf;
                    if (collation != null) {
                        buf = collation.W(stringValue);
                    } else {
                        buf = KWU.I(stringValue, Kqv.t);
                    }
                    c.iQ(d);
                    // Padding here uses ASCII spaces instead of the zero bytes used by dX; e.g. d
                    // = 6 with abc encoded as 3 bytes adds 3 spaces, and input of d bytes or more
                    // is cut to d.
                    if (buf.Length >= d) {
                        c.wV(buf, 0, d);
                    } else {
                        c.uV(buf);
                        int i = d - buf.Length;
                        byte[] space = new byte[i];
                        int j = 0;
                        while (j < i) {
                            space[j] = (byte)' ';
                            j++;
                        }
                        c.uV(space);
                    }
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes an XML value to this buffer. If the given string is
        /// <code>null</code>, its length is 0.
        /// </summary>
        public static void v (KWU c, long d, int e, short f, short g, object h, bool i) {
            try {
                bool isShileh = (d >= KqF.o) && (e == 0xFFFF);
                if (h == null) {
                    if (isShileh) {
                        c.uV(KqF.dmd);
                    } else {
                        c.uV(KqF.dmb);
                    }
                } else {
                    string stringValue = KqE.I(h);
                    byte[] buf = KWU.I(stringValue, Kqv.l);
                    if (isShileh) {
                        // i chooses what ud receives: KqF.Y when i is true, or the actual byte
                        // count when it is false.
                        if (i) {
                            c.ud(KqF.Y);
                        } else {
                            c.ud(buf.Length);
                        }
                        // An empty encoding skips the chunk, so only the ud value and the trailing
                        // uw(0) are written.
                        if (buf.Length > 0) {
                            c.iZ(buf.Length);
                            c.uV(buf);
                        }
                        c.uw(0);
                    } else {
                        if (buf.Length > e) {
                            c.iQ(e);
                            c.wV(buf, 0, e);
                        } else {
                            c.iQ(buf.Length);
                            c.uV(buf);
                        }
                    }
                }
            } catch (System.Exception ex) {
                // This is the only writer here that rewraps errors with code 0 instead of 20.
                throw new KqY(0, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a properly typed big varchar parameter to this buffer.
        /// </summary>
        public static void dF (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.uV(KqF.dmb);
                } else {
                    string stringValue = KqE.I(g);
                    // The encoding is always Kqv.l, with no collation and no Kqv.t.
                    byte[] buf = KWU.I(stringValue, Kqv.l);
                    c.iQ(d);
                    if (buf.Length >= d) {
                        c.wV(buf, 0, d);
                    } else {
                        c.uV(buf);
                        int i = d - buf.Length;
                        byte[] space = new byte[i];
                        int j = 0;
                        // Padding goes in pairs of a space byte and a zero byte, e.g. d = 8 with 4
                        // encoded bytes adds two pairs.
                        while (j < i) {
                            space[j] = (byte)' ';
                            space[j+1] = (byte)0;
                            j += 2;
                        }
                        c.uV(space);
                    }
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Always throws, whatever the arguments; the code 1 error is caught at once and rethrown
        /// as code 20.
        /// </summary>
        public static void dN (KWU c, int d, short e, short f, object g) {
            try {
                throw new KqY(1, ErrorMessages.r("XMLTYPE"));
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Same unconditional failure as dN, but with the UDTTYPE message.
        /// </summary>
        public static void dq (KWU c, int d, short e, short f, object g) {
            try {
                throw new KqY(1, ErrorMessages.r("UDTTYPE"));
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        /// <summary>
        /// Writes a properly typed big varchar parameter to this buffer.
        /// </summary>
        public static void G (KWU c, KzR collation, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    // Null writes a single 0 instead of a KqF marker, and a value is written in
                    // full through iZ, with no truncation to d.
                    c.ia(0);
                } else {
                    string stringValue = KqE.I(g);
                    byte[] buf;
                    if (collation != null) {
                        buf = collation.W(stringValue);
                    } else {
                        buf = KWU.I(stringValue, Kqv.t);
                    }
                    c.iZ(buf.Length);
                    c.uV(buf);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }
        
        /// <summary>
        /// Writes an IMAGE value to this buffer.
        /// </summary>
        public static void dj (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    // Null is the only accepted input, and it is written as the KqF.dmc marker
                    // instead of the dmb marker the character writers use.
                    c.uV(KqF.dmc);
                } else {
                    throw new KqY(1, ErrorMessages.r("IMAGETYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }
        
        /// <summary>
        /// Writes an int length prefixed string value to this buffer.
        /// </summary>
        public static void dV (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    c.ia(0x00);
                } else {
                    string stringValue = KqE.I(g);
                    byte[] buf = KWU.I(stringValue, Kqv.l);
                    // Same frame as G, but the encoding is always Kqv.l.
                    c.iZ(buf.Length);
                    c.uV(buf);
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }

        public static void dT (KWU c, int d, short e, short f, object g) {
            try {
                if (g == null) {
                    // Null goes through uw instead of ia, unlike the other nullable writers.
                    c.uw(0x00);
                } else {
                    throw new KqY(20, ErrorMessages.r("SSVARIANTTYPE"));
                }
            } catch (System.Exception ex) {
                throw new KqY(20, KaK.E(ex));
            }
        }
    }
}
