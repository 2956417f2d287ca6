/*
 * Encrypts 64-byte blocks by passing each buffered block, fxx, to a ChaCha20Stream. The stream is
 * set up once, at construction, from the key, IV, message length and rounds.
 */
using System.Security.Cryptography;

namespace QueryRewriting {
    internal sealed class WideBlockEncryptor : CipherEncryptorBase {
        private ChaCha20Stream stream = new ChaCha20Stream();

        internal WideBlockEncryptor( byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, long messageLength, int rounds ) : base( iv, 64, 64, mode, padding, 64 ) {
            this.stream.Initialize( key, iv, messageLength, rounds );
            this.fyb = true;
            this.fxt = true;
            this.M = true;
        }

        protected override void ProcessBlock() {
            this.stream.Encrypt( this.fxx );
        }
    }
}
