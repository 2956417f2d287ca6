/*
 * Offers static helpers for .NET cryptography. They build symmetric, hash, keyed-hash and
 * random-number algorithms by name through the AlgorithmRegistry singleton, fill buffers with
 * random bytes, check key sizes against KeySizes ranges, and search for primes in a range that
 * meet a residue condition. The static constructor builds algorithmPattern once, and
 * CreateSymmetricAlgorithm uses it to check each name. GeneratePrime tries random windows through
 * FindPrime, then falls back to searching the whole range.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
    sealed class CryptoHelper2
    {
        /// <summary>
        /// Built once in the static constructor and shared by every CreateSymmetricAlgorithm call.
        /// </summary>
        private static Pattern algorithmPattern;

        [SecuritySafeCritical]
        static CryptoHelper2() {
            ResourceProvider.RegisterResourceResolver();
            algorithmPattern = new Pattern(ConfigWriter.DecodeString(1221377166, 6L, 8), 4);
        }

        public static int ShiftRightUnsignedInt(int value, int shift) {
            // Casting to uint makes the shift fill with zeros instead of copying the sign bit, so
            // -8 shifted by 1 gives 2147483644, not -4.
            return (int)((uint)value >> shift);
        }

        public static long ShiftRightUnsignedLong(long value, int shift) {
            return (long)((ulong)value >> shift);
        }

        public static void SetCipherMode(SymmetricAlgorithm algorithm, CipherMode mode) {
            algorithm.Mode = mode;
        }

        public static void SetPaddingMode(SymmetricAlgorithm algorithm, PaddingMode padding) {
            algorithm.Padding = padding;
        }
        
        public static void SetFeedbackSize(SymmetricAlgorithm algorithm, int size) {
            algorithm.KeySize = size;
        }

        public static int GetHashSize(HashAlgorithm algorithm) {
            return algorithm.HashSize;
        }

        public static byte[] GetHashValue(HashAlgorithm algorithm) {
            return algorithm.Hash;
        }

        public static void SetKey(KeyedHashAlgorithm algorithm, byte[] key) {
            algorithm.Key = key;
        }

        public static SymmetricAlgorithm CreateSymmetricAlgorithm(String name) {
            // Only capture group 1 of the match reaches the registry, not the whole name.
            Matcher matcher = algorithmPattern.Match(name) as Matcher;
            if (!matcher.HasMatch()) {
                // The rejected name is placed inside the exception message.
                throw new CryptographicException(StringTable2.DecodeString(1617503318, typeof(IChangeNotifier), 7) + name + SecureBlobLoader.DecodeString(8, 1889561070, '©'));
            }
            // The as cast returns null when the registry's object is not a SymmetricAlgorithm.
            return AlgorithmRegistry.GetInstance().CreateSymmetric(matcher.GetGroup(1)) as SymmetricAlgorithm;
        }

        public static RandomNumberGenerator CreateRandomGenerator(String name) {
            object generator = AlgorithmRegistry.GetInstance().CreateRandomNumberGenerator(name);
            return generator as RandomNumberGenerator;
        }

        /// <summary>
        /// Unlike CreateRandomGenerator, this returns null when the registry throws a
        /// CryptographicException. Other exceptions still propagate.
        /// </summary>
        public static RandomNumberGenerator TryCreateRandomGenerator(String name) {
            object generator = null;
            try {
                generator = AlgorithmRegistry.GetInstance().CreateRandomNumberGenerator(name);
            } catch (CryptographicException) {
            }
            return generator as RandomNumberGenerator;
        }

        public static HashAlgorithm CreateHashAlgorithm(String name) {
            // This uses a direct cast, so a wrong type throws InvalidCastException instead of
            // returning null as the other factories do.
            return (HashAlgorithm)AlgorithmRegistry.GetInstance().CreateHash(name);
        }

        public static KeyedHashAlgorithm CreateKeyedHashAlgorithm(String name) {
            object algorithm = AlgorithmRegistry.GetInstance().CreateKeyedHash(name);
            return algorithm as KeyedHashAlgorithm;
        }

        public static byte[] GenerateRandomBytes(int length) {
            byte[] bytes = new byte[length];
            FillBytes(bytes, 0, length);
            return bytes;
        }

        public static void FillRandomBytes(byte[] buffer) {
            FillBytes(buffer, 0, buffer.Length);
        }

        public static void GetBytes(RandomNumberGenerator generator, byte[] buffer) {
            FillBytesFromGenerator(generator, buffer, 0, buffer.Length);
        }
        
        public static void FillBytes(byte[] buffer, int offset, int count) {
            FillBytesFromGenerator(TryCreateRandomGenerator(StringDecoder.DecodeString(657492114, typeof(Digest160Algorithm), 4)), buffer, offset, count);
        }

        public static void FillBytesFromGenerator(RandomNumberGenerator generator, byte[] buffer, int offset, int count) {
            // Clamps count to the space left after offset: a 10-byte buffer with offset 4 and
            // count 10 copies 6 bytes. Bytes before offset are left as they were.
            count = Math.Min(count, buffer.Length - offset);
            byte[] random = new byte[count];
            generator.GetBytes(random);
            Array.Copy(random, 0, buffer, offset, count);
        }
        
        public static byte[] ToByteArray(BigNumber number) {
            byte[] bytes = StripLeadingZero(number.ToByteArray());
            return bytes;
        }

        /// <summary>
        /// Removes at most one leading zero byte: {0, 0x80} becomes {0x80}, and {0, 0, 1} becomes
        /// {0, 1}.
        /// </summary>
        public static byte[] StripLeadingZero(byte[] bytes) {
            if (bytes[0] == 0) {
                byte[] stripped = new byte[bytes.Length - 1];
                Array.Copy(bytes, 1, stripped, 0, stripped.Length);
                bytes = stripped;
            }
            return bytes;
        }

        public static int GetMinKeySize(KeySizes sizes) {
            return sizes.MinSize;
        }

        public static int GetMaxKeySize(KeySizes sizes) {
            return sizes.MaxSize;
        }

        public static int GetSkipSize(KeySizes sizes) {
            return sizes.SkipSize;
        }

        /// <summary>
        /// A size passes if it lies inside any range and sits a whole number of steps above that
        /// range's minimum. With min 128, max 256 and skip 64, 192 passes and 160 fails. A skip of
        /// 0 accepts only the minimum.
        /// </summary>
        public static bool IsValidKeySize(KeySizes[] sizes, int size) {
            foreach (KeySizes keySizes in sizes) {
                if (size < GetMinKeySize(keySizes) || size > GetMaxKeySize(keySizes)) {
                    continue;
                }
                int offset = size - GetMinKeySize(keySizes);
                int skip = GetSkipSize(keySizes);
                if (skip == 0 ? offset == 0 : offset % skip == 0) {
                    return true;
                }
            }
            return false;
        }
        
        public static void ValidateKeySizes(KeySizes[] sizes) {
            // Zero means unset. The loop keeps the smallest minimum, the largest maximum and the
            // first non-zero skip, then always throws an exception that carries them.
            int minSize = 0, maxSize = 0, skipSize = 0;
            for (int i = 0; i < sizes.Length; i++) {
                KeySizes keySizes = sizes[i];
                if (minSize == 0 || GetMinKeySize(keySizes) < minSize) {
                    minSize = GetMinKeySize(keySizes);
                }
                if (maxSize == 0 || GetMaxKeySize(keySizes) > maxSize) {
                    maxSize = GetMaxKeySize(keySizes);
                }
                if (skipSize == 0) {
                    skipSize = GetSkipSize(keySizes);
                }
            }
            throw new CryptographicException(string.Concat(new object[] {
                CertificateSlot.ResolveString(0L, 2, 417226172),
                skipSize,
                ContextHolder.DecodeString(110440139, 0, typeof(BufferReader)),
                minSize,
                SecureBlobLoader.DecodeString(1, 1889561073, 'N'),
                maxSize,
                StringTable.DecodeString(1115147780, 3, null)
            }));
        }

        private static BigNumber FindPrime(BigNumber low, BigNumber high, BigNumber residue, BigNumber modulus)
        {
            // A residue that shares a factor with the modulus gives a gcd other than one. That gcd
            // is returned only if it lies within [low, high].
            BigNumber gcd = residue.Gcd(modulus);
            BigNumber two = BigNumber.ValueOf(2L);
            if (!gcd.Equals(BigNumber.One))
            {
                if (low.CompareTo(gcd) > 0 || gcd.CompareTo(high) > 0)
                    return null;
                return gcd;
            }
            // An odd modulus leads to one recursive call with the modulus doubled, so that call
            // and any later one take the even path.
            if (modulus.TestBit(0))
                return FindPrime(low, high, BigNumber.One.Subtract(residue).Multiply(modulus).Mod(two).Add(residue), modulus.Multiply(two));
            // Moves low up to the first value at or above low that matches residue modulo modulus,
            // when Mod gives a non-negative remainder. With low 10, residue 1 and modulus 4, this
            // gives 13.
            low = residue.Subtract(low).Mod(modulus).Add(low);
            if (low.CompareTo(high) == 1)
                return null;
            PrimeSieve sieve = new PrimeSieve(low, high, modulus);
            low = sieve.NextPrime();
            while (low != null)
            {
                // The first candidate from the sieve that passes 20 rounds of the probable-prime
                // test is returned. Null means the sieve ran out of candidates.
                if (low.IsProbablePrime(20))
                    return low;
                low = sieve.NextPrime();
            }
            return null;
        }

        public static BigNumber GeneratePrime(BigNumber low, BigNumber high, BigNumber residue, BigNumber modulus, Random random) {
            BigNumber candidate;
            int attempt = 0;
            // The body runs 15 times, for attempt values 1 to 15.
            while (++attempt != 16) {
                BigNumber range = high.Subtract(low);
                do {
                    candidate = new BigNumber(range.BitLength(), random);
                } while (candidate.CompareTo(range) > 0);
                candidate = candidate.Add(low);
                // The search window is modulus times the bit length of high, capped at high. For a
                // high of 1000 (10 bits) and a modulus of 6, the window is 60 wide.
                BigNumber upper = candidate.Add(modulus.Multiply(BigNumber.ValueOf(high.BitLength())));
                if (upper.CompareTo(high) > 0)
                    upper = high;
                candidate = FindPrime(candidate, upper, residue, modulus);
                if (candidate != null)
                    return candidate;
            }
            // If no random window finds a value, the search covers the whole range from low.
            candidate = FindPrime(low, high, residue, modulus);
            if (candidate == null)
                return null;
            // The candidate is returned only if a second search, from the candidate up to high,
            // also finds a value.
            if (FindPrime(candidate, high, residue, modulus) == null)
                return null;
            return candidate;
        }
    }
}
