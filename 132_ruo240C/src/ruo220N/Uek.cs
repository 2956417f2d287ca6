/*
 * Decodes column values from a stream of length-prefixed binary fields into .NET objects:
 * integers, floats, decimals, money, bit, GUID bytes, date and time buffers, character and binary
 * data, chunked large values and variant values. Subclasses supply the primitive stream reads
 * through the abstract members, and most readers here choose between two sets of them by comparing
 * the version argument with UYa.k. When a column has its E flag set, the value is read as a
 * length-prefixed block, decrypted through the shared cipher, and column.d and column.Q are reset
 * to describe the decrypted buffer. Conversion methods such as cb, cE, cw and pA later turn the
 * raw byte buffers into DateTime, TimeSpan and decimal values. Most readers rewrap any failure as
 * a plain System.Exception carrying Sc.jH's text, so callers see that type even when a UYz was
 * thrown inside.
 */
namespace ruo220N {
    /// <summary>
    /// Abstract base for value readers: it owns no stream position itself and consumes bytes only
    /// through the abstract primitives, so every read method advances whatever stream the subclass
    /// wraps and must be called in the same order the fields appear.
    /// </summary>
    internal abstract class Uek : USe {
        /// <summary>
        /// Scratch buffer reused by pu to receive the eight-byte chunked-value header through gX,
        /// so that header check allocates nothing per value; only its first eight bytes are used.
        /// </summary>
        private byte[] plpLengthBuffer;
        /// <summary>
        /// One decryptor shared by every encrypted-column path; each of them hands it the caller's
        /// key together with the bytes read by yO.
        /// </summary>
        private UYw cipher;

        /// <summary>
        /// The primitives come in pairs: Fc, FM, Fz, rl and rQ serve the branch where version is at
        /// least UYa.k, while rp, rg, ru, rA and rW serve older versions; FV is used wherever the
        /// format holds a single byte, whether a one-byte length or a one-byte value.
        /// </summary>
        public abstract void Or();
        public abstract bool Fe();
        public abstract int FV();
        public abstract int Fc();
        public abstract int FX();
        public abstract int FM();
        public abstract long Fz();
        public abstract float rl();
        public abstract double rQ();
        public abstract int rp();
        public abstract int rJ();
        public abstract int rg();
        public abstract long ru();
        public abstract float rA();
        public abstract double rW();
        public abstract byte[] yO(int count);
        public abstract byte[] gX(int count, byte[] buffer, int offset);
        public abstract string Dr(int count, System.Text.Encoding encoding);
        public abstract byte[] DX(int count, UFb column);
        public abstract void OO();
        public abstract int Oe();

        /// <summary>
        /// Sets up the per-instance header buffer and cipher so that no read path has to create
        /// them later.
        /// </summary>
        protected Uek() {
            this.plpLengthBuffer = new byte[20];
            cipher = new UYw();
        }

        /// <summary>
        /// Always returns null without consuming any bytes, whatever the version.
        /// </summary>
        public object C(long version) {

            object value = null;
            return value;
        }

