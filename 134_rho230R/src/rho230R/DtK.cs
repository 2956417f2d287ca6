/*
 * Generates, imports, exports and uses DSA keys held as Dpi values, as a subclass of Dtr. The key
 * material (p, q, generator, publicKey, privateKey) lives in instance fields shared by every
 * method: jU and H create keys on first export when no generator is held, jX replaces them from
 * DSAParameters, and y clears them. jY signs with a fresh random k on each attempt and emits r and
 * s in the format chosen through g. XU accepts either a DER-shaped or a raw signature. N and L
 * only let a call through to jY or XU when the hash name is on a fixed list.
 */
namespace rho230R
{
    using System.Security.Cryptography;

    internal sealed class DtK : Dtr
    {
        /// <summary>
        ///   Construct a new DSA signer/verifier
        /// </summary>
        public DtK() : this(strictKeySizes: false)
        {
        }

        /// <summary>
        ///   Construct a new DSA signer/verifier
        /// </summary>
        public DtK(bool strictKeySizes)
        {
            // Legal sizes run from 512 to 4096 bits in steps of 64. jX checks imported moduli
            // against them only when strictKeySizes is true.
            this.strictKeySizes = strictKeySizes;
            LegalKeySizesValue = new[] { new KeySizes(512, 4096, 64) };
            KeySizeValue = 1024;
        }

        /// <summary>
        /// Counts p candidates tried for the current seed in GenerateFipsKey. It is reset per seed
        /// and by y.
        /// </summary>
        private int iterations = 0;
        private HashAlgorithm hashAlgorithm = new DVC();
        private Dpi p = null;  // prime modulus
        private Dpi q = null;  // subgroup order
        private Dpi generator = null;  // base
        private Dpi publicKey = null;
        private Dpi privateKey = null;
        private Dpi seed = null;
        private bool strictKeySizes = false;
        /// <summary>
        /// 0 writes r and s back to back, 1 passes them to DLj.Wd, and any other value makes jY
        /// throw.
        /// </summary>
        private int signatureFormat = 0;

        /// <summary>
        /// Stores any integer without checking it. An unsupported value only shows up later, when
        /// jY throws after it has already computed a signature.
        /// </summary>
        public void g(int i)
        {
            signatureFormat = i;
        }

        public override byte[] jY(byte[] rgbHash)
        {
            if (rgbHash == null)
            {
                throw new System.ArgumentNullException("rgbHash");
            }
            if (generator == null)
            {
                throw new System.Security.Cryptography.CryptographicException("DSA parameters not set.");
            }
            if (privateKey == null)
            {
                throw new System.Security.Cryptography.CryptographicException("Cannot sign without a private key.");
            }
            // Every signature component must be exactly this many bytes. The raw form is then a
            // fixed 2×cbSignature bytes, which XU relies on when it cuts r at the same width.
            int cbSignature = this.q.o() / 8;
            while (true)
            {
                // A new k is drawn on every pass. A candidate that fails the range test, or gives
                // r or s of the wrong byte length, is thrown away rather than reused.
                byte[] kBytes = DLj.Z(cbSignature);
                Dpi k = new Dpi(1, kBytes);
                if (!k.Equals(Dpi.O) && (k.nF(this.q) < 0))
                {
                    Dpi hashValue = new Dpi(1, rgbHash);
                    Dpi r = generator.D(k, this.p).s(this.q);
                    Dpi kInverse = k.Q(this.q);
                    Dpi sum = hashValue.u(privateKey.x(r));
                    Dpi s = kInverse.x(sum).s(this.q);
                    byte[] rBytes = DLj.tM(r);
                    byte[] sBytes = DLj.tM(s);
                    // Values whose encoding is shorter or longer than cbSignature would break the
                    // fixed-width split in XU, so the loop retries with a new k.
                    if (rBytes.Length != cbSignature || sBytes.Length != cbSignature)
                    {
                        continue;
                    }

                    byte[] value = null;
                    if (signatureFormat == 0)
                    {
                        value = new byte[rBytes.Length + sBytes.Length];
                        System.Array.Copy(rBytes, 0, value, 0, rBytes.Length);
                        System.Array.Copy(sBytes, 0, value, rBytes.Length, sBytes.Length);
                    }
                    else if (signatureFormat == 1)
                    {
                        value = DLj.Wd(rBytes, sBytes);
                    }
                    else
                    {
                        throw new System.Security.Cryptography.CryptographicException("Unknown signature format");
                    }
                    return value;
                }
            }
        }

