/*
 * Decrypts by XORing each input buffer in place with a ChaCha20 keystream, keeping the cipher
 * state, a scratch copy and the current 64-byte keystream block across calls. The constructor
 * fills the state once from the key, nonce and starting block counter. Each ProcessBlock call
 * hands the buffer to ChaCha20Core.XorKeyStream, which makes a fresh block at every 64-byte
 * boundary, and then records where in that block the next call resumes.
 */
using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
    /// <summary>
    /// ChaCha20 decryption transform
    /// </summary>
    internal sealed class ChaCha20Decryptor : SymmetricTransformBase2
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
        private CertificateUtils.ByteBuffer2 block;

        // **************************************************************
        // Constructors and destructor
        // **************************************************************

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Key">Key</param>
        /// <param name="IV">Initialization vector</param>
        /// <param name="KeystreamOffset">Keystream offset</param>
        internal ChaCha20Decryptor(
          byte[] Key
          , byte[] IV
          , CipherMode ModeValue
          , PaddingMode Padding
          , long KeystreamOffset
        ) : base(IV, 64, 64, ModeValue, Padding)
        {
            this.block = new CertificateUtils.ByteBuffer2();
            this.state = new uint[16];
            this.workingState = new uint[16];

            byte[] buffer = new byte[64];
            this.block.Data = buffer;
            this.position = 0;

            // Because position starts at 0, the first byte falls on a block boundary, so the first
            // keystream block is only produced when data arrives.
            ChaCha20Core.InitializeState(this.state, Key, IV, KeystreamOffset);

            this.IsFinalized = true;
            this.ReuseEnabled = true;
            this.MultiBlockEnabled = true;
        }

        [SecuritySafeCritical]
        static ChaCha20Decryptor()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        protected override void ProcessBlock()
        {
            ChaCha20Core.XorKeyStream(InputBuffer, this.state, this.workingState, this.block.Data, this.position);

            // Update internal state
            this.position += InputBuffer.Length;
            // Keeps the offset into the current block so a later call uses up the leftover
            // keystream bytes: after 100 bytes the position is 36, and the next call starts at
            // byte 36 of the block already computed.
            this.position %= 64;
        }
    }
}
