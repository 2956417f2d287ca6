/*
 * Builds and unpacks the older encrypted data packet with ID 9, which has no integrity trailer.
 * Its body is a random prefix of blockSize+2 bytes whose last two bytes repeat the two before
 * them, followed by the data. Both Init methods first run a zero-IV CFB cipher over the prefix,
 * then replace it with a new cipher whose IV is built by ByteArrayUtil.I from the prefix
 * ciphertext at offset 2 and blockSize. The data therefore goes through a second cipher run.
 * DecryptInto and EncryptInto handle whole buffers, while FillReadBuffer, FlushFullBlocks and
 * FlushFinalBlock stream through readBuffer and jfl and need an Init call first.
 */
using System;

namespace Ado.Email
{
    internal sealed class SymmetricEncryptedDataPacket : EncryptedPacketBase
    {
        /// <summary>
        /// Stays zero until an Init method sets it in bytes; FillReadBuffer and FlushFullBlocks
        /// divide by it.
        /// </summary>
        private int blockSize = 0;                                                 // Cipher block length
        /// <summary>
        /// Picks decrypt or encrypt calls in the three stream methods.
        /// </summary>
        private bool decrypting = false;                                           // Is for the decryption?
        /// <summary>
        /// Each Init method assigns this twice: once for the prefix run and once for the data run.
        /// </summary>
        private CipherTransform cipher = null;                                     // The cipher

        /// <summary>
        /// When decrypting, this holds the prefix ciphertext beyond the check bytes; when
        /// encrypting, it holds the plaintext check prefix. FlushFullBlocks discards whatever is
        /// left.
        /// </summary>
        private ByteBuffer2 checkBuffer = new ByteBuffer2();                       // For check bytes
        /// <summary>
        /// Bytes not yet processed, carrying a partial block from one FillReadBuffer call to the
        /// next.
        /// </summary>
        private ByteBuffer2 readBuffer = new ByteBuffer2();                        // For read temp data
        /// <summary>
        /// The parsed encrypted body, or the prefix and data ciphertext produced by the encrypt
        /// methods.
        /// </summary>
        private ByteBuffer2 dataBuffer = new ByteBuffer2();                        // The encrypted data

        public SymmetricEncryptedDataPacket()
            : base()                                                           // Constructs 
        {
            this.K(9);                                                         // Sets the package ID
        }

        /// <summary>
        /// Always 0; this packet type has no version byte.
        /// </summary>
        public override int GetVersion()                 // Gets the version
        {
            int Result = 0;

            return Result;
        }

