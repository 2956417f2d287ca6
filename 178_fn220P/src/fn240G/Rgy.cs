/*
 * Implements DSA key generation, key import and export, signing and verification on top of the REc
 * number type and the Rgb helpers. The fields p, q, generator, x and y hold one key, and a null
 * generator means no key exists yet: On fills it lazily through GenerateKeys, while U(…, true)
 * must run first to get the seed-based GenerateFips186Keys route instead. OQ replaces the key with
 * imported parameters. OX signs with x, yu verifies with y, and l and A check the hash name before
 * passing to them. e clears the key so the next export builds a new one.
 */
namespace fn240G {
    internal sealed class Rgy : Rgw {
        /// <summary>
        /// The parameterless form turns key size checking on import off.
        /// </summary>
        public Rgy() : this(false) {}

        /// <summary>
        /// Counts p search attempts in GenerateFips186Keys; e resets it.
        /// </summary>
        private int counter = 0;
        private System.Security.Cryptography.HashAlgorithm hashAlgorithm  = new RbA();
        /// <summary>
        /// p, q and generator stay null until a key is generated or imported, and several methods
        /// test generator for null to decide whether a key exists.
        /// </summary>
        private REc p = null;
        private REc q = null;
        private REc generator = null;

        private REc y = null;
        private REc x  = null;

        /// <summary>
        /// Set only by GenerateFips186Keys; other paths leave it as it was.
        /// </summary>
        private REc seed  = null;

        private bool checkKeySize = false;
        /// <summary>
        /// Chosen through s: 0 writes raw r then s, 1 goes through Rgb.kR, and any other value
        /// makes OX throw.
        /// </summary>
        private int signatureFormat = 0;

        public Rgy(bool f) {
            checkKeySize = f;
            // Accepts sizes from 512 to 4096 bits in steps of 64, with 1024 as the starting size.
            LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] { new System.Security.Cryptography.KeySizes(512, 4096, 64) };
            KeySizeValue = 1024;
        }

        public void s(int f) { signatureFormat = f; }
        public override byte[] OX(byte[] f) {
            if (f == null) throw new System.ArgumentNullException("rgbHash");
            if (generator == null) throw new System.Security.Cryptography.CryptographicException("DSA parameters not set.");
            if (x == null) throw new System.Security.Cryptography.CryptographicException("Cannot sign without a private key.");
            // g is the byte width of q, which both r and s must fill exactly, so a 160-bit q gives
            // 20-byte halves.
            int g = q.A() / 8;
            while (true) {
                byte[] rgbK = Rgb.ll(g);
                REc wK     = new REc(1, rgbK);
                // A fresh random k is drawn on each pass, and any k equal to REc.W or not below q
                // is thrown away before use.
                if (wK.Equals(REc.W) || (wK.yK(q) >= 0)) continue;
                // Generate the signature
                REc X      = new REc(1, f);
                REc gAk    = generator.U(wK, p).K(q);
                REc kInv   = wK.Z(q);
                // Checks generator before x, so a caller that holds no key at all gets the
                // "parameters not set" error first.
                REc m      = X.g(x.A(gAk));
                REc mmBXgAk = kInv.A(m).K(q);
                byte[] r = Rgb.lq(gAk);
                byte[] s = Rgb.lq(mmBXgAk);
                // Both values must have the full length of q
                if (r.Length != g || s.Length != g) continue;
                byte[] conc = null;
                // With a 160-bit q, format 0 yields exactly 40 bytes, the layout the raw branch of
                // yu splits back apart.
                if (signatureFormat == 0) {
                    // [r][s] format
                    conc = new byte[r.Length + s.Length];
                    System.Array.Copy(r, 0, conc, 0, r.Length);
                    System.Array.Copy(s, 0, conc, r.Length, s.Length);
                } else if (signatureFormat == 1) {
                    // SEQUENCE [r][s] format
                    conc = Rgb.kR(r, s);
                } else {
                    throw new System.Security.Cryptography.CryptographicException("Unknown signature format");
                }
                return conc;
            }
        }

