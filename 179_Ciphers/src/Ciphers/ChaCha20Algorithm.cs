using System;
using System.Security;
using System.Security.Cryptography;

namespace Ciphers
{
    /// <summary>
    /// Chacha20 encryption algorithm which uses Salsa20 core with different quarter round functions
    /// </summary>
    internal class ChaCha20Algorithm : CipherBase
    {
        // **************************************************************
        // Private instance fields
        // **************************************************************

        /// <summary>
        /// Keystream position handed to the transforms
        /// </summary>
        private ChainDecoder.Cursor position;

        // **************************************************************
        // Constructors and destructor
        // **************************************************************

        /// <summary>
        /// Constructor which sets up basic instance details
        /// </summary>
        public ChaCha20Algorithm()
        {
            // The cursor starts at offset zero, so transforms from a fresh instance begin at the
            // first keystream block unless the offset is changed before they are created.
            this.position = new ChainDecoder.Cursor();
            this.position.Offset = 0L;

            // Only a 256-bit key is legal: min and max are both 256, with a skip size of zero.
            KeySizes[] keySizes = new KeySizes[] { new KeySizes(256, 256, 0) };

            this.LegalKeySizesValue = keySizes;
            // One block is 512 bits (64 bytes), which is the size of one keystream block computed
            // by the core.
            KeySizes[] blockSizes = new KeySizes[] { new KeySizes(512, 512, 0) };
            this.LegalBlockSizesValue = blockSizes;
            this.BlockSizeValue = 512;
            this.FeedbackSizeValue = 512;
            this.KeySizeValue = 256;
            // The mode is only passed through to the transforms; the XOR with the keystream does
            // not depend on it.
            this.ModeValue = CipherMode.CBC;
            // No padding is used, because a stream cipher's output length equals its input length.
            this.PaddingValue = PaddingMode.None;
        }

        [SecuritySafeCritical]
        static ChaCha20Algorithm()
        {
            // The static constructor registers the resource resolver before any instance is used.
            ResourceProvider.RegisterResourceResolver();
        }

        // **************************************************************
        // Public instance properties
        // **************************************************************

        #region Public instance properties

        /// <summary>
        /// Gets or sets the initialization vector (IV) for the symmetric algorithm
        /// </summary>
        public override byte[] IV
        {
            get
            {
                return this.GetIV();
            }
            set
            {
                this.SetIV(value);
            }
        }
        #endregion

        // **************************************************************
        // Public instance methods
        // **************************************************************

        /// <summary>
        /// Sets the initialization vector (IV) for the symmetric algorithm
        /// </summary>
        /// <param name="NewV">Initialization vector</param>
        public override void SetIV(byte[] NewV)
        {
            // The IV is stored as a copy made by the helper, not as the caller's array reference.
            this.IVValue = (byte[])MarshalHelper.CloneValue<Array>(NewV, 838, '\u0321');
        }

        /// <summary>
        /// Gets the initialization vector (IV) for the symmetric algorithm
        /// </summary>
        /// <returns>The Initialization vector</returns>
        public override byte[] GetIV()
        {
            return this.IVValue;
        }

        /// <summary>
        /// Generates a random key and assign it to Key property
        /// </summary>
        public override void GenerateKey()
        {
            // 256 bits / 8 gives a 32-byte key, which InitializeState reads as eight little-endian
            // words.
            this.SetKey(CryptoHelper2.GenerateRandomBytes(this.KeySizeValue / 8));
        }

        /// <summary>
        /// Generates a random IV and assign it to IV property
        /// </summary>
        public override void GenerateIV()
        {
            // The IV is a 12-byte (96-bit) nonce, one of the IV lengths InitializeState reads.
            this.SetIV(CryptoHelper2.GenerateRandomBytes(12));
        }

        /// <summary>
        /// Creates a symmetric decryptor object with the specified Key property and initialization vector (IV).
        /// </summary>
        /// <param name="Key">The secret key to use for the symmetric algorithm</param>
        /// <param name="IV">The IV to use for the symmetric algorithm</param>
        /// <returns>A symmetric decryptor object</returns>
        public override ICryptoTransform CreateDecryptor(byte[] Key, byte[] IV)
        {
            // Both transforms take the same offset, so a decryptor built with the same key and IV
            // reproduces the encryptor's keystream.
            return new ChaCha20Decryptor(Key, IV, this.ModeValue, this.Padding, this.position.Offset);
        }

        /// <summary>
        /// Creates a symmetric encryptor object with the specified Key property and initialization vector (IV).
        /// </summary>
        /// <param name="Key">The secret key to use for the symmetric algorithm</param>
        /// <param name="IV">The IV to use for the symmetric algorithm</param>
        /// <returns>A symmetric encryptor object</returns>
        public override ICryptoTransform CreateEncryptor(byte[] Key, byte[] IV)
        {
            // The encryptor gets PaddingValue and the decryptor gets the Padding property; both
            // carry the algorithm's padding setting.
            return new ChaCha20Encryptor(Key, IV, this.ModeValue, this.PaddingValue, this.position.Offset);
        }

        /// <summary>
        /// Holder for a stream
        /// </summary>
        internal sealed class StreamHolder
        {
            internal MelmeTro.core.j2cs.CoreStream Stream;

            internal StreamHolder()
            {
            }
        }
    }
}
