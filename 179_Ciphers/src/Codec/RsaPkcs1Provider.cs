/*
 * Implements RSA on the framework RSA base class with BigNumber arithmetic, offering PKCS#1 v1.5
 * encryption padding, PKCS#1 v1.5 signatures and PSS signature verification. Key material lives in
 * keyState (modulus in First, public exponent in Second, private exponent in Third, prime q in
 * Fourth) plus the CRT fields on the class. ImportParameters fills these fields, and
 * ExportParameters generates a fresh pair on first use when no modulus is loaded. Encryption and
 * verification go through ApplyPublicKey, and decryption and signing go through ApplyPrivateKey.
 * Each public entry point builds or strips the padded block around one of those two raw
 * operations. GetHashAlgorithm resolves hash objects and GetDigestInfoPrefix maps them to a digest
 * prefix before signing or PKCS#1 verification.
 */
using MelmeTro.core.j2cs;
using System;
using System.Security.Cryptography;

namespace Codec
{
    internal sealed class RsaPkcs1Provider : RSA
    {
        private static byte[] Sha1EmptyHash;
        private static byte[] Sha224EmptyHash;
        private static byte[] Sha256EmptyHash;
        private static byte[] Sha384EmptyHash;
        private static byte[] Sha512EmptyHash;
        /// <summary>
        /// Prefixes written between the padding and the digest in PKCS#1 v1.5 signature blocks.
        /// SignDigest and VerifyPkcs1Signature read each array's last byte as the required digest
        /// length, so these arrays must keep that layout.
        /// </summary>
        private static byte[] Md2Prefix;
        private static byte[] Md5Prefix;
        private static byte[] Sha1Prefix;
        private static byte[] Sha256Prefix;
        private static byte[] Sha384Prefix;
        private static byte[] Sha512Prefix;
        private static byte[] Sha224Prefix;
        private static byte[] Ripemd160Prefix;
        /// <summary>
        /// One-byte array that GetDigestInfoPrefix returns for Md5Sha1Hash. SignDigest and
        /// VerifyPkcs1Signature compare prefixes against this exact instance by reference, and on a
        /// match they write or check only the digest, with no prefix bytes.
        /// </summary>
        private static byte[] Md5Sha1Marker;
        private static byte[] EmptyPrefix;

        /// <summary>
        /// Chinese Remainder Theorem components: primeP is p, inverseQ is q^-1 mod p, exponentP is
        /// d mod (p-1) and exponentQ is d mod (q-1); q itself is stored in keyState.Fourth.
        /// ApplyPrivateKey takes the CRT path only when all five are present.
        /// </summary>
        private BigNumber primeP;
        private BigNumber inverseQ;
        private BigNumber exponentP;
        private BigNumber exponentQ;
        /// <summary>
        /// As ExportParameters maps them, First is the modulus n, Second the public exponent e,
        /// Third the private exponent d and Fourth the prime q. IsReady, when true, lets
        /// ImportParameters accept a modulus of any bit length.
        /// </summary>
        private ListInserter.RequestState keyState;

        static RsaPkcs1Provider()
        {
            // Runs once, before the static arrays are assigned and before any instance is created.
            PacketCodec.RegisterResourceResolver();
            Sha1EmptyHash = new byte[] { 218, 57, 163, 238, 94, 107, 75, 13, 50, 85, 191, 239, 149, 96, 24, 144, 175, 216, 7, 9 };
            Sha224EmptyHash = new byte[] { 209, 74, 2, 140, 42, 58, 43, 201, 71, 97, 2, 187, 40, 130, 52, 196, 21, 162, 176, 31, 130, 142, 166, 42, 197, 179, 228, 47 };
            Sha256EmptyHash = new byte[] { 227, 176, 196, 66, 152, 252, 28, 20, 154, 251, 244, 200, 153, 111, 185, 36, 39, 174, 65, 228, 100, 155, 147, 76, 164, 149, 153, 27, 120, 82, 184, 85 };
            Sha384EmptyHash = new byte[] { 56, 176, 96, 167, 81, 172, 150, 56, 76, 217, 50, 126, 177, 177, 227, 106, 33, 253, 183, 17, 20, 190, 7, 67, 76, 12, 199, 191, 99, 246, 225, 218, 39, 78, 222, 191, 231, 111, 101, 251, 213, 26, 210, 241, 72, 152, 185, 91 };
            Sha512EmptyHash = new byte[] { 207, 131, 225, 53, 126, 239, 184, 189, 241, 84, 40, 80, 214, 109, 128, 7, 214, 32, 228, 5, 11, 87, 21, 220, 131, 244, 169, 33, 211, 108, 233, 206, 71, 208, 209, 60, 93, 133, 242, 176, 255, 131, 24, 210, 135, 126, 236, 47, 99, 185, 49, 189, 71, 65, 122, 129, 165, 56, 50, 122, 249, 39, 218, 62 };
            Md2Prefix = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 2, 5, 0, 4, 16 };
            Md5Prefix = new byte[] { 48, 32, 48, 12, 6, 8, 42, 134, 72, 134, 247, 13, 2, 5, 5, 0, 4, 16 };
            Sha1Prefix = new byte[] { 48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20 };
            Sha256Prefix = new byte[] { 48, 49, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 1, 5, 0, 4, 32 };
            Sha384Prefix = new byte[] { 48, 65, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 2, 5, 0, 4, 48 };
            Sha512Prefix = new byte[] { 48, 81, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 3, 5, 0, 4, 64 };
            Sha224Prefix = new byte[] { 48, 45, 48, 13, 6, 9, 96, 134, 72, 1, 101, 3, 4, 2, 4, 5, 0, 4, 28 };
            Ripemd160Prefix = new byte[] { 48, 33, 48, 9, 6, 5, 43, 36, 3, 2, 1, 5, 0, 4, 20 };
            Md5Sha1Marker = new byte[] { 36 };
            EmptyPrefix = new byte[0];
        }

