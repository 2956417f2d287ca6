/*
 * Computes a CBC-MAC: the input is run through a block cipher in CBC mode, and the hash is the
 * output of the final block transform. Bytes arrive through HashCore or AppendByte and collect in
 * a one-block buffer. A full buffer is encrypted only when more data follows, so the last block
 * always reaches HashFinal, where TransformFinalBlock pads it. HashFinal then calls Initialize so
 * the object is ready for a new message.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting {
    internal sealed class CbcMacHash : HashAlgorithm {
        private byte[] key;
        private byte[] iv;
        private BlockCipherBase cipher;
        private ICryptoTransform encryptor;
        private byte[] buffer;
        private int bufferPos;

        private CbcMacHash() {
        }

        /// <summary>
        /// The short form uses a 16-byte zeroed IV, a hash size of I()/2 and zero padding.
        /// </summary>
        public CbcMacHash( BlockCipherBase cipher, byte[] key ) : this( cipher, key, new byte[16], cipher.I() / 2, PaddingMode.Zeros ) {
        }

        public CbcMacHash( BlockCipherBase cipher, byte[] key, byte[] iv, int hashSize, PaddingMode padding ) {
            base.HashSizeValue = hashSize;
            this.cipher = cipher;
            // Mode and Padding are set on the passed cipher object itself, before Initialize
            // creates the encryptor from it.
            this.cipher.Mode = CipherMode.CBC;
            this.cipher.Padding = padding;
            this.key = key;
            this.iv = iv;
            this.buffer = new byte[cipher.I() / 8];
            this.Initialize();
        }

        public override void Initialize() {
            this.bufferPos = 0;
            int i;
            for ( i = 0; i < this.buffer.Length; i++ )
                this.buffer[i] = 0;
            // An encryptor that cannot be reused is rebuilt, so each message starts a new CBC
            // chain from the IV.
            if( this.encryptor == null || !this.encryptor.CanReuseTransform )
                this.encryptor = this.cipher.CreateEncryptor( this.key, this.iv );
        }

        public void AppendByte( byte value ) {
            // A full buffer is encrypted in place only once another byte arrives, so a message
            // that ends on a block boundary keeps its last block for HashFinal.
            if ( this.bufferPos == this.buffer.Length ) {
                try {
                    this.encryptor.TransformBlock( this.buffer, 0, this.buffer.Length, this.buffer, 0 );
                } catch ( Exception ex ) {
                    throw new CryptographicException( ex.ToString() );
                }
                this.bufferPos = 0;
            }
            this.buffer[this.bufferPos++] = value;
        }

        protected override void HashCore( byte[] array, int ibStart, int cbSize ) {
            int length = this.buffer.Length;
            int free = length - this.bufferPos;
            // The strict comparison leaves an exactly filled buffer unencrypted. Example with a
            // 16-byte buffer, bufferPos 10 and cbSize 30: 6 bytes fill and encrypt the buffer, the
            // loop encrypts 16 more straight from the input into buffer, and the last 8 are
            // copied, leaving bufferPos 8.
            if ( cbSize > free ) {
                Array.Copy( array, ibStart, this.buffer, this.bufferPos, free );
                try {
                    this.encryptor.TransformBlock( this.buffer, 0, length, this.buffer, 0 );
                } catch ( Exception ex ) {
                    throw new CryptographicException( ex.ToString() );
                }
                this.bufferPos = 0;
                cbSize -= free;
                ibStart += free;
                while ( cbSize > length ) {
                    try {
                        // Output overwrites buffer, so only the latest ciphertext block is held
                        // between calls.
                        this.encryptor.TransformBlock( array, ibStart, length, this.buffer, 0 );
                    } catch ( Exception ex ) {
                        throw new CryptographicException( ex.ToString() );
                    }
                    cbSize -= length;
                    ibStart += length;
                }
            }
            Array.Copy( array, ibStart, this.buffer, this.bufferPos, cbSize );
            this.bufferPos += cbSize;
        }

        protected override byte[] HashFinal() {
            byte[] array;
            try {
                array = this.encryptor.TransformFinalBlock( this.buffer, 0, this.bufferPos );
            } catch ( Exception ex ) {
                throw new CryptographicException( ex.ToString() );
            }
            // When the last block was full, the result is cut to one block, dropping any extra
            // block the padding mode appended.
            if ( this.bufferPos == this.cipher.I() / 8 ) {
                byte[] destinationArray = new byte[this.cipher.I() / 8];
                Array.Copy( array, 0, destinationArray, 0, destinationArray.Length );
                array = destinationArray;
            }
            this.Initialize();
            return array;
        }
    }
}
