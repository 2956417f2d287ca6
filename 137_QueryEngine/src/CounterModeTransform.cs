using System;
using System.Security.Cryptography;

namespace QueryEngine
{
    /// <summary>
    /// Block transform whose per-block tweak is derived from an encrypted counter,
    /// doubled after every block and refreshed after a configurable number of bytes.
    /// </summary>
    internal sealed class CounterModeTransform : ICryptoTransform, IDisposable
    {
        private long counter;
        private long blockPosition;
        private bool encrypting;
        private uint[] keySchedule = new uint[64];
        private int roundCount = 10;
        private uint[] counterKeys = null;
        private byte[] tweak = null;
        protected byte[] workBlock = null;
        /// <summary>
        /// Must be at least 16, because the block loop divides the block index by rekeyInterval /
        /// 16. The default 512 refreshes the tweak every 32 blocks.
        /// </summary>
        public int rekeyInterval = 512;
        private bool disposed;

        /// <summary>
        /// The first half of the key a encrypts data and the second half encrypts the counter. For
        /// example, a 32-byte key gives two 16-byte AES keys.
        /// </summary>
        internal CounterModeTransform(byte[] a, bool b)
        {
            disposed = false;
            encrypting = b;
            int num = a.Length / 2;

            counterKeys = new uint[64];
            uint[] array = new uint[64];
            workBlock = new byte[16];
            if (b)
            {
                roundCount = AesCore.m(a, 0, num, keySchedule, array);

            }
            else
            {
                roundCount = AesCore.m(a, 0, num, array, keySchedule);

            }
            // key schedule for the counter, taken from the second half of the key
            AesCore.m(a, num, num, counterKeys, array);
        }

        // Summary:
        //     Gets a value indicating whether the current transform can be reused.
        //
        // Returns:
        //     true if the current transform can be reused; otherwise, false.
        public bool ReuseAllowed()
        {
            bool result = true;
            return result;
        }

        //
        // Summary:
        //     Gets a value indicating whether the current transform can accept more than
        //     one block at a time.
        //
        // Returns:
        //     true if the current transform can accept more than one block at a time; otherwise,
        //     false.
        public bool MultipleBlocksAllowed()
        {
            bool result = true;
            return result;
        }

        //
        // Summary:
        //     Gets the input block size.
        //
        // Returns:
        //     The size of the input data blocks in bytes.
        public int GetInputBlockSize()
        {
            int result = 16;
            return result;
        }

        //
        // Summary:
        //     Gets the output block size.
        //
        // Returns:
        //     The size of the output data blocks in bytes.
        public int GetOutputBlockSize()
        {
            int result = 16;
            return result;
        }

        //
        // Summary:
        //     Transforms the specified region of the specified byte array.
        //
        // Parameters:
        //   inputBuffer:
        //     The input for which to compute the transform.
        //
        //   inputOffset:
        //     The offset into the input byte array from which to begin using data.
        //
        //   inputCount:
        //     The number of bytes in the input byte array to use as data.
        //
        //   outputBuffer:
        //     The output to which to write the transform.
        //
        //   outputOffset:
        //     The offset into the output byte array from which to begin writing data.
        //
        // Returns:
        //     The number of bytes written.
        public int TransformBlock(byte[] a, int b, int e, byte[] h, int i)
        {
            // Only whole 16-byte blocks are taken, and any trailing bytes are ignored by this
            // call.
            e = e / 16 * 16;
            Transform(a, b, e, h, i, false);
            int result = e;
            return result;
        }

        //
        // Summary:
        //     Transforms the specified region of the input byte array and copies the resulting
        //     transform to the specified region of the output byte array.
        //
        // Parameters:
        //   inputBuffer:
        //     The input for which to compute the transform.
        //
        //   inputOffset:
        //     The offset into the byte array from which to begin using data.
        //
        //   inputCount:
        //     The number of bytes in the byte array to use as data.
        //
        // Returns:
        //     The computed transform.
        public byte[] TransformFinalBlock(byte[] a, int b, int e)
        {
            byte[] array = new byte[e];
            Transform(a, b, e, array, 0, true);
            byte[] result = array;
            return result;
        }

        /// <summary>
        /// The tweak is derived from the counter only on the first transform and at refresh points.
        /// A later SetCounter takes effect at the next refresh.
        /// </summary>
        public void SetCounter(long a)
        {
            counter = a;
        }

        // configure counter increase step
        public void SetRekeyInterval(int a)
        {
            rekeyInterval = a;
        }

        // ecrypt the counter with aes in ecb mode to form the tweak
        private void EncryptCounter()
        {
            ByteStringHelper.x(counter, tweak, 0, 16);

            AesCore.r(tweak, counterKeys, roundCount);
        }

        // shift the tweak left by 1 bit and reduce with 135 on overflow
        private void MultiplyTweak()
        {
            // Bytes are treated little-endian. The carry moves toward byte 15, and a bit carried
            // out of byte 15 folds 135 into byte 0.
            byte b = 0;
            for (int i = 0; i < 16; i++)
            {
                byte b2 = (byte)(tweak[i] >> 7 & 1);
                tweak[i] = (byte)((int)(tweak[i] << 1) + b & 255);
                b = b2;
            }
            if (b != 0)
            {
                tweak[0] ^= 135;
            }
        }