        public void InitDecryption(byte[] key, int keyLength, int algorithm)          // Derives the decrypting data
        {
            try
            {
                // Sends the stream methods down the decrypt path.
                decrypting = true;                                                   // For decryption
                this.blockSize = PgpCipherHelper.I(algorithm) / 8;                   // Cipher block length
                this.cipher = PgpCipherHelper.J(algorithm, key, new byte[this.blockSize], true,                 // Creates the cipher for the check bytes
                    System.Security.Cryptography.CipherMode.CFB,
                    System.Security.Cryptography.PaddingMode.None);

                // With an 8-byte block, checkLength is 10 and two blocks, 16 bytes, are gathered.
                int checkLength = this.blockSize + 2;		                                    // Block size (encrypt first)
                int length = this.blockSize * 2;                                            // Length
                byte[] prefix = new byte[length];                                        // Temp data

                int storedLength = 0;	                                                    // Data length stored
                ByteBuffer2 checkBytes;                                                   // The check bytes
                byte[] decrypted;                                                  // Temp data

                if (this.C())                                               // For dynamic data
                {
                    storedLength = 0;                                                  // Initializes the data length stored

                    storedLength = this.P(prefix, length);                                       // Reads data
                    // A short first read is topped up until prefix is full, F() stops holding or a
                    // read returns nothing. Each piece is appended at totalLength.
                    if (storedLength < length && this.F())                                  // Short read, keep reading
                    {
                        int totalLength = storedLength;
                        byte[] chunk = new byte[length];
                        while (totalLength < length && this.F() && storedLength > 0)
                        {
                            storedLength = this.P(chunk, length - totalLength);
                            if (storedLength <= 0)
                                break;
                            PgpCipherHelper.F(chunk, 0, prefix, totalLength, storedLength);
                            totalLength += storedLength;
                        }
                        storedLength = totalLength;
                    }
                    // The checked length is derived by Lb from the two-block size and the bytes
                    // obtained.
                    length = PgpCipherHelper.Lb(length, storedLength);                     // Gets the compare length
                }
                else                                                        // For static data
                {
                    // For static packets, the prefix comes from the parsed body, using J() as its
                    // length.
                    length = PgpCipherHelper.Lb(length, this.J());               // Gets the compare length
                    PgpCipherHelper.F(((BcpgPacket)this).C(), 0, prefix, 0, length);   // Gets the data
                }

                // Fewer than blockSize+2 bytes cannot show both check bytes.
                if (length < checkLength)                                                  // Not enough data
                {
                    throw new PgpException(130, "Not enough data.");
                }

                checkBytes = new ByteBuffer2();                                             // Creates the check bytes object
                // The first, zero-IV cipher decrypts only these test bytes and is replaced right
                // after the check.
                decrypted = this.cipher.H(prefix, 0, length, false);      // Decrypts the test bytes
                checkBytes.S(decrypted);                                                // Gets the decrypted test bytes
                if (checkBytes.wA(checkLength - 3) != checkBytes.wA(checkLength - 1) || checkBytes.wA(checkLength - 4) != checkBytes.wA(checkLength - 2))
                {
                    // The last two prefix bytes must repeat the two before them. With checkLength
                    // 10, byte 7 must equal byte 9 and byte 6 byte 8. The catch below rewraps this
                    // as code 130.
                    throw new PgpException(130, "The key is invalid.");
                }

                // Creates the decrypter for the data
                this.cipher = PgpCipherHelper.J(algorithm, key, ByteArrayUtil.I(prefix, 2, this.blockSize), true,
                    System.Security.Cryptography.CipherMode.CFB,
                    System.Security.Cryptography.PaddingMode.None);

                // The data cipher has just been rebuilt from the prefix ciphertext at offset 2.
                // Unlike in the integrity packet, the bytes kept here are still ciphertext: after
                // checkLength is skipped, 6 of 16 bytes remain with an 8-byte block, and they go
                // through the new cipher.
                this.checkBuffer.n(prefix, length);                                             // Stores the temp data
                this.checkBuffer.wq(checkLength);                                     // Skips the random data and check bytes
                if (this.C())                                               // For dynamic data
                {
                    // Placing them in readBuffer makes FillReadBuffer decrypt them ahead of newly
                    // read bytes.
                    this.readBuffer.Mb(this.checkBuffer);                                // Stores the data in the writing data stream
                    this.checkBuffer.d();                                            // Clears the received buffer
                }
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
            }
        }

        public void DecryptInto(byte[] key, int keyLength, int algorithm, ByteBuffer2 output)    // Decrpyts the data
        {
            try
            {
                this.InitDecryption(key, keyLength, algorithm);                                          // Gets the key

                // The rebuilt cipher starts right after the check bytes, so decryption covers the
                // body from offset blockSize+2 (10 for an 8-byte block) to its end. Unlike the
                // integrity packet, no trailer is split off.
                output.S(cipher.H(((BcpgPacket)this).C(), blockSize + 2, J() - blockSize - 2, true));   // Decrypts the encrypted data
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
            }
        }

        public void InitEncryption(byte[] key, int keyLength, int algorithm)          // Creates the encrypter for encryption
        {
            try
            {
                // Sends the stream methods down the encrypt path.
                decrypting = false;

                this.blockSize = PgpCipherHelper.I(algorithm) / 8;                                        // Cipher block length

                ByteBuffer2 checkBytes = new ByteBuffer2();                                           // Check bytes with the trailer header
                PgpCipherHelper.g(checkBytes, this.blockSize + 2);                                // Creates the random data and check bytes
                // The last two of the blockSize+2 random bytes are overwritten with the two before
                // them. With an 8-byte block, byte 9 takes byte 7 and byte 8 takes byte 6, which
                // is the pattern InitDecryption checks.
                checkBytes.o(checkBytes.m() - 1, checkBytes.wA(checkBytes.m() - 3));
                checkBytes.o(checkBytes.m() - 2, checkBytes.wA(checkBytes.m() - 4));
                this.checkBuffer.Mb(checkBytes);                                         // Stores the cheeck bytes with trailer header

                this.cipher = PgpCipherHelper.J(algorithm, key, new byte[this.blockSize], false,                // For encryption
                    System.Security.Cryptography.CipherMode.CFB,
                    System.Security.Cryptography.PaddingMode.None);

                // The prefix is encrypted in a final call and starts dataBuffer. The data cipher
                // is then rebuilt from that ciphertext at offset 2, mirroring InitDecryption, so
                // both sides derive the same IV.
                this.dataBuffer.S(this.cipher.C(this.checkBuffer.w(), 0, this.checkBuffer.m(), true));  // Encrypts the check bytes with trailer header
                this.cipher = PgpCipherHelper.J(algorithm, key, ByteArrayUtil.I(this.dataBuffer.w(), 2, this.blockSize),          // Creates the encrypter for encryption
                    false, System.Security.Cryptography.CipherMode.CFB,
                    System.Security.Cryptography.PaddingMode.None);
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
            }
        }