        private void GenerateKeys() {
            int f = 0;
            System.Random random = new SecureRandom();
            // q size follows key size: 1024 bits gives a 160-bit q, and 2048 or 3072 bits gives
            // 256.
            if (KeySizeValue >= 512 && KeySizeValue <= 4096 && (KeySizeValue % 64) == 0) {
                if (KeySizeValue < 2048) {
                    f = 160;
                } else {
                    f = 256;
                }
            }
            // Pick a prime q of 160 bits for keys below 2048 bits, 256 bits otherwise, and a prime p of the key size
            REc lb = Two.e(f - 1);
            REc ub = Two.e(f).l(REc.y);
            // The search for q and p repeats until Rgb.c returns a p; q is redrawn on each retry
            // so p is always paired with the q of the same pass.
            do {
                this.q  = Rgb.c(lb, ub, REc.W, REc.y, random);
                p = Rgb.c(Two.e(KeySizeValue - 1), Two.e(KeySizeValue).l(REc.y), REc.y, this.q, random);
            } while (p == null);
            // Compute a generator g of order q in the multiplicative group Z* p
            REc t = Two;
            REc exponent = p.l(REc.y).s(this.q);
            // Candidates 2, 3, 4 and so on are tried in turn, and the first one whose result is
            // above REc.y becomes the generator.
            while (t.yK(p.l(REc.y)) < 0) {
                generator = t.U(exponent, p);
                if (generator.yK(REc.y) > 0) break;
                t = t.g(REc.y);
            }
            // Generate a random private key x, such that 0 < x < q
            do {
                // The private key is drawn with the same bit count as q and redrawn until it lies
                // strictly between REc.W and q.
                this.x = new REc(f, random);
            } while ((this.x.yK(REc.W) <= 0) || (this.x.yK(this.q) >= 0));
            // Compute the public key
            y = generator.U(this.x, p);
        }