        /// <summary>
        /// Reads a single value through FV and narrows it to byte; variant base type 48 is routed
        /// here.
        /// </summary>
        public object a(long version) {
            try {
                return (byte)this.FV();
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Only the lowest bit of the byte decides the result, so 1 and 3 both give true while 2
        /// gives false.
        /// </summary>
        public object U(long version) {
            try {
                return (1 & this.FV()) > 0;
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Reads a 16-bit value with rp on versions below UYa.k and with Fc otherwise, then casts
        /// the result to short.
        /// </summary>
        public object L(long version) {
            try {
                return (version < UYa.k) ? (short)rp() : (short)this.Fc();
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Returns a 32-bit int using rg below UYa.k and FM otherwise; shares the version split
        /// used by the other fixed-size readers.
        /// </summary>
        public object j(long version) {
            try {
                return (version < UYa.k) ? rg() : this.FM();
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Returns four raw bytes with no conversion; the variant reader for base type 58 then
        /// converts them with cb, starting at column.d.
        /// </summary>
        public object w(UFb column) {
            try {
                byte[] data = this.DX(4, column);
                return data;
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Picks rA or rl by version; the float cast keeps the boxed type a float regardless of
        /// which primitive produced the value.
        /// </summary>
        public object s(long version) {
            try {
                return (version < UYa.k) ? (float)rA() : (float)rl();
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Eight-byte money with no length prefix; delegates to ReadMoney so the scaling by 10000
        /// stays in one place.
        /// </summary>
        public object R(long version) {
            object value = this.ReadMoney(version, 8);
            return value;
        }

        /// <summary>
        /// Returns eight raw bytes; variant base type 61 converts them afterwards with cE.
        /// </summary>
        public object x(UFb column) {
            try {
                byte[] data = this.DX(8, column);
                return data;
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        public object B(long version) {
            try {
                return (version < UYa.k) ? (double)rW() : (double)rQ();
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Four-byte money with no length prefix, sharing ReadMoney with the length-prefixed path.
        /// </summary>
        public object o(long version) {
            object value = this.ReadMoney(version, 4);
            return value;
        }

        /// <summary>
        /// Returns a 64-bit long from ru or Fz depending on version.
        /// </summary>
        public object G(long version) {
            try {
                return (version < UYa.k) ? ru() : this.Fz();
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// For encrypted columns the decrypted bytes are returned as they are, with no 16-byte
        /// check; otherwise a one-byte length is read first and validated by C.
        /// </summary>
        public byte[] m(UFb column, byte[] key) {
            if ((column != null) && column.E) {
                int encryptedLength = this.Fc();
                byte[] encrypted = yO(encryptedLength);
                byte[] decrypted = cipher.G(key, encrypted);
                column.d = 0;
                column.Q = decrypted.Length;
                return decrypted;
            }

            int length = this.FV();
            return C(column, length);
        }

        /// <summary>
        /// Accepts only a length of 0, which yields null, or 16, which reads the bytes through DX;
        /// any other length raises UYz code 20, which the catch then rewraps as a plain exception.
        /// </summary>
        public byte[] C(UFb column, int length) {
            try {
                if (length == 0)
                    return null;

                if (length == 16)
                    return this.DX(length, column);

                throw new UYz(20, ErrorMessages.R(length, "GUIDTYPE"));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Reads an integer whose width comes from its length prefix and boxes it with the matching
        /// type, so a 2-byte value arrives as short and an 8-byte one as long.
        /// </summary>
        public object w(UFb column, byte[] key, long version) {
            try {
                // The encrypted branch reads its own length through Fc, so no FV length byte
                // precedes an encrypted value.
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    // An empty or null decryption result stands for a null value here, unlike the
                    // other encrypted readers, which return the buffer.
                    if ((decrypted == null) || (decrypted.Length == 0))
                        return null;

                    int size = decrypted.Length;
                    // The whole decrypted buffer is decoded as one number, using USF.j below UYa.k
                    // and USF.C otherwise, before it is narrowed by size; a 4-byte buffer
                    // therefore returns (int)value.
                    long value = (version < UYa.k) ? USF.j(decrypted, 0, size) : USF.C(decrypted, 0, size);

                    if (size == 1)
                        return (byte)value;

                    if (size == 2)
                        return (short)value;

                    if (size == 4)
                        return (int)value;

                    if (size == 8)
                        return value;

                    throw new UYz(1, ErrorMessages.j("INT(" + size + ")"));
                }

                // Plain path: a one-byte length of 0 means null, and lengths 1, 2, 4 and 8 select
                // the same primitives as the fixed-size readers a, L, j and G.
                int length = this.FV();
                if (length == 0) {
                    return null;
                }

                if (length == 1) {
                    return (byte)this.FV();
                }

                if (length == 2) {
                    return (version < UYa.k) ? (short)rp() : (short)this.Fc();
                }

                if (length == 4) {
                    return (version < UYa.k) ? rg() : this.FM();
                }

                if (length == 8) {
                    return (version < UYa.k) ? ru() : this.Fz();
                }

                throw new UYz(1, ErrorMessages.j("INT(" + length + ")"));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Always throws: UYz code 20 is raised and then rewrapped by the catch below as a plain
        /// System.Exception.
        /// </summary>
        public object P() {
            try {
                throw new UYz(20, ErrorMessages.j("DECIMALTYPE and NUMERICTYPE"));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Bit values accept only a length of 0 or 1; in the encrypted path the decrypted number is
        /// reduced to its lowest bit, so any odd value reads as true.
        /// </summary>
        public object i(UFb column, byte[] key, long version) {
            try {
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    return ((version < UYa.k) ? (1L & USF.j(decrypted, 0, decrypted.Length)) : (1L & USF.C(decrypted, 0, decrypted.Length))) > 0L;
                }

                int length = this.FV();
                if (length == 0) {
                    return null;
                }

                if (length == 1) {
                    return (1 & this.FV()) > 0;
                }

                throw new UYz(1, ErrorMessages.j("BIT(" + length + ")"));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// The encrypted and plain decimal paths must stay in step: ParseDecimal walks a decrypted
        /// buffer by offset, while pg reads the same layout straight from the stream.
        /// </summary>
        public object L(UFb column, byte[] key, long version, short precision, short scale) {
            if ((column != null) && column.E) {                
                int encryptedLength = this.Fc();
                byte[] encrypted = yO(encryptedLength);
                byte[] decrypted = cipher.G(key, encrypted);
                column.d = 0;
                column.Q = decrypted.Length;
                return ParseDecimal(decrypted, version, decrypted.Length, precision, scale);
            }

            int length = this.FV();
            return this.pg(version, length, precision, scale);
        }

        /// <summary>
        /// The first byte is the sign; from UYa.k onward sign 0 means negative, while in the older
        /// layout sign 1 means negative, so the two branches pass opposite tests to the decimal
        /// constructor.
        /// </summary>
        private object ParseDecimal(byte[] data, long version, int length, short precision, short scale) {
            if (version >= UYa.k) {
                if (length == 0)
                    return null;

                int sign = data[0];
                // Length 5 is a sign byte plus one 32-bit word: with low 12345 and scale 2 the
                // result is 123.45.
                if (length == 5) {
                    int low = (int)USF.C(data, 1, 4);
                    return new decimal(low, 0, 0, sign == 0, (byte)scale);
                }

                if (length == 9) {
                    int low = (int)USF.C(data, 1, 4);
                    int mid = (int)USF.C(data, 5, 4);
                    return new decimal(low, mid, 0, sign == 0, (byte)scale);
                }

                // Lengths 13 and 17 supply three words for the 96-bit decimal mantissa; a 17-byte
                // value carries a fourth word, and any nonzero bit there cannot fit in
                // System.Decimal, so OverflowException is thrown.
                if ((length == 13) || (length == 17)) {
                    int low = (int)USF.C(data, 1, 4);
                    int mid = (int)USF.C(data, 5, 4);
                    int high = (int)USF.C(data, 9, 4);
                    if (length == 17) {
                        int overflow = (int)USF.C(data, 13, 4);
                        if (overflow != 0) {
                            throw new System.OverflowException();
                        }
                    }

                    return new decimal(low, mid, high, sign == 0, (byte)scale);
                }
            } else {
                // Older layouts are told apart by total length alone; every case puts the sign
                // first, and for most of them it is a single byte.
                if (length == 0)
                    return null;

                if (length == 2) {
                    int sign = data[0];
                    int value = (int)USF.j(data, 1, 1);
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }

                if (length == 5)
                {
                    int sign = data[0];
                    int value = (int)USF.j(data, 1, 4); 
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }
                
                // Length 6 takes its sign from the first two bytes and its value from the next
                // four, unlike length 5, where the sign is the single first byte.
                if (length == 6) {
                    int sign = (int)USF.j(data, 0, 2);
                    int value = (int)USF.j(data, 2, 4);
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }

                // The eight bytes after the sign are copied into magnitude through nVn.V, and
                // USF.Z scales them; negation is applied afterwards when the sign is 1.
                if (length == 9) {
                    int sign = data[0];
                    byte[] magnitude = new byte[8];
                    nVn.V(data, 1, magnitude, 0, 8);
                    decimal result = USF.Z(magnitude, scale);
                    if (sign == 1) {
                        result = -result;
                    }

                    return result;
                }

                if ((length == 13) || (length == 17)) {
                    int sign = data[0];
                    byte[] magnitude = new byte[length - 1];
                    nVn.V(data, 1, magnitude, 0, length - 1);
                    decimal result = USF.Z(magnitude, scale);
                    if (sign == 1) {
                        result = -result;
                    }

                    return result;

                }

                {
                    // Any other length reaches this block, which treats every byte after the sign
                    // as magnitude, so in the older layout the error below is never reached.
                    int sign = data[0];
                    byte[] magnitude = new byte[length - 1];
                    nVn.V(data, 1, magnitude, 0, length - 1);
                    decimal result = USF.Z(magnitude, scale);
                    if (sign == 1) {
                        result = -result;
                    }

                    return result;
                }                    
            }

            // Reached only from the UYa.k branch when the length is not 0, 5, 9, 13 or 17; the
            // message carries precision, scale and the length that was rejected.
            throw new UYz(1, ErrorMessages.j("DECIMALN(" + precision + ", " + scale + ")VARLEN: " + length));
        }

        /// <summary>
        /// Stream twin of ParseDecimal: the same lengths and sign rules, but each field is consumed
        /// from the stream as it goes, so every case must read exactly length bytes or the next
        /// column would start misaligned.
        /// </summary>
        public object pg(long version, int length, short precision, short scale) {
            if (version >= UYa.k) {
                if (length == 0)
                    return null;

                // The sign byte is read before the length is tested, so even a rejected length has
                // consumed one byte by the time the error below is thrown.
                int sign = this.FV();
                if (length == 5) {
                    int low = this.FM();
                    return new decimal(low, 0, 0, sign == 0, (byte)scale);
                }

                if (length == 9) {
                    int low = this.FM();
                    int mid = this.FM();
                    return new decimal(low, mid, 0, sign == 0, (byte)scale);
                }

                // Words are read low, mid, high in order; for length 17 the fourth word is still
                // consumed before the overflow check, which keeps the stream aligned.
                if ((length == 13) || (length == 17)) {
                    int low = this.FM();
                    int mid = this.FM();
                    int high = this.FM();
                    if (length == 17) {
                        int overflow = this.FM();
                        if (overflow != 0) {
                            throw new System.OverflowException();
                        }
                    }

                    return new decimal(low, mid, high, sign == 0, (byte)scale);
                }                
            } else {
                if (length == 0)
                    return null;

                if (length == 2) {
                    int sign = this.FV();
                    int value = this.FV();
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }

                if (length == 5) {
                    int sign = this.FV();
                    int value = this.rg();                        
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }

                // Mirrors ParseDecimal's length-6 case, with rp for the sign and rg for the value.
                if (length == 6) {
                    int sign = rp();
                    int value = rg();
                    return new decimal(value, 0, 0, sign == 1, (byte)scale);
                }

                if (length == 9) {
                    int sign = this.FV();
                    byte[] magnitude = yO(8);
                    decimal result = USF.Z(magnitude, scale);
                    if (sign == 1) {
                        result = -result;
                    }

                    return result;
                }

                // Reads length - 1 bytes after the sign, so length 13 yields 12 magnitude bytes
                // for USF.Z.
                if ((length == 13) || (length == 17)) {
                    int sign = this.FV();
                    byte[] magnitude = yO(length - 1);
                    decimal result = USF.Z(magnitude, scale);
                    if (sign == 1) {
                        result = -result;
                    }

                    return result;

                }

                {
                    int sign = this.FV();
                    byte[] magnitude = yO(length - 1);
                    decimal result = USF.Z(magnitude, scale);
                    if (sign == 1) {
                        result = -result;
                    }

                    return result;
                }
            }

            // Only the UYa.k branch can fall through to this error; the older branch always
            // returns from one of its cases.
            throw new UYz(1, ErrorMessages.j("DECIMALN(" + precision + ", " + scale + ")VARLEN: " + length));
        }

        /// <summary>
        /// Float reader: a length of 4 yields float and 8 yields double, and the encrypted branch
        /// applies the same size rule to the decrypted buffer through the USF helpers.
        /// </summary>
        public object E(UFb column, byte[] key, long version) {
            try {
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    int size = decrypted.Length;
                    if (size == 0)
                        return null;

                    if (size == 4)
                        return (version < UYa.k) ? (float)USF.R(decrypted) : (float)USF.f(decrypted);

                    if (size == 8)
                        return (version < UYa.k) ? (double)USF.j(decrypted) : (double)USF.x(decrypted);

                    throw new UYz(1, ErrorMessages.j("FLTN() VARLEN: " + size));
                }

                int length = this.FV();
                if (length == 0) {
                    return null;
                }

                if (length == 4) {
                    return (version < UYa.k) ? (float)rA() : (float)rl();
                }

                if (length == 8) {
                    return (version < UYa.k) ? (double)rW() : (double)rQ();
                }

                throw new UYz(1, ErrorMessages.j("FLTN() VARLEN: " + length));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Money from either path; the decrypted buffer goes to ParseMoney and stream data goes to
        /// ReadMoney, and both divide by 10000.
        /// </summary>
        public object j(UFb column, byte[] key, long version) {
            if ((column != null) && column.E) {
                int encryptedLength = this.Fc();
                byte[] encrypted = yO(encryptedLength);
                byte[] decrypted = cipher.G(key, encrypted);
                column.d = 0;
                column.Q = decrypted.Length;
                return ParseMoney(decrypted, version, decrypted.Length);
            }

            int length = this.FV();
            return this.ReadMoney(version, length);
        }

        /// <summary>
        /// Buffer version of ReadMoney: a 4-byte raw value of 12345 becomes 1.2345.
        /// </summary>
        private object ParseMoney(byte[] data, long version, int length) {
            try {
                if (length == 0)
                    return null;

                if (length == 4) {
                    return (version < UYa.k) ? (decimal)USF.q(data, 0) / new decimal(10000) : (decimal)USF.v(data, 0) / new decimal(10000);
                }

                // The high 32 bits come first: both halves are masked to unsigned and joined, so
                // high 0 and low 50000 give 5.
                if (length == 8) {
                    if (version < UYa.k) {
                        long high = (USF.j(data, 0, 4) & 4294967295L);
                        long low = (USF.j(data, 4, 4) & 4294967295L);
                        return (decimal)((high << 32) | low) / new decimal(10000);
                    }

                    {
                        long high = (USF.C(data, 0, 4) & 4294967295L);
                        long low = (USF.C(data, 4, 4) & 4294967295L);
                        return (decimal)((high << 32) | low) / new decimal(10000);
                    }
                }
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
            // Reached for any length other than 0, 4 or 8, including after the try block completes
            // without returning.
            throw new UYz(1, ErrorMessages.j("MONEY()VARLEN: " + length));
        }

        /// <summary>
        /// Reads 4- or 8-byte money straight from the stream; the length comes from the caller,
        /// either fixed by R and o or read as a prefix by j.
        /// </summary>
        private object ReadMoney(long version, int length) {
            try {
                if (length == 0) {
                    return null;
                }

                if (length == 4) {
                    return (version < UYa.k) ? (decimal)rg() / new decimal(10000) : (decimal)this.FM() / new decimal(10000);
                }

                if (length == 8) {
                    if (version < UYa.k) {
                        // Masking with 4294967295L stops a negative low word from sign-extending
                        // into the high half before the OR.
                        long high = (this.rg() & 4294967295L);
                        long low = (this.rg() & 4294967295L);
                        return (decimal)((high << 32) | low) / new decimal(10000);
                    }

                    {
                        long high = (this.FM() & 4294967295L);
                        long low = (this.FM() & 4294967295L);
                        return (decimal)((high << 32) | low) / new decimal(10000);
                    }
                }
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
            throw new UYz(1, ErrorMessages.j("MONEY()VARLEN: " + length));
        }

        /// <summary>
        /// Returns datetime bytes raw, 4 or 8 of them after a one-byte length, leaving conversion
        /// to cb or cE; encrypted data is returned raw as well.
        /// </summary>
        public object R(UFb column, byte[] key) {
            try {
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    return decrypted;
                }

                int length = this.FV();
                if (length == 0)
                    return null;

                if (length == 4) {
                    byte[] data = this.DX(4, column);
                    return data;
                }

                if (length == 8) {
                    byte[] data = this.DX(8, column);
                    return data;
                }

                throw new UYz(1, ErrorMessages.j("DATETIMN(" + length + ")"));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Date reader: the encrypted path returns the decrypted bytes, the plain path reads a
        /// one-byte length and hands it to f.
        /// </summary>
        public object w(UFb column, byte[] key) {
            if ((column != null) && column.E) {
                int encryptedLength = this.Fc();
                byte[] encrypted = yO(encryptedLength);
                byte[] decrypted = cipher.G(key, encrypted);
                column.d = 0;
                column.Q = decrypted.Length;
                return decrypted;
            }

            int length = this.FV();
            return f(column, length);
        }

        /// <summary>
        /// Only lengths 3 and 4 are accepted; the variant reader passes totalLength - 2 and then
        /// picks cb or Z from the resulting column.Q - column.d.
        /// </summary>
        public object f(UFb column, int length) {
            try {
                if (length == 0)
                    return null;

                byte[] data;
                if (length == 3) {
                    data = this.DX(3, column);
                } else {
                    if (length != 4) {
                        throw new UYz(1, ErrorMessages.j("DATENTYPE() VARLEN: " + length));
                    }

                    data = this.DX(4, column);
                }

                return data;
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Time reader: bytes are returned raw, and cw or ci convert them later using the same
        /// scale.
        /// </summary>
        public object v(UFb column, byte[] key, short scale) {
            if ((column != null) && column.E) {
                int encryptedLength = this.Fc();
                byte[] encrypted = yO(encryptedLength);
                byte[] decrypted = cipher.G(key, encrypted);
                column.d = 0;
                column.Q = decrypted.Length;
                return decrypted;
            }

            int length = this.FV();
            return this.Y(column, length, scale);
        }

        /// <summary>
        /// A time value is 3, 4 or 5 bytes long, the width ReadScaledTicks expects for the scale
        /// that was written: up to 2, 3 to 4, then 5 to 7.
        /// </summary>
        public object Y(UFb column, int length, short scale) {
            try {
                if (length == 0)
                    return null;

                byte[] data;
                if (length == 3) {
                    data = this.DX(3, column);
                } else if (length == 4) {
                    data = this.DX(4, column);
                } else {
                    if (length != 5) {
                        throw new UYz(1, ErrorMessages.j("TIMENTYPE(" + scale + ") VARLEN: " + length));
                    }

                    data = this.DX(5, column);
                }

                return data;
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// No encrypted branch here: the length byte is always read from the stream and passed to
        /// U.
        /// </summary>
        public object t(UFb column, short scale) {
            int length = this.FV();
            object value = this.U(column, length, scale);
            return value;
        }

        /// <summary>
        /// Accepts 6, 7 or 8 bytes, which is one of the 3-, 4- or 5-byte time widths followed by
        /// the 3-byte day count that X reads.
        /// </summary>
        public object U(UFb column, int length, short scale) {
            try {
                if (length == 0)
                    return null;

                byte[] data;
                if (length == 6) {
                    data = this.DX(6, column);
                } else if (length == 7) {
                    data = this.DX(7, column);
                } else {
                    if (length != 8) {
                        throw new UYz(1, ErrorMessages.j("TIMENTYPE(" + scale + ") VARLEN: " + length));
                    }

                    data = this.DX(8, column);
                }

                return data;
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Read path for values with a trailing offset; encrypted data returns decrypted bytes,
        /// plain data goes to Z with its one-byte length.
        /// </summary>
        public object o(UFb column, byte[] key, short scale) {
            if ((column != null) && column.E) {
                int encryptedLength = this.Fc();
                byte[] encrypted = yO(encryptedLength);
                byte[] decrypted = cipher.G(key, encrypted);
                column.d = 0;
                column.Q = decrypted.Length;
                return decrypted;
            }

            int length = this.FV();
            return Z(column, length, scale);
        }

        /// <summary>
        /// The length includes two extra bytes after the time and date, so timeLength = length - 2
        /// is checked against 6, 7 or 8 and length bytes are read; for example 10 gives timeLength
        /// 8 and reads 10 bytes.
        /// </summary>
        public object Z(UFb column, int length, short scale) {
            if (length == 0)
                return null;

            try {
                int timeLength = length - 2;
                byte[] data;
                if (timeLength == 6) {
                    data = this.DX(8, column);
                } else if (timeLength == 7) {
                    data = this.DX(9, column);
                } else {
                    if (timeLength != 8) {
                        // The error reports timeLength, not the raw length that was read from the
                        // stream.
                        throw new UYz(1, ErrorMessages.j("DATETIMEOFFSETN(" + scale + ") VARLEN: " + timeLength));
                    }

                    data = this.DX(10, column);
                }

                return data;
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Only supported below UYa.k; at or above it, UYz is thrown and rewrapped before anything
        /// is read.
        /// </summary>
        public object d(UFb column, long version) {
            try {
                if (version >= UYa.k)
                    throw new UYz(1, ErrorMessages.j("CHAR"));

                int length = this.FV();
                return this.DX(length, column);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        public object v(UFb column, long version) {
            try {
                if (version >= UYa.k)
                    throw new UYz(1, ErrorMessages.j("VARCHAR"));

                int length = this.FV();
                return this.DX(length, column);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// The binary variants read through yO, not DX, so they never touch the column's buffer
        /// state.
        /// </summary>
        public object d(long version) {
            try {
                if (version >= UYa.k)
                    throw new UYz(1, ErrorMessages.j("BINARY"));

                int length = this.FV();
                return yO(length);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        public object m(long version) {
            try {
                if (version >= UYa.k)
                    throw new UYz(1, ErrorMessages.j("VARBINARY"));

                int length = this.FV();
                return yO(length);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Long binary reader: encrypted data is decrypted as usual; from UYa.W onward a maxLength
        /// of 65535 switches to chunked reading, and otherwise a length of 65535 means null.
        /// </summary>
        public object pu(UFb column, byte[] key, long version, long maxLength) {
            try {
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    return decrypted;
                }

                if ((version >= UYa.W) && (maxLength == 65535L)) {
                    // The eight header bytes land in plpLengthBuffer; all of them set to 255 marks
                    // a null value, and any other header is not otherwise used.
                    byte[] header = this.gX(8, this.plpLengthBuffer, 0);
                    if ((header[0] == 255) && (header[1] == 255) && (header[2] == 255) && (header[3] == 255) && (header[4] == 255) && (header[5] == 255) && (header[6] == 255) && (header[7] == 255)) {
                        return null;
                    }

                    USO chunks = new USO();
                    long chunkLength;
                    // Chunks are read until a zero chunk length arrives, then joined by USO; each
                    // chunk length goes through o, so it is read as an unsigned 32-bit value.
                    while ((chunkLength = o()) != 0L) {
                        chunks.yr(yO((int)chunkLength));
                    }

                    return chunks.rI();
                }

                int length = this.Fc();
                if (length == 65535) {
                    return null;
                }

                return yO(length);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// The length is read before the encryption test, so here an encrypted value can also be
        /// null through the 65535 marker, and its ciphertext length is the same prefix.
        /// </summary>
        public object Y(UFb column, byte[] key) {
            try {
                int length = this.Fc();
                if (length == 65535) {
                    return null;
                }

                if ((column != null) && column.E) {
                    byte[] encrypted = yO(length);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    return decrypted;
                }

                return this.DX(length, column);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// From UYa.k onward the length is read by Fc with 65535 meaning null; older versions read
        /// the length with rg and have no null marker.
        /// </summary>
        public object cM(UFb column, byte[] key, long version) {
            try {
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    return decrypted;
                }

                if (version >= UYa.k) {
                    int shortLength = this.Fc();
                    if (shortLength == 65535) {
                        return null;
                    }

                    return yO(shortLength);
                }

                int length = rg();
                return yO(length);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Same length rules as cM, but the bytes go through DX with the column, not through yO.
        /// </summary>
        public object cc(long version, UFb column, byte[] key) {
            try {
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    return decrypted;
                }

                if (version >= UYa.k) {
                    int shortLength = this.Fc();
                    if (shortLength == 65535) {
                        return null;
                    }

                    return this.DX(shortLength, column);
                }

                int length = rg();
                return this.DX(length, column);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Plain values use a length where 65535 stands for null and are read through DX.
        /// </summary>
        public object o(UFb column, byte[] key) {
            try {
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    return decrypted;
                }

                int length = this.Fc();
                if (length == 65535) {
                    return null;
                }

                return this.DX(length, column);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Same steps as o(column, key): encrypted data is decrypted, and otherwise a length of
        /// 65535 gives null and any other length is read through DX.
        /// </summary>
        public object a(UFb column, byte[] key) {
            try {
                if ((column != null) && column.E) {
                    int encryptedLength = this.Fc();
                    byte[] encrypted = yO(encryptedLength);
                    byte[] decrypted = cipher.G(key, encrypted);
                    column.d = 0;
                    column.Q = decrypted.Length;
                    return decrypted;
                }

                int length = this.Fc();
                if (length == 65535) {
                    return null;
                }

                return this.DX(length, column);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Always throws, rewrapped by its own catch.
        /// </summary>
        public object q() {
            try {
                throw new UYz(1, ErrorMessages.j("XMLTYPE"));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        public object d() {
            try {
                throw new UYz(1, ErrorMessages.j("UDTTYPE"));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// From UYa.k onward a 32-bit length read by FM is masked to unsigned, so -1 (all bits set)
        /// means null; older versions take rg's length with no null marker.
        /// </summary>
        public object q(long version, UFb column) {
            try {
                int length;
                if (version >= UYa.k) {
                    length = this.FM();
                    if ((length & 4294967295L) == 4294967295L) {
                        return null;
                    }
                } else {
                    length = rg();
                }

                return this.DX(length, column);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Same length rules as q(version, column) but reads through yO, without the column.
        /// </summary>
        public object q(long version) {
            try {
                int length;
                if (version >= UYa.k) {
                    length = this.FM();
                    if ((length & 4294967295L) == 4294967295L) {
                        return null;
                    }
                } else {
                    length = rg();
                }

                return yO(length);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Always uses FM for the length, whatever the version, with all bits set meaning null.
        /// </summary>
        public object pC(UFb column) {
            try {
                int length = this.FM();
                if ((length & 4294967295L) == 4294967295L) {
                    return null;
                }

                return this.DX(length, column);
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Variant reader: a 32-bit total length, a base-type byte and a property-length byte come
        /// first, and each base type's data length is the total minus these bytes and any property
        /// bytes, which is why every case subtracts a chain of ones.
        /// </summary>
        public object L(UFb column, long version) {
            try {
                if (version < UYa.k) {
                    throw new UYz(1, ErrorMessages.j("SSVARIANTTYPE"));
                }

                int totalLength = this.FM();
                int baseType = this.FV();
                int propertyLength = this.FV();
                if (propertyLength == 0) {
                    switch (baseType) {
                        case 36:
                            // With no properties the data length is totalLength - 2; base type 36
                            // passes it to C, which demands exactly 16.
                            return C(column, totalLength - 1 - 1);
                        case 50:
                            return this.U(version);
                        case 48:
                            return a(version);
                        case 52:
                            return L(version);
                        case 56:
                            return this.j(version);
                        case 127:
                            return G(version);
                        case 61:
                        {
                            // DX is expected to leave the eight bytes at column.d in column's
                            // buffer, which cE converts; column must not be null here, as it is
                            // dereferenced.
                            object value = x(column);
                            if (value != null) {
                                value = cE((byte[])value, column.d, version);
                            }

                            return value;
                        }
                        case 58:
                        {
                            object value = w(column);
                            if (value != null) {
                                value = this.cb((byte[])value, column.d, version);
                            }

                            return value;
                        }
                        case 59:
                            return s(version);
                        case 62:
                            return B(version);
                        case 60:
                            return this.R(version);
                        case 122:
                            return o(version);
                        case 40:
                        {
                            object value = f(column, totalLength - 1 - 1);
                            if (value != null) {
                                // A 4-byte value is converted by cb; any other accepted length,
                                // which f limits to 3, is converted by Z as a day count.
                                if (column.Q - column.d == 4) {
                                    value = this.cb((byte[])value, column.d, version);
                                } else {
                                    value = this.Z((byte[])value, column.d);
                                }
                            }

                            return value;
                        }
                    }
                } else if (propertyLength == 1) {
                    // One property byte holds the scale, so the data length is totalLength - 3 and
                    // the same scale drives both reading and conversion.
                    int scale = this.FV();
                    switch (baseType) {
                        case 41:
                        {
                            object value = this.Y(column, totalLength - 1 - 1 - 1, (short)scale);
                            if (value != null) {
                                value = this.cw((byte[])value, column.d, (short)scale);
                            }

                            return value;
                        }
                        case 42:
                        {
                            object value = this.U(column, totalLength - 1 - 1 - 1, (short)scale);
                            if (value != null) {
                                // An offset of -1 tells pA to add no minute adjustment.
                                value = this.pA((byte[])value, column.d, (short)scale, -1);
                            }

                            return value;
                        }
                        case 43:
                        {
                            object value = Z(column, totalLength - 1 - 1 - 1, (short)scale);
                            if (value != null) {
                                // The offset in minutes is read from the last two bytes of the
                                // buffer, at column.Q - 2, and added to the time by pA.
                                value = this.pA((byte[])value, column.d, (short)scale, USF.t((byte[])value, column.Q - 2));
                            }

                            return value;
                        }
                    }
                } else if (propertyLength == 2) {
                    switch (baseType) {
                        case 165:
                        case 173:
                            // Two property bytes are read by Fc and dropped; the remaining
                            // totalLength - 4 bytes are returned raw.
                            this.Fc();
                            return yO(totalLength - 1 - 1 - 2);
                        case 106:
                        case 108:
                        {
                            // Precision and scale take the two property bytes, so pg receives
                            // totalLength - 4 as the decimal's length.
                            int precision = this.FV();
                            int scale = this.FV();
                            return this.pg(version, totalLength - 1 - 1 - 1 - 1, (short)precision, (short)scale);
                        }
                    }
                } else if (propertyLength == 7) {
                    // The collation is read before the two-byte value that Fc drops; the 9
                    // subtracted from totalLength covers the type byte, the property-length byte
                    // and these property bytes.
                    Uwe collation = UYa.KQ(this, version);
                    this.Fc();
                    switch (baseType) {
                        case 167:
                        case 175:
                            // Base types 167 and 175 are decoded with the collation's encoding,
                            // while 231 and 239 always use UYH.J.
                            return Dr(totalLength - 1 - 5 - 2 - 1, collation.s());
                        case 231:
                        case 239:
                            return Dr(totalLength - 1 - 5 - 2 - 1, UYH.J);
                    }
                }

                // Reached for any unknown base type or property length, including known types that
                // arrive with an unexpected property length.
                throw new UYz(1, ErrorMessages.U(baseType, propertyLength));
            } catch (System.Exception ex) {
                throw new System.Exception(Sc.jH(ex));
            }
        }

        /// <summary>
        /// Reads a chunked value whose 64-bit total length comes first: ulong.MaxValue means null,
        /// one less than that means the size is unknown and chunks are collected in USO, and any
        /// other size is allocated in advance and filled in place.
        /// </summary>
        public byte[] R() {
            ulong totalLength = (ulong)this.j();
            USO chunks = null;
            byte[] result;

            if (totalLength == ulong.MaxValue) {
                return null;
            }

            if (totalLength == 18446744073709551614UL) {
                result = null;
                chunks = new USO();
            } else {
                // Sizes above int.MaxValue cannot be held in one byte array, so they are rejected
                // before allocation.
                if (totalLength > (ulong)int.MaxValue) {
                    throw new UYz(1, ErrorMessages.j("PLP VARLEN: " + totalLength));
                }

                result = new byte[(int)totalLength];
            }

            int offset = 0;
            while (true) {
                long chunkLength = o();
                if (chunkLength == 0L)
                    break;

                // Each chunk must fit the space still free: with a total of 10, chunks of 6 and 4
                // fit exactly, but a third nonzero chunk would be rejected because 0 bytes remain.
                if (chunkLength > (long)((chunks != null) ? int.MaxValue - offset : result.Length - offset)) {
                    throw new UYz(1, ErrorMessages.j("PLP CHUNK VARLEN: " + chunkLength));
                }

                byte[] chunk = yO((int)chunkLength);
                if (chunks != null) {
                    chunks.yr(chunk);
                } else {
                    nVn.V(chunk, 0, result, offset, chunk.Length);
                }

                offset += chunk.Length;
            }

            if (chunks != null) {
                result = chunks.rI();
            }

            // With a known total, the result keeps its declared size even if the chunks supplied
            // fewer bytes, so any unfilled bytes stay zero.
            return result;
        }

        /// <summary>
        /// Like R() but reuses column.u across values to save allocations; a null column is
        /// dereferenced on the known-length path, so one must be supplied there.
        /// </summary>
        public byte[] pa(UFb column) {
            ulong totalLength = (ulong)this.j();
            byte[] result;
            USO chunks = null;

            if (totalLength == ulong.MaxValue) {
                return null;
            }

            if (totalLength == 18446744073709551614UL) {
                chunks = new USO();
            } else {
                if (totalLength > (ulong)int.MaxValue) {
                    throw new UYz(1, ErrorMessages.j("PLP VARLEN: " + totalLength));
                }

                if (column.u == null) {
                    // The buffer starts at 4096 bytes and doubles until the value fits: a total of
                    // 10000 grows it to 8192 and then 16384, and Math.Min caps growth at
                    // int.MaxValue.
                    column.u = new byte[4096];
                }

                while (column.u.Length < (int)totalLength) {
                    column.u = new byte[(int)System.Math.Min((long)column.u.Length * 2, (long)int.MaxValue)];
                }

                // The value always starts at offset 0 of the reused buffer; column.Q is set to the
                // true length at the end, because column.u may be longer than the data.
                column.d = 0;
            }

            int offset = 0;
            while (true) {
                long chunkLength = o();
                if (chunkLength == 0L) {
                    break;
                }

                if (chunkLength > (long)((chunks != null) ? int.MaxValue - offset : (int)totalLength - offset)) {
                    throw new UYz(1, ErrorMessages.j("PLP CHUNK VARLEN: " + chunkLength));
                }

                if (chunks != null) {
                    byte[] chunk = yO((int)chunkLength);
                    chunks.yr(chunk);
                    offset += chunk.Length;
                } else {
                    // Chunks are read through gX straight into column.u at the running offset, so
                    // no per-chunk array is created.
                    this.gX((int)chunkLength, column.u, offset);
                    offset += (int)chunkLength;
                }
            }

            // In the unknown-length case the joined array is returned and column.d and column.Q
            // are left untouched.
            if (chunks != null) {
                result = chunks.rI();
            } else {
                result = column.u;
                column.Q = (int)totalLength;
            }

            return result;
        }

        /// <summary>
        /// Widens FM's 32-bit result to an unsigned value, so a raw -1 becomes 4294967295 and can
        /// never be read as a negative chunk length.
        /// </summary>
        public long o() {
            long value = 4294967295L & (long)this.FM();
            return value;
        }

        /// <summary>
        /// Supplies the 64-bit total length for R() and pa; the cast to ulong in those callers
        /// turns -1 and -2 into the two marker values they test for.
        /// </summary>
        public long j() {
            long value = this.Fz();
            return value;
        }

        /// <summary>
        /// Three little-endian bytes count days from DateTime.MinValue; a count of 1 gives
        /// 864000000000 ticks, the start of the following day.
        /// </summary>
        public System.DateTime Z(byte[] data, int offset) {
            try {
                long b0 = 255L & (long)data[offset];
                long b1 = 65280L & ((long)data[offset + 1] << 8);
                long b2 = 16711680L & ((long)data[offset + 2] << 16);
                long days = b0 | b1 | b2;
                long ticks = days * TicksPerDay;
                return new System.DateTime(ticks);
            } catch (System.Exception ex) {
                // Conversion failures such as a short buffer surface as UYz code 0 instead of a
                // plain exception.
                throw new UYz(0, Sc.jH(ex));
            }
        }

        /// <summary>
        /// Time value as TimeSpan: the raw units are scaled to 100-nanosecond ticks by
        /// ReadScaledTicks.
        /// </summary>
        public System.TimeSpan cw(byte[] data, int offset, short scale) {
            try {
                long ticks = this.ReadScaledTicks(data, offset, scale);
                return new System.TimeSpan(ticks);
            } catch (System.Exception ex) {
                throw new UYz(0, Sc.jH(ex));
            }
        }

        /// <summary>
        /// Formats a time as hh:mm:ss with a fraction of scale digits: at scale 3, 452967890000
        /// ticks split into 12 hours, 34 minutes, 56 seconds and fraction 7890000, giving
        /// 12:34:56.7890000.
        /// </summary>
        public string ci(byte[] data, int offset, short scale) {
            if (data == null)
                return null;

            long ticks = this.ReadScaledTicks(data, offset, scale);
            long fraction = ticks % 10000000L;
            long seconds = ticks / 10000000L % 60L;
            long minutes = ticks / 10000000L / 60L % 60L;
            long hours = ticks / 60L / 60L / 10000000L;
            string text = ((hours < 10L)
                ? ("0" + hours + ":")
                : (hours + ":")) + ((minutes < 10L)
                ? ("0" + minutes + ":")
                : (minutes + ":")) + ((seconds < 10L)
                ? ("0" + seconds + ".")
                : (seconds + ".")) + fraction.ToString("D7");
            // The length asked for is text.Length - (7 - scale); for scale 3 that is 16 - 4 = 12
            // characters, the width of 12:34:56.789.
            return nVb.j(text, 0, text.Length - (7 - scale));
        }

        /// <summary>
        /// The number of bytes depends on scale: 3 up to scale 2, 4 up to scale 4, 5 otherwise,
        /// read little-endian and multiplied by 10^(7 - scale); at scale 3 a raw 45296789 becomes
        /// 452967890000 ticks.
        /// </summary>
        private long ReadScaledTicks(byte[] data, int offset, short scale) {
            long ticks;
            if (scale <= 2) {
                long b0 = 255L & (long)data[offset];
                long b1 = 65280L & ((long)data[offset + 1] << 8);
                long b2 = 16711680L & ((long)data[offset + 2] << 16);
                ticks = b0 | b1 | b2;
            } else if (scale <= 4) {
                long b0 = 255L & (long)data[offset];
                long b1 = 65280L & ((long)data[offset + 1] << 8);
                long b2 = 16711680L & ((long)data[offset + 2] << 16);
                long b3 = 4278190080L & ((long)data[offset + 3] << 24);
                ticks = b0 | b1 | b2 | b3;
            } else {
                long b0 = 255L & (long)data[offset];
                long b1 = 65280L & ((long)data[offset + 1] << 8);
                long b2 = 16711680L & ((long)data[offset + 2] << 16);
                long b3 = 4278190080L & ((long)data[offset + 3] << 24);
                long b4 = 1095216660480L & ((long)data[offset + 4] << 32);
                ticks = b0 | b1 | b2 | b3 | b4;
            }

            // Math.Pow returns a double, so the product is computed in floating point before being
            // cast back to long.
            long scaled = (long)(ticks * System.Math.Pow(10.0, 7 - scale));
            return scaled;
        }

        /// <summary>
        /// Two 16-bit fields: days after BaseDateTicks, then minutes of the day; 90 minutes becomes
        /// 5400000 milliseconds, or 54000000000 ticks.
        /// </summary>
        public System.DateTime cb(byte[] data, int offset, long version) {
            try {
                int days;
                int milliseconds;

                if (version < UYa.k) {
                    days = USF.o(data, offset);
                    milliseconds = USF.o(data, offset + 2) * 60 * 1000;
                } else {
                    days = USF.t(data, offset);
                    milliseconds = USF.t(data, offset + 2) * 60 * 1000;
                }

                return new System.DateTime(BaseDateTicks + TicksPerDay * days + milliseconds * 10000L);
            } catch (System.Exception ex) {
                throw new UYz(0, Sc.jH(ex));
            }
        }

        /// <summary>
        /// Days come from the first four bytes and a time count from the next four; each count unit
        /// is 10/3 milliseconds, with +1 rounding, so a count of 300 gives (3000 + 1) / 3 = 1000
        /// milliseconds.
        /// </summary>
        public System.DateTime cE(byte[] data, int offset, long version) {
            try {
                int days;
                int milliseconds;
                if (version < UYa.k) {
                    days = USF.q(data, offset);
                    milliseconds = (USF.q(data, offset + 4) * 10 + 1) / 3;
                } else {
                    days = USF.v(data, offset);
                    milliseconds = (USF.v(data, offset + 4) * 10 + 1) / 3;
                }

                return new System.DateTime(BaseDateTicks + (TicksPerDay * days) + (milliseconds * 10000L));
            } catch (System.Exception ex) {
                throw new UYz(0, Sc.jH(ex));
            }
        }

        /// <summary>
        /// Converts without switching to local time; offsetMinutes of -1 skips the minute
        /// adjustment in X.
        /// </summary>
        public System.DateTime pA(byte[] data, int offset, short scale, int offsetMinutes) {
            return X(data, offset, scale, offsetMinutes, false);
        }

        /// <summary>
        /// Layout is a time of 3, 4 or 5 bytes chosen by scale, then a 3-byte day count counted
        /// from DateTime.MinValue; an offset in minutes is added unless it is -1.
        /// </summary>
        public System.DateTime X(byte[] data, int offset, short scale, int offsetMinutes, bool toLocal) {
            try {
                long ticks;
                int dateOffset;

                if (scale <= 2) {
                    long b0 = 255L & (long)data[offset];
                    long b1 = 65280L & ((long)data[offset + 1] << 8);
                    long b2 = 16711680L & ((long)data[offset + 2] << 16);
                    dateOffset = offset + 3;
                    ticks = b0 | b1 | b2;

                } else if (scale <= 4) {
                    long b0 = 255L & (long)data[offset];
                    long b1 = 65280L & ((long)data[offset + 1] << 8);
                    long b2 = 16711680L & ((long)data[offset + 2] << 16);
                    long b3 = 4278190080L & ((long)data[offset + 3] << 24);
                    ticks = b0 | b1 | b2 | b3;
                    dateOffset = offset + 4;

                } else {
                    long b0 = 255L & (long)data[offset];
                    long b1 = 65280L & ((long)data[offset + 1] << 8);
                    long b2 = 16711680L & ((long)data[offset + 2] << 16);
                    long b3 = 4278190080L & ((long)data[offset + 3] << 24);
                    long b4 = 1095216660480L & ((long)data[offset + 4] << 32);
                    ticks = b0 | b1 | b2 | b3 | b4;
                    dateOffset = offset + 5;
                }
                // The ticks are multiplied by 100 here and divided by 100 again below, so their
                // net value is ticks times 10^(7 - scale).
                ticks = (long)(ticks * System.Math.Pow(10.0, 7 - scale)) * 100L;

                long d0 = 255L & (long)data[dateOffset];
                long d1 = 65280L & ((long)data[dateOffset + 1] << 8);
                long d2 = 16711680L & ((long)data[dateOffset + 2] << 16);
                long days = d0 | d1 | d2;
                System.DateTime result;
                // When toLocal is set and an offset is given, the day and time are taken as UTC
                // and converted to the machine's local zone, and offsetMinutes itself is not
                // added.
                if (toLocal && offsetMinutes != -1) {
                    result = System.TimeZoneInfo.ConvertTimeFromUtc(new System.DateTime((ticks / 100L) + (days * TicksPerDay)), System.TimeZoneInfo.Local);
                } else {
                    // Otherwise offsetMinutes, narrowed to short, is multiplied by TicksPerMinute
                    // and added: an offset of 60 adds 36000000000 ticks.
                    ticks = (ticks / 100L) + (days * TicksPerDay) + ((offsetMinutes != -1) ? (short)offsetMinutes * TicksPerMinute : 0L);
                    result = new System.DateTime(ticks);
                }

                return result;
            } catch (System.Exception ex) {
                throw new UYz(0, Sc.jH(ex));
            }
        }

        /// <summary>
        /// Builds a Guid from 16 bytes: the first 4 form a little-endian int, the next two pairs
        /// form little-endian shorts, and the last 8 are passed through in order.
        /// </summary>
        public System.Guid Cm(byte[] data, int offset) {
            System.Guid guid = new System.Guid((int)((4278190080L & (long)data[offset + 3] << 24) | (16711680 & (long)data[offset + 2] << 16) | (65280 & (long)data[offset + 1] << 8) | (255 & (long)data[offset])), (short)((65280 & (long)data[offset + 5] << 8) | (255 & (long)data[offset + 4])), (short)((65280 & (long)data[offset + 7] << 8) | (255 & (long)data[offset + 6])), data[offset + 8], data[offset + 9], data[offset + 10], data[offset + 11], data[offset + 12], data[offset + 13], data[offset + 14], data[offset + 15]);
            return guid;
        }
        
        private static int[] daysInMonth = new int[] {
            31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30,
            31
        };
        private static int[] daysInMonthLeapYear = new int[] {
            31, 29, 31, 30, 31, 30, 31, 31, 30, 31, 30,
            31
        };
        /// <summary>
        /// 24 × 60 × 60 × 10^7 ticks, one day.
        /// </summary>
        private static long TicksPerDay = 864000000000L;
        /// <summary>
        /// 60 × 10^7 ticks, one minute, used to apply offsets in X.
        /// </summary>
        private static long TicksPerMinute = 600000000L;
        /// <summary>
        /// Fixed tick count to which cb and cE add their day and time counts.
        /// </summary>
        private static long BaseDateTicks = 599266080000000000L;
    }
}
