/*
 * Supplies seal, unseal and checksum routines keyed by a session key and an encryption-type
 * number, two SASL client state machines that build tokens step by step, and stream helpers:
 * text-to-int and text-to-bool parsing, a table-driven CRC-32 and a sliding byte window.
 * KerberosCipher fixes its signing and seal codes once in the constructor. Its other instance
 * methods switch on those codes or on the type and throw for any value they do not handle. The CTS
 * paths derive separate encryption and integrity keys through DeriveKey and NFold and append a
 * 12-byte truncated HMAC-SHA1, while the other paths use a CBC cipher or per-message keys chained
 * through HMAC-MD5. GssapiMechanism and PlainMechanism keep their progress in a StateHolder byte,
 * and callers alternate ProcessChallenge with GetOutputToken until IsComplete reports true;
 * SlidingWindow needs Init, SetSource and Start before Advance, PeekByte or MatchLength.
 */
namespace Archiving
{
    using System;
    using System.IO;

    internal class KerberosCipher
    {
        /// <summary>
        /// Maps the encryption type to the signing and seal codes the switches below dispatch on:
        /// types 1 and 3 get 0/0, 16 gets 1024/512, 23 gets 4352/4096, and 17 and 18 get -1. No
        /// signing or seal switch handles -1, so types 17 and 18 work only through the type-based
        /// CTS methods. Any other type throws here.
        /// </summary>
        public KerberosCipher(int encryptionType, byte[] sessionKey)
        {
            this.encryptionType = encryptionType;
            this.sessionKey = sessionKey;

            switch (this.encryptionType)
            {
                case 1:
                case 3:
                    signingAlgorithm = 0;
                    sealAlgorithm = 0;
                    break;
                case 16:
                    signingAlgorithm = 1024;
                    sealAlgorithm = 512;
                    break;
                case 23:
                    signingAlgorithm = 4352;
                    sealAlgorithm = 4096;
                    break;
                case 17:
                case 18:
                    signingAlgorithm = (-1);
                    sealAlgorithm = (-1);
                    break;
                default: throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported encryption type: " + this.encryptionType));
            }

        }

        public int GetSigningMode()
        {
            int mode;
            mode = signingAlgorithm;
            return mode;
        }

        /// <summary>
        /// Returns 0xffff when no sealing is requested, whatever the type; otherwise it returns the
        /// seal code chosen in the constructor, for example 4096 for type 23 or -1 for types 17 and
        /// 18.
        /// </summary>
        public int SelectSealMode(bool sealing)
        {
            int algorithm;

            if (!sealing)
            {
                algorithm = 0xffff;
            }
            else
            {
                algorithm = sealAlgorithm;
            }

            return algorithm;
        }

        /// <summary>
        /// Removes sealing rather than adding it. Code 0 decrypts with the XOR-derived DES key, and
        /// code 4096 goes through UnsealRc4. Both write the payload into output and set the token's
        /// padding and confounder. Seal code 512 (type 16) and -1 (types 17 and 18) reach the
        /// default and throw.
        /// </summary>
        public void EncryptData(WrapToken token, byte[] data, int offset, int length, byte[] output, int outputOffset)
        {

            switch (sealAlgorithm)
            {
                case 0:
                    UnsealDes(token, DeriveDesSealKey(sessionKey), data, offset, length, output, outputOffset);
                    break;
                case 4096:
                    UnsealRc4(token, sessionKey, data, offset, length, output, outputOffset);
                    break;
                default: throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported seal algorithm: " + sealAlgorithm));
            }
        }

        /// <summary>
        /// Seals confounder, data and padding and writes the ciphertext to writer. Code 0 passes
        /// the raw session key because SealDes applies the XOR derivation itself, and code 4096
        /// keys the cipher from the token's sequence number.
        /// </summary>
        public void EncryptToken(WrapToken token, byte[] confounder, byte[] data, int offset, int length, byte[] padding, TokenWriter writer)
        {

            switch (sealAlgorithm)
            {
                case 0:
                    SealDes(sessionKey, confounder, data, offset, length, padding, writer);
                    break;
                case 4096:
                    SealRc4(token, sessionKey, confounder, data, offset, length, padding, writer);
                    break;
                default: throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported seal algorithm: " + sealAlgorithm));
            }
        }

        /// <summary>
        /// For types 17 and 18 only, decrypts and verifies a CTS-sealed range with the given key
        /// usage. It copies the payload into output without its 16-byte leading confounder and
        /// 16-byte trailing header; no encryption happens here.
        /// </summary>
        public void EncryptIntoBuffer(SealedToken token, byte[] data, int offset, int length, byte[] output, int outputOffset, int keyUsage)
        {

            switch (this.encryptionType)
            {
                case 17:
                case 18:
                    UnsealAes(token, sessionKey, data, offset, length, output, outputOffset, keyUsage);
                    break;
                default: throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported etype: " + this.encryptionType));
            }
        }

        /// <summary>
        /// For types 17 and 18, encrypts confounder, data and header in that order and returns the
        /// ciphertext with a 12-byte integrity tag appended; other types throw.
        /// </summary>
        public byte[] EncryptWithCts(byte[] confounder, byte[] header, byte[] data, int offset, int length, int keyUsage)
        {
            byte[] result;

            switch (this.encryptionType)
            {
                case 17:
                case 18:
                    result = SealAes(confounder, header, data, offset, length, keyUsage);
                    break;
                default: throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported etype: " + this.encryptionType));
            }

            return result;
        }

        /// <summary>
        /// Signing codes 0 and 512 run the data through a CBC cipher keyed with the session key,
        /// with seed as the IV, and return its digest. Code 4352 feeds an 8-byte seed to
        /// ComputeRc4Checksum. Code 1024 (type 16) and -1 reach the default and throw.
        /// </summary>
        public byte[] ComputeChecksum(byte[] seed, byte[] data, int offset, int length)
        {
            byte[] checksum;
            byte[] seedBytes;
            int algorithm = signingAlgorithm;

            switch (algorithm)
            {
                case 0:
                case 512:
                    SymmetricCipher2 cipher = CreateDesCipher(sessionKey, seed);
                    cipher.SetKey(data, offset, length);
                    cipher.Finish();
                    checksum = cipher.GetDigest();
                    break;
                case 4352:
                    // An 8-byte seed is used as is; a longer one is cut to its first 8 bytes, so a
                    // 12-byte seed contributes only bytes 0–7.
                    if (seed.Length == 8)
                    {
                        seedBytes = seed;
                    }
                    else
                    {
                        seedBytes = new byte[8];
                        ArrayUtil.n(seed, 0, seedBytes, 0, 8);
                    }

                    checksum = ComputeRc4Checksum(sessionKey, 24, seedBytes, data, offset, length);
                    break;
                default: throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported signing algorithm: " + signingAlgorithm));
            }

            return checksum;
        }