        private void GenerateFips186Keys() {
            System.Random random = new SecureRandom();
            byte[] h2 = new byte[20];
            bool found = false;
            while (!found) {
                do {
                    // A fresh 20-byte seed is drawn on each try; it is kept in the seed field
                    // because the p search below builds its inputs from it.
                    random.NextBytes(h2);
                    seed = new REc(1, h2);
                    // (SEED + 1) mod 2^160
                    byte[] p1 = Rgb.lq(seed.g(REc.y).K(TwoPow160));
                    // U = SHA1(SEED) xor SHA1((SEED + 1) mod 2^160)
                    byte[] v  = hashAlgorithm.ComputeHash(h2);
                    byte[] v1 = hashAlgorithm.ComputeHash(p1);
                    byte[] v2 = new byte[20];
                    for(int v3 = 0; v3 < v2.Length; v3++) v2[v3] = (byte) (v[v3] ^ v1[v3]);
                    // Setting the top bit of the first byte and the low bit of the last byte makes
                    // q a 160-bit odd value before the yH(20) check.
                    v2[0] = (byte) (v2[0] | 0x80);
                    v2[19] = (byte) (v2[19] | 0x1);
                    this.q = new REc(1, v2);
                } while (!this.q.yH(20));
                // Generate P.
                int a       = 2;
                // For a 1024-bit key b is 6 and c is 63, so each attempt hashes seven blocks, i
                // from 0 to 6.
                int b       = (KeySizeValue - 1) / 160;
                int c       = (KeySizeValue - 1) % 160;
                REc rK      = null;
                this.counter = 0;
                while (this.counter < 4096) {
                    for(int i = 0; i <= b; i++) {
                        // Each block hashes seed plus a plus i, wrapped by TwoPow160 so the input
                        // stays within 20 bytes.
                        REc v4 = new REc(1, hashAlgorithm.ComputeHash(Rgb.lq(seed.g(REc.V(a)).g(REc.V(i)).K(TwoPow160))));
                        if (i == 0) {
                            rK = v4;
                        } else if (i == b) {
                            // Only the last block is cut down with c, so the sum of all blocks
                            // fits below the size set by KeySizeValue.
                            rK = rK.g(v4.K(Two.e(c)).A(Two.e(i * 160)));
                        } else {
                            rK = rK.g(v4.A(Two.e(i * 160)));
                        }
                    }
                    // X = W + 2^(L-1)
                    REc t = rK.g(Two.e(KeySizeValue - 1));
                    REc pVMod2 = t.K(Two.A(this.q));
                    // p = X - ((X mod 2q) - 1)
                    p = t.l(pVMod2.l(REc.y));
                    // p is kept only when it is not below the value that was added to form X and
                    // it passes yH(10); otherwise the next attempt runs.
                    if (p.yK(Two.e(KeySizeValue - 1)) >= 0 && p.yH(10)) {
                        found = true;
                        break;
                    }
                    // a moves on by b + 1, so attempts never reuse a block offset: 2, then 9, then
                    // 16 for a 1024-bit key.
                    a = a + b + 1;
                    // After 4096 failed attempts the inner loop stops with found still false, and
                    // the outer loop starts over with a new seed and q.
                    this.counter++;
                }
                // If we didn't get a prime number, cycle through again
            }
            // Compute a generator g of order q in the multiplicative group Z* p
            REc h = Two;
            REc exponent = p.l(REc.y).s(this.q);
            while (h.yK(p.l(REc.y)) < 0) {
                generator = h.U(exponent, p);
                if (generator.yK(REc.y) > 0) break;
                h = h.g(REc.y);
            }
            // Generate a random private key x, such that 0 < x < q
            do {
                // Unlike GenerateKeys, the private key here is always 160 bits, matching the
                // 20-byte q this route builds.
                this.x = new REc(160, random);
            } while ((this.x.yK(REc.W) <= 0) || (this.x.yK(this.q) >= 0));
            // Compute the public key
            y = generator.U(this.x, p);
        }

        public override System.Security.Cryptography.DSAParameters On(bool f) {
            // Export makes a key when none exists, so asking for the parameters of an empty
            // instance fixes a new random key.
            if (generator == null) GenerateKeys();
            System.Security.Cryptography.DSAParameters f1 = new System.Security.Cryptography.DSAParameters();
            f1.P = Rgb.lq(p);
            f1.Q = Rgb.lq(q);
            f1.G = Rgb.lq(generator);
            if (y != null) f1.Y = Rgb.lq(y);
            // X is added only when the caller asks for private parameters; Y is added whenever it
            // is set.
            if (f) f1.X = Rgb.lq(x);
            return f1;
        }

        public System.Security.Cryptography.DSAParameters U(bool ff, bool fd) {
            // The FIPS route has to run before On, because once generator is set On skips its own
            // generation.
            if (generator == null && fd) GenerateFips186Keys();
            System.Security.Cryptography.DSAParameters f = On(ff);
            return f;
        }

        public override void OQ(System.Security.Cryptography.DSAParameters f) {
            REc f1 = null;
            REc g  = null;
            if (f.P != null) {
                // Import needs P and Q to be present with nonzero J(), G to be present, and at
                // least one of Y and X; every other case throws the same error.
                if ((f1 = new REc(1, f.P)).J() != 0) {
                    if (f.Q != null) {
                        if ((g = new REc(1, f.Q)).J() != 0) {
                            if ((f.G != null) && ((f.Y != null) || (f.X != null))) {
                            } else {
                                throw new System.Security.Cryptography.CryptographicException("Specified DSA parameters are invalid.");
                            }
                        } else {
                            throw new System.Security.Cryptography.CryptographicException("Specified DSA parameters are invalid.");
                        }
                    } else {
                        throw new System.Security.Cryptography.CryptographicException("Specified DSA parameters are invalid.");
                    }
                } else {
                    throw new System.Security.Cryptography.CryptographicException("Specified DSA parameters are invalid.");
                }
            } else {
                throw new System.Security.Cryptography.CryptographicException("Specified DSA parameters are invalid.");
            }
            // The size check runs only when the instance was built with checking turned on, and
            // KeySizeValue is taken from P either way.
            if (checkKeySize && !Rgb.ko(LegalKeySizesValue, f1.A())) Rgb.lK(LegalKeySizesValue);
            KeySizeValue = f1.A();
            p = f1;
            q = g;
            generator = new REc(1, f.G);
            if (f.X != null) x = new REc(1, f.X); else x = null;
            // When Y is missing it is derived from generator, x and p; the earlier check
            // guarantees that X was given in that case.
            if (f.Y != null) y = new REc(1, f.Y); else y = generator.U(x, p);
        }

