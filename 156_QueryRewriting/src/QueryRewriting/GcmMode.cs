/*
 * Encrypts or decrypts data in place while a hash object gathers the AAD, the data and a length
 * block, and the final hash output becomes or is checked against a tag. Callers supply key, nonce,
 * AAD, tag and counter through Initialize or Reinitialize. They may stream chunks through Encrypt
 * or Decrypt, then call ProcessBytes for the last chunk to produce or verify the tag. The state
 * field is 0 before setup, 1 after the AAD and 2 while data flows.
 */
using System;
using System.Security.Cryptography;


namespace QueryRewriting
{
    internal sealed class GcmMode
    {
        public GcmMode()
        {
            Reset();
        }

        /// <summary>
        /// Clears the cipher, the hash, message progress and the per-message inputs. keySize is not
        /// reset, so a value from SetKeySize survives. key, nonce and aad become null, so
        /// Initialize must run before any data call. The return value is always 0.
        /// </summary>
        public int Reset()
        {
            this.cipher.Reset();
            this.hash.p();
            this.state = 0;
            this.dataLength = 0;
            this.isEncrypting = true;
            this.tag = new byte[16];
            this.tagBits = 128;
            this.aad = null;
            this.nonce = null;
            this.key = null;
            this.counter = 0L;
            this.skipPadding = false;
            int result = 0;
            return result;
        }

        #region PROPERTIES

        public byte[] GetTag()
        {
            byte[] result = this.tag;
            return result;
        }

        public void SetTag(byte[] value)
        {
            this.tag = value;
        }

        public void SetSkipPadding(bool value)
        {
            this.skipPadding = value;
        }

        public void SetKeySize(int value)
        {
            this.keySize = value;
        }

        #endregion

        #region PUBLIC FUNC

        public void Initialize(byte[] key, byte[] nonce, byte[] aad, byte[] tag, int tagBits, long counter, bool encrypting)
        {
            this.key = key;
            this.nonce = nonce;
            this.aad = aad;
            this.tag = tag;
            this.tagBits = tagBits;
            this.counter = counter;
            this.isEncrypting = encrypting;
            this.hash.U();
        }

        /// <summary>
        /// Starts a new message under the same key and counter. State 0 makes the next data call
        /// rerun setup. The direction flag keeps its previous value.
        /// </summary>
        public void Reinitialize(byte[] nonce, byte[] aad, byte[] tag, int tagBits)
        {
            this.nonce = nonce;
            this.aad = aad;
            this.tag = tag;
            this.tagBits = tagBits;
            this.cipher.Reset();
            this.hash.p();
            this.dataLength = 0;
            this.state = 0;
        }

        public byte[] Encrypt(byte[] data)
        {

            data = this.ProcessData(data, true);
            this.isEncrypting = true;
            byte[] result = data;
            return result;
        }

        public byte[] Decrypt(byte[] data)
        {
            data = this.ProcessData(data,false);
            this.isEncrypting = false;
            byte[] result = data;
            return result;
        }

        public byte[] ProcessBytes(byte[] data,int offset, int length)
        {
            // Uses the stored tag as the expected tag and the direction recorded by the last
            // Encrypt, Decrypt or Initialize call, so a decrypt needs the received tag set first.
            byte[] result = Finish(data, offset, length, this.tag,this.isEncrypting);
            return result;
        }

        #endregion

        #region PRIVATE

        private void InitializeCipher(byte[] key,byte[] nonce, long counter,int keySize)
        {
            // At the start of every message, 64 zero bytes are passed through cipher.Encrypt and
            // the result is handed to hash.Y before any AAD or data.
            byte[] block = new byte[64];
            this.cipher.Initialize(key, nonce,  counter, keySize);
            this.cipher.Encrypt(block);
            this.hash.Y(block);
            this.state = 0;
        }

        private void ProcessAad(byte[] aad)
        {
            // Example: 20 bytes of AAD leave a remainder of 4, so 12 zero bytes follow unless
            // skipPadding is set. A null aad fails here.
            int remainder = aad.Length % 16;
            this.hash.W(aad, 0, aad.Length);
            if (remainder > 0 && !this.skipPadding)
            {
                byte[] padding = new byte[16-remainder];
                this.hash.W(padding, 0, padding.Length);
            }
            this.state = 1;
        }