        /// <summary>
        /// Uses the same dispatch and seed handling as ComputeChecksum, but the CBC path ends with
        /// Reset instead of Finish, and the 4352 path calls ComputeRc4KeyedChecksum, which ends
        /// with FinishCipher instead of StartCipher.
        /// </summary>
        public byte[] ComputeKeyedChecksum(byte[] seed, byte[] data, int offset, int length)
        {
            byte[] checksum;
            byte[] seedBytes;
            int algorithm = signingAlgorithm;

            switch (algorithm)
            {
                case 0:
                case 512:
                    SymmetricCipher2 cipher = CreateDesCipher(sessionKey, seed);
                    cipher.SetKey(data, offset, length);
                    cipher.Reset();
                    checksum = cipher.GetDigest();
                    break;
                case 4352:
                    if (seed.Length == 8)
                    {
                        seedBytes = seed;
                    }
                    else
                    {
                        seedBytes = new byte[8];
                        ArrayUtil.n(seed, 0, seedBytes, 0, 8);
                    }

                    checksum = ComputeRc4KeyedChecksum(sessionKey, seedBytes, data, offset, length);
                    break;
                default: throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported signing algorithm: " + signingAlgorithm));
            }

            return checksum;
        }

        public byte[] ComputeSha1Checksum(byte[] baseKey, int usage, byte[] data, int offset, int length)
        {
            // The constant is the usage number in big-endian order followed by 0x99; usage 24, for
            // example, gives 00 00 00 18 99. DeriveKey n-folds these 5 bytes to the cipher block
            // size.
            byte[] constant = new byte[] {
                (byte)((usage >> 24) & 0xff),
                (byte)((usage >> 16) & 0xff),
                (byte)((usage >> 8) & 0xff),
                (byte)(usage & 0xff),
                0x99
            };

            byte[] derivedKey = DeriveKey(baseKey, constant);
            byte[] hmac = HmacProvider.O("HMACSHA1", derivedKey, data);
            byte[] truncated, result;

            // An HMAC-SHA1 result is 20 bytes, so normally the else branch keeps bytes 0–11. A
            // result of exactly 12 bytes is returned as is, and anything shorter throws.
            if (hmac.Length == 12)
            {
                result = hmac;
            }
            else
            {
                if (hmac.Length > 12)
                {
                    truncated = new byte[12];
                    ArrayUtil.n(hmac, 0, truncated, 0, 12);
                    result = truncated;
                }
                else
                {
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport("checksum size too short: " + hmac.Length + "; expecting : " + 12));
                }
            }

            return result;
        }

        /// <summary>
        /// Static lookup of the checksum size in bytes. Types 1, 3 and 23 give 8, 16 gives 20, 17
        /// and 18 give 12, 19 gives 16 and 20 gives 24; any other type throws. It also accepts 19
        /// and 20, which the constructor rejects.
        /// </summary>
        public static int GetChecksumLength(int encryptionType)
        {
            int length;

            switch (encryptionType)
            {
                case 1:
                case 3:
                    length = 8;
                    break;
                case 16:
                    length = 20;
                    break;
                case 17:
                case 18:
                    length = 12;
                    break;
                case 19:
                    length = 16;
                    break;
                case 20:
                    length = 24;
                    break;
                case 23:
                    length = 8;
                    break;
                default: throw ExceptionFactory.CreateDefaultError(new ErrorReport("Unsupported encryption type: " + encryptionType));
            }

            return length;
        }

        /// <summary>
        /// Compares the lengths before the null test, then compares byte by byte and stops at the
        /// first difference; two empty arrays count as equal.
        /// </summary>
        public static bool BytesEqual(byte[] first, byte[] second)
        {
            bool equal;

            if (first.Length != second.Length)
            {
                equal = false;
            }
            else
            {
                if (first == null || second == null)
                {
                    equal = false;
                }
                else
                {
                    equal = true;

                    for (int index = 0; index < first.Length; index++)
                    {
                        if (first[index] != second[index])
                        {
                            equal = false;
                            break;
                        }
                    }
                }
            }

            return equal;
        }

        /// <summary>
        /// XORs every key byte with 0xf0, so 0x12 becomes 0xe2. Keys of up to 8 bytes are accepted,
        /// longer ones throw, and an empty key gives an empty result.
        /// </summary>
        private static byte[] DeriveDesSealKey(byte[] key)
        {
            byte[] derived;
            int index;
            byte[] result;

            if (key.Length <= 8)
            {
                derived = new byte[key.Length];

                for (index = 0; index < key.Length; index++)
                {
                    derived[index] = (byte)(key[index] ^ 0xf0);
                }

                result = derived;
            }
            else
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid DES Key!"));
            }

