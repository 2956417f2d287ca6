/*
 * Encrypts or decrypts a stream with the "AES256" cipher in CBC mode, 16 bytes at a time, and
 * stores the salt, IV and key-stretching power as a short property blob. The constructor fixes the
 * direction and fills the IV. When reading, SetProperties restores the salt and IV, and
 * GetProperties writes them out. DeriveKey turns the password in kpw into the key by repeated
 * hashing. The key must come from DeriveKey or SetKey before Code runs. For decoding,
 * SetProperties must run first so cyclesPower and the IV match the stored ones.
 */
using System;

















using System.IO;


using System.Security;

using System.Security.Cryptography;






namespace DataProvider
{
    internal sealed class AesCoder : CoderFactory
    {
        /// <summary>
        /// Any CryptographicException from filling the IV is rethrown as ArchiveException, so
        /// callers deal with one exception type.
        /// </summary>
        public AesCoder(bool encrypt) : base(116459265)
        {
            this.encrypt = encrypt;
            try
            {
                GenerateIv();
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ArchiveException(ex);
            }
        }

        /// <summary>
        /// Reads the single input in 16-byte blocks. Every full block goes through TransformBlock
        /// and whatever it returns is written out. A short last read of 1 to 15 bytes goes through
        /// TransformFinalBlock instead. Example: 40 input bytes give two TransformBlock calls, then
        /// TransformFinalBlock on the remaining 8 bytes.
        /// </summary>
        public override void Code()
        {
            Coder input = base.baM(0);
            IDataSink2 output = baJ(0);

            try
            {
                // The helpers receive CBC mode, the iv array, the key and PaddingMode.Zeros. key
                // must already be set by SetKey or DeriveKey.
                SymmetricAlgorithm algorithm = ArrayUtil.r("AES256");
                ArrayUtil.E(algorithm, CipherMode.CBC);
                ArrayUtil.Y(algorithm, iv);
                ArrayUtil.K(algorithm, key);
                ArrayUtil.o(algorithm, PaddingMode.Zeros);

                ICryptoTransform transform = null;
                if (encrypt)
                {
                    transform = algorithm.CreateEncryptor();
                }
                else
                {
                    transform = algorithm.CreateDecryptor();
                }

                byte[] inputBlock = new byte[blockSize];
                byte[] outputBlock = new byte[blockSize];
                int read = input.Read(inputBlock, 0, blockSize);
                // The loop continues only while a read fills the whole block, so a read of 0 or of
                // fewer than 16 bytes ends it.
                while (read == blockSize)
                {
                    int written = 0;
                    try
                    {
                        written = transform.TransformBlock(inputBlock, 0, read, outputBlock, 0);
                    }
                    catch (Exception e)
                    {
                        throw new ArchiveException(e);
                    }
                    output.Write(outputBlock, 0, written);
                    read = input.Read(inputBlock, 0, blockSize);
                }
                if (read > 0)
                {
                    try
                    {
                        outputBlock = transform.TransformFinalBlock(inputBlock, 0, read);
                    }
                    catch (Exception e)
                    {
                        throw new ArchiveException(e);
                    }
                    output.Write(outputBlock, 0, outputBlock.Length);
                }
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new ArchiveException(ex);
            }
        }

        /// <summary>
        /// Always true, so callers must provide a password or key for this coder.
        /// </summary>
        public override bool RequiresPassword()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Writes the property blob. The first byte holds cyclesPower in bits 0-5, with bit 7 set
        /// when there is salt and bit 6 when there is an IV. If either exists, a second byte
        /// follows with saltSize-1 in the high nibble and ivSize-1 in the low nibble, then the salt
        /// and IV bytes. Example with the defaults: power 19 (0x13), no salt and ivSize 8 give
        /// 0x53, 0x07 and 8 IV bytes, ten bytes in all.
        /// </summary>
        public override byte[] GetProperties()
        {
            for (int index = ivSize; index < iv.Length; ++index)
            {
                iv[index] = 0;
            }
            // cyclesPower is reset to 19 before it is written, so the blob and any later DeriveKey
            // use 2^19 = 524288 rounds.
            cyclesPower = 19;
            MemoryOutputStream buffer = new MemoryOutputStream();
            byte first = (byte)(cyclesPower | ((saltSize == 0 ? 0 : 1) << 7) | ((ivSize == 0 ? 0 : 1) << 6));
            buffer.Write((int)first);

            byte[] data;

            if (saltSize == 0 && ivSize == 0)
            {
                data = buffer.x();
            }
            else
            {
                byte saltPart = (byte)((saltSize == 0 ? 0 : saltSize - 1));
                byte ivPart = (byte)((ivSize == 0 ? 0 : ivSize - 1));
                byte second = (byte)(saltPart << 4 | ivPart);
                buffer.Write((int)second);

                if (saltSize > 0)
                {
                    buffer.WriteRange(salt, 0, saltSize);
                }

                if (ivSize > 0)
                {
                    buffer.WriteRange(iv, 0, ivSize);
                }

                data = buffer.x();
            }

            return data;
        }