        private void GenerateKey()
        {
            // subgroupBits stays 0 only when KeySizeValue lies outside 512–4096 or is not a
            // multiple of 64.
            int subgroupBits = 0;
            System.Random random = new CryptoRandom();
            // Sizes of 2048 bits and up use a 256-bit q, smaller sizes a 160-bit q. For example,
            // 1024 gives 160 and 3072 gives 256.
            if (KeySizeValue >= 512 && KeySizeValue <= 4096 && KeySizeValue % 64 == 0)
            {
                if (KeySizeValue >= 2048)
                {
                    subgroupBits = 256;
                }
                else
                {
                    subgroupBits = 160;
                }
            }

            Dpi qMin = two.A(subgroupBits - 1);
            Dpi qMax = two.A(subgroupBits).V(Dpi.epy);
            Dpi pMin = two.A(KeySizeValue - 1);
            Dpi pMax = two.A(KeySizeValue).V(Dpi.epy);
            // DLj.u may return null for p, and the pair is then redrawn with a fresh q, so q and p
            // always come from the same pass.
            do
            {
                q = DLj.u(qMin, qMax, Dpi.O, Dpi.epy, random);
                p = DLj.u(pMin, pMax, Dpi.epy, q, random);
            }
            while (p == null);
            // Candidates h start at two and go up by Dpi.epy. The first result that compares
            // greater than Dpi.epy becomes the generator.
            Dpi h = two;
            Dpi exponent = this.p.V(Dpi.epy).J(this.q);
            while (h.nF(this.p.V(Dpi.epy)) < 0)
            {
                generator = h.D(exponent, this.p);
                if (generator.nF(Dpi.epy) > 0)
                {
                    break;
                }
                else
                {
                    h = h.u(Dpi.epy);
                }
            }

            // The private key is redrawn until it lies strictly between Dpi.O and q.
            privateKey = new Dpi(subgroupBits, random);
            while (privateKey.nF(Dpi.O) <= 0 || privateKey.nF(this.q) >= 0)
            {
                privateKey = new Dpi(subgroupBits, random);
            }

            this.publicKey = generator.D(privateKey, this.p);
        }

        private void GenerateFipsKey()
        {
            System.Random random = new CryptoRandom();
            // The seed is 20 bytes. q is built from the first 20 bytes of two hashes, so
            // hashAlgorithm must return at least that many.
            byte[] seedBytes = new byte[20];
            bool found = false;
            while (!found)
            {
                bool qIsPrime = false;
                while (!qIsPrime)
                {
                    random.NextBytes(seedBytes);
                    seed = new Dpi(1, seedBytes);
                    // The second hash input is the seed advanced by Dpi.epy and reduced by
                    // twoPow160, so the two hashes differ even though they share the seed.
                    byte[] nextSeed = DLj.tM(seed.u(Dpi.epy).s(twoPow160));
                    byte[] seedHash = hashAlgorithm.ComputeHash(seedBytes);
                    byte[] nextSeedHash = hashAlgorithm.ComputeHash(nextSeed);
                    byte[] qBytes = new byte[20];
                    for (int k = 0; k < qBytes.Length; k++)
                    {
                        qBytes[k] = (byte)(seedHash[k] ^ nextSeedHash[k]);
                    }

                    // Setting the top bit of byte 0 and the low bit of byte 19 fixes q's leading
                    // bit and makes it odd before the primality test.
                    qBytes[0] |= 128;
                    qBytes[19] |= 1;
                    q = new Dpi(1, qBytes);
                    qIsPrime = q.nu(20);
                }

                int offset = 2;
                // For KeySizeValue 1024 this gives blockCount 6 and remainingBits 63. Seven hashed
                // blocks are combined, the last one cut down with two.A(63) and scaled by
                // two.A(960).
                int blockCount = (KeySizeValue - 1) / 160;
                int remainingBits = (KeySizeValue - 1) % 160;
                Dpi accumulated = null;
                iterations = 0;
                // Each seed gets at most 4096 p candidates. If none passes, found stays false and
                // the outer loop starts again with a new seed and a new q.
                while (iterations < 4096)
                {
                    for (int l = 0; l <= blockCount; l++)
                    {
                        // Every block hashes a distinct value, seed plus offset plus l, and offset
                        // moves past the blockCount + 1 values used by each failed candidate.
                        byte[] value = DLj.tM(seed.u(Dpi.L(offset)).u(Dpi.L(l)).s(twoPow160));
                        Dpi block = new Dpi(1, hashAlgorithm.ComputeHash(value));
                        if (l == 0)
                        {
                            accumulated = block;
                            continue;
                        }

                        if (l == blockCount)
                        {
                            accumulated = accumulated.u(block.s(two.A(remainingBits)).x(two.A(l * 160)));
                        }
                        else
                        {
                            accumulated = accumulated.u(block.x(two.A(l * 160)));
                        }
                    }

                    Dpi candidate = accumulated.u(two.A(KeySizeValue - 1));
                    // Subtracting remainder less Dpi.epy adjusts candidate relative to two.x(q)
                    // before p is checked against two.A(KeySizeValue - 1) and nu(10).
                    Dpi remainder = candidate.s(two.x(q));
                    p = candidate.V(remainder.V(Dpi.epy));
                    if (p.nF(two.A(KeySizeValue - 1)) >= 0 && p.nu(10))
                    {
                        found = true;
                        break;
                    }

                    offset = offset + blockCount + 1;
                    iterations++;
                }
            }

            Dpi h = two;
            Dpi exponent = this.p.V(Dpi.epy).J(this.q);
            while (h.nF(this.p.V(Dpi.epy)) < 0)
            {
                generator = h.D(exponent, this.p);
                if (generator.nF(Dpi.epy) > 0)
                {
                    break;
                }
                else
                {
                    h = h.u(Dpi.epy);
                }
            }

            // This path always draws a 160-bit private key, matching the 20-byte q built above.
            privateKey = new Dpi(160, random);
            while (privateKey.nF(Dpi.O) <= 0 || privateKey.nF(this.q) >= 0)
            {
                privateKey = new Dpi(160, random);
            }

            this.publicKey = generator.D(privateKey, this.p);
        }