            return result;
        }

        /// <summary>
        /// Decrypts the whole range in CBC mode with a zero 8-byte IV and the key the caller
        /// supplies; EncryptData passes the XOR-derived key. The decrypted layout is an 8-byte
        /// confounder, then the payload, then the padding.
        /// </summary>
        private void UnsealDes(WrapToken token, byte[] key, byte[] data, int offset, int length, byte[] output, int outputOffset)
        {
            SymmetricCipher2 cipher = CreateDesCipher(key, zeroIv8);
            cipher.SetKey(data, offset, length);
            cipher.Finish();
            byte[] plain = cipher.GetDigest();

            // Fewer than 8 bytes cannot hold even the confounder.
            if (plain.Length < 8)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid Wrap Token length"));
            }

            // The last byte gives the pad count (1 to 8); the payload follows the 8-byte
            // confounder and ends before the padding.
            int padding = plain[plain.Length - 1];

            if (padding < 1 || padding > 8)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid padding on Wrap Token"));
            }

            // Example: 24 decrypted bytes ending in 0x03 leave 24 - 8 - 3 = 13 payload bytes,
            // copied from index 8. With 10 bytes and a padding of 8 the count is -2, and the token
            // is rejected.
            int count = plain.Length - 8 - padding;

            if (count < 0)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid Wrap Token length"));
            }

            // The padding bytes are taken from WrapToken.PaddingTable by their count, and the
            // first 8 plaintext bytes become the token's confounder.
            token.PaddingBytes = WrapToken.PaddingTable[padding];
            ArrayUtil.n(plain, 8, output, outputOffset, count);
            ArrayUtil.n(plain, 0, token.WrapConfounder, 0, 8);
        }

        /// <summary>
        /// Builds confounder + data + padding in one buffer and CBC-encrypts it with the
        /// XOR-derived key and a zero IV. The cipher adds no padding, so the padding argument is
        /// the only padding in the output.
        /// </summary>
        private void SealDes(byte[] key, byte[] confounder, byte[] data, int offset, int length, byte[] padding, TokenWriter writer)
        {
            SymmetricCipher2 cipher = CreateDesCipher(DeriveDesSealKey(key), zeroIv8);
            byte[] buffer = new byte[confounder.Length + length + padding.Length];
            ArrayUtil.n(confounder, 0, buffer, 0, confounder.Length);
            ArrayUtil.n(data, offset, buffer, confounder.Length, length);
            ArrayUtil.n(padding, 0, buffer, confounder.Length + length, padding.Length);
            cipher.SetKey(buffer);
            cipher.Reset();
            writer.vQ(cipher.GetDigest());
        }

        /// <summary>
        /// The per-message key comes from ComputeChecksum over the token's 8-byte confounder,
        /// seeded with the token's checksum; DecryptRc4 uses only the first 4 bytes of that result.
        /// The padding checks then match UnsealDes, except that at least 9 bytes are required: a
        /// confounder plus at least one padding byte.
        /// </summary>
        private void UnsealRc4(WrapToken token, byte[] key, byte[] data, int offset, int length, byte[] output, int outputOffset)
        {
            byte[] checksum = ComputeChecksum(token.Checksum, token.Confounder, 0, 8);
            byte[] plain = DecryptRc4(key, zeroIv8, data, offset, length, checksum);

            if (plain.Length < 9)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid Wrap Token length"));
            }

            int padding = plain[plain.Length - 1];

            if (padding < 1 || padding > 8)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid padding on Wrap Token"));
            }

            int count = plain.Length - 8 - padding;

            if (count < 0)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid Wrap Token length"));
            }

            token.PaddingBytes = WrapToken.PaddingTable[padding];
            ArrayUtil.n(plain, 8, output, outputOffset, count);
            ArrayUtil.n(plain, 0, token.WrapConfounder, 0, 8);
        }

        /// <summary>
        /// Seals confounder + data + padding under a key mixed from the 4-byte sequence number
        /// written by BufferWriter.A, rather than from a checksum as UnsealRc4 does.
        /// </summary>
        private void SealRc4(WrapToken token, byte[] key, byte[] confounder, byte[] data, int offset, int length, byte[] padding, TokenWriter writer)
        {
            byte[] buffer = new byte[confounder.Length + length + padding.Length];
            ArrayUtil.n(confounder, 0, buffer, 0, confounder.Length);
            ArrayUtil.n(data, offset, buffer, confounder.Length, length);
            ArrayUtil.n(padding, 0, buffer, confounder.Length + length, padding.Length);
            byte[] sequence = new byte[4];
            BufferWriter.A(sequence, 0, token.GetSequenceNumber());
            writer.vQ(EncryptRc4(key, sequence, buffer));
        }

        /// <summary>
        /// Expects the layout SealAes produces: a 16-byte confounder, the payload and a 16-byte
        /// trailing header. For example, 48 decrypted bytes yield 16 payload bytes from index 16,
        /// and fewer than 32 bytes throw.
        /// </summary>
        private void UnsealAes(SealedToken token, byte[] key, byte[] data, int offset, int length, byte[] output, int outputOffset, int keyUsage)
        {
            byte[] plain = DecryptAes(key, keyUsage, zeroIv16, data, offset, length);
            int count = plain.Length - 16 - 16;

            if (count < 0)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Invalid Wrap Token length"));
            }
            ArrayUtil.n(plain, 16, output, outputOffset, count);
        }

        /// <summary>
        /// The order matters because UnsealAes strips 16 bytes from the front and 16 from the back.
        /// EncryptAesCts sizes its result as buffer.Length plus the 12-byte tag.
        /// </summary>
        private byte[] SealAes(byte[] confounder, byte[] header, byte[] data, int offset, int length, int keyUsage)
        {
            byte[] buffer = new byte[confounder.Length + length + header.Length];
            ArrayUtil.n(confounder, 0, buffer, 0, confounder.Length);
            ArrayUtil.n(data, offset, buffer, confounder.Length, length);
            ArrayUtil.n(header, 0, buffer, confounder.Length + length, header.Length);
            byte[] sealedData = EncryptAes(sessionKey, keyUsage, zeroIv16, buffer, 0, buffer.Length);
            return sealedData;
        }

        /// <summary>
        /// Both CTS wrappers pass false, so no random 16-byte confounder is added on encryption or
        /// stripped on decryption; callers put their own confounder in the buffer.
        /// </summary>
        private byte[] DecryptAes(byte[] key, int usage, byte[] iv, byte[] data, int offset, int length)
        {
            byte[] plain = DecryptAesCts(key, usage, iv, data, offset, length, false);
            return plain;
        }

        private byte[] EncryptAes(byte[] key, int usage, byte[] iv, byte[] data, int offset, int length)
        {
            byte[] encrypted = EncryptAesCts(key, usage, iv, data, offset, length, false);
            return encrypted;
        }

        /// <summary>
        /// Chains two HMAC-MD5 steps: the session key over four zero bytes, then that digest over
        /// the 8-byte seed. The second digest keys a CipherSettings object that processes the data
        /// range, and its tag is the result.
        /// </summary>
        private byte[] ComputeRc4Checksum(byte[] key, int usage, byte[] seed, byte[] data, int offset, int length)
        {
            byte[] zeros = new byte[4];
            byte[] derived = HmacProvider.O("HMACMD5", key, zeros);
            derived = HmacProvider.O("HMACMD5", derived, seed);
            CipherSettings rc4 = new CipherSettings();
            rc4.SetCipherData(derived);
            rc4.SetCipherIV(new byte[0]);
            rc4.SetCipherKeyRange(data, offset, length);
            rc4.StartCipher();
            byte[] result = rc4.GetCipherTag();
            return result;
        }

        /// <summary>
        /// Builds the same key chain as ComputeRc4Checksum; only the final call differs,
        /// FinishCipher instead of StartCipher.
        /// </summary>
        private byte[] ComputeRc4KeyedChecksum(byte[] key, byte[] seed, byte[] data, int offset, int length)
        {
            byte[] zeros = new byte[4];
            byte[] derived = HmacProvider.O("HMACMD5", key, zeros);
            derived = HmacProvider.O("HMACMD5", derived, seed);
            CipherSettings rc4 = new CipherSettings();
            rc4.SetCipherData(derived);
            rc4.SetCipherIV(new byte[0]);
            rc4.SetCipherKeyRange(data, offset, length);
            rc4.FinishCipher();
            byte[] result = rc4.GetCipherTag();
            return result;
        }

        /// <summary>
        /// The key must be at least 16 bytes, because the loop XORs exactly bytes 0–15 with 0xf0.
        /// That result keys an HMAC chain whose second input is the first 4 bytes of checksum.
        /// </summary>
        private byte[] DecryptRc4(byte[] key, byte[] iv, byte[] data, int offset, int length, byte[] checksum)
        {
            byte[] xorKey = new byte[key.Length];
            int index = 0;

            while (index <= 15)
            {
                xorKey[index] = (byte)(key[index] ^ 0xf0);
                ++index;
            }

            byte[] zeros = new byte[4];
            byte[] derived = HmacProvider.O("HMACMD5", xorKey, zeros);
            byte[] checksumBytes = new byte[4];
            ArrayUtil.n(checksum, 0, checksumBytes, 0, checksumBytes.Length);
            derived = HmacProvider.O("HMACMD5", derived, checksumBytes);
            CipherSettings rc4 = new CipherSettings();
            rc4.SetCipherData(derived);
            rc4.SetCipherIV(new byte[0]);
            rc4.SetCipherKeyRange(data, offset, length);
            rc4.StartCipher();
            byte[] result = rc4.GetCipherTag();
            return result;
        }

        /// <summary>
        /// Mixes the key the same way as DecryptRc4, but the second HMAC input is the 4-byte
        /// sequence number, and the whole data array is processed.
        /// </summary>
        private byte[] EncryptRc4(byte[] key, byte[] sequence, byte[] data)
        {
            byte[] xorKey = new byte[key.Length];
            int index = 0;

            while (index <= 15)
            {
                xorKey[index] = (byte)(key[index] ^ 0xf0);
                ++index;
            }

            byte[] zeros = new byte[4];
            byte[] derived = HmacProvider.O("HMACMD5", xorKey, zeros);
            derived = HmacProvider.O("HMACMD5", derived, sequence);
            CipherSettings rc4 = new CipherSettings();
            rc4.SetCipherData(derived);
            rc4.SetCipherIV(new byte[0]);
            rc4.SetCipherKey(data);
            rc4.StartCipher();
            byte[] result = rc4.GetCipherTag();
            return result;
        }

        /// <summary>
        /// Derives two keys from one base key that differ only in the last constant byte: 0xaa for
        /// encryption and 0x55 for integrity. Usage 24, for example, gives 00 00 00 18 AA and 00 00
        /// 00 18 55. The tag is HMAC-SHA1 of the plaintext, confounder included, cut to 12 bytes
        /// and appended after the ciphertext.
        /// </summary>
        private byte[] EncryptAesCts(byte[] key, int usage, byte[] iv, byte[] data, int offset, int length, bool addConfounder)
        {
            byte[] constant = new byte[] {
                (byte)((usage >> 24) & 0xff),
                (byte)((usage >> 16) & 0xff),
                (byte)((usage >> 8) & 0xff),
                (byte)(usage & 0xff),
                0xaa
            };

            byte[] encryptionKey = DeriveKey(key, constant);
            byte[] plain = null;

            // With addConfounder set, 16 random bytes from CryptoHelper precede the data, so 20
            // data bytes become a 36-byte plaintext and a 48-byte output.
            if (addConfounder)
            {
                byte[] confounder = CryptoHelper.GenerateRandomBytes(16);
                plain = new byte[confounder.Length + length];
                ArrayUtil.n(confounder, 0, plain, 0, confounder.Length);
                ArrayUtil.n(data, offset, plain, confounder.Length, length);
            }
            else
            {
                plain = new byte[length];
                ArrayUtil.n(data, offset, plain, 0, length);
            }

            // The output holds a ciphertext as long as the plaintext, followed by the 12-byte tag.
            byte[] output = new byte[plain.Length + 12];
            CtsCipher cipher = CreateCipher(encryptionKey, iv, "CTS", "NONE");
            cipher.dCl(plain);
            cipher.X();
            byte[] encrypted = cipher.G();
            // The same array is reused and only byte 4 changes, so the integrity key gets the same
            // usage bytes.
            constant[4] = 0x55;
            byte[] integrityKey = DeriveKey(key, constant);
            byte[] hmac = TruncatedHmacSha1(integrityKey, plain);
            ArrayUtil.n(encrypted, 0, output, 0, encrypted.Length);
            ArrayUtil.n(hmac, 0, output, encrypted.Length, hmac.Length);
            byte[] result = output;
            return result;
        }

        /// <summary>
        /// Reverses EncryptAesCts: the last 12 bytes of the range are the tag, and the rest is
        /// decrypted. The HMAC recomputed over the plaintext must match the tag byte for byte
        /// before anything is returned. For example, 60 bytes at offset 0 decrypt bytes 0–47, and
        /// the HMAC is compared with bytes 48–59.
        /// </summary>
        private byte[] DecryptAesCts(byte[] key, int usage, byte[] iv, byte[] data, int offset, int length, bool hasConfounder)
        {
            byte[] constant = new byte[] {
                (byte)((usage >> 24) & 0xff),
                (byte)((usage >> 16) & 0xff),
                (byte)((usage >> 8) & 0xff),
                (byte)(usage & 0xff),
                0xaa
            };

            int hmacLength = 12;

            // Ranges shorter than the tag or outside data throw the same "Checksum failed" error
            // as a wrong tag.
            if (length < hmacLength || offset < 0 || offset + length > data.Length)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Checksum failed"));
            }

            byte[] encryptionKey = DeriveKey(key, constant);
            CtsCipher cipher = CreateCipher(encryptionKey, iv, "CTS", "NONE");
            cipher.j(data, offset, length - hmacLength);
            cipher.q();
            byte[] plain = cipher.G();
            constant[4] = 0x55;
            byte[] integrityKey = DeriveKey(key, constant);
            byte[] hmac = TruncatedHmacSha1(integrityKey, plain);
            int hmacOffset = offset + length - hmacLength;
            // A computed tag shorter than 12 bytes counts as a mismatch, which keeps the loop
            // below from indexing past it.
            bool mismatch = hmac.Length < hmacLength;

            if (!mismatch)
            {
                for (int index = 0; index < hmacLength; index++)
                {
                    if (hmac[index] != data[hmacOffset + index])
                    {
                        mismatch = true;
                        break;
                    }
                }
            }

            if (mismatch)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport("Checksum failed"));
            }

            byte[] result;

            // When a confounder is expected, a plaintext under 16 bytes throws; otherwise its
            // first 16 bytes are dropped.
            if (hasConfounder)
            {
                if (plain.Length < 16)
                {
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport("Checksum failed"));
                }

                byte[] stripped = new byte[plain.Length - 16];
                ArrayUtil.n(plain, 16, stripped, 0, stripped.Length);
                result = stripped;
            }
            else
            {
                result = plain;
            }

            return result;
        }

        /// <summary>
        /// Sets mode, padding, IV and key, in that order, on a new CtsCipher. Sealing passes "CTS"
        /// and key derivation passes "CBC".
        /// </summary>
        private static CtsCipher CreateCipher(byte[] key, byte[] iv, string mode, string padding)
        {
            CtsCipher cipher = new CtsCipher();
            cipher.dCk(mode);
            cipher.dCR(padding);
            cipher.dCB(iv);
            cipher.dCQ(key);
            CtsCipher result = cipher;
            return result;
        }

        /// <summary>
        /// Passes key to SetSalt and iv to SetIv, with CBC mode and no padding. Callers pass either
        /// a seed or the shared zero IV.
        /// </summary>
        private static SymmetricCipher2 CreateDesCipher(byte[] key, byte[] iv)
        {
            SymmetricCipher2 cipher = new SymmetricCipher2();
            cipher.SetSalt(key);
            cipher.SetIv(iv);
            cipher.SetPaddingName("NONE");
            cipher.SetModeName("CBC");
            SymmetricCipher2 result = cipher;
            return result;
        }

        /// <summary>
        /// Fills a key-length output by encrypting the n-folded constant, then encrypting each
        /// block it produces again. With a 32-byte key and 16-byte blocks, block 1 gives bytes
        /// 0–15, and the encryption of block 1 gives bytes 16–31.
        /// </summary>
        private static byte[] DeriveKey(byte[] key, byte[] constant)
        {
            CtsCipher cipher = CreateCipher(key, zeroIv16, "CBC", "NONE");
            // BlockSize is read from the cipher as text and parsed with 0 as the fallback. NFold
            // treats it as a bit count and divides it by 8.
            int blockSize = StringUtil2.Nc(cipher.dCY("BlockSize"), 0);

            if (constant.Length != blockSize)
            {
                constant = NFold(constant, blockSize);
            }

            int keyLength = key.Length;
            byte[] input = constant;
            byte[] derived = new byte[keyLength];
            int position, count;
            byte[] block, result;
            position = 0;

            while (position < key.Length)
            {
                cipher.dCl(input);
                cipher.X();
                block = cipher.G();
                // The last round copies only what remains; a 24-byte key with 16-byte blocks takes
                // 16 bytes, then 8.
                count = (keyLength - position <= block.Length) ? keyLength - position : block.Length;
                ArrayUtil.n(block, 0, derived, position, count);
                position += count;
                input = block;
            }

            result = derived;
            return result;
        }

        /// <summary>
        /// Keeps bytes 0–11 of the HMAC-SHA1, so HmacProvider.O must return at least 12 bytes.
        /// </summary>
        private static byte[] TruncatedHmacSha1(byte[] key, byte[] data)
        {
            byte[] hmac = HmacProvider.O("HMACSHA1", key, data);
            byte[] truncated = new byte[12];
            ArrayUtil.n(hmac, 0, truncated, 0, 12);
            byte[] result = truncated;
            return result;
        }

        /// <summary>
        /// N-folds input to outputBits/8 bytes. The input is repeated until lcm(input length,
        /// output length) bytes have been used, each copy rotated by 13 more bits than the one
        /// before. Those bytes are summed into the output with end-around-carry addition.
        /// </summary>
        private static byte[] NFold(byte[] input, int outputBits)
        {
            int inputLength = input.Length;
            // Example: 128 bits becomes 16 bytes. With a 5-byte input, Euclid runs (16,5) to (5,1)
            // to (1,0), so gcd is 1 and lcm is 80.
            outputBits >>= 3;
            int gcd = outputBits;
            int remainder = inputLength;

            while (remainder != 0)
            {
                int previous = remainder;
                remainder = gcd % remainder;
                gcd = previous;
            }

            int lcm;
            byte[] output;
            int carry, bitIndex, index, value, current;
            byte[] result;
            lcm = outputBits * inputLength / gcd;
            output = new byte[outputBits];
            ArrayHelper.t<byte>(output, 0);
            carry = 0;
            index = lcm - 1;

            // Walks the lcm byte positions from the end, so carries move toward the front.
            // bitIndex finds where this byte starts in its rotated copy, and value takes the 8
            // bits at that offset across two neighbouring input bytes.
            while (index >= 0)
            {
                bitIndex = ((inputLength << 3) - 1 + ((inputLength << 3) + 13) * (index / inputLength) + (inputLength - (index % inputLength) << 3)) % (inputLength << 3);
                value = (((input[(inputLength - 1 - (bitIndex >> 3)) % inputLength] & 0xff) << 8) | (input[(inputLength - (bitIndex >> 3)) % inputLength] & 0xff)) >> ((bitIndex & 7) + 1) & 0xff;
                carry += value;
                current = output[index % outputBits] & 0xff;
                carry += current;
                output[index % outputBits] = (byte)(carry & 0xff);
                carry >>= 8;
                --index;
            }

            // A carry left after position 0 is added back in at the last byte and propagated
            // forward.
            if (carry != 0)
            {
                index = outputBits - 1;

                while (index >= 0)
                {
                    carry += output[index] & 0xff;
                    output[index] = (byte)(carry & 0xff);
                    carry >>= 8;
                    --index;
                }
            }

            result = output;
            return result;
        }

        /// <summary>
        /// Set only in the constructor, together with the two codes derived from it.
        /// </summary>
        private int encryptionType;
        private int signingAlgorithm;
        private int sealAlgorithm;
        /// <summary>
        /// Stored as the array passed in, without a copy.
        /// </summary>
        private byte[] sessionKey;
        /// <summary>
        /// Zero IVs shared by every instance; nothing in this class writes to them.
        /// </summary>
        private static byte[] zeroIv8 = new byte[8];
        private static byte[] zeroIv16 = new byte[16];
    }

    /// <summary>
    /// A byte box. GssapiMechanism changes its holder in place, while PlainMechanism replaces its
    /// holder with a new one from Create.
    /// </summary>
    internal class StateHolder
    {
        public StateHolder(byte state)
        {
            this.state = state;
        }

        public byte GetState()
        {
            byte current = state;
            return current;
        }

        public void SetState(byte value)
        {
            state = value;
        }

        public static StateHolder Create(byte value)
        {
            StateHolder holder = new StateHolder(value);
            return holder;
        }

        private byte state = (byte)0;
    }

    /// <summary>
    /// GssapiMechanism sets the level to 2 after the server's AP response and to 3 once the
    /// exchange is finished.
    /// </summary>
    internal sealed class LayerLevelHolder
    {
        public byte GetLevel()
        {
            byte current = level;
            return current;
        }

        public void SetLevel(byte value)
        {
            level = value;
        }

        private byte level;
    }

    internal class GssapiMechanism : SaslMechanism
    {
        /// <summary>
        /// Drives the client exchange. State 1 emits the initial token, or, if the context is not
        /// ready, moves to state 2 and handles the same challenge there. In state 2, a first
        /// challenge is taken as the AP response: it builds securityContext, returns an empty token
        /// and sets layer level 2. The next challenge is evaluated and moves the state to 5, and a
        /// challenge in state 5 sets layer 3. Any other state leaves outputToken unchanged.
        /// </summary>
        public virtual void ProcessChallenge(byte[] challenge)
        {
            TextBuilder2 message;
            byte currentState = state.GetState();

            switch (currentState)
            {
                case 1:
                    if (contextReady)
                    {
                        outputToken = CreateInitialToken();
                        state.SetState(2);

                        if (logLevel >= 3)
                        {
                            message = new TextBuilder2();
                            message.pF("Evaluate SASL Start Token: ").pF(StringUtil2.SW(outputToken));
                            Log(message.ToString(), 3);
                        }
                    }
                    else
                    {
                        // The recursion happens once: the state is already 2, so the nested call
                        // takes the state-2 branch with this same challenge.
                        state.SetState(2);
                        ProcessChallenge(challenge);
                    }

                    break;
                case 2:
                    if (layerLevel.GetLevel() == 2)
                    {
                        // useExistingKeys answers from keyData and subKeyData through
                        // GssTokens.DispatchToken instead of the context. If neither path is
                        // available, only a log line is written and outputToken keeps its earlier
                        // value, yet the state still moves to 5.
                        if (useExistingKeys)
                        {
                            outputToken = GssTokens.DispatchToken(challenge, this.keyData, this.subKeyData, properties, properties.w().H());
                        }
                        else if (securityContext != null)
                        {
                            outputToken = securityContext.EvaluateChallenge(challenge, 0, challenge.Length);
                        }
                        else
                        {
                            Log("Initialize GSSContext failed.", 2);
                        }

                        state.SetState(5);
                    }
                    else
                    {
                        if (logLevel >= 3)
                        {
                            message = new TextBuilder2();
                            message.pF("Evaluate SASL AP Response: ").pF(StringUtil2.SW(challenge));
                            Log(message.ToString(), 3);
                        }

                        // The state stays 2 but the layer level changes, so the next challenge
                        // takes the first branch above.
                        securityContext = GssTokens.CreateApRepContext(challenge, properties, this.principalName, logLevel, logger);
                        outputToken = new byte[0];
                        state.SetState(2);
                        this.layerLevel.SetLevel(2);
                    }

                    break;
                case 5:
                    this.layerLevel.SetLevel(3);
                    outputToken = new byte[0];
                    break;
            }
        }

        public virtual string GetMechanismName()
        {
            string name = "GSSAPI";
            return name;
        }

        /// <summary>
        /// Both conditions are needed, because state 5 is reached one challenge before the layer
        /// becomes 3.
        /// </summary>
        public virtual bool IsComplete()
        {
            bool complete;

            if (state.GetState() == 5 && this.layerLevel.GetLevel() == 3)
            {
                complete = true;
            }
            else
            {
                complete = false;
            }

            return complete;
        }

        /// <summary>
        /// Without a ready context, the initial token is built here while the state is 1, so the
        /// client can send first before any challenge; each such call builds it again.
        /// </summary>
        public virtual byte[] GetOutputToken()
        {
            byte[] token;

            if (!contextReady && state.GetState() == 1)
            {
                outputToken = CreateInitialToken();
            }

            token = outputToken;
            return token;
        }

        public virtual void SetContextReady(bool ready)
        {
            contextReady = ready;
        }

        /// <summary>
        /// Hands the range to the context's WrapMessage. With no context, the whole input array
        /// comes back unchanged, and offset and length are ignored.
        /// </summary>
        public byte[] UnwrapMessage(byte[] data, int offset, int length)
        {
            byte[] result;

            if (securityContext != null)
            {
                result = securityContext.WrapMessage(data, offset, length);
            }
            else
            {
                result = data;
            }

            return result;
        }

        /// <summary>
        /// Hands the range to the context's UnwrapMessage, with the same no-context fallback as
        /// UnwrapMessage.
        /// </summary>
        public byte[] WrapMessage(byte[] data, int offset, int length)
        {
            byte[] result;

            if (securityContext != null)
            {
                result = securityContext.UnwrapMessage(data, offset, length);
            }
            else
            {
                result = data;
            }

            return result;
        }

        /// <summary>
        /// Sets the checksum option on properties through kN, then returns properties.s(). Any
        /// exception is rethrown wrapped by ExceptionFactory.WrapException.
        /// </summary>
        private byte[] CreateInitialToken()
        {
            try
            {
                properties.kN(BuildChecksumOption());
                return properties.s();
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.WrapException(ex);
            }
        }

        /// <summary>
        /// Builds a 24-byte buffer holding 16 in bytes 0–3 and 50 in bytes 20–23, with every other
        /// byte zero. It encodes the buffer with Base64Codec.L and returns "GSSChecksum=" followed
        /// by that text.
        /// </summary>
        private static string BuildChecksumOption()
        {
            TextBuilder2 builder = new TextBuilder2();
            byte[] checksum = new byte[24];
            BigEndianWriter.D(16L, checksum, 0, 4);
            BigEndianWriter.D(50L, checksum, 20, 4);
            builder.pF("GSSChecksum").pF("=").pF(System.Text.Encoding.UTF8.GetString(Base64Codec.L(checksum, false)));
            string option = builder.ToString();
            return option;
        }

        /// <summary>
        /// Writes only when a logger exists; callers check the logLevel threshold before building a
        /// message.
        /// </summary>
        private void Log(string message, int level)
        {
            if (logger != null)
            {
                logger.dd(level, LogEntry.AuthKerberos, message);
            }
        }

        private byte[] subKeyData;
        private ContextProperties properties;
        private int logLevel;
        private ILogger logger;
        private byte[] outputToken;
        private byte[] keyData;
        private StateHolder state;
        private LayerLevelHolder layerLevel;
        private bool contextReady;
        private GssSecurityContext securityContext;
        private string principalName;
        private bool useExistingKeys;
    }

    internal class PlainMechanism : SaslMechanism
    {
        public virtual string GetMechanismName()
        {
            string name = "PLAIN";
            return name;
        }

        /// <summary>
        /// State 1 builds the response and swaps in a new holder set to 5, and each later challenge
        /// yields an empty response. Other states do nothing.
        /// </summary>
        public virtual void ProcessChallenge(byte[] challenge)
        {
            switch (state.GetState())
            {
                case 1:
                    response = BuildResponse(challenge);
                    state = StateHolder.Create(5);
                    break;
                case 5:
                    response = new byte[0];
                    break;
            }
        }

        /// <summary>
        /// True only after a challenge has been processed in state 5, because state 1 always leaves
        /// a response of at least one byte.
        /// </summary>
        public virtual bool IsComplete()
        {
            bool complete;

            if (state.GetState() == 5 && response.Length == 0)
            {
                complete = true;
            }
            else
            {
                complete = false;
            }

            return complete;
        }

        public virtual byte[] GetOutputToken()
        {
            byte[] token = response;
            return token;
        }

        /// <summary>
        /// This mechanism has no context to prepare, so the flag is ignored.
        /// </summary>
        public virtual void SetContextReady(bool ready)
        {
        }

        public byte[] UnwrapMessage(byte[] data, int offset, int length)
        {
            throw ExceptionFactory.CreateDefaultError(new ErrorReport("PLAIN supports neither integrity nor privacy"));
        }

        public byte[] WrapMessage(byte[] data, int offset, int length)
        {
            throw ExceptionFactory.CreateDefaultError(new ErrorReport("PLAIN supports neither integrity nor privacy"));
        }

        /// <summary>
        /// With an empty challenge, the response is a zero byte, the UTF-8 user name, a zero byte
        /// and the UTF-8 password; user "u" and password "p" give 00 75 00 70. A non-empty
        /// challenge is copied back unchanged. Encoding failures, such as a null name, are rethrown
        /// wrapped.
        /// </summary>
        private byte[] BuildResponse(byte[] challenge)
        {
            ItemList2<byte> bytes = new ItemList2<byte>();
            byte[] userBytes;
            byte[] passwordBytes;

            try
            {
                if (challenge.Length == 0)
                {
                    bytes.Add(0);
                    userBytes = System.Text.Encoding.UTF8.GetBytes(userName);

                    foreach (byte value in userBytes)
                    {
                        bytes.Add(value);
                    }

                    bytes.Add(0);
                    passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);

                    foreach (byte value in passwordBytes)
                    {
                        bytes.Add(value);
                    }
                }
                else
                {
                    foreach (byte value in challenge)
                    {
                        bytes.Add(value);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.WrapException(ex);
            }

            int index = 0;
            byte[] result = new byte[bytes.GetLength()];

            foreach (byte value in bytes)
            {
                result[index++] = value;
            }

            return result;
        }

        private string userName;
        private string password;
        private StateHolder state;
        private byte[] response;
    }

    /// <summary>
    /// The flag is volatile, so a write on one thread is seen by reads on other threads without a
    /// lock.
    /// </summary>
    internal class AbortFlag
    {
        public void Abort()
        {
            aborted = true;
        }

        private volatile bool aborted = false;
    }

    internal class ConfigParser
    {
        /// <summary>
        /// Null gives 0. Surrounding whitespace is trimmed, so " 42 " parses as 42. Anything
        /// int.Parse rejects, overflow included, becomes a LogException quoting the original text.
        /// </summary>
        public static int ParseInt32(string text)
        {
            int value;

            if (text == null)
            {
                value = 0;
            }
            else
            {
                try
                {
                    value = int.Parse(text.Trim());
                }
                catch (Exception)
                {
                    throw new LogException("rsb:StrFormat", "Error parsing integer value [" + text + "]");
                }
            }

            return value;
        }

        /// <summary>
        /// Null gives false. After trimming, "1", "yes" and "true" in any letter case give true,
        /// and "0", "no" and "false" give false. Anything else, including an empty string, throws;
        /// " YES " gives true.
        /// </summary>
        public static bool ParseBool(string text)
        {
            bool value;

            if (text == null)
            {
                value = false;
            }
            else
            {
                text = text.Trim();

                if (text.Equals("1") || text.ToLower().Equals("yes") || text.ToLower().Equals("true"))
                {
                    value = true;
                }
                else if (text.Equals("0") || text.ToLower().Equals("no") || text.ToLower().Equals("false"))
                {
                    value = false;
                }
                else
                {
                    throw new LogException("rsb:StrFormat", "Error parsing boolean value [" + text + "]");
                }
            }

            return value;
        }
    }

    internal sealed class Crc32
    {
        /// <summary>
        /// Builds the 256-entry table for the reflected CRC-32 polynomial 0xedb88320. Each byte
        /// value is shifted right 8 times, with the polynomial XORed in whenever the bit shifted
        /// out was 1.
        /// </summary>
        static Crc32()
        {
            uint index = 0;

            while (index < 256)
            {
                uint value = index;
                int bit = 0;

                while (bit < 8)
                {
                    if ((value & 1) != 0)
                    {
                        value = 0xedb88320u ^ (value >> 1);
                    }
                    else
                    {
                        value >>= 1;
                    }

                    ++bit;
                }

                table[index] = value;
                ++index;
            }
        }

        /// <summary>
        /// Restores the all-ones start value; it must be called between separate checksums, because
        /// Update keeps accumulating into the register.
        /// </summary>
        public void Reset()
        {
            this.crc = 0xffffffff;
        }

        /// <summary>
        /// For each byte, the low register byte XOR the input byte selects a table entry, which is
        /// XORed with the register shifted right by 8. After Reset, the ASCII bytes "123456789"
        /// give GetValue 0xcbf43926.
        /// </summary>
        public void Update(byte[] data, uint offset, uint count)
        {
            uint position = 0;

            while (position < count)
            {
                this.crc = table[(byte)this.crc ^ data[offset + position]] ^ (this.crc >> 8);
                ++position;
            }
        }

        /// <summary>
        /// Works like Update with int arguments. A zero or negative count processes nothing,
        /// because the uint position and the int count are compared as long values.
        /// </summary>
        public void UpdateSigned(byte[] data, int offset, int count)
        {
            uint position = 0;

            while (position < count)
            {
                this.crc = table[(byte)this.crc ^ data[offset + position]] ^ (this.crc >> 8);
                ++position;
            }
        }

        /// <summary>
        /// The final XOR undoes the all-ones start. The register itself is left unchanged, so more
        /// bytes can still be added after reading.
        /// </summary>
        public uint GetValue()
        {
            uint value = this.crc ^ 0xffffffff;
            return value;
        }

        private uint crc = 0xffffffff;
        public static readonly uint[] table = new uint[256];
    }

    internal class SlidingWindow
    {
        /// <summary>
        /// Moves the live bytes to the front of the array while keeping keepSizeBefore + 1 bytes of
        /// history before the cursor. Example: readPos 0, cursor 300, keepSizeBefore 100 and
        /// writePos 400 give offset 199, so 201 bytes move from 199–399 to 0–200 and the cursor
        /// byte lands at index 101. readPos can then fall below zero modulo 2^32, but every index
        /// adds it to cursor or writePos.
        /// </summary>
        public void Slide()
        {
            uint offset = readPos + cursor - keepSizeBefore;

            if (offset != 0)
            {
                --offset;
            }

            uint count = readPos + writePos - offset;
            uint index;

            for (index = 0; index < count; index++)
            {
                window[index] = window[offset + index];
            }

            readPos -= offset;
        }

        /// <summary>
        /// Reads until the free tail is full or the stream returns 0. positionLimit marks how far
        /// the cursor may go before the next refill, leaving keepSizeAfter bytes ahead of it. At
        /// the end of the stream, the limit becomes writePos, capped so that readPos + limit stays
        /// within safeLimit.
        /// </summary>
        public virtual void FillWindow()
        {
            int free, read;
            uint end;

            if (streamEnded)
            {
                return;
            }

            while (true)
            {
                // Free space is windowSize - readPos - writePos, computed in int.
                free = -(int)(readPos) + (int)(windowSize) - (int)(writePos);

                if (free == 0)
                {
                    break;
                }

                read = source.Read(window, (int)(readPos + writePos), free);

                if (read == 0)
                {
                    positionLimit = writePos;
                    end = readPos + positionLimit;

                    if (end > safeLimit)
                    {
                        positionLimit = safeLimit - readPos;
                    }

                    streamEnded = true;
                    break;
                }

                writePos += (uint) read;

                if (writePos >= cursor + keepSizeAfter)
                {
                    positionLimit = writePos - keepSizeAfter;
                }
            }
        }

        private void Free()
        {
            window = null;
        }

        /// <summary>
        /// Example: keepBefore 4096, keepAfter 273 and reserve 256 give a 4625-byte window and a
        /// safeLimit of 4352. The array is reallocated only when the size changes, and reallocating
        /// discards its contents.
        /// </summary>
        public void Init(uint keepBefore, uint keepAfter, uint reserve)
        {
            keepSizeBefore = keepBefore;
            keepSizeAfter = keepAfter;
            uint size = keepBefore + keepAfter + reserve;

            if (window == null || windowSize != size)
            {
                Free();
                windowSize = size;
                window = new byte[windowSize];
            }

            safeLimit = windowSize - keepAfter;
        }

        public void SetSource(Stream stream)
        {
            source = stream;
        }

        public void Close()
        {
            source = null;
        }

        /// <summary>
        /// Init and SetSource must come first, because FillWindow reads into the window from the
        /// source.
        /// </summary>
        public void Start()
        {
            readPos = 0;
            cursor = 0;
            writePos = 0;
            streamEnded = false;
            FillWindow();
        }

        /// <summary>
        /// Refills only once the cursor passes positionLimit. It slides first when readPos + cursor
        /// is beyond safeLimit, where fewer than keepSizeAfter bytes would remain before the end of
        /// the array.
        /// </summary>
        public void Advance()
        {
            ++cursor;

            if (cursor > positionLimit)
            {
                uint end = readPos + cursor;

                if (end > safeLimit)
                {
                    Slide();
                }

                FillWindow();
            }
        }

        /// <summary>
        /// index counts from the cursor, so a negative index reads history.
        /// </summary>
        public byte PeekByte(int index)
        {
            byte value = window[readPos + cursor + index];
            return value;
        }

        /// <summary>
        /// Counts how many bytes from cursor + index equal the bytes distance + 1 positions
        /// earlier; distance 0 compares with the previous byte. After the stream ends, the limit is
        /// cut to the bytes remaining, so 5 bytes left and a limit of 273 gives at most 5.
        /// </summary>
        public uint MatchLength(int index, uint distance, uint limit)
        {
            uint offset;

            if (streamEnded)
            {
                if (cursor + index + limit > writePos)
                {
                    limit = writePos - (uint)(cursor + index);
                }
            }

            ++distance;
            offset = readPos + cursor + (uint)index;
            uint count = 0;

            while (count < limit && window[offset + count] == window[offset + count - distance])
            {
                ++count;
            }

            uint length = count;
            return length;
        }

        /// <summary>
        /// Bytes already read from the stream that the cursor has not yet passed.
        /// </summary>
        public uint Available()
        {
            uint available = writePos - cursor;
            return available;
        }

        /// <summary>
        /// Moves the base forward by count and pulls every relative position back by the same
        /// amount, so the absolute positions stay put. For example, readPos 0 and cursor 50 become
        /// readPos 10 and cursor 40 for count 10.
        /// </summary>
        public void Consume(int count)
        {
            readPos += (uint) count;
            positionLimit -= (uint) count;
            cursor -= (uint) count;
            writePos -= (uint) count;
        }

        /// <summary>
        /// readPos is the array index of the base, and cursor and writePos count from that base:
        /// cursor to the current byte, writePos to the end of the data read so far.
        /// </summary>
        public byte[] window = null;
        public uint readPos;
        public uint windowSize;
        public uint cursor;
        public uint writePos;
        private Stream source;
        private uint positionLimit;
        private bool streamEnded;
        /// <summary>
        /// windowSize - keepSizeAfter, the base-plus-cursor position beyond which Advance slides
        /// the data.
        /// </summary>
        private uint safeLimit;
        private uint keepSizeBefore;
        private uint keepSizeAfter;
    }
}