        public RsaPkcs1Provider() : this(false)
        {
        }

        /// <summary>
        /// skipKeySizeCheck is stored in keyState.IsReady and is read only by ImportParameters. No
        /// key is created here; the first ExportParameters call without imported parameters
        /// generates one of KeySizeValue bits.
        /// </summary>
        public RsaPkcs1Provider(bool skipKeySizeCheck)
        {
            this.keyState = new ListInserter.RequestState();
            this.keyState.First = null;
            this.keyState.Second = null;
            this.keyState.Third = null;
            this.primeP = null;
            this.keyState.Fourth = null;
            this.inverseQ = null;
            this.exponentP = null;
            this.exponentQ = null;
            this.keyState.IsReady = skipKeySizeCheck;
            // Accepts modulus sizes from 384 to 4096 bits in steps of 8. The default of 1024 is
            // the size GenerateKeyPair produces unless KeySizeValue changes.
            base.LegalKeySizesValue = new KeySizes[]
            {
                new KeySizes(384, 4096, 8)
            };
            base.KeySizeValue = 1024;
        }

        /// <summary>
        /// Returns the shared static arrays themselves, because SignDigest and VerifyPkcs1Signature
        /// detect Md5Sha1Marker by reference. Matching uses 'is', so a subclass of a listed hash
        /// type gets the first matching entry in this order; any other type throws.
        /// </summary>
        private static byte[] GetDigestInfoPrefix(HashAlgorithm hash)
        {
            if (hash is Md5Hasher)
            {
                return Md5Prefix;
            }
            if (hash is ProviderHandleA)
            {
                return Md2Prefix;
            }
            if (hash is Sha1Hasher)
            {
                return Sha1Prefix;
            }
            if (hash is Sha224Digest)
            {
                return Sha224Prefix;
            }
            if (hash is Sha256Digest)
            {
                return Sha256Prefix;
            }
            if (hash is Sha384Hasher)
            {
                return Sha384Prefix;
            }
            if (hash is Sha512Hasher)
            {
                return Sha512Prefix;
            }
            if (hash is CertificateHashAlgorithm)
            {
                return Ripemd160Prefix;
            }
            if (hash is Md5Sha1Hash)
            {
                return Md5Sha1Marker;
            }
            throw new CryptographicException(CollectionVisitor.DecodeString(1539193171, 3, 6, '\u008F'));
        }

        /// <summary>
        /// Accepts either a name, resolved through CryptoSetup.CreateHashAlgorithm with an 'as'
        /// cast, or a HashAlgorithm instance returned as it is. Null throws ArgumentNullException
        /// and any other type throws ArgumentException.
        /// </summary>
        private static HashAlgorithm GetHashAlgorithm(object algorithm)
        {
            if (algorithm == null)
            {
                throw new ArgumentNullException(CollectionVisitor.DecodeString(1539191272, 9, 6, '®'));
            }
            if (algorithm is string)
            {
                return CryptoSetup.CreateHashAlgorithm((string)algorithm) as HashAlgorithm;
            }
            if (algorithm is HashAlgorithm)
            {
                return (HashAlgorithm)algorithm;
            }
            throw new ArgumentException(NumberHelper.DecodeString(11, 6, 1108396172));
        }