        public override System.Security.Cryptography.DSAParameters jU(bool includePrivateParameters)
        {
            // Exporting before any key exists creates one with GenerateKey, so a read has the side
            // effect of fixing the key.
            if (generator == null)
            {
                GenerateKey();
            }

            System.Security.Cryptography.DSAParameters result = default(System.Security.Cryptography.DSAParameters);
            result.P = DLj.tM(p);
            result.Q = DLj.tM(q);
            result.G = DLj.tM(generator);
            // Y is left unset when no public key is held. X is written whenever it is requested,
            // whatever privateKey holds.
            if (publicKey != null)
            {
                result.Y = DLj.tM(publicKey);
            }
            if (includePrivateParameters)
            {
                result.X = DLj.tM(privateKey);
            }

            return result;
        }

        public System.Security.Cryptography.DSAParameters H(bool includePrivateParameters, bool protectParameters)
        {
            // protectParameters only matters when no key exists yet. It then picks the seeded
            // GenerateFipsKey path, and an existing key is exported as it stands.
            if (generator == null && protectParameters)
            {
                GenerateFipsKey();
            }

            System.Security.Cryptography.DSAParameters result = this.jU(includePrivateParameters);
            return result;
        }

        public override void jX(System.Security.Cryptography.DSAParameters parameters)
        {
            Dpi modulus = null;
            Dpi subgroupOrder = null;
            // Rejects a missing P or Q, a P or Q whose Dpi reports V() of zero, a missing G, or a
            // set with neither Y nor X. The modulus and subgroupOrder locals are assigned inside
            // this test.
            if ((parameters.P == null || (modulus = new Dpi(1, parameters.P)).V() == 0 || parameters.Q == null || (subgroupOrder = new Dpi(1, parameters.Q)).V() == 0) || (parameters.G == null || (parameters.Y == null && parameters.X == null)))
            {
                throw new System.Security.Cryptography.CryptographicException("Specified DSA parameters are invalid.");
            }
            // The size check runs only for instances built with strictKeySizes. What DLj.tw does
            // with the legal sizes decides whether the import goes on.
            if (strictKeySizes && !DLj.WJ(LegalKeySizesValue, modulus.o()))
            {
                DLj.tw(LegalKeySizesValue);
            }

            // The key size follows the imported modulus, so later signing and export reflect the
            // new width.
            KeySizeValue = modulus.o();
            this.p = modulus;
            this.q = subgroupOrder;
            this.generator = new Dpi(1, parameters.G);
            // Y is only overwritten when present. An import without X clears any private key
            // already held.
            if (parameters.Y != null)
            {
                this.publicKey = new Dpi(1, parameters.Y);
            }

            if (parameters.X != null)
            {
                this.privateKey = new Dpi(1, parameters.X);
            }
            else
            {
                this.privateKey = null;
            }
        }

