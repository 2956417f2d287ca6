using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
    /// <summary>
    /// Chacha20 shared functions
    /// </summary>
    internal sealed class ChaCha20Core : ChaCha20Algorithm
    {
        // **************************************************************
        // Private class fields
        // **************************************************************

        #region Private class fields

        /// <summary>
        /// Constants for key length = 256 bit
        /// </summary>
        private static uint[] Sigma =
        {
            0x61707865
            , 0x3320646e
            , 0x79622d32
            , 0x6b206574
        };

        #endregion

        /// <summary>
        /// The static constructor registers the resource resolver before any core method runs.
        /// </summary>
        [SecuritySafeCritical]
        static ChaCha20Core()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        // **************************************************************
        // Public class methods
        // **************************************************************

        #region Public class methods

        /// <summary>
        /// Sets up the key stream
        /// </summary>
        /// <param name="x">Key stream buffer</param>
        /// <param name="Key">Key buffer</param>
        /// <param name="IV">Initialization vector buffer</param>
        /// <param name="KeystreamOffset">Key stream blocked-offset</param>
        internal static void InitializeState(uint[] x, byte[] Key, byte[] IV, long KeystreamOffset)
        {
            // Words 0 to 3 are the fixed constants, words 4 to 11 are the key, and words 12 to 15
            // are the counter and nonce.
            x[0] = Sigma[0];
            x[1] = Sigma[1];
            x[2] = Sigma[2];
            x[3] = Sigma[3];
            // The key must be at least 32 bytes; a shorter key makes these reads go out of range.
            x[4] = ReadUInt32LE(Key, 0);
            x[5] = ReadUInt32LE(Key, 4);
            x[6] = ReadUInt32LE(Key, 8);
            x[7] = ReadUInt32LE(Key, 12);
            x[8] = ReadUInt32LE(Key, 16);
            x[9] = ReadUInt32LE(Key, 20);
            x[10] = ReadUInt32LE(Key, 24);
            x[11] = ReadUInt32LE(Key, 28);

            // A 12-byte nonce gives a 32-bit block counter in word 12 that starts at the low half
            // of the offset.
            if (IV.Length == 12)
            {
                x[12] = (uint)KeystreamOffset;
                x[13] = ReadUInt32LE(IV, 0);
                x[14] = ReadUInt32LE(IV, 4);
                x[15] = ReadUInt32LE(IV, 8);
            }
            else if (IV.Length == 8)
            {
                // An 8-byte nonce gives a 64-bit counter in words 12 and 13, so the offset is
                // split into low and high halves.
                x[12] = (uint)KeystreamOffset;
                x[13] = (uint)((ulong)KeystreamOffset >> 32);
                x[14] = ReadUInt32LE(IV, 0);
                x[15] = ReadUInt32LE(IV, 4);
            }
        }

        /// <summary>
        /// Core encryption function
        /// </summary>
        /// <param name="Output">Output buffer</param>
        /// <param name="x">Key stream buffer</param>
        /// <param name="xt">Working buffer</param>
        /// <param name="keyStream">Current keystream block</param>
        /// <param name="pos">Position within the keystream block</param>
        internal static void XorKeyStream(byte[] Output, uint[] x, uint[] xt, byte[] keyStream, int pos)
        {
            for (int i = 0; i < Output.Length; i += 1)
            {
                // The index is the byte within the current 64-byte block. For example, pos 60 with
                // i 4 gives index 0, which starts a new block.
                int index = (i + pos) % 64;

                // A new keystream block is needed at each block boundary
                if (index == 0)
                {
                    // The block is computed from the current counter before the counter is
                    // advanced, so the first block uses the initial counter.
                    ComputeKeyStream(20, x, xt, keyStream);
                    // Only word 12 is incremented; a carry into word 13 is never made.
                    x[12]++;

                    // When word 12 wraps to zero, the counter has run out, and continuing would
                    // repeat keystream, so an exception is thrown.
                    if (x[12] == 0)
                    {
                        throw new CryptographicException(ContextHolder.DecodeString(110440163, 7, typeof(SignedPayload2)));
                    }
                }

                // Exclusive OR the operation
                Output[i] ^= keyStream[index];
            }
        }

        #endregion

        // **************************************************************
        // Protected class methods
        // **************************************************************

        #region Protected class methods

        /// <summary>
        /// Chacha20 block function: runs the double rounds and writes the keystream block
        /// </summary>
        /// <param name="counter">Number of rounds</param>
        /// <param name="x">Key stream buffer</param>
        /// <param name="y">Working buffer</param>
        /// <param name="output">Keystream block output</param>
        protected static void ComputeKeyStream(int counter, uint[] x, uint[] y, byte[] output)
        {
            // The rounds run on a copy so the original input words stay available for the final
            // addition.
            GeneralHelpers.CopyArray(x, 0, y, 0, 16);

            // Each pass is one double round (column plus diagonal), so 20 rounds means 10 passes.
            for (int i = counter; i > 0; i -= 2)
            {
                // Column round
                y[0] += y[4];
                y[12] = RotateLeft(y[12] ^ y[0], 16);
                y[8] += y[12];
                y[4] = RotateLeft(y[4] ^ y[8], 12);
                y[0] += y[4];
                y[12] = RotateLeft(y[12] ^ y[0], 8);
                y[8] += y[12];
                y[4] = RotateLeft(y[4] ^ y[8], 7);
                y[1] += y[5];
                y[13] = RotateLeft(y[13] ^ y[1], 16);
                y[9] += y[13];
                y[5] = RotateLeft(y[5] ^ y[9], 12);
                y[1] += y[5];
                y[13] = RotateLeft(y[13] ^ y[1], 8);
                y[9] += y[13];
                y[5] = RotateLeft(y[5] ^ y[9], 7);
                y[2] += y[6];
                y[14] = RotateLeft(y[14] ^ y[2], 16);
                y[10] += y[14];
                y[6] = RotateLeft(y[6] ^ y[10], 12);
                y[2] += y[6];
                y[14] = RotateLeft(y[14] ^ y[2], 8);
                y[10] += y[14];
                y[6] = RotateLeft(y[6] ^ y[10], 7);
                y[3] += y[7];
                y[15] = RotateLeft(y[15] ^ y[3], 16);
                y[11] += y[15];
                y[7] = RotateLeft(y[7] ^ y[11], 12);
                y[3] += y[7];
                y[15] = RotateLeft(y[15] ^ y[3], 8);
                y[11] += y[15];
                y[7] = RotateLeft(y[7] ^ y[11], 7);

                // Diagonal round
                y[0] += y[5];
                y[15] = RotateLeft(y[15] ^ y[0], 16);
                y[10] += y[15];
                y[5] = RotateLeft(y[5] ^ y[10], 12);
                y[0] += y[5];
                y[15] = RotateLeft(y[15] ^ y[0], 8);
                y[10] += y[15];
                y[5] = RotateLeft(y[5] ^ y[10], 7);
                y[1] += y[6];
                y[12] = RotateLeft(y[12] ^ y[1], 16);
                y[11] += y[12];
                y[6] = RotateLeft(y[6] ^ y[11], 12);
                y[1] += y[6];
                y[12] = RotateLeft(y[12] ^ y[1], 8);
                y[11] += y[12];
                y[6] = RotateLeft(y[6] ^ y[11], 7);
                y[2] += y[7];
                y[13] = RotateLeft(y[13] ^ y[2], 16);
                y[8] += y[13];
                y[7] = RotateLeft(y[7] ^ y[8], 12);
                y[2] += y[7];
                y[13] = RotateLeft(y[13] ^ y[2], 8);
                y[8] += y[13];
                y[7] = RotateLeft(y[7] ^ y[8], 7);
                y[3] += y[4];
                y[14] = RotateLeft(y[14] ^ y[3], 16);
                y[9] += y[14];
                y[4] = RotateLeft(y[4] ^ y[9], 12);
                y[3] += y[4];
                y[14] = RotateLeft(y[14] ^ y[3], 8);
                y[9] += y[14];
                y[4] = RotateLeft(y[4] ^ y[9], 7);
            }

            // Adding the input words back after the rounds makes the function non-invertible. The
            // output is written as 64 little-endian bytes.
            for (int i = 0; i < 16; i++)
            {
                WriteUInt32LE(y[i] + x[i], output, i * 4);
            }
        }

        /// <summary>
        /// Converts little-endian unint8 in b[] into unint32, starting from c
        /// </summary>
        public static uint ReadUInt32LE(byte[] b, int c)
        {
            // Four bytes are read from c to c+3, so c + 3 must be inside the array.
            return ((uint)(b[c + 0] & 0xff)
                | ((uint)(b[c + 1] & 0xff) << 8)
                | ((uint)(b[c + 2] & 0xff) << 16)
                | ((uint)(b[c + 3] & 0xff) << 24));
        }

        /// <summary>
        /// Converts uint32 v into little-endian uint8, writes it into b[] starting from c
        /// </summary>
        public static void WriteUInt32LE(uint v, byte[] b, int c)
        {
            // Bytes are written lowest first, which is little-endian order.
            b[c++] = (byte)v;
            b[c++] = (byte)(v >> 8);
            b[c++] = (byte)(v >> 16);
            b[c++] = (byte)(v >> 24);
            return;
        }

        /// <summary>
        ///Leftrotate function
        /// </summary>
        private static uint RotateLeft(uint v, int c)
        {
            // C# masks a 32-bit shift count to 5 bits, so -c acts as 32 - c. For example, c = 7
            // shifts right by 25. This requires c to be between 1 and 31.
            return (v << c) | (v >> -c);
        }
        #endregion
    }
}
