/*
 * Provides an authenticated GCM cipher with a 128-bit block and a 256-bit key, whose encrypt and
 * decrypt transforms hand their work to a GcmMode instance. The algorithm object holds data
 * length, legacy mode and tag size, and copies them into each transform when it is created. For
 * that reason they must be set before CreateGcmEncryptor or CreateGcmDecryptor is called. The
 * encryptor produces a tag that is read through GetTransformKey. The decryptor is given the
 * expected tag at construction or through SetTransformKey.
 */
using System.Security.Cryptography;

namespace QueryRewriting {
    internal sealed class GcmAlgorithm : OcbCipher {
        internal sealed class GcmEncryptor : CipherEncryptorBase, ICryptoStream {
            private GcmMode gcm = new GcmMode();

            internal GcmEncryptor( byte[] key, byte[] iv, byte[] aad, int tagLength, long dataLength, bool legacyMode, int tagSize ) : base( iv, 16, 16, CipherMode.CBC, PaddingMode.None, 16 ) {
                this.fxt = true;
                this.M = true;
                this.fyb = true;
                // The encryptor passes the tag length from U(), no tag and true as the last
                // argument; the decryptor below passes the given tag, 16 and false.
                this.gcm.Initialize( key, iv, aad, null, tagLength, dataLength, true );
                this.gcm.SetSkipPadding( legacyMode );
                this.gcm.SetKeySize( tagSize );
            }

            public override void ProcessBlocks( byte[] input, byte[] output, int length ) {
                // Batches are forwarded straight to GcmMode.Reinitialize, with null where the
                // decryptor passes a tag.
                this.gcm.Reinitialize( input, output, null, length );
            }

            protected override void ProcessBlock() {
                this.fxx = this.gcm.Encrypt( this.fxx );
            }

            public override byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount ) {
                // The final call goes to GcmMode.ProcessBytes rather than to the base class's own
                // final-block handling.
                return this.gcm.ProcessBytes( inputBuffer, inputOffset, inputCount );
            }

            public byte[] GetTransformKey() {
                return this.gcm.GetTag();
            }

            public void SetTransformKey( byte[] tag ) {
                // An encryptor computes its own tag, so setting one is refused with a
                // PgpException.
                throw new PgpException( "Encrypt cannot set tag." );
            }
        }

        internal sealed class GcmDecryptor : CipherDecryptorBase, ICryptoStream {
            private GcmMode gcm = new GcmMode();

            internal GcmDecryptor( byte[] key, byte[] iv, byte[] aad, byte[] tag, long dataLength, bool legacyMode, int tagSize ) : base( iv, 16, 16, CipherMode.CBC, PaddingMode.None, 16 ) {
                this.fxt = true;
                this.M = true;
                this.fyb = true;
                this.gcm.Initialize( key, iv, aad, tag, 16, dataLength, false );
                this.gcm.SetSkipPadding( legacyMode );
                this.gcm.SetKeySize( tagSize );
            }

            public override void ProcessBlocks( byte[] input, byte[] output, byte[] tag, int length ) {
                this.gcm.Reinitialize( input, output, tag, length );
            }

            protected override void ProcessBlock() {
                this.fxx = this.gcm.Decrypt( this.fxx );
            }

            public override byte[] TransformFinalBlock( byte[] inputBuffer, int inputOffset, int inputCount ) {
                return this.gcm.ProcessBytes( inputBuffer, inputOffset, inputCount );
            }

            public byte[] GetTransformKey() {
                return this.gcm.GetTag();
            }

            public void SetTransformKey( byte[] tag ) {
                // Lets the expected tag be supplied after construction, replacing the one given to
                // the constructor.
                this.gcm.SetTag( tag );
            }
        }

        private long dataLength = 0L;
        private bool legacyMode = false;
        private int tagSize = 0;

        public GcmAlgorithm() {
            base.LegalBlockSizesValue = new KeySizes[] { new KeySizes( 128, 128, 0 ) };
            base.LegalKeySizesValue = new KeySizes[] { new KeySizes( 256, 256, 0 ) };
            // The bounds are equal, so fyk allows exactly 128 bits and the step of 64 has no
            // effect.
            base.fyk = new KeySizes[] { new KeySizes( 128, 128, 64 ) };
            base.KeySizeValue = 256;
            base.BlockSizeValue = 128;
            base.FeedbackSizeValue = 128;
            this.legacyMode = false;
            this.D( 128 );
        }

        /// <summary>
        /// Accepts 8- or 12-byte nonces; GenerateIV below produces the 12-byte size.
        /// </summary>
        protected override bool IsValidNonceSize( int bits ) {
            return bits == 64 || bits == 96;
        }

        public override void GenerateKey() {
            this.dne( RandomSource.CW( base.KeySizeValue / 8 ) );
        }

        public override void GenerateIV() {
            this.SetIv( RandomSource.CW( 12 ) );
        }

        public void SetTagSize( int size ) {
            this.tagSize = size;
        }

        public void SetDataLength( long length ) {
            this.dataLength = length;
        }

        public void SetLegacyMode( bool enabled ) {
            this.legacyMode = enabled;
        }

        public override ICryptoStream CreateGcmEncryptor( byte[] key, byte[] iv, byte[] aad ) {
            // The settings are read at this point, so a later SetTagSize, SetDataLength or
            // SetLegacyMode call does not reach a transform that already exists.
            return new GcmEncryptor( key, iv, aad, this.U(), this.dataLength, this.legacyMode, this.tagSize );
        }

        public override ICryptoStream CreateGcmDecryptor( byte[] key, byte[] iv, byte[] aad, byte[] tag ) {
            return new GcmDecryptor( key, iv, aad, tag, this.dataLength, this.legacyMode, this.tagSize );
        }
    }
}