        public byte[] l(byte[] f, string j) {
            if (f == null) throw new System.ArgumentNullException("rgbHash");
            // The hash name only gates the call: any name or OID in the list leads to the same OX
            // path, and a null name throws.
            if (j != null && (j.Equals("SHA1") || j.Equals("1.3.14.3.2.26") || j.Equals("SHA256") || j.Equals("2.16.840.1.101.3.4.2.1") || j.Equals("SHA384") || j.Equals("2.16.840.1.101.3.4.2.2") || j.Equals("SHA512") || j.Equals("2.16.840.1.101.3.4.2.3") || j.Equals("SHA224") || j.Equals("2.16.840.1.101.3.4.2.4") || j.Equals("RIPEMD160"))) {
                return OX(f);
            } else {
                throw new System.Security.Cryptography.CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
            }
        }

        public bool A(byte[] f, string j, byte[] k) {
            if (f == null) throw new System.ArgumentNullException("rgbHash");
            // Same name list as l, here in front of verification through yu.
            if (j != null && (j.Equals("SHA1") || j.Equals("1.3.14.3.2.26") || j.Equals("SHA256") || j.Equals("2.16.840.1.101.3.4.2.1") || j.Equals("SHA384") || j.Equals("2.16.840.1.101.3.4.2.2") || j.Equals("SHA512") || j.Equals("2.16.840.1.101.3.4.2.3") || j.Equals("SHA224") || j.Equals("2.16.840.1.101.3.4.2.4") || j.Equals("RIPEMD160"))) {
                return yu(f, k);
            } else {
                throw new System.Security.Cryptography.CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
            }
        }

        public override bool yu(byte[] f, byte[] g) {
            if (f == null) throw new System.ArgumentNullException("rgbHash");
            if (g == null) throw new System.ArgumentNullException("rgbSignature");
            if (generator == null) throw new System.Security.Cryptography.CryptographicException("DSA parameters not set.");
            // A raw signature is split at the byte width of q. r takes the first q-width bytes and
            // s takes the rest, as the signer writes them.
            int k = this.q.A() / 8;
            // Signatures shorter than one q-width are refused before any parsing.
            if (g.Length < k) return false;
            byte[] h = null;
            byte[] n = null;
            // For a 20-byte r and s the DER form is 30 2C 02 14, then r, then 02 14, then s: h
            // gets bytes 4 to 23, n gets bytes 26 to 45, and the outer length 0x2C = 44 must equal
            // 20 + 20 + 4.
            if (IsDerSequence(g)) {
                int l = g[1];
                int i = 3;
                h = new byte[g[i++]];
                System.Array.Copy(g, i, h, 0, h.Length);
                i += h.Length + 1;
                int m = g[i++];
                if (m <= 0) return false;
                n = new byte[m];
                System.Array.Copy(g, i, n, 0, n.Length);
                if (l != n.Length + h.Length + 4) return false;
            } else {
                h = new byte[k];
                System.Array.Copy(g, 0, h, 0, k);

                int m = g.Length - k;
                // A raw signature exactly one q-width long leaves nothing for s and is rejected.
                if (m <= 0) return false;
                n = new byte[m];
                System.Array.Copy(g, k, n, 0, m);
            }
            // Convert to two REc.
            REc r = new REc(1, h);
            REc s = new REc(1, n);
            // reject if r <= 0 || s <= 0 || r >= q or s >= q
            if ((REc.W.yK(r) >= 0) || (this.q.yK(r) <= 0)) return false;
            if ((REc.W.yK(s) >= 0) || (this.q.yK(s) <= 0)) return false;
            // u1 = (H * s^-1) mod q
            // u2 = (r * s^-1) mod q
            REc X = new REc(1, f);
            REc w = s.Z(this.q);
            REc u1 = X.A(w).K(this.q);
            REc u2 = r.A(w).K(this.q);
            // verify v = ((g^u1 * y^u2) mod p) mod q
            REc a = generator.U(u1, p);
            REc a1 = y.U(u2, p);
            REc v2 = a.A(a1).K(p).K(this.q);

            // The result is compared with r; any mismatch, including one caused by a wrong key,
            // returns false and never throws.
            return v2.Equals(r);
        }