        private byte[] ProcessData(byte[] data, bool encrypt)
        {
            // Setup runs only when no message is in progress: on the first chunk after
            // construction, after Reinitialize or after a finished message. Later chunks continue
            // the same stream.
            if (this.state != 2)
            {
                InitializeCipher(this.key, this.nonce,this.counter,this.keySize);
                ProcessAad(this.aad);
            }
            if (this.state == 1)
            {
                this.state = 2;
            }

            if (this.state != 2) 
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            }
            if (data == null)
            { 
                data= new byte[0];
            }

            this.dataLength += data.Length;

            // In both directions hash.W receives the encrypted-side bytes. When encrypting they
            // are hashed after the transform; when decrypting they are hashed before it.
            if (encrypt)
            {
                this.cipher.Encrypt(data);
                this.hash.W(data, 0, data.Length);
            }
            else
            {
                this.hash.W(data, 0, data.Length);
                this.cipher.Encrypt(data);
            }
            
            byte[] result = data;
            return result;
        }

        private byte[] Finish(byte[] data, int offset, int length, byte[] expectedTag, bool encrypt)
        {
            if (offset + length > data.Length)
            { 
                throw new System.Exception("Offset and length combination goes beyond bounds of array.");
            }

            byte[] output = null;

            // The slice is copied because ProcessData transforms its array in place, which leaves
            // the caller's array unchanged.
            byte[] buffer = new byte[length];
            System.Array.Copy(data,offset,buffer,0,length);
            output = this.ProcessData(buffer, encrypt);
            
            if(this.state != 2)
            {
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments");
            }

            if (!this.skipPadding)
            {
                byte[] lengthBlock = new byte[8];
                // dataLength counts every chunk since setup, so the padding aligns the whole data
                // to 16 bytes. For example, 37 bytes give a remainder of 5 and 11 zero bytes.
                int remainder = (int)(this.dataLength % 16);

                if (remainder > 0)
                { 
                    byte[] padding = new byte[16-remainder];
                    this.hash.W(padding,0,padding.Length);
                }

                //add length
                WriteLength(lengthBlock, (ulong)this.aad.Length);
                this.hash.W(lengthBlock, 0, lengthBlock.Length);
                //add data length
                WriteLength(lengthBlock, (ulong)this.dataLength);
                this.hash.W(lengthBlock, 0, lengthBlock.Length);
  
            } 

            this.hash.V();
            // Encrypting copies the first tagBits/8 bytes of hash.N() into tag (16 bytes for 128
            // bits). Decrypting passes the expected tag and hash.N() to StringHelper2.GG and
            // throws PgpException 2001 if it returns false.
            if (encrypt)
            {
                if (this.tag == null)
                { 
                   this.tag  = new byte[this.tagBits/8];
                 }
                //tag
                System.Array.Copy(this.hash.N(), 0, this.tag, 0, this.tagBits / 8);
            }
            else if(expectedTag == null || expectedTag.Length==0)
            {
                throw new System.Security.Cryptography.CryptographicException("tag not exists.");
            }
            else if (!StringHelper2.GG(expectedTag, this.hash.N()))
            {
                throw new PgpException(2001, "Failed to decrypt: invalid cipher/tag.");
            }
             
            // With these cleared, the next data call restarts setup with the same key, nonce and
            // counter.
            this.state = 0;
            this.dataLength = 0;
            byte[] result = output;
            return result;
        }

        private static void WriteLength(byte[] buffer, ulong value)
        {

            // Writes eight little-endian bytes: the low four come from value and the next four
            // from its upper 32 bits. For example, 0x0000000100000020 gives 20 00 00 00 01 00 00
            // 00. Both callers pass byte counts.
            int high = (int)(value >> 32);
            if (buffer == null || (uint)buffer.Length < 8u)
            { buffer = new byte[8]; }
            for (int i = 0; i < 4; i++)
            {
                buffer[i] = (byte)(value >> (8 * i));
            }
            for (int j = 0; j < 4; j++)
            {
                buffer[4 + j] = (byte)(high >> (8 * j));
            }
        }

        #endregion

        #region VARIBLES

        private ChaCha20Stream cipher = new ChaCha20Stream();
        private GHash hash = new GHash();
        private int state = 0;
        private long dataLength = 0;
        private bool isEncrypting = true;
        private byte[] tag = new byte[16];
        private int tagBits = 128;
        private byte[] aad = null;
        private byte[] nonce = null;
        private byte[] key = null;
        private long counter = 0;
        private int keySize = 0;
        private bool skipPadding = false;
        #endregion
    }
}