        public byte[] N(byte[] rgbHash, string str)
        {
            if (rgbHash == null)
            {
                throw new System.ArgumentNullException("rgbHash");
            }
            // Names are matched with case-sensitive ordinal string equality, so a lower-case name
            // or a null str throws. Only the name is checked; rgbHash is passed on as given.
            if (str != null && (str.Equals("SHA1") || str.Equals("1.3.14.3.2.26") || str.Equals("SHA256") || str.Equals("2.16.840.1.101.3.4.2.1") || str.Equals("SHA384") || str.Equals("2.16.840.1.101.3.4.2.2") || str.Equals("SHA512") || str.Equals("2.16.840.1.101.3.4.2.3") || str.Equals("SHA224") || str.Equals("2.16.840.1.101.3.4.2.4") || str.Equals("RIPEMD160")))
            {
                return this.jY(rgbHash);
            }
            throw new System.Security.Cryptography.CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
        }

        public bool L(byte[] rgbHash, string str, byte[] rgbSignature)
        {
            if (rgbHash == null)
            {
                throw new System.ArgumentNullException("rgbHash");
            }
            // Uses the same name list and rules as N, so a name accepted for signing is also
            // accepted here.
            if (str != null && (str.Equals("SHA1") || str.Equals("1.3.14.3.2.26") || str.Equals("SHA256") || str.Equals("2.16.840.1.101.3.4.2.1") || str.Equals("SHA384") || str.Equals("2.16.840.1.101.3.4.2.2") || str.Equals("SHA512") || str.Equals("2.16.840.1.101.3.4.2.3") || str.Equals("SHA224") || str.Equals("2.16.840.1.101.3.4.2.4") || str.Equals("RIPEMD160")))
            {
                return this.XU(rgbHash, rgbSignature);
            }
            throw new System.Security.Cryptography.CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
        }

        public override bool XU(byte[] rgbHash, byte[] rgbSignature)
        {
            if (rgbHash == null)
            {
                throw new System.ArgumentNullException("rgbHash");
            }
            if (rgbSignature == null)
            {
                throw new System.ArgumentNullException("rgbSignature");
            }
            if (generator == null)
            {
                throw new System.Security.Cryptography.CryptographicException("DSA parameters not set.");
            }
            // A raw signature must be at least as long as the byte width of q, or r cannot be cut
            // from it.
            int rWidth = this.q.o() / 8;
            if (rgbSignature.Length < rWidth)
            {
                return false;
            }

            byte[] rBytes = null;
            byte[] sBytes = null;
            // The DER branch reads every length as one byte. IsDerSignature has already checked
            // that the tags and lengths fit in the array.
            if (IsDerSignature(rgbSignature))
            {
                // Byte 1 is the declared content length, byte 3 the length of r, and r starts at
                // byte 4. Skipping r plus one more byte steps over the second tag to the length of
                // s.
                int declaredLength = rgbSignature[1];
                int offset = 3;
                rBytes = new byte[(int)rgbSignature[offset++]];
                System.Array.Copy(rgbSignature, offset, rBytes, 0, rBytes.Length);
                offset += rBytes.Length + 1;
                int count = rgbSignature[offset++];
                if (count <= 0)
                {
                    return false;
                }

                sBytes = new byte[count];
                System.Array.Copy(rgbSignature, offset, sBytes, 0, sBytes.Length);
                // The content must equal both integers plus two tag bytes and two length bytes.
                // With 20-byte r and s, declaredLength must be 44 in a 46-byte signature.
                if (declaredLength != sBytes.Length + rBytes.Length + 4)
                {
                    return false;
                }
            }
            else
            {
                // The raw form is split using the byte width of q as the width of r. A 160-bit q
                // with a 40-byte signature gives r = bytes 0..19 and s = bytes 20..39.
                rBytes = new byte[rWidth];
                System.Array.Copy(rgbSignature, 0, rBytes, 0, rWidth);
                int sLength = rgbSignature.Length - rWidth;
                if (sLength <= 0)
                {
                    return false;
                }

                sBytes = new byte[sLength];
                System.Array.Copy(rgbSignature, rWidth, sBytes, 0, sLength);
            }

            Dpi r = new Dpi(1, rBytes);
            Dpi s = new Dpi(1, sBytes);
            // r and s must each lie strictly between Dpi.O and q, otherwise verification fails
            // without doing the arithmetic.
            if (Dpi.O.nF(r) >= 0 || q.nF(r) <= 0)
            {
                return false;
            }

            if (Dpi.O.nF(s) >= 0 || q.nF(s) <= 0)
            {
                return false;
            }

            // The final value is reduced by p and then by q, and it must equal r for the signature
            // to pass.
            Dpi hashValue = new Dpi(1, rgbHash);
            Dpi sInverse = s.Q(this.q);
            Dpi u1 = hashValue.x(sInverse).s(this.q);
            Dpi u2 = r.x(sInverse).s(this.q);
            Dpi v1 = generator.D(u1, this.p);
            Dpi v2 = this.publicKey.D(u2, this.p);
            Dpi v = v1.x(v2).s(this.p).s(this.q);
            return v.Equals(r);
        }