        public void e() {
            // Clears the key and seed so the next export builds a new one; signatureFormat and
            // checkKeySize keep their values.
            counter = 0;
            hashAlgorithm = new RbA();
            p = null;
            q = null;
            generator = null;
            y = null;
            x = null;
            seed = null;
        }

        public override string KeyExchangeAlgorithm {
            get { string test = null; return test; }
        }
        public override string SignatureAlgorithm {
            get { string test = "http://www.w3.org/2000/09/xmldsig#dsa-sha1"; return test; }
        }

        ~Rgy() {
            Dispose(false);
        }
        protected override void Dispose(bool disposing) {
        }

        private static REc Two = REc.V(2L);
        /// <summary>
        /// Static fields initialise in text order, so Two must stay above TwoPow160, which is built
        /// from it.
        /// </summary>
        private static REc TwoPow160 = Two.e(160);
        // Checks whether the signature is DER-encoded as SEQUENCE { INTEGER r, INTEGER s }
        private static bool IsDerSequence(byte[] f) {
            // Only the tag and length bytes are checked here, without reading the integers'
            // contents; six bytes is the smallest size with room for both INTEGER headers.
            if (f == null || f.Length < 6) return false;

            int px = 0;
            if (f[px++] != 0x30) { return false; } // SEQUENCE
            if ((px + (f[px++] & 0xff)) > f.Length) { return false; } // Sequence Length

            // Get R
            if (f[px++] != 0x02) { return false; } // INTEGER
            // Skips r's length byte and its content, landing px on the tag of s.
            px += (f[px] & 0xff) + 1;
            if (px >= f.Length) { return false; }

            // Get S
            if (f[px++] != 0x02) { return false; } // INTEGER

            // With the 46-byte example above, px is 25 here and 25 + 20 = 45 is below 46, so the s
            // content fits.
            return (px + (f[px] & 0xff)) < f.Length;
        }

        private sealed class SecureRandom : System.Random {
            private readonly System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create();

            protected override double Sample() {
                byte[] buffer = new byte[8];
                rng.GetBytes(buffer);
                // The top 53 of 64 random bits divided by 2^53 give a double in [0, 1) that uses
                // the full mantissa.
                return (System.BitConverter.ToUInt64(buffer, 0) >> 11) / (double)(1UL << 53);
            }

            public override int Next() {
                // Sample is below 1, so the result stays below int.MaxValue.
                return (int)(Sample() * int.MaxValue);
            }

            public override int Next(int minValue, int maxValue) {
                if (minValue > maxValue) throw new System.ArgumentOutOfRangeException("minValue");
                // With minValue 5 and maxValue 10 the result falls in 5 to 9; equal bounds always
                // return minValue.
                return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
            }

            public override void NextBytes(byte[] buffer) {
                rng.GetBytes(buffer);
            }
        }
    }
}