        /// <summary>
        /// Raw public-key operation data^e mod n, with data read as a positive integer. It needs
        /// both n and e. The result is left-padded with zeros to KeySizeValue/8 bytes, so for a
        /// 1024-bit key a 126-byte result becomes 128 bytes with two leading zeros.
        /// </summary>
        private byte[] ApplyPublicKey(byte[] data)
        {
            if (this.keyState.First == null || this.keyState.Second == null)
            {
                throw new CryptographicException(AssemblyLoader.DecodeString(127056737, 3, null));
            }
            BigNumber input = new BigNumber(1, data);
            byte[] result = CryptoSetup.ToUnsignedBytes(input.ModPow(this.keyState.Second, this.keyState.First));
            if (result.Length < base.KeySizeValue / 8)
            {
                byte[] padded = new byte[base.KeySizeValue / 8];
                StringEquality.BlockCopy(result, 0, padded, padded.Length - result.Length, result.Length);
                result = padded;
            }
            return result;
        }

        /// <summary>
        /// Raw private-key operation data^d mod n. It is usable when either d and n, or p, q and
        /// q^-1 are loaded. The faster CRT path also needs dP and dQ; otherwise it falls back to d
        /// and n and throws if those are absent.
        /// </summary>
        private byte[] ApplyPrivateKey(byte[] data)
        {
            bool hasKey = (this.keyState.Third != null && this.keyState.First != null)
                || (this.primeP != null && this.keyState.Fourth != null && this.inverseQ != null);
            if (!hasKey)
            {
                throw new CryptographicException(NodeWriter.DecryptString(typeof(SegmentWriter), 5, 2032559876, 'à'));
            }
            BigNumber input = new BigNumber(1, data);
            byte[] result;
            if (this.exponentP != null && this.exponentQ != null && this.primeP != null && this.keyState.Fourth != null && this.inverseQ != null)
            {
                // CRT recombination: m1 = c^dP mod p, m2 = c^dQ mod q, h = (m1 - m2)·qInv mod p, m
                // = m2 + q·h. With p=11, q=7, d=43 (so dP=3, dQ=1, qInv=8) and c=2, this gives
                // m1=8, m2=2, h=48 mod 11=4 and m=2+7·4=30, which equals 2^43 mod 77.
                BigNumber m1 = input.ModPow(this.exponentP, this.primeP);
                BigNumber m2 = input.ModPow(this.exponentQ, this.keyState.Fourth);
                BigNumber h = m1.Subtract(m2).Multiply(this.inverseQ).Mod(this.primeP);
                BigNumber combined = m2.Add(this.keyState.Fourth.Multiply(h));
                result = combined.ToByteArray();
            }
            else
            {
                if (this.keyState.Third == null || this.keyState.First == null)
                {
                    throw new CryptographicException(NodeWriter.DecryptString(typeof(DirectoryResolver), 0, 2032559873, '\u007F'));
                }
                result = input.ModPow(this.keyState.Third, this.keyState.First).ToByteArray();
            }
            // Drops a single leading zero byte, so the result has no fixed width. Callers that
            // need the full modulus length restore it with PadLeft. RemovePkcs1Padding relies on
            // this step to find the block-type byte at index 0.
            if (result[0] == 0)
            {
                byte[] trimmed = new byte[result.Length - 1];
                SystemUtils.CopyArray(result, 1, trimmed, 0, trimmed.Length);
                result = trimmed;
            }
            return result;
        }