        /// <summary>
        /// Clears all key material, the seed and the hash instance, but keeps signatureFormat,
        /// strictKeySizes and the key size. The next jU call generates a new key.
        /// </summary>
        public void y()
        {
            iterations = 0;
            hashAlgorithm = new DVC();
            p = null;
            q = null;
            generator = null;
            publicKey = null;
            privateKey = null;
            seed = null;
        }

        public override string KeyExchangeAlgorithm
        {
            get
            {
                // No key-exchange algorithm is reported; the class only signs and verifies.
                return null;
            }
        }

        public override string SignatureAlgorithm
        {
            get { return "http://www.w3.org/2000/09/xmldsig#dsa-sha1"; }
        }

        /// <summary>
        /// The finalizer only forwards to Dispose(false), and Dispose holds no work here.
        /// </summary>
        ~DtK() 
        {
            Dispose(disposing: false);
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Checks the outline of a DER sequence (tag 48) holding two integers (tag 2), where each
        /// length must keep the following read inside the array. Fewer than 6 bytes cannot hold two
        /// tags, two lengths and the outer header.
        /// </summary>
        private static bool IsDerSignature(byte[] rgbSignature)
        {
            if (rgbSignature == null || rgbSignature.Length < 6)
            {
                return false;
            }

            int offset = 0;
            if (rgbSignature[offset++] != 48)
            {
                return false;
            }

            if (offset + (rgbSignature[offset++] & 255) > rgbSignature.Length)
            {
                return false;
            }

            if (rgbSignature[offset++] != 2)
            {
                return false;
            }

            // Jumps over the first integer's length byte and its content to land on the second
            // integer's tag.
            offset += (rgbSignature[offset] & 255) + 1;
            if (offset >= rgbSignature.Length)
            {
                return false;
            }

            if (rgbSignature[offset++] != 2)
            {
                return false;
            }

            return offset + (rgbSignature[offset] & 255) < rgbSignature.Length;
        }

        private sealed class CryptoRandom : System.Random
        {
            private readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

            protected override double Sample()
            {
                byte[] bytes = new byte[8];
                rng.GetBytes(bytes);
                // Keeps the top 53 of 64 random bits and divides by 2^53, giving a double in [0,
                // 1). All 53 bits fit the mantissa exactly.
                return (System.BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
            }

            public override int Next()
            {
                return (int)(Sample() * int.MaxValue);
            }

            public override int Next(int minValue, int maxValue)
            {
                if (minValue > maxValue)
                {
                    throw new System.ArgumentOutOfRangeException("minValue");
                }
                // The span is computed as a long so that, for example, Next(int.MinValue,
                // int.MaxValue) does not overflow. The result lies in [minValue, maxValue), and
                // equal bounds return minValue.
                return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
            }

            public override void NextBytes(byte[] buffer)
            {
                rng.GetBytes(buffer);
            }
        }

        /// <summary>
        /// Static initializers run in textual order, so two must stay declared before twoPow160,
        /// which is built from it.
        /// </summary>
        private static Dpi two = Dpi.L(2L);
        private static Dpi twoPow160 = two.A(160);
    }
}