        // encrypts or decrypts the work block, depending on the direction of the transform
        private void CipherBlock()
        {
            if (encrypting)
            {
                AesCore.r(workBlock, keySchedule, roundCount);
            }
            else
            {
                AesCore.T(workBlock, keySchedule, roundCount);
            }
        }

        private void Transform(byte[] a, int b, int e, byte[] h, int i, bool k)
        {
            // Empty input writes nothing. Otherwise at least one full block is needed.
            if (e == 0)
            {
                return;
            }
            if (e < 16)
            {
                throw new CryptographicException("Invalid Input.");
            }
            int num = e / 16;
            int num2 = e % 16;
            if (!k && num2 > 0)
            {
                throw new CryptographicException("Invalid Input.");
            }
            // With a ragged tail, the last full block is held back for ciphertext stealing. For
            // example, 40 bytes give one plain block, then 16 + 8 stolen.
            int num3 = (num2 == 0) ? num : (num - 1);
            // The tweak persists across calls, so consecutive blocks keep one tweak sequence.
            if (tweak == null)
            {
                tweak = new byte[16];
                EncryptCounter();
            }
            int num4 = e;
            int j;
            for (j = 0; j < num3 && num4 > 0; j++)
            {
                Array.Copy(a, b, workBlock, 0, 16);
                b += 16;
                if ((blockPosition + j) % (rekeyInterval / 16) == 0 && j != 0)
                {
                    counter += 1L;
                    EncryptCounter();
                }

                for (int k2 = 0; k2 < 16; k2++)
                {
                    workBlock[k2] ^= tweak[k2];
                }
                CipherBlock();

                for (int l = 0; l < 16; l++)
                {
                    workBlock[l] ^= tweak[l];
                }
                MultiplyTweak();
                Array.Copy(workBlock, 0, h, i, 16);
                i += 16;
                num4 -= 16;
            }
            // Checked again after the loop, so a refresh falling on the boundary applies before
            // the tail or the next call.
            if ((blockPosition + j) % (rekeyInterval / 16) == 0 && j != 0)
            {
                counter += 1L;
                EncryptCounter();
            }
            blockPosition += j;

            if (num2 > 0)
            {
                byte[] array = new byte[16];
                // When decrypting, the two stolen blocks use their tweaks in swapped order. The
                // current tweak is saved, the next one is used first, and the saved tweak is
                // restored afterwards.
                if (!encrypting)
                {
                    Array.Copy(tweak, 0, array, 0, 16);
                    MultiplyTweak();
                }
                Array.Copy(a, b, workBlock, 0, 16);
                b += 16;


                for (int m = 0; m < 16; m++)
                {
                    workBlock[m] ^= tweak[m];
                }
                CipherBlock();

                for (int n = 0; n < 16; n++)
                {
                    workBlock[n] ^= tweak[n];
                }
                if (encrypting)
                {
                    MultiplyTweak();
                }
                byte[]array2 = new byte[num2];
                Array.Copy(workBlock, 0, array2, 0, num2);
                // The partial input is merged with the leftover bytes of the first result to form
                // the full block written out first. The first num2 bytes of the first result
                // become the short final block.
                Array.Copy(a, b, workBlock, 0, num2);
                if (!encrypting)
                {
                    Array.Copy(array, 0, tweak, 0, 16);
                }

                for (int num5 = 0; num5 < 16; num5++)
                {
                    workBlock[num5] ^= tweak[num5];
                }
                CipherBlock();

                for (int num6 = 0; num6 < 16; num6++)
                {
                    workBlock[num6] ^= tweak[num6];
                }
                Array.Copy(workBlock, 0, h, i, 16);
                i += 16;
                Array.Copy(array2, 0, h, i, num2);
            }
        }

        // Summary:
        //     Gets a value indicating whether the current transform can be reused.
        //
        // Returns:
        //     true if the current transform can be reused; otherwise, false.
        public bool CanReuseTransform
        {
            get
            {
                bool result = ReuseAllowed();
                return result;
            }
        }

        //
        // Summary:
        //     Gets a value indicating whether multiple blocks can be transformed.
        //
        // Returns:
        //     true if multiple blocks can be transformed; otherwise, false.
        public bool CanTransformMultipleBlocks
        {
            get
            {
                bool result = MultipleBlocksAllowed();
                return result;
            }
        }

        //
        // Summary:
        //     Gets the input block size.
        //
        // Returns:
        //     The size of the input data blocks in bytes.
        public int InputBlockSize
        {
            get
            {
                int result = GetInputBlockSize();
                return result;
            }
        }

        //
        // Summary:
        //     Gets the output block size.
        //
        // Returns:
        //     The size of the output data blocks in bytes.
        public int OutputBlockSize
        {
            get
            {
                int result = GetOutputBlockSize();
                return result;
            }
        }
        /// <summary>
        /// Only marks the instance as disposed. There is nothing else to release.
        /// </summary>
        protected void ReleaseResources(bool a)
        { if (disposed)
            {
                return;
            }
            disposed = true;
         }

        ~CounterModeTransform()
        {
            ReleaseResources(false);
        }

        public void Dispose()
        {
            ReleaseResources(true);
        }
    }
}