        /// <summary>
        /// PKCS#1 v1.5 decryption unpadding. The scan for the zero separator starts at index 1, and
        /// at least eight padding bytes are required, meaning a separator index of 9 or more. For a
        /// 1024-bit key and a 16-byte message, the 127-byte block has the type at 0, padding at
        /// 1..109, the separator at 110 and the message at 111..126.
        /// </summary>
        internal byte[] RemovePkcs1Padding(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(CollectionVisitor.DecodeString(1539193432, 5, 7, '<'));
            }
            if (this.keyState.First == null)
            {
                throw new CryptographicException(CollectionVisitor.DecodeString(1539193259, 9, 2, 'ç'));
            }
            // Modulus length in bytes, rounded up: 1024 bits gives 128 and 1025 gives 129. The
            // 11-byte minimum is the fixed overhead of a PKCS#1 v1.5 block.
            int length = (this.keyState.First.BitLength() + 7) / 8;
            if (length < 11)
            {
                throw new CryptographicException(AssemblyLoader.DecodeString(127056691, 5, null));
            }
            byte[] block = this.ApplyPrivateKey(data);
            // A decrypted value longer than the modulus in bytes cannot come from a well-formed
            // block.
            if (block.Length > length)
            {
                throw new CryptographicException(StringResolver.Decode(7, typeof(ObjectIdentifierValue), 2007794410, null));
            }
            if ((block[0] & 255) > 2)
            {
                throw new CryptographicException(AssemblyLoader.DecodeSecondary('Ø', 695924719, 6, 12));
            }
            int index = 1;
            while (index < block.Length && block[index] != 0)
            {
                index++;
            }
            if (index < 9)
            {
                throw new CryptographicException(AssemblyLoader.DecodeSecondary('b', 695924717, 4, 2));
            }
            // The scan reached the end without finding a zero separator, so there is no message
            // boundary.
            if (index == block.Length)
            {
                throw new CryptographicException(AssemblyLoader.DecodeSecondary('\t', 695924705, 8, 9));
            }
            byte[] message = new byte[block.Length - index - 1];
            SystemUtils.CopyArray(block, index + 1, message, 0, message.Length);
            return message;
        }

        public override byte[] DecryptValue(byte[] rgb)
        {
            return this.RemovePkcs1Padding(rgb);
        }

        /// <summary>
        /// Builds a type-2 block 00 02 PS 00 M of exactly the modulus length and encrypts it with
        /// ApplyPublicKey. The message may be at most length - 11 bytes, which leaves room for 8
        /// padding bytes plus the three fixed bytes.
        /// </summary>
        internal byte[] PadForEncryption(byte[] data, RandomNumberGenerator rng)
        {
            if (data == null)
            {
                throw new ArgumentNullException(CollectionVisitor.DecodeString(1539193433, 1, 6, 'S'));
            }
            if (this.keyState.First == null)
            {
                throw new CryptographicException(CollectionVisitor.DecodeString(1539193257, 4, 0, 'Û'));
            }
            int length = (this.keyState.First.BitLength() + 7) / 8;
            if (data.Length > length - 11)
            {
                throw new CryptographicException(ErrorFormatter.DecodeString(1, 1143083462, null, 8));
            }
            byte[] block = new byte[length];
            // block[0] stays zero from allocation, and index 1 marks block type 2.
            block[1] = 2;
            // For length 128 and a 16-byte message, FillRandom gets offset 2 and count 109,
            // covering indexes 2..110. Index 111 stays 0 as the separator, and the message goes to
            // 112..127. The loop then turns any zero in 2..110 into 1 so the decryptor's separator
            // scan cannot stop inside the padding.
            CryptoSetup.FillRandom(block, 2, length - data.Length - 3);
            for (int i = 2; i < length - data.Length - 1; i++)
            {
                if (block[i] == 0)
                {
                    block[i] = 1;
                }
            }
            SystemUtils.CopyArray(data, 0, block, length - data.Length, data.Length);
            return this.ApplyPublicKey(block);
        }

        public override byte[] EncryptValue(byte[] rgb)
        {
            return this.PadForEncryption(rgb, new RNGCryptoServiceProvider());
        }

        /// <summary>
        /// Creates a key pair on demand when no modulus is loaded. Modulus and Exponent are always
        /// exported; the private values are exported only when includePrivateParameters is true,
        /// each converted with CryptoSetup.ToUnsignedBytes.
        /// </summary>
        public override RSAParameters ExportParameters(bool includePrivateParameters)
        {
            if (this.keyState.First == null)
            {
                this.GenerateKeyPair();
            }
            RSAParameters parameters = default(RSAParameters);
            parameters.Modulus = CryptoSetup.ToUnsignedBytes(this.keyState.First);
            parameters.Exponent = CryptoSetup.ToUnsignedBytes(this.keyState.Second);
            if (includePrivateParameters)
            {
                parameters.P = CryptoSetup.ToUnsignedBytes(this.primeP);
                parameters.Q = CryptoSetup.ToUnsignedBytes(this.keyState.Fourth);
                parameters.DP = CryptoSetup.ToUnsignedBytes(this.exponentP);
                parameters.DQ = CryptoSetup.ToUnsignedBytes(this.exponentQ);
                parameters.InverseQ = CryptoSetup.ToUnsignedBytes(this.inverseQ);
                parameters.D = CryptoSetup.ToUnsignedBytes(this.keyState.Third);
            }
            return parameters;
        }

        /// <summary>
        /// The modulus is required and must be nonzero. At least one of Exponent and D must be
        /// given, and each one given must be nonzero. Unless keyState.IsReady is set, the modulus
        /// bit length is checked against LegalKeySizesValue. KeySizeValue then takes the actual
        /// modulus bit length, replacing the size set earlier.
        /// </summary>
        public override void ImportParameters(RSAParameters parameters)
        {
            BigNumber modulus = null;
            BigNumber exponent = null;
            BigNumber privateExponent = null;
            if (parameters.Modulus == null)
            {
                throw new CryptographicException(StringResolver.Decode(0, typeof(ServiceConfigException), 2007795627, null));
            }
            modulus = new BigNumber(1, parameters.Modulus);
            if (DotNetOutputStream.AreEqual<object, object>(modulus, BigNumber.Zero, 'R', 95))
            {
                throw new CryptographicException(MelmeTro.core.ConfigSetting.DecodeString(3, 233233518, typeof(AssemblyResourceReader)));
            }
            if (parameters.Exponent == null && parameters.D == null)
            {
                throw new CryptographicException(ConstantLookup.DecodeString(3, 824810888, 3));
            }
            if (parameters.Exponent != null)
            {
                exponent = new BigNumber(1, parameters.Exponent);
                if (DotNetOutputStream.AreEqual<object, object>(exponent, BigNumber.Zero, '0', 61))
                {
                    throw new CryptographicException(ErrorFormatter.DecodeString(9, 1143085969, null, 8));
                }
            }
            if (parameters.D != null)
            {
                privateExponent = new BigNumber(1, parameters.D);
                if (DotNetOutputStream.AreEqual<object, object>(privateExponent, BigNumber.Zero, 'Φ', 939))
                {
                    throw new CryptographicException(AssemblyLoader.DecodeSecondary('J', 695925399, 7, 6));
                }
            }
            bool legalSize = this.keyState.IsReady || CryptoSetup.IsLegalKeySize(base.LegalKeySizesValue, modulus.BitLength());
            if (!legalSize)
            {
                CryptoSetup.ReportIllegalKeySize(base.LegalKeySizesValue);
            }
            base.KeySizeValue = modulus.BitLength();
            this.keyState.First = modulus;
            this.keyState.Second = exponent;
            this.keyState.Third = privateExponent;
            // Empty arrays count as absent for P, Q and the CRT values. A missing dP, dQ or qInv
            // is derived from d, p and q: with p=11, q=7 and d=43, dP = 43 mod 10 = 3, dQ = 43 mod
            // 6 = 1 and qInv = 7^-1 mod 11 = 8.
            if (parameters.P != null && parameters.P.Length > 0)
            {
                this.primeP = new BigNumber(1, parameters.P);
            }
            if (parameters.Q != null && parameters.Q.Length > 0)
            {
                this.keyState.Fourth = new BigNumber(1, parameters.Q);
            }
            if (parameters.DP != null && parameters.DP.Length > 0)
            {
                this.exponentP = new BigNumber(1, parameters.DP);
            }
            else if (this.keyState.Third != null && this.primeP != null)
            {
                this.exponentP = this.keyState.Third.Mod(this.primeP.Subtract(BigNumber.One));
            }
            if (parameters.DQ != null && parameters.DQ.Length > 0)
            {
                this.exponentQ = new BigNumber(1, parameters.DQ);
            }
            else if (this.keyState.Third != null && this.keyState.Fourth != null)
            {
                this.exponentQ = this.keyState.Third.Mod(this.keyState.Fourth.Subtract(BigNumber.One));
            }
            if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
            {
                this.inverseQ = new BigNumber(1, parameters.InverseQ);
            }
            else if (this.primeP != null && this.keyState.Fourth != null)
            {
                this.inverseQ = this.keyState.Fourth.ModInverse(this.primeP);
            }
        }

        /// <summary>
        /// Builds a PKCS#1 v1.5 type-1 block 00 01 FF..FF 00 prefix digest and applies the private
        /// key. A non-empty prefix's last byte must equal the digest length, and the modulus must
        /// hold prefix, digest and 11 bytes of overhead. With a 128-byte modulus, a 19-byte prefix
        /// and a 32-byte digest, prefixStart is 77: FF fills 2..75, index 76 stays 0, the prefix
        /// sits at 77..95 and the digest at 96..127.
        /// </summary>
        private byte[] SignDigest(byte[] hash, byte[] prefix)
        {
            if (hash == null)
            {
                throw new ArgumentNullException(NumberHelper.DecodeString(3, 7, 1108394737));
            }
            if (prefix.Length > 0 && hash.Length != prefix[prefix.Length - 1])
            {
                throw new CryptographicException(ConstantLookup.DecodeString(7, 824810578, 3));
            }
            if (this.keyState.First == null)
            {
                throw new CryptographicException(CollectionVisitor.DecodeString(1539193258, 3, 3, '\u0001'));
            }
            int length = (this.keyState.First.BitLength() + 7) / 8;
            if (length < prefix.Length + hash.Length + 11)
            {
                throw new CryptographicException(StringResolver.Decode(6, typeof(PathHelper.Entry), 2007795531, null));
            }
            byte[] block = new byte[length];
            block[1] = 1;
            // Reference comparison, so only the exact Md5Sha1Marker array selects this branch,
            // which writes no prefix. With padEnd = length - h - 3, FF fills indexes 2..padEnd+1,
            // index padEnd+2 stays 0, and the digest starts at padEnd+3 and ends at the last byte.
            if (prefix == Md5Sha1Marker)
            {
                int padEnd = length - hash.Length - 3;
                for (int i = 2; i < padEnd + 2; i++)
                {
                    block[i] = 255;
                }
                SystemUtils.CopyArray(hash, 0, block, padEnd + 3, hash.Length);
            }
            else
            {
                int prefixStart = length - prefix.Length - hash.Length;
                for (int i = 2; i < prefixStart - 1; i++)
                {
                    block[i] = 255;
                }
                SystemUtils.CopyArray(prefix, 0, block, prefixStart, prefix.Length);
                SystemUtils.CopyArray(hash, 0, block, prefixStart + prefix.Length, hash.Length);
            }
            byte[] signature = this.ApplyPrivateKey(block);
            // ApplyPrivateKey may return fewer bytes than the modulus, so shorter signatures are
            // left-padded to the modulus length here.
            return this.PadLeft(signature, length);
        }

        /// <summary>
        /// Left-pads with zeros up to length. Data that is already at least that long is returned
        /// as the same array, unchanged.
        /// </summary>
        private byte[] PadLeft(byte[] data, int length)
        {
            if (data.Length < length)
            {
                byte[] padded = new byte[length];
                SystemUtils.CopyArray(data, 0, padded, length - data.Length, data.Length);
                data = padded;
            }
            return data;
        }

        /// <summary>
        /// Hashes data with the resolved algorithm and signs the digest with that algorithm's
        /// prefix. A HashAlgorithm instance passed in is the object that performs the hashing.
        /// </summary>
        public byte[] SignWithAlgorithm(byte[] data, object algorithm)
        {
            HashAlgorithm hash = GetHashAlgorithm(algorithm);
            return this.SignDigest(ChunkEncoder3.ComputeDigest<HashAlgorithm>(hash, data, 'ˬ', '˭'), GetDigestInfoPrefix(hash));
        }

        /// <summary>
        /// The mask hash name must be non-empty, and the signature must be exactly the modulus
        /// length in bytes. The public-key result is left-padded to that length and checked with
        /// emBits equal to the modulus bit count minus one.
        /// </summary>
        private bool VerifyPssSignature(byte[] hash, object algorithm, string maskHashName, byte[] signature, int saltLength)
        {
            if (hash == null)
            {
                throw new ArgumentNullException(NumberHelper.DecodeString(saltLength, 1, 1108394743));
            }
            if (signature == null)
            {
                throw new ArgumentNullException(ConstantLookup.DecodeString(1, 824807486, 19));
            }
            if (maskHashName == null || Block120.GetLength<string>(maskHashName, 612, 631) == 0)
            {
                throw new ArgumentNullException(StringResolver.Decode(5, typeof(SettingHandler), 2007795559, maskHashName));
            }
            if (this.keyState.First == null)
            {
                throw new CryptographicException(CollectionVisitor.DecodeString(1539193258, saltLength, 3, 'Ñ'));
            }
            int length = (this.keyState.First.BitLength() + 7) / 8;
            if (signature.Length != length)
            {
                throw new CryptographicException(NodeWriter.DecryptString(typeof(BinaryText), 0, 2032559950, 'H'));
            }
            byte[] encoded = this.ApplyPublicKey(signature);
            return this.VerifyPssEncoding(hash, this.PadLeft(encoded, length), algorithm, maskHashName, this.keyState.First.BitLength() - 1, saltLength);
        }

        /// <summary>
        /// Verifies an EMSA-PSS encoding laid out as maskedDB, then H, then the trailer byte 188. A
        /// negative saltLength means the hash size in bytes. A positive saltLength must match the
        /// recovered salt length exactly, while zero skips that check and hashes an empty salt.
        /// Malformed encodings return false instead of throwing.
        /// </summary>
        private bool VerifyPssEncoding(byte[] hash, byte[] encoded, object algorithm, string maskHashName, int encodedBits, int saltLength)
        {
            HashAlgorithm hasher = GetHashAlgorithm(algorithm);
            int hashLength = hash.Length;
            int encodedLength = (encodedBits + 7) / 8;
            if (saltLength < 0)
            {
                saltLength = CryptoSetup.GetHashSize(hasher) / 8;
            }
            if (encodedLength < hash.Length + saltLength + 2)
            {
                return false;
            }
            if (encoded[encoded.Length - 1] != 188)
            {
                return false;
            }
            // Gives the number of meaningful bits in the first byte. For a 1024-bit modulus,
            // emBits is 1023 and topBits is 7, so the mask 255 << 7 requires the top bit of
            // encoded[0] to be zero. When topBits is 0, the whole first byte must be zero.
            int topBits = (this.keyState.First.BitLength() - 1) & 7;
            if ((encoded[0] & (255 << topBits)) != 0)
            {
                return false;
            }
            // For a 128-byte encoding with a 32-byte hash, maskedDB is bytes 0..94, H is bytes
            // 95..126, and byte 127 is the trailer.
            int blockLength = encodedLength - hashLength - 1;
            byte[] maskedBlock = new byte[blockLength];
            byte[] expectedHash = new byte[hashLength];
            SystemUtils.CopyArray(encoded, 0, maskedBlock, 0, maskedBlock.Length);
            SystemUtils.CopyArray(encoded, maskedBlock.Length, expectedHash, 0, hashLength);
            HashTransform maskGenerator = new HashTransform();
            try
            {
                maskGenerator.SetConfigValue(maskHashName);
            }
            catch (Exception)
            {
            }
            // Produces a mask of blockLength bytes from H using the configured mask hash, and XOR
            // with it recovers DB.
            byte[] mask = (byte[])maskGenerator.Transform(expectedHash, blockLength);
            byte[] block = new byte[blockLength];
            for (int i = 0; i < blockLength; i++)
            {
                block[i] = (byte)(maskedBlock[i] ^ mask[i]);
            }
            // Clears the same high bits that were required to be zero in the encoding; topBits 7
            // gives 255 >> 1 = 127.
            if (topBits > 0)
            {
                block[0] &= (byte)(255 >> 8 - topBits);
            }
            // DB must be zero bytes, then 01, then the salt. With blockLength 95 and a 32-byte
            // salt, the 01 sits at index 62 and the salt at 63..94.
            int index = 0;
            while (block[index] == 0 && index < blockLength - 1)
            {
                index++;
            }
            if (block[index++] != 1)
            {
                return false;
            }
            if (saltLength > 0 && blockLength - index != saltLength)
            {
                return false;
            }
            // The salt is taken from the end of DB, so a saltLength of 0 yields an empty salt.
            byte[] salt = new byte[saltLength];
            SystemUtils.CopyArray(block, blockLength - saltLength, salt, 0, saltLength);
            // Recomputes the hash of eight zero bytes, the message digest and the salt, fed in
            // that order on the resolved hasher. The result is then compared with H byte by byte.
            byte[] zeros = new byte[8];
            byte[] output = new byte[hashLength];
            Hash256Variant.RunHashRounds<HashAlgorithm>(hasher, '̏', '͕');
            HashDecoder.ComputeHashBlock<HashAlgorithm>(hasher, zeros, 0, zeros.Length, output, 0, 820, 'ͱ');
            HashDecoder.ComputeHashBlock<HashAlgorithm>(hasher, hash, 0, hash.Length, output, 0, 141, 'È');
            WideKeyDecryptor.FinalizeHash<HashAlgorithm>(hasher, salt, 0, salt.Length, 814, 809);
            output = (byte[])Md5Sha1Hash.GetHash<HashAlgorithm>(hasher, 592, 571);
            for (int i = 0; i < expectedHash.Length; i++)
            {
                if (expectedHash[i] != output[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Recovers the block with the public key, pads it to the modulus length, then checks 00
        /// 01, the FF run, the separator, the prefix and the digest at positions fixed by the
        /// lengths. With a 128-byte modulus, a 19-byte prefix and a 32-byte digest, index starts at
        /// the separator position 76 and the FF run is 2..75.
        /// </summary>
        private bool VerifyPkcs1Signature(byte[] hash, byte[] prefix, byte[] signature, bool strict)
        {
            if (hash == null)
            {
                throw new ArgumentNullException(NumberHelper.DecodeString(13, 4, 1108394738));
            }
            if (signature == null)
            {
                throw new ArgumentNullException(ConstantLookup.DecodeString(7, 824807480, 11));
            }
            if (hash.Length != prefix[prefix.Length - 1])
            {
                throw new CryptographicException(CollectionVisitor.DecodeString(1539193231, 4, 8, '»'));
            }
            if (this.keyState.First == null)
            {
                throw new CryptographicException(CollectionVisitor.DecodeString(1539193263, 14, 6, '\u0089'));
            }
            int length = (this.keyState.First.BitLength() + 7) / 8;
            if (length < prefix.Length + hash.Length + 11)
            {
                throw new CryptographicException(AssemblyLoader.DecodeString(127056702, 8, null));
            }
            byte[] block = this.ApplyPublicKey(signature);
            block = this.PadLeft(block, length);
            if (block[0] != 0 || block[1] != 1)
            {
                return false;
            }
            int index = length - prefix.Length - hash.Length - 1;
            for (int i = 2; i < index; i++)
            {
                if (block[i] != 255)
                {
                    return false;
                }
            }
            // In non-strict mode, and for the Md5Sha1Marker case, the separator and prefix
            // positions are skipped without comparison, so only the digest bytes are checked.
            if (strict && prefix != Md5Sha1Marker)
            {
                if (block[index++] != 0)
                {
                    return false;
                }
                for (int i = 0; i < prefix.Length; i++)
                {
                    if (prefix[i] != block[index + i])
                    {
                        return false;
                    }
                }
            }
            else
            {
                index++;
            }
            index += prefix.Length;
            for (int i = 0; i < hash.Length; i++, index++)
            {
                if (block[index] != hash[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Strict PKCS#1 v1.5 verification of data hashed with the given algorithm.
        /// </summary>
        public bool VerifyHashSignature(byte[] data, object algorithm, byte[] signature)
        {
            return this.VerifySignatureFull(data, algorithm, signature, false, null, 0, true);
        }

        /// <summary>
        /// Hashes data first, then routes to PKCS#1 v1.5 or PSS. maskHashName and saltLength affect
        /// only PSS, and strict affects only PKCS#1 v1.5.
        /// </summary>
        public bool VerifySignatureFull(byte[] data, object algorithm, byte[] signature, bool usePss, string maskHashName, int saltLength, bool strict)
        {
            HashAlgorithm hash = GetHashAlgorithm(algorithm);
            if (!usePss)
            {
                return this.VerifyPkcs1Signature(ChunkEncoder3.ComputeDigest<HashAlgorithm>(hash, data, '\u001D', '\u001C'), GetDigestInfoPrefix(hash), signature, strict);
            }
            return this.VerifyPssSignature(ChunkEncoder3.ComputeDigest<HashAlgorithm>(hash, data, 'ƨ', 'Ʃ'), algorithm, maskHashName, signature, saltLength);
        }

        /// <summary>
        /// Generates a key of KeySizeValue bits, with the public exponent parsed from a constant
        /// string. Each round draws two half-size candidates via BigNumber(bits, 100, random) and
        /// rejects moduli of the wrong bit length, since two 512-bit numbers can give a 1023-bit
        /// product. It repeats until d also fills KeySizeValue/8 bytes.
        /// </summary>
        private void GenerateKeyPair()
        {
            this.keyState.Second = new BigNumber(CollectionVisitor.DecodeString(1539193247, 3, 5, '_'));
            while (true)
            {
                Random random = new SecureRandom();
                this.primeP = new BigNumber(base.KeySizeValue / 2, 100, random);
                this.keyState.Fourth = new BigNumber(base.KeySizeValue / 2, 100, random);
                // Keeps primeP the larger value, since inverseQ is computed modulo primeP.
                if (this.primeP.CompareTo(this.keyState.Fourth) < 0)
                {
                    BigNumber swap = this.primeP;
                    this.primeP = this.keyState.Fourth;
                    this.keyState.Fourth = swap;
                }
                this.keyState.First = this.primeP.Multiply(this.keyState.Fourth);
                if (this.keyState.First.BitLength() != base.KeySizeValue)
                {
                    continue;
                }
                BigNumber pMinusOne = this.primeP.Subtract(BigNumber.One);
                BigNumber qMinusOne = this.keyState.Fourth.Subtract(BigNumber.One);
                BigNumber phi = pMinusOne.Multiply(qMinusOne);
                this.keyState.Third = this.keyState.Second.ModInverse(phi);
                // dP and dQ are taken as e^-1 modulo p-1 and q-1. These equal d mod (p-1) and d
                // mod (q-1), the values ImportParameters derives.
                this.exponentP = this.keyState.Second.ModInverse(pMinusOne);
                this.exponentQ = this.keyState.Second.ModInverse(qMinusOne);
                this.inverseQ = this.keyState.Fourth.ModInverse(this.primeP);
                // A d shorter than the modulus in bytes restarts the whole round with new
                // candidates.
                if ((this.keyState.Third.BitLength() + 7) / 8 == base.KeySizeValue / 8)
                {
                    break;
                }
            }
        }

        public override string SignatureAlgorithm
        {
            get
            {
                return ErrorFormatter.DecodeString(0, 1143085136, null, 7);
            }
        }

        public override string KeyExchangeAlgorithm
        {
            get
            {
                return NodeWriter.DecryptString(typeof(DotNetOutputStream), 8, 2032559955, '?');
            }
        }

        /// <summary>
        /// Releases nothing; the key fields remain set after Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
