/*
 * Encrypts with the same in-place keystream XOR as the decryptor, since ChaCha20 encryption and
 * decryption are one operation, and each instance keeps its own state, scratch buffer, 64-byte
 * block and resume offset. It also holds two small static helpers: one returns the exception
 * carried by thread-exception event args, and one formats a single argument into a string
 * template.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Threading;

namespace Ciphers
{
    /// <summary>
    /// ChaCha20 encryption transform
    /// </summary>
    internal sealed class ChaCha20Encryptor : BlockCipherTransform
    {
        // **************************************************************
        // Private instance fields
        // **************************************************************

        /// <summary>
        /// Cipher state
        /// </summary>
        private uint[] state;

        /// <summary>
        /// Working buffer
        /// </summary>
        private uint[] workingState;

        /// <summary>
        /// Byte count
        /// </summary>
        private int position;

        /// <summary>
        /// Current keystream block
        /// </summary>
        private XteaAlgorithm.KeyContainer block;

        // **************************************************************
        // Constructors and destructor
        // **************************************************************

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Key">Key</param>
        /// <param name="IV">Initialization vector</param>
        /// <param name="KeystreamOffset">Keystream offset</param>
        internal ChaCha20Encryptor(
          byte[] Key
          , byte[] IV
          , CipherMode ModeValue
          , PaddingMode Padding
          , long KeystreamOffset
        ) : base(IV, 64, 64, ModeValue, Padding)
        {
            this.block = new XteaAlgorithm.KeyContainer();
            this.state = new uint[16];
            this.workingState = new uint[16];

            byte[] buffer = new byte[64];
            this.block.Ⴍ = buffer;
            this.position = 0;

            // With a 12-byte IV only the low 32 bits of the offset become the counter in word 12;
            // with an 8-byte IV the full 64 bits fill words 12 and 13.
            ChaCha20Core.InitializeState(this.state, Key, IV, KeystreamOffset);

            this.IsFinalized = true;
            this.ReuseEnabled = true;
            this.MultiBlockEnabled = true;
        }

        [SecuritySafeCritical]
        static ChaCha20Encryptor()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        protected override void TransformBlock2()
        {
            ChaCha20Core.XorKeyStream(InputBuffer, this.state, this.workingState, this.block.Ⴍ, this.position);

            // Update internal state
            this.position += InputBuffer.Length;
            // Wrapping at 64 matches XorKeyStream's index, so 10-byte calls start at positions 0,
            // 10, 20 through 60, then 6, with a new block made when the index passes 0.
            this.position %= 64;
        }

        [SecuritySafeCritical]
        internal static Exception GetException<T0>(T0 args, short c, int e) where T0 : ThreadExceptionEventArgs
        {
            // Only args.Exception is returned; c and e do not affect the result.
            return args.Exception;
        }

        [SecuritySafeCritical]
        internal static string FormatString<T0, T1>(T0 format, T1 arg, short e, short h) where T0 : class
        {
            // The format object must really be a string, or the cast throws InvalidCastException;
            // e and h are not used.
            return string.Format((string)(object)format, (object)arg);
        }
    }
}