        /// <summary>
        /// Parses the blob written by GetProperties; data must hold at least one byte. Salt and IV
        /// are cleared first and a power above 24 is rejected. A first byte with neither flag set
        /// ends parsing with no salt. Otherwise each size is its flag bit plus its nibble, so 0x53,
        /// 0x07 give saltSize 0 and ivSize 1 + 7 = 8. Sizes larger than the salt or iv arrays, or a
        /// blob too short for them, throw ArchiveException.
        /// </summary>
        public override void SetProperties(byte[] data)
        {
            saltSize = 0;
            cyclesPower = 0;
            for (int index = 0; index < salt.Length; ++index)
            {
                salt[index] = 0;
            }
            for (int index = 0; index < iv.Length; ++index)
            {
                iv[index] = 0;
            }

            int pos = 0;
            byte first = data[pos];
            cyclesPower = (first & 0x3F);
            // Capping the power at 24 keeps 1 << cyclesPower in DeriveKey within int and limits
            // the round count.
            if (cyclesPower > 24)
            {
                throw new ArchiveException("Unsupported AES properties");
            }
            if ((first & 0xC0) == 0)
            {
                return;
            }
            saltSize = (first >> 7) & 1;
            ivSize = (first >> 6) & 1;

            ++pos;
            if (data.Length <= pos)
            {
                throw new ArchiveException("Unsupported AES properties");
            }
            byte second = data[pos];
            saltSize += (second >> 4);
            ivSize += (second & 15);

            ++pos;
            if (saltSize > salt.Length || ivSize > iv.Length || data.Length < pos + saltSize + ivSize)
            {
                throw new ArchiveException("Unsupported AES properties");
            }
            for (int index = 0; index < saltSize; ++index)
            {
                salt[index] = data[pos];
                ++pos;
            }

            for (int index = 0; index < ivSize; ++index)
            {
                iv[index] = data[pos];
                ++pos;
            }
        }

        /// <summary>
        /// Builds the IV by feeding the hash 1000 rounds of buffered timestamp and
        /// RandomNumberGenerator data, then finishing it with an empty final block. The first
        /// ivSize bytes of the array from ArrayUtil.A are copied into iv.
        /// </summary>
        private void GenerateIv()
        {
            MemoryOutputStream buffer = new MemoryOutputStream();
            byte[] data = null;
            HashAlgorithm hash = ArrayUtil.o("sha-1");
            RandomNumberGenerator random = RandomNumberGenerator.Create();
            byte[] noise = new byte[8];

            for (int round = 0; round < 1000; ++round)
            {
                DateTime timestamp = new DateTime();
                buffer.Write((int)timestamp.Ticks);

                data = buffer.x();
                hash.TransformBlock(data, 0, data.Length, data, 0);

                random.GetBytes(noise);
                long value = BitConverter.ToInt64(noise, 0);
                for (int shift = 0; shift < 8; ++shift)
                {
                    value >>= (shift * 8);
                    buffer.Write((int)value);
                }
                data = buffer.x();
                hash.TransformBlock(data, 0, data.Length, data, 0);
            }

            hash.TransformFinalBlock(ByteConstants.DefaultKey, 0, 0);
            data = ArrayUtil.A(hash);

            for (int index = 0; index < ivSize; ++index)
            {
                iv[index] = data[index];
            }
        }

        /// <summary>
        /// Stores the caller's array itself, not a copy, so later changes to that array change the
        /// key.
        /// </summary>
        public void SetKey(byte[] data)
        {
            key = data;
        }

        public byte[] GetKey()
        {
            byte[] result = key;
            return result;
        }

        /// <summary>
        /// Derives the key from kpw encoded as UTF-16LE bytes. Each of the 2^cyclesPower rounds
        /// hashes the password followed by an 8-byte little-endian round counter, and an empty
        /// final block completes the hash. The default power 19 gives 524288 rounds; the allowed
        /// maximum of 24 gives 16777216.
        /// </summary>
        public void DeriveKey()
        {
            HashAlgorithm hash = ArrayUtil.o("sha256");
            byte[] password = null;
            password = System.Text.Encoding.Unicode.GetBytes(kpw);

            byte[] output = null;
            // TransformBlock copies its input into this output array, so it must hold at least the
            // password length and the 8-byte counter.
            if (password.Length <= 8)
            {
                output = new byte[8];
            }
            else
            {
                output = new byte[password.Length];
            }

            long rounds = (1 << (int)cyclesPower);
            byte[] counter = new byte[8];
            for (long round = 0; round < rounds; ++round)
            {
                hash.TransformBlock(password, 0, password.Length, output, 0);
                hash.TransformBlock(counter, 0, 8, output, 0);
                // Increments the counter as a little-endian integer: the low byte is raised, and
                // the carry moves on only when a byte wraps to zero, so 255,0,... becomes 0,1,...
                for (int index = 0; index < 8 && (++counter[index] & 0xFF) == 0; ++index)
                {
                }
            }

            hash.TransformFinalBlock(ByteConstants.DefaultKey, 0, 0);
            key = ArrayUtil.A(hash);
        }

        private bool encrypt;
        private byte[] key;
        /// <summary>
        /// 16 is the block size that Code reads and transforms at a time.
        /// </summary>
        private int blockSize = 16;
        private int cyclesPower = 19;
        /// <summary>
        /// Only the first ivSize bytes of the 16-byte iv are written to or read from the property
        /// blob.
        /// </summary>
        private int ivSize = 8;
        private byte[] iv = new byte[16];
        private int saltSize = 0;
        private byte[] salt = ByteConstants.DefaultKey;
    }
}
