/*
 * Configures a cipher with a 512-bit block, a 256-bit key and no padding, whose transforms run a
 * ChaCha20Stream over 64-byte blocks. Message length and rounds are stored here and passed to each
 * encryptor or decryptor when it is created. The rounds value also decides the length of a
 * generated IV.
 */
using System.Security.Cryptography;

namespace QueryRewriting {
    internal sealed class WideBlockAlgorithm : BlockCipherBase {
        private long messageLength = 0L;
        private int rounds = 0;

        public WideBlockAlgorithm() {
            base.LegalKeySizesValue = new KeySizes[] { new KeySizes( 256, 256, 0 ) };
            base.LegalBlockSizesValue = new KeySizes[] { new KeySizes( 512, 512, 0 ) };
            base.BlockSizeValue = 512;
            base.FeedbackSizeValue = 512;
            base.KeySizeValue = 256;
            base.PaddingValue = PaddingMode.None;
        }

        public void SetMessageLength( long length ) {
            this.messageLength = length;
        }

        public void SetRounds( int rounds ) {
            this.rounds = rounds;
        }

        public override byte[] IV {
            get {
                return this.GetIv();
            }
            set {
                this.SetIv( value );
            }
        }

        public override void SetIv( byte[] iv ) {
            // The IV is cloned on set, so later changes to the caller's array do not alter it;
            // GetIv returns the stored array itself.
            IVValue = (byte[])iv.Clone();
        }

        public override byte[] GetIv() {
            return IVValue;
        }

        public override void GenerateKey() {
            // Passes dne 32 bytes from RandomSource.CW, one byte for every 8 bits of the 256-bit
            // key.
            this.dne( RandomSource.CW( base.KeySizeValue / 8 ) );
        }

        public override void GenerateIV() {
            // With rounds 0 the stream reads only an 8- or 12-byte nonce, so a 12-byte one is
            // generated; otherwise the IV is one full block, 64 bytes for a 512-bit block.
            this.SetIv( RandomSource.CW( this.rounds == 0 ? 12 : base.BlockSizeValue / 8 ) );
        }

        public override ICryptoTransform CreateDecryptor( byte[] key, byte[] iv ) {
            // ModeValue and PaddingValue come from the base properties, and padding is None unless
            // it has been changed.
            return new WideBlockDecryptor( key, iv, this.ModeValue, this.PaddingValue, this.messageLength, this.rounds );
        }

        public override ICryptoTransform CreateEncryptor( byte[] key, byte[] iv ) {
            return new WideBlockEncryptor( key, iv, this.ModeValue, this.PaddingValue, this.messageLength, this.rounds );
        }
    }
}
