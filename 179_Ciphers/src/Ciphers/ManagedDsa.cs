/*
 * Signs and verifies data with DSA over big integers, keeping the domain parameters and key pair
 * in private state. Keys come either from ImportParameters or from GenerateKey, which
 * ExportParameters runs lazily the first time no generator is held. SignData and SignDataSegment
 * hash the input with the key state's digest and pass the hash to ComputeSignature. VerifyData
 * does the same before VerifySignature. Signatures are either raw r‖s or a DER SEQUENCE of two
 * INTEGERs, and the verifier detects the form with IsDerSignature. CryptoRandom turns a
 * cryptographic byte source into a Random so BigNumber and prime generation can draw from it.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
    internal sealed class ManagedDsa : DsaSignatureBase
    {
        private static BigNumber two;
        private static BigNumber twoPow160;
        /// <summary>
        /// The DSA subprime q. The rest of the key lives in keyState: Primary is p, Secondary is g,
        /// Tertiary is the public y and Quaternary is the private x.
        /// </summary>
        private BigNumber subprime;
        private int signatureFormat;
        private ChecksumProcessor.HashState keyState;

        /// <summary>
        /// Builds the shared constant 2 once per type. GenerateKey uses it as the first generator
        /// candidate.
        /// </summary>
        [SecuritySafeCritical]
        static ManagedDsa()
        {
            ResourceProvider.RegisterResourceResolver();
            two = BigNumber.ValueOf(2L);
            twoPow160 = two.ShiftLeft(160);
        }

        public ManagedDsa() : this(false)
        {
        }

        /// <summary>
        /// Starts with no key material, so the first export generates one. Legal sizes are 512 to
        /// 4096 bits in 64-bit steps, and the default is 1024.
        /// </summary>
        public ManagedDsa(bool legacyMode)
        {
            keyState.Length = 0;
            IDisposable digest = new Digest160Algorithm();
            keyState.Algorithm = (HashAlgorithm) digest;
            keyState.Primary = null;
            this.subprime = null;
            keyState.Secondary = null;
            keyState.Tertiary = null;
            keyState.Quaternary = null;
            keyState.Quinary = null;
            base.IsLegacyMode = false;
            this.signatureFormat = 0;
            base.IsLegacyMode = legacyMode;
            base.LegalKeySizesValue = new KeySizes[] { new KeySizes(0x200, 0x1000, 0x40) };
            base.KeySizeValue = 0x400;
        }

        /// <summary>
        /// Does nothing when the key size is outside the legal range or not a multiple of 64. In
        /// that case Secondary stays null. The subprime width follows the prime size: below 2048
        /// bits it is 160, below 3072 it is 224, otherwise 256. For example, the default 1024 gives
        /// a 160-bit q.
        /// </summary>
        private void GenerateKey()
        {
            int subprimeBits = 0;
            Random random = new CryptoRandom();
            if (base.KeySizeValue < 0x200 || base.KeySizeValue > 0x1000 || (base.KeySizeValue % 0x40) != 0)
            {
                return;
            }
            if (base.KeySizeValue < 0x800)
            {
                subprimeBits = 160;
            }
            else if (base.KeySizeValue < 0xc00)
            {
                subprimeBits = 0xe0;
            }
            else
            {
                subprimeBits = 0x100;
            }
            // Exact-width ranges, so q has its top bit set: [2^(n-1), 2^n − 1].
            BigNumber subprimeMin = BigNumber.One.ShiftLeft(subprimeBits - 1);
            BigNumber subprimeMax = BigNumber.One.ShiftLeft(subprimeBits).Subtract(BigNumber.One);
            BigNumber primeMin = BigNumber.One.ShiftLeft(base.KeySizeValue - 1);
            BigNumber primeMax = BigNumber.One.ShiftLeft(base.KeySizeValue).Subtract(BigNumber.One);
            // A fresh subprime is drawn on every pass until GeneratePrime finds a prime p in range
            // for it.
            do
            {
                this.subprime = CryptoHelper2.GeneratePrime(subprimeMin, subprimeMax, BigNumber.Zero, BigNumber.One, random);
                keyState.Primary = CryptoHelper2.GeneratePrime(primeMin, primeMax, BigNumber.One, this.subprime, random);
            }
            while (keyState.Primary == null);
            // Tries h = 2, 3, … and keeps g = h^((p−1)/q) mod p for the first h that gives g > 1.
            // Values equal to 1 cannot generate the order-q subgroup.
            BigNumber generatorBase = two;
            BigNumber exponent = keyState.Primary.Subtract(BigNumber.One).Divide(this.subprime);
            while (generatorBase.CompareTo(keyState.Primary.Subtract(BigNumber.One)) < 0)
            {
                keyState.Secondary = generatorBase.ModPow(exponent, keyState.Primary);
                if (keyState.Secondary.CompareTo(BigNumber.One) > 0)
                {
                    break;
                }
                generatorBase = generatorBase.Add(BigNumber.One);
            }
            // Rejection sampling keeps the private x strictly inside (0, q).
            keyState.Quaternary = new BigNumber(subprimeBits, random);
            while (keyState.Quaternary.CompareTo(BigNumber.Zero) <= 0 || keyState.Quaternary.CompareTo(this.subprime) >= 0)
            {
                keyState.Quaternary = new BigNumber(subprimeBits, random);
            }
            // Public key y = g^x mod p.
            keyState.Tertiary = keyState.Secondary.ModPow(keyState.Quaternary, keyState.Primary);
        }

        public override DSAParameters ExportParameters(bool includePrivateParameters)
        {
            // A null generator means no key is held yet, so one is generated first.
            if (keyState.Secondary == null)
            {
                this.GenerateKey();
            }
            DSAParameters parameters = new DSAParameters();
            parameters.P = CryptoHelper2.ToByteArray(keyState.Primary);
            parameters.Q = CryptoHelper2.ToByteArray(this.subprime);
            parameters.G = CryptoHelper2.ToByteArray(keyState.Secondary);
            // Y is exported only when held. Once a key has been generated, Y is always set.
            if (keyState.Tertiary != null)
            {
                parameters.Y = CryptoHelper2.ToByteArray(keyState.Tertiary);
            }
            if (includePrivateParameters)
            {
                parameters.X = CryptoHelper2.ToByteArray(keyState.Quaternary);
            }
            return parameters;
        }

        /// <summary>
        /// Requires a nonzero P and Q, a G, and at least one of Y or X. Each byte array is read as
        /// an unsigned big-endian magnitude.
        /// </summary>
        public override void ImportParameters(DSAParameters parameters)
        {
            BigNumber prime = null;
            BigNumber subprimeValue = null;
            if (parameters.P == null)
            {
                throw new CryptographicException(Program.DecryptString(620696824, typeof(HttpConstants), 2, null));
            }
            prime = new BigNumber(1, parameters.P);
            if (prime.Signum() == 0)
            {
                throw new CryptographicException(Program.DecryptString(620696824, typeof(HttpConstants), 2, null));
            }
            if (parameters.Q == null)
            {
                throw new CryptographicException(Program.DecryptString(620696824, typeof(HttpConstants), 2, null));
            }
            subprimeValue = new BigNumber(1, parameters.Q);
            if (subprimeValue.Signum() == 0)
            {
                throw new CryptographicException(Program.DecryptString(620696824, typeof(HttpConstants), 2, null));
            }
            if (parameters.G == null)
            {
                throw new CryptographicException(Program.DecryptString(620696824, typeof(HttpConstants), 2, null));
            }
            if ((parameters.Y == null) && (parameters.X == null))
            {
                throw new CryptographicException(Program.DecryptString(620696824, typeof(HttpConstants), 2, null));
            }
            // The prime's bit length is checked against the legal sizes only in legacy mode. In
            // every mode, the prime's bit length then becomes the reported key size.
            if (base.IsLegacyMode && !CryptoHelper2.IsValidKeySize(base.LegalKeySizesValue, prime.BitLength()))
            {
                throw new CryptographicException(Program.DecryptString(620696824, typeof(HttpConstants), 2, null));
            }
            CryptoHelper2.ValidateKeySizes(base.LegalKeySizesValue);
            base.KeySizeValue = prime.BitLength();
            keyState.Primary = prime;
            this.subprime = subprimeValue;
            keyState.Secondary = new BigNumber(1, parameters.G);
            // If Y or X is absent from the parameters, whatever value was held before stays in
            // place.
            if (parameters.Y != null)
            {
                keyState.Tertiary = new BigNumber(1, parameters.Y);
            }
            if (parameters.X != null)
            {
                keyState.Quaternary = new BigNumber(1, parameters.X);
            }
        }

        public byte[] SignData(byte[] data)
        {
            return this.SignDataSegment(data, 0, data.Length);
        }

        /// <summary>
        /// Hashes only data[offset..offset+count) and signs the resulting hash.
        /// </summary>
        public byte[] SignDataSegment(byte[] data, int offset, int count)
        {
            return this.ComputeSignature(CipherBase.ComputeHashBytes<HashAlgorithm>(keyState.Algorithm, data, offset, count, 'O', 'a'));
        }

        /// <summary>
        /// Hashes with the same digest used for signing, then checks the signature against that
        /// hash.
        /// </summary>
        public bool VerifyData(byte[] data, byte[] signature)
        {
            return this.VerifySignature(BlowfishEncryptor.ComputeHashBytes<HashAlgorithm>(keyState.Algorithm, data, 150, 0xc5), signature);
        }

        /// <summary>
        /// Standard DSA verification. It needs at least g, p, q and y, and the null-generator check
        /// guards only g.
        /// </summary>
        public override bool VerifySignature(byte[] hash, byte[] signature)
        {
            if (hash == null)
            {
                throw new ArgumentNullException(StringTable.DecodeString(1115148010, 3, null));
            }
            if (signature == null)
            {
                throw new ArgumentNullException(StringDecoder.DecodeString(657492451, typeof(DsaComponent), 2));
            }
            if (keyState.Secondary == null)
            {
                throw new CryptographicException(StringTable.DecodeString(1115148004, 3, null));
            }
            if (signature.Length < hash.Length)
            {
                return false;
            }
            byte[] rBytes = null;
            byte[] sBytes = null;
            // DER layout is 30 len 02 rLen r 02 sLen s. Starting at offset 3 skips the SEQUENCE
            // tag, its length and the first INTEGER tag.
            if (IsDerSignature(signature))
            {
                int sequenceLength = signature[1];
                int offset = 3;
                rBytes = new byte[signature[offset++]];
                Buffer.BlockCopy(signature, offset, rBytes, 0, rBytes.Length);
                // The extra 1 skips the second INTEGER tag, which leaves offset on the s length
                // byte.
                offset += rBytes.Length + 1;
                int encodedLength = signature[offset++];
                if (encodedLength <= 0)
                {
                    return false;
                }
                sBytes = new byte[encodedLength];
                Buffer.BlockCopy(signature, offset, sBytes, 0, sBytes.Length);
                // The SEQUENCE length must equal both integers plus their four tag and length
                // bytes. For example, 20-byte r and s need 0x2C = 44.
                if (sequenceLength != ((sBytes.Length + rBytes.Length) + 4))
                {
                    return false;
                }
            }
            else
            {
                // A raw signature is split in the middle. For 40 bytes, r and s get 20 each. For
                // an odd 41 bytes, r gets 20 and s gets 21.
                rBytes = new byte[signature.Length / 2];
                Buffer.BlockCopy(signature, 0, rBytes, 0, signature.Length / 2);
                int remainingLength = signature.Length - signature.Length / 2;
                if (remainingLength <= 0)
                {
                    return false;
                }
                sBytes = new byte[remainingLength];
                Buffer.BlockCopy(signature, signature.Length / 2, sBytes, 0, signature.Length - signature.Length / 2);
            }
            BigNumber r = new BigNumber(1, rBytes);
            BigNumber s = new BigNumber(1, sBytes);
            // r and s must both lie strictly between 0 and q, otherwise the signature is rejected
            // before any modular arithmetic.
            if (BigNumber.Zero.CompareTo(r) >= 0)
            {
                return false;
            }
            if (this.subprime.CompareTo(r) <= 0)
            {
                return false;
            }
            if (BigNumber.Zero.CompareTo(s) >= 0)
            {
                return false;
            }
            if (this.subprime.CompareTo(s) <= 0)
            {
                return false;
            }
            // Computes w = s⁻¹ mod q, u1 = H·w mod q and u2 = r·w mod q, then v = ((g^u1 · y^u2)
            // mod p) mod q. The signature is valid only when v equals r.
            BigNumber message = new BigNumber(1, hash);
            BigNumber w = s.ModInverse(this.subprime);
            BigNumber u1 = message.Multiply(w).Mod(this.subprime);
            BigNumber u2 = r.Multiply(w).Mod(this.subprime);
            BigNumber v1 = keyState.Secondary.ModPow(u1, keyState.Primary);
            BigNumber v2 = keyState.Tertiary.ModPow(u2, keyState.Primary);
            BigNumber v = v1.Multiply(v2).Mod(keyState.Primary).Mod(this.subprime);
            return StringResolver.ValuesEqual<object, object>(v, r, 'ϐ', 0x3f5);
        }

        /// <summary>
        /// Needs both the generator and the private x, and throws before any randomness is drawn if
        /// either is missing.
        /// </summary>
        public override byte[] ComputeSignature(byte[] hash)
        {
            if (hash == null)
            {
                throw new ArgumentNullException(StringTable.DecodeString(1115148008, 1, null));
            }
            if (keyState.Secondary == null)
            {
                throw new CryptographicException(StringTable.DecodeString(1115148004, 3, null));
            }
            if (keyState.Quaternary == null)
            {
                throw new CryptographicException(StringTable.DecodeString(1115147918, 3, null));
            }
            // Byte width of q. For example, a 160-bit q gives 20 bytes, and both r and s must
            // encode to exactly this many bytes.
            int length = this.subprime.BitLength() / 8;
            byte[] rBytes;
            byte[] sBytes;
            while (true)
            {
                // The nonce k is drawn again until 0 < k < q.
                BigNumber k = new BigNumber(1, CryptoHelper2.GenerateRandomBytes(length) as byte[]);
                while (StringResolver.ValuesEqual<object, object>(k, BigNumber.Zero, '̬', 0x309) || k.CompareTo(this.subprime) >= 0)
                {
                    k = new BigNumber(1, CryptoHelper2.GenerateRandomBytes(length) as byte[]);
                }
                BigNumber message = new BigNumber(1, hash);
                // Computes r = (g^k mod p) mod q and s = k⁻¹·(H + x·r) mod q.
                BigNumber r = keyState.Secondary.ModPow(k, keyState.Primary).Mod(this.subprime);
                BigNumber kInverse = k.ModInverse(this.subprime);
                BigNumber sum = message.Add(keyState.Quaternary.Multiply(r));
                BigNumber s = kInverse.Multiply(sum).Mod(this.subprime);
                rBytes = CryptoHelper2.ToByteArray(r);
                sBytes = CryptoHelper2.ToByteArray(s);
                // If either value's encoding is not exactly the q width, the loop retries with a
                // fresh k. This keeps the raw r‖s form splittable in half by the verifier.
                if (rBytes.Length == length && sBytes.Length == length)
                {
                    break;
                }
            }
            byte[] signature = null;
            // Format 0 is raw r‖s. For a 160-bit q this is 40 bytes.
            if (this.signatureFormat == 0)
            {
                signature = new byte[rBytes.Length + sBytes.Length];
                Buffer.BlockCopy(rBytes, 0, signature, 0, rBytes.Length);
                Buffer.BlockCopy(sBytes, 0, signature, rBytes.Length, sBytes.Length);
            }
            else if (this.signatureFormat == 1)
            {
                // Format 1 wraps the values as a DER SEQUENCE of two INTEGERs, which adds six
                // bytes of tags and lengths. The single-byte lengths are masked to 8 bits.
                signature = new byte[rBytes.Length + sBytes.Length + 6];
                int index = 0;
                signature[index++] = 0x30;
                signature[index++] = (byte) (((rBytes.Length + sBytes.Length) + 4) & 0xff);
                signature[index++] = 2;
                signature[index++] = (byte) (rBytes.Length & 0xff);
                Buffer.BlockCopy(rBytes, 0, signature, index, rBytes.Length);
                index += rBytes.Length;
                signature[index++] = 2;
                signature[index++] = (byte) (sBytes.Length & 0xff);
                Buffer.BlockCopy(sBytes, 0, signature, index, sBytes.Length);
            }
            else
            {
                throw new CryptographicException(EncodedRecord.DecodeString(null, 2130588648, 5, 4));
            }
            return signature;
        }

        public override string KeyExchangeAlgorithm => null;

        public override string SignatureAlgorithm => SecureBlobLoader.DecodeString(8, 1889560736, '<');

        ~ManagedDsa()
        {
            this.Dispose(false);
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Checks only the DER framing: a SEQUENCE tag, a length that fits, an INTEGER tag, a skip
        /// over r, a second INTEGER tag, and an s length that stays inside the array. Inputs
        /// shorter than 6 bytes are rejected.
        /// </summary>
        private static bool IsDerSignature(byte[] data)
        {
            int index = 0;
            bool result;
            if (data == null)
            {
                result = false;
            }
            else if (data.Length < 6)
            {
                result = false;
            }
            else if (data[index++] != 0x30)
            {
                result = false;
            }
            else if ((index + (data[index++] & 0xff)) > data.Length)
            {
                result = false;
            }
            else if (data[index++] != 2)
            {
                result = false;
            }
            else
            {
                // Moves past the r length byte and the r bytes, landing on the second tag. For
                // example, with rLen = 20 at index 3 the new index is 24.
                index += (data[index] & 0xff) + 1;
                if (index >= data.Length)
                {
                    result = false;
                }
                else if (data[index++] != 2)
                {
                    result = false;
                }
                else
                {
                    // Requires the s length byte plus its bytes to stay inside the array. The
                    // comparison is strict because index still points at the length byte.
                    result = (index + (data[index] & 0xff)) < data.Length;
                }
            }
            return result;
        }

        /// <summary>
        /// Every Random entry point is routed to the cryptographic generator, so callers expecting
        /// Random never touch the default pseudo-random sequence.
        /// </summary>
        private sealed class CryptoRandom : Random
        {
            private readonly RandomNumberGenerator generator = RandomNumberGenerator.Create();

            protected override double Sample()
            {
                byte[] bytes = new byte[8];
                generator.GetBytes(bytes);
                // Keeps the top 53 of 64 random bits and divides by 2^53, which gives a double in
                // [0, 1) with every mantissa bit random.
                return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double) (1UL << 53);
            }

            public override int Next() => (int) (Sample() * int.MaxValue);

            public override int Next(int maxValue) => (int) (Sample() * maxValue);

            /// <summary>
            /// The range is computed in long, so the full span from int.MinValue to int.MaxValue
            /// (2^32 − 1) does not overflow.
            /// </summary>
            public override int Next(int minValue, int maxValue) => minValue + (int) (Sample() * ((long) maxValue - minValue));

            public override double NextDouble() => Sample();

            public override void NextBytes(byte[] buffer)
            {
                generator.GetBytes(buffer);
            }
        }
    }
}