        public void EncryptInto(byte[] key, int keyLength, int algorithm, byte[] data, int length)// Encrypts the data
        {
            try
            {
                this.InitEncryption(key, keyLength, algorithm);                                          // Gets the key

                // Data ciphertext follows the prefix ciphertext in dataBuffer, in one final call
                // with no trailer.
                this.dataBuffer.A(this.cipher.C(data, 0, length, true));                // Encrypts the data
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
            }
        }

        protected internal override void FillReadBuffer()                      // Reads and decrypts available data
        {
            // s is reset and then counts the bytes this call places at the start of jfl.
            q = 0;
            s = 0;                                                                 // Gets all data
            byte[] readData = new byte[131072];                        					// Gets read data
            bool lastBlock = !this.F();                                       // Gets if this is the last block

            int readLength = 0;						            	                   // Gets the read length
            // Only one read happens per call, so this method may produce nothing when a read
            // returns fewer bytes than one block.
            readLength = this.P(readData, 131072);

            // Once y() reports zero, everything buffered is finished with a final call.
            if (this.y() == 0)                                           // Reading is finished
            {
                lastBlock = true;                                                   // For the last block
            }

            if (readLength > 0)                                                  // Gets the read data
            {
                this.readBuffer.t(readData, readLength);
            }

            if (this.readBuffer.m() > 0)                                         // Have the data
            {
                try
                {
                    // For example, 30 buffered bytes with an 8-byte block give 24 to process now,
                    // and 6 stay in readBuffer.
                    int alignedLength = this.readBuffer.m() / this.blockSize * this.blockSize;                // Gets the block aligned size
                    ByteBuffer2 processed = new ByteBuffer2();                                   // Processed data
                    // s was set to zero above, so the test depends on alignedLength alone. At the
                    // end of input, the whole buffer, partial block included, is finished in one
                    // call.
                    if (lastBlock && (alignedLength + s) < 131072)                            // Finished and all cache size is larger than input
                    {
                        if (this.decrypting)                                        // For the encrypted data
                        {
                            processed.S(this.cipher.H(this.readBuffer.w(), 0, this.readBuffer.m(), true));  // Gets all decrypted data
                        }
                        else                                                 // For the plain data
                        {
                            processed.S(this.cipher.C(this.readBuffer.w(), 0, this.readBuffer.m(), true));  // Gets all encrypted data
                        }

                        this.readBuffer.d();                                          // Clears the processed buffer
                        // The processed bytes are appended to jfl at s.
                        PgpCipherHelper.F(processed.w(), 0, jfl, s, processed.m());   // Gets the assigned length
                        s += processed.m();                                    // Gets the result length
                    }
                    else                                                   // Not finished or output is full
                    {
                        if (this.decrypting)                                        // For the encrypted data
                        {
                            processed.S(this.cipher.H(this.readBuffer.w(), 0, alignedLength, false));         // Gets the assigned length of decrypted data
                        }
                        else                                                 // For the plain data
                        {
                            processed.S(this.cipher.C(this.readBuffer.w(), 0, alignedLength, false));         // Gets the assigned length of encrypted data
                        }

                        // Only the processed whole blocks are skipped, and the partial tail stays
                        // for the next call.
                        this.readBuffer.wq(alignedLength);                                    // Skips the processed data
                        PgpCipherHelper.F(processed.w(), 0, jfl, s, processed.m());   // Gets the assigned length
                        s += alignedLength;                                        // Gets the result length
                    }
                }
                catch (System.Exception ex)
                {
                    throw new PgpException(ex, 130, PgpCipherHelper.HJ(130));
                }
            }
        }
        protected internal override void FlushFullBlocks()                      // Outputs a block data
        {
            int Result;
            byte[] output;
            // Any bytes left in checkBuffer are discarded; only jfl supplies the output.
            if (this.checkBuffer.m() > 0)                                       // Have check data
            {
                this.checkBuffer.d();                                                  // Clears the data
            }

            // For example, s = 30 with an 8-byte block processes 24 bytes and carries 6.
            Result = s / this.blockSize * this.blockSize;                     // Gets the block aligned data length
            if (Result > 0)                                             // Is block aligned
            {
                try
                {
                    if (this.decrypting)                                        // For the encrypted data
                    {                              // Gets the block aligned data
                        output = this.cipher.H(jfl, 0, Result, false);
                    }
                    else                                                 // For the plain data
                    {                            // Gets the block aligned encrypted data
                        output = this.cipher.C(jfl, 0, Result, false);
                    }
                }
                catch (System.Exception ex)
                {
                    // Flush failures use code 123.
                    throw new PgpException(ex, 123, PgpCipherHelper.HJ(123));
                }

                this.C(output, Result);                                           // Outputs the block aligned data
            }

            // The unprocessed tail moves to the front of jfl for the next call or FlushFinalBlock.
            s -= Result;                                          // Gets the left data length
            PgpCipherHelper.F(jfl, Result, jfl, 0, s);                  // Gets the no block aligned data
        }
        protected internal override void FlushFinalBlock()                      // Outputs the remainder data
        {
            ByteBuffer2 output = new ByteBuffer2();                                                   // Temp data

            try
            {
                // The remaining partial block, possibly empty, is finished in a single final
                // cipher call.
                ByteBuffer2 remainder = new ByteBuffer2();                                               // Temp data
                if (s > 0)                                                // Have data
                {
                    remainder.t(jfl, s);                                  // Copy data
                }

                if (this.decrypting)                                              // For the encrypted data
                {                          // Gets the remainder data
                    output.S(this.cipher.H(remainder.w(), 0, remainder.m(), true));
                }
                else                                                       // For the plain data
                {                        // Gets the remainder encrypted data
                    output.S(this.cipher.C(remainder.w(), 0, remainder.m(), true));
                }
            }
            catch (System.Exception ex)
            {
                throw new PgpException(ex, 123, PgpCipherHelper.HJ(123));
            }

            // Output happens after the catch, so nothing is written if the cipher call fails.
            this.C(output.w(), output.m());                                        // Outputs the remainder data
        }

        protected internal override void CopyDecryptedTo(ByteBuffer2 output)           // Packets the body
        {
            // An empty body is refused with code 113 unless U() holds.
            if ((!this.U()) && (dataBuffer.m() <= 0))                          // Do not have data
            {
                throw new PgpException(113, PgpCipherHelper.HJ(113));
            }

            output.t(dataBuffer.w(), dataBuffer.m());                                    // Puts the data
        }
        protected internal override void ParseBody()                      // Body is parsed
        {
            // There is no version byte, so the whole packet body is taken as ciphertext.
            this.dataBuffer.d();                                                      // Clears the data
            this.g(this.dataBuffer, -1);                                              // Reads the body data
        }
        public override string ToString()
        {
            // The return value of base.ToString() is discarded; the result is read from p.
            base.ToString();

            this.p.w(Environment.NewLine + "\tEncrypted Data: ");

            string Result;
            // Streamed packets show only a marker and, when C() holds, the length from y().
            if (this.C() || this.U())                                  // Is dynamic data
            {
                this.p.w("[Dynamic Data]");                                  // Displays a message
                if (this.C())                                          // Is dynamic data
                {
                    this.p.w(", len = ");
                    this.p.n(this.y());                              // Length
                }
            }
            else                                                           // Is static data
            {
                // Static packets show the parsed body, with J() as its length.
                PgpCipherHelper.t(((BcpgPacket)this).C(), this.J(), this.p); // Encrypted data
            }

            Result = this.p.y();

            return Result;
        }
    }
}
