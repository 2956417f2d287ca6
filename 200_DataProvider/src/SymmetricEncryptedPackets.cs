/*
 * Implements three packet types built on symmetric CFB encryption. The first is an encrypted data
 * packet with no integrity trailer. The second is an encrypted data packet whose plaintext ends
 * with the two fixed bytes 211 and 20 plus a digest. The third derives a key from a passphrase and
 * holds encrypted session key bytes. Both data packets begin with a random prefix of blockSize+2
 * bytes whose last two bytes repeat the two before them, which Decrypt uses as a key check. Each
 * data packet either works on its whole stored body at once or streams through
 * BufferedPacketStream, where Decrypt, Encrypt or PrepareEncrypt must run first to set blockSize
 * and cipher before FillBuffer and the flush methods divide by blockSize.
 */
using System;
using System.Text;

namespace DataProvider
{
    /// <summary>
    /// Data packet without an integrity trailer. After the key check the cipher is recreated with
    /// an IV taken from the ciphertext at offset 2, so data after the prefix is handled under that
    /// new cipher rather than continuing the prefix's stream.
    /// </summary>
    internal sealed class SymmetricEncryptedDataPacket : BufferedPacketStream
    {
        /// <summary>
        /// Bytes per block, from GetKeySize(algorithm)/8; it stays zero until Decrypt or Encrypt
        /// runs, and every block rounding below divides by it.
        /// </summary>
        private int blockSize;
        /// <summary>
        /// Selects the decrypt or encrypt call in FillBuffer, FlushCompressedBlock and FlushFinal.
        /// </summary>
        private bool decrypting;
        private CryptoFacade cipher;
        /// <summary>
        /// After Decrypt, the header ciphertext left past the blockSize+2 prefix; after Encrypt,
        /// the plain random prefix.
        /// </summary>
        private TextBuilder prefix = new TextBuilder();
        /// <summary>
        /// Input bytes carried between FillBuffer calls because they did not fill a whole block.
        /// </summary>
        private TextBuilder pendingData = new TextBuilder();
        /// <summary>
        /// Packet body: filled from the parsed packet by OnBodyComplete or by Encrypt/EncryptInto,
        /// and written as is by WriteBody.
        /// </summary>
        private TextBuilder encryptedData = new TextBuilder();
        public SymmetricEncryptedDataPacket()
          : base()
        {
            this.SetTag(9);
        }
        /// <summary>
        /// Always reports 0 for this packet type.
        /// </summary>
        public override int GetFormatVersion()
        {
            int version = 0;
            return version;
        }
        /// <summary>
        /// Checks the key against the prefix and leaves the cipher ready for the data after it. It
        /// gets 2*blockSize bytes, from the input stream when HasInput() or from the stored body
        /// otherwise, decrypts them with a zero IV and compares the repeated check bytes. With
        /// blockSize 16: prefixLength is 18, readLength 32, and byte 15 must equal byte 17 and byte
        /// 14 must equal byte 16.
        /// </summary>
        public void Decrypt(byte[] key, int keyLength, int algorithm)
        {
            try
            {
                this.decrypting = true;
                this.blockSize = PgpUtility.GetKeySize(algorithm) / 8;
                // The fourth argument is true here and false in Encrypt, matching the direction of
                // the cipher.
                this.cipher = PgpUtility.CreateCipher(algorithm, key, new byte[this.blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                int prefixLength = this.blockSize + 2;
                int readLength = this.blockSize * 2;
                byte[] header = new byte[readLength];
                // A single read may return fewer bytes, so while the header is written it keeps
                // reading until readLength bytes arrive or a read returns nothing.
                if (this.HasInput())
                {
                    int read = 0;
                    read = this.ReadPacketData(header, readLength);
                    if (read < readLength && this.IsHeaderWritten())
                    {
                        int total = read;
                        byte[] chunk = new byte[readLength];
                        while (total < readLength && this.IsHeaderWritten() && read > 0)
                        {
                            read = this.ReadPacketData(chunk, readLength - total);
                            if (read <= 0)
                            {
                                break;
                            }
                            PgpUtility.CopyBytes(chunk, 0, header, total, read);
                            total += read;
                        }
                        read = total;
                    }
                    // Shrinks readLength to the bytes really read, so only those are decrypted and
                    // kept.
                    readLength = PgpUtility.Min(readLength, read);
                }
                else
                {
                    // In-memory case: the header comes from the start of the stored body, capped
                    // at its length.
                    readLength = PgpUtility.Min(readLength, ((PacketBase)this).GetPath());
                    PgpUtility.CopyBytes(this.BuildBytes(), 0, header, 0, readLength);
                }
                // Fewer bytes than blockSize+2 cannot contain the check bytes.
                if (readLength < prefixLength)
                {
                    throw new ArchiveException(130, "Not enough data.");
                }
                TextBuilder decrypted = new TextBuilder();
                byte[] plain = this.cipher.DecryptSymmetricBlocks(header, 0, readLength, false);
                decrypted.SetBytes(plain);
                if (decrypted.GetByte(prefixLength - 3) != decrypted.GetByte(prefixLength - 1) || decrypted.GetByte(prefixLength - 4) != decrypted.GetByte(prefixLength - 2))
                {
                    // Thrown inside the try, so the catch below wraps it in a new ArchiveException
                    // with code 130; callers see this text only as the inner exception.
                    throw new ArchiveException(130, "The key is invalid.");
                }
                // New IV is blockSize ciphertext bytes starting at offset 2, e.g. header bytes 2
                // to 17 for blockSize 16; all later decryption uses this cipher.
                this.cipher = PgpUtility.CreateCipher(algorithm, key, StringHelper.SubArray(header, 2, this.blockSize), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                // Keeps the ciphertext past the prefix: with readLength 32 and prefixLength 18, 14
                // bytes remain.
                this.prefix.SetBytes(header, readLength);
                this.prefix.RemoveStart(prefixLength);
                // When streaming, these leftover bytes go into pendingData so FillBuffer decrypts
                // them before newly read bytes.
                if (this.HasInput())
                {
                    this.pendingData.Assign(this.prefix);
                    this.prefix.Clear();
                }
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
            }
        }
        /// <summary>
        /// Runs the key check, then decrypts the stored body from offset blockSize+2 to its end in
        /// one final call and replaces output's contents with the result.
        /// </summary>
        public void DecryptInto(byte[] key, int keyLength, int algorithm, TextBuilder output)
        {
            try
            {
                this.Decrypt(key, keyLength, algorithm);
                output.SetBytes(this.cipher.DecryptSymmetricBlocks(this.BuildBytes(), this.blockSize + 2, ((PacketBase)this).GetPath() - this.blockSize - 2, true));
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
            }
        }
        /// <summary>
        /// Builds a random blockSize+2 prefix whose last two bytes copy the two before them (with
        /// 18 bytes, byte 17 = byte 15 and byte 16 = byte 14). It encrypts the prefix with a zero
        /// IV into encryptedData, then recreates the cipher with the IV Decrypt will use, taken
        /// from that ciphertext at offset 2.
        /// </summary>
        public void Encrypt(byte[] key, int keyLength, int algorithm)
        {
            try
            {
                this.decrypting = false;
                this.blockSize = PgpUtility.GetKeySize(algorithm) / 8;
                TextBuilder random = new TextBuilder();
                PgpUtility.AppendRandomBytes(random, this.blockSize + 2);
                random.SetByte(random.Length() - 1, random.GetByte(random.Length() - 3));
                random.SetByte(random.Length() - 2, random.GetByte(random.Length() - 4));
                this.prefix.Assign(random);
                this.cipher = PgpUtility.CreateCipher(algorithm, key, new byte[this.blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                this.encryptedData.SetBytes(this.cipher.EncryptSymmetricBlocks(this.prefix.GetBytes(), 0, this.prefix.Length(), true));
                this.cipher = PgpUtility.CreateCipher(algorithm, key, StringHelper.SubArray(this.encryptedData.GetBytes(), 2, this.blockSize), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
            }
        }
        /// <summary>
        /// The data is encrypted in one final call and appended after the encrypted prefix that
        /// Encrypt left in encryptedData.
        /// </summary>
        public void EncryptInto(byte[] key, int keyLength, int algorithm, byte[] data, int dataLength)
        {
            try
            {
                this.Encrypt(key, keyLength, algorithm);
                this.encryptedData.AppendBytes(this.cipher.EncryptSymmetricBlocks(data, 0, dataLength, true));
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
            }
        }
        /// <summary>
        /// Refills DataBuffer from packet input, reading at most 131072 bytes per call. Until the
        /// input is finished only whole blocks are processed, and the remainder waits in
        /// pendingData. With blockSize 16, 100 pending bytes give blockLength 96 and 4 bytes carry
        /// over to the next call.
        /// </summary>
        protected internal override void FillBuffer()
        {
            this.ReadPosition = 0;
            this.BufferLength = 0;
            byte[] chunk = new byte[131072];
            // finished starts true when no header was written; otherwise it becomes true once
            // IsComplete() returns 0 after the read.
            bool finished = !this.IsHeaderWritten();
            int read = 0;
            read = this.ReadPacketData(chunk, 131072);
            if (!finished && this.IsComplete() == 0)
            {
                finished = true;
            }
            if (read > 0)
            {
                this.pendingData.AppendBytes(chunk, read);
            }
            if (this.pendingData.Length() > 0)
            {
                try
                {
                    int blockLength = this.pendingData.Length() / this.blockSize * this.blockSize;
                    TextBuilder processed = new TextBuilder();
                    // On the last data, everything pending, including a partial block, is
                    // processed in one final call if it fits in the 131072-byte buffer; otherwise
                    // only whole blocks are processed and the rest waits for a later call.
                    if (finished && blockLength + this.BufferLength < 131072)
                    {
                        if (this.decrypting)
                        {
                            processed.SetBytes(this.cipher.DecryptSymmetricBlocks(this.pendingData.GetBytes(), 0, this.pendingData.Length(), true));
                        }
                        else
                        {
                            processed.SetBytes(this.cipher.EncryptSymmetricBlocks(this.pendingData.GetBytes(), 0, this.pendingData.Length(), true));
                        }
                        this.pendingData.Clear();
                        PgpUtility.CopyBytes(processed.GetBytes(), 0, this.DataBuffer, this.BufferLength, processed.Length());
                        this.BufferLength += processed.Length();
                    }
                    else
                    {
                        if (this.decrypting)
                        {
                            processed.SetBytes(this.cipher.DecryptSymmetricBlocks(this.pendingData.GetBytes(), 0, blockLength, false));
                        }
                        else
                        {
                            processed.SetBytes(this.cipher.EncryptSymmetricBlocks(this.pendingData.GetBytes(), 0, blockLength, false));
                        }
                        // Drops the processed blocks so only the partial block stays pending.
                        this.pendingData.RemoveStart(blockLength);
                        PgpUtility.CopyBytes(processed.GetBytes(), 0, this.DataBuffer, this.BufferLength, processed.Length());
                        this.BufferLength += blockLength;
                    }
                }
                catch (System.Exception ex)
                {
                    throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
                }
            }
        }
        /// <summary>
        /// Writes the whole blocks in DataBuffer and moves the leftover partial block to the front
        /// for the next flush. With BufferLength 40 and blockSize 16, 32 bytes are written and 8
        /// bytes move to offset 0, leaving BufferLength 8.
        /// </summary>
        protected internal override void FlushCompressedBlock()
        {
            // Held prefix bytes are discarded here, not written.
            if (this.prefix.Length() > 0)
            {
                this.prefix.Clear();
            }
            int length = this.BufferLength / this.blockSize * this.blockSize;
            if (length > 0)
            {
                byte[] output = null;
                try
                {
                    if (this.decrypting)
                    {
                        output = this.cipher.DecryptSymmetricBlocks(this.DataBuffer, 0, length, false);
                    }
                    else
                    {
                        output = this.cipher.EncryptSymmetricBlocks(this.DataBuffer, 0, length, false);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new ArchiveException(ex, 123, PgpUtility.GetErrorMessage(123));
                }
                this.WriteChunked(output, length);
            }
            this.BufferLength -= length;
            PgpUtility.CopyBytes(this.DataBuffer, length, this.DataBuffer, 0, this.BufferLength);
        }
        /// <summary>
        /// Processes whatever remains in DataBuffer in one final call, even when nothing is
        /// buffered, and writes the result.
        /// </summary>
        protected internal override void FlushFinal()
        {
            TextBuilder output = new TextBuilder();
            try
            {
                TextBuilder input = new TextBuilder();
                if (this.BufferLength > 0)
                {
                    input.AppendBytes(this.DataBuffer, this.BufferLength);
                }
                if (this.decrypting)
                {
                    output.SetBytes(this.cipher.DecryptSymmetricBlocks(input.GetBytes(), 0, input.Length(), true));
                }
                else
                {
                    output.SetBytes(this.cipher.EncryptSymmetricBlocks(input.GetBytes(), 0, input.Length(), true));
                }
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 123, PgpUtility.GetErrorMessage(123));
            }
            this.WriteChunked(output.GetBytes(), output.Length());
        }
        /// <summary>
        /// Throws code 113 when GetPath() is false and encryptedData is empty; otherwise writes the
        /// stored body unchanged.
        /// </summary>
        protected internal override void WriteBody(TextBuilder output)
        {
            if (!(this.GetPath() || this.encryptedData.Length() > 0))
            {
                throw new ArchiveException(113, PgpUtility.GetErrorMessage(113));
            }
            output.AppendBytes(this.encryptedData.GetBytes(), this.encryptedData.Length());
        }
        /// <summary>
        /// Replaces encryptedData with the parsed body bytes through CopyBytesTo with a count of
        /// -1.
        /// </summary>
        protected internal override void OnBodyComplete()
        {
            this.encryptedData.Clear();
            this.CopyBytesTo(this.encryptedData, -1);
        }
        /// <summary>
        /// base.ToString() runs for the text it puts in descriptionBuffer, and its return value is
        /// ignored. With streaming input, or when GetPath() is true, a placeholder is printed,
        /// followed by IsComplete() as the length if there is input; otherwise the stored body
        /// bytes are encoded.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.descriptionBuffer.AppendText("\r\n\tEncrypted Data: ");
            if (this.HasInput() || this.GetPath())
            {
                this.descriptionBuffer.AppendText("[Dynamic Data]");
                if (this.HasInput())
                {
                    this.descriptionBuffer.AppendText(", len = ");
                    this.descriptionBuffer.AppendNumber(this.IsComplete());
                }
            }
            else
            {
                PgpUtility.AppendEncodedBytes(this.BuildBytes(), ((PacketBase)this).GetPath(), this.descriptionBuffer);
            }
            string text = this.descriptionBuffer.GetText();
            return text;
        }
    }
    /// <summary>
    /// Data packet with an integrity trailer. The plaintext is the prefix, the data, the bytes 211
    /// and 20, then the digest of everything before it. Unlike the packet above, the cipher is
    /// never recreated after the prefix, and integrityHash collects every plaintext byte before the
    /// trailer.
    /// </summary>
    internal sealed class SymmetricEncryptedIntegrityPacket : BufferedPacketStream
    {
        /// <summary>
        /// Version byte of the body; it defaults to 1, and OnBodyComplete rejects any other value.
        /// </summary>
        private int version;
        private int blockSize;
        private bool decrypting;
        private CryptoFacade cipher;
        /// <summary>
        /// Count of unprocessed bytes at the start of pendingBuffer.
        /// </summary>
        private int pendingLength;
        /// <summary>
        /// Created by Decrypt or PrepareEncrypt; it is finished by GetIsDirectory when reading and
        /// by EncryptBlock or FlushFinal when writing.
        /// </summary>
        internal CryptoFacade integrityHash;
        private TextBuilder encryptedData = new TextBuilder();
        private TextBuilder prefix = new TextBuilder();
        /// <summary>
        /// While decrypting, plaintext not yet released. FillBuffer keeps its last 22 bytes back,
        /// and after DecryptInto it holds exactly the 22-byte trailer checked by GetIsDirectory.
        /// </summary>
        private TextBuilder plainData = new TextBuilder();
        /// <summary>
        /// Twice the 131072-byte read size, so it fits one read plus the partial block carried over
        /// from the previous call.
        /// </summary>
        private byte[] pendingBuffer = new byte[262144];
        /// <summary>
        /// blockSize starts at 0, so Decrypt or PrepareEncrypt must run before any streaming method
        /// divides by it.
        /// </summary>
        public SymmetricEncryptedIntegrityPacket()
          : base()
        {
            this.SetTag(18);
            this.version = 1;
            this.decrypting = false;
            this.blockSize = 0;
            this.pendingLength = 0;
        }
        public int IsEnabled()
        {
            this.CompletePacket();
            int result = this.version;
            return result;
        }
        /// <summary>
        /// Each accessor calls CompletePacket before reading its field.
        /// </summary>
        public byte[] GetText()
        {
            this.CompletePacket();
            byte[] data = this.encryptedData.GetBytes();
            return data;
        }
        /// <summary>
        /// Returns the stored body length, while base.GetPath() is used as a flag in WriteBody and
        /// ToString.
        /// </summary>
        public int GetPath()
        {
            this.CompletePacket();
            int length = this.encryptedData.Length();
            return length;
        }
        public override int GetFormatVersion()
        {
            int formatVersion = 1;
            return formatVersion;
        }
        /// <summary>
        /// Performs the same header read and two-byte key check as the packet above, but keeps the
        /// CFB state running instead of recreating the cipher. The prefix plaintext starts a new
        /// integrityHash. The rest of the decrypted header is kept as plaintext and moved to
        /// plainData when streaming, so it is released before later reads.
        /// </summary>
        public void Decrypt(byte[] key, int keyLength, int algorithm)
        {
            try
            {
                this.decrypting = true;
                this.blockSize = PgpUtility.GetKeySize(algorithm) / 8;
                this.cipher = PgpUtility.CreateCipher(algorithm, key, new byte[this.blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
                TextBuilder decrypted = new TextBuilder();
                int prefixLength = this.blockSize + 2;
                int readLength = this.blockSize * 2;
                byte[] header = new byte[readLength];
                if (this.HasInput())
                {
                    int read = 0;
                    read = this.ReadPacketData(header, readLength);
                    if (read < readLength && this.IsHeaderWritten())
                    {
                        int total = read;
                        byte[] chunk = new byte[readLength];
                        while (total < readLength && this.IsHeaderWritten() && read > 0)
                        {
                            read = this.ReadPacketData(chunk, readLength - total);
                            if (read <= 0)
                            {
                                break;
                            }
                            PgpUtility.CopyBytes(chunk, 0, header, total, read);
                            total += read;
                        }
                        read = total;
                    }
                    readLength = PgpUtility.Min(readLength, read);
                }
                else
                {
                    readLength = PgpUtility.Min(readLength, this.GetPath());
                    PgpUtility.CopyBytes(this.GetText(), 0, header, 0, readLength);
                }
                if (readLength < prefixLength)
                {
                    throw new ArchiveException(130, "Not enough data.");
                }
                byte[] plain = this.cipher.DecryptSymmetricBlocks(header, 0, readLength, false);
                decrypted.SetBytes(plain);
                if (decrypted.GetByte(prefixLength - 3) != decrypted.GetByte(prefixLength - 1) || decrypted.GetByte(prefixLength - 4) != decrypted.GetByte(prefixLength - 2))
                {
                    throw new ArchiveException(130, "The key is invalid.");
                }
                // The hash starts with exactly the blockSize+2 prefix bytes, e.g. 18 for blockSize
                // 16.
                this.integrityHash = PgpUtility.CreateHashProvider(2);
                PgpUtility.UpdateCrypto(this.integrityHash, decrypted.GetBytes(), prefixLength);
                // prefix keeps the decrypted bytes past the check prefix, e.g. 32 - 18 = 14 bytes.
                this.prefix.Assign(decrypted);
                this.prefix.RemoveStart(prefixLength);
                if (this.HasInput())
                {
                    this.plainData.Assign(this.prefix);
                    this.prefix.Clear();
                }
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
            }
        }
        /// <summary>
        /// Decrypts the stored body in memory. offset equals the header length Decrypt read (14 +
        /// 16 + 2 = 32 for blockSize 16), so decryption continues right after the bytes already
        /// handled. The last 22 bytes of output are the trailer: they move to plainData for
        /// GetIsDirectory and are cut from output.
        /// </summary>
        public void DecryptInto(byte[] key, int keyLength, int algorithm, TextBuilder output)
        {
            try
            {
                this.Decrypt(key, keyLength, algorithm);
                int offset = this.prefix.Length() + this.blockSize + 2;
                output.Assign(this.prefix);
                output.AppendBytes(this.cipher.DecryptSymmetricBlocks(this.GetText(), offset, this.GetPath() - offset, true));
                // Hashes the extra header bytes and the data but not the trailer; the prefix was
                // already hashed in Decrypt.
                PgpUtility.UpdateCrypto(this.integrityHash, output.GetBytes(), output.Length() - 22);
                this.plainData.SetBytes(output.GetBytesFrom(output.Length() - 22), 22);
                output.SetLength(output.Length() - 22);
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
            }
        }
        /// <summary>
        /// Sets up streaming encryption with a random check prefix built as in the other packet's
        /// Encrypt, a zero-IV cipher and a new hash. Nothing is encrypted yet; the first
        /// FlushCompressedBlock puts the prefix in front of the data.
        /// </summary>
        public void PrepareEncrypt(byte[] key, int keyLength, int algorithm)
        {
            this.decrypting = false;
            this.blockSize = PgpUtility.GetKeySize(algorithm) / 8;
            TextBuilder random = new TextBuilder();
            PgpUtility.AppendRandomBytes(random, this.blockSize + 2);
            random.SetByte(random.Length() - 1, random.GetByte(random.Length() - 3));
            random.SetByte(random.Length() - 2, random.GetByte(random.Length() - 4));
            this.prefix.Assign(random);
            this.cipher = PgpUtility.CreateCipher(algorithm, key, new byte[this.blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
            this.integrityHash = PgpUtility.CreateHashProvider(2);
        }
        /// <summary>
        /// Encrypts a whole message at once. It hashes the prefix, the data and the two fixed
        /// bytes, builds prefix + data + 211,20 + digest, and encrypts it in one final call that
        /// replaces encryptedData.
        /// </summary>
        public void EncryptBlock(byte[] key, int keyLength, int algorithm, byte[] data, int dataLength)
        {
            try
            {
                this.PrepareEncrypt(key, keyLength, algorithm);
                PgpUtility.UpdateCrypto(this.integrityHash, this.prefix.GetBytes(), this.prefix.Length());
                PgpUtility.UpdateCrypto(this.integrityHash, data, dataLength);
                byte[] header = new byte[2];
                header[0] = 211;
                header[1] = 20;
                PgpUtility.FinishCrypto(this.integrityHash, header, 2);
                TextBuffer content = new TextBuffer();
                content.AppendBytesCount(this.prefix.GetBytes(), this.prefix.Length());
                content.AppendBytesCount(data, dataLength);
                content.AppendBytesCount(header, 2);
                PgpUtility.CopyCryptoBytes(this.integrityHash, content);
                this.encryptedData.SetBytes(this.cipher.EncryptSymmetricBlocks(content.GetBytes(), 0, content.Length(), true));
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
            }
        }
        /// <summary>
        /// Checks the trailer that DecryptInto or the final FillBuffer leaves in plainData. The
        /// trailer must be 22 bytes and start with 211 and 20. The hash is finished over those two
        /// bytes, they are removed, and the remaining 20 bytes must match the digest. A wrong
        /// length, wrong leading bytes or a mismatch throws code 123; on success plainData is
        /// cleared.
        /// </summary>
        public void GetIsDirectory()
        {
            bool modified = true;
            if (this.plainData.Length() == 22)
            {
                if (this.plainData.GetByte(0) == 211 && this.plainData.GetByte(1) == 20)
                {
                    try
                    {
                        // Length 22 - 20 = 2, so only the two fixed bytes are added before the
                        // hash is finished.
                        PgpUtility.FinishCrypto(this.integrityHash, this.plainData.GetBytes(), this.plainData.Length() - 20);
                    }
                    catch (System.Exception ex)
                    {
                        throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
                    }
                    this.plainData.RemoveStart(2);
                    TextBuffer digest = new TextBuffer();
                    PgpUtility.CopyCryptoBytes(this.integrityHash, digest);
                    modified = !digest.HasBytes(this.plainData.GetBytes(), this.plainData.Length());
                }
            }
            if (modified)
            {
                throw new ArchiveException(123, "The decrypted data was modified.");
            }
            this.plainData.Clear();
        }
        /// <summary>
        /// Writes the version byte first, then throws code 113 when base.GetPath() is false and
        /// encryptedData is empty.
        /// </summary>
        protected internal override void WriteBody(TextBuilder output)
        {
            PacketBase.WriteNumber(output, this.version, 1);
            if (!(base.GetPath() || this.encryptedData.Length() > 0))
            {
                throw new ArchiveException(113, PgpUtility.GetErrorMessage(113));
            }
            output.AppendBytes(this.encryptedData.GetBytes(), this.encryptedData.Length());
        }
        /// <summary>
        /// Only version 1 keeps the rest of the body; any other version throws code 108 naming that
        /// version.
        /// </summary>
        protected internal override void OnBodyComplete()
        {
            this.version = this.ReadNumber(1);
            if (this.version == 1)
            {
                this.encryptedData.Clear();
                this.CopyBytesTo(this.encryptedData, -1);
            }
            else
            {
                TextBuilder message = new TextBuilder();
                message.SetText("Do not support version ");
                message.AppendNumber(this.version);
                message.AppendText(" symmetrically encrypted integrity protected data packet.");
                throw new ArchiveException(108, message.GetText());
            }
        }
        /// <summary>
        /// Streams processed data into DataBuffer and always keeps the last 22 plaintext bytes in
        /// plainData, because they may be the trailer. It reads 131072-byte chunks until input is
        /// finished, a read returns nothing, or more than 22 bytes are waiting. Whole blocks are
        /// processed and partial blocks carried over in pendingBuffer. For example, 30 bytes in
        /// plainData release 8 bytes, which are hashed, and 22 stay.
        /// </summary>
        protected internal override void FillBuffer()
        {
            this.ReadPosition = 0;
            this.BufferLength = 0;
            byte[] chunk = new byte[131072];
            bool finished = !this.IsHeaderWritten();
            int read = 0;
            do
            {
                read = this.ReadPacketData(chunk, 131072);
                if (!finished && this.IsComplete() == 0)
                {
                    finished = true;
                }
                if (read > 0)
                {
                    PgpUtility.CopyBytes(chunk, 0, this.pendingBuffer, this.pendingLength, read);
                    this.pendingLength += read;
                }
                if (this.pendingLength > 0)
                {
                    try
                    {
                        int blockLength = this.pendingLength / this.blockSize * this.blockSize;
                        // On the last data, every pending byte is processed in one final call if
                        // the result fits; otherwise only whole blocks are processed.
                        if (finished && blockLength + this.BufferLength < 131072)
                        {
                            if (this.decrypting)
                            {
                                this.plainData.AppendBytes(this.cipher.DecryptSymmetricBlocks(this.pendingBuffer, 0, this.pendingLength, true));
                            }
                            else
                            {
                                this.plainData.AppendBytes(this.cipher.EncryptSymmetricBlocks(this.pendingBuffer, 0, this.pendingLength, true));
                            }
                            this.pendingLength = 0;
                        }
                        else
                        {
                            if (this.decrypting)
                            {
                                this.plainData.AppendBytes(this.cipher.DecryptSymmetricBlocks(this.pendingBuffer, 0, blockLength, false));
                            }
                            else
                            {
                                this.plainData.AppendBytes(this.cipher.EncryptSymmetricBlocks(this.pendingBuffer, 0, blockLength, false));
                            }
                            // Moves the partial block to the front: 100 pending bytes with
                            // blockSize 16 keep 4 bytes, and pendingLength becomes 4.
                            if (blockLength < this.pendingLength)
                            {
                                PgpUtility.CopyBytes(this.pendingBuffer, blockLength, this.pendingBuffer, 0, this.pendingLength - blockLength);
                                this.pendingLength -= blockLength;
                            }
                            else
                            {
                                this.pendingLength = 0;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
                    }
                }
            }
            while (!finished && this.plainData.Length() <= 22 && read > 0);
            // Only bytes beyond the last 22 are released and hashed, so the trailer is never
            // copied out or hashed as data.
            if (this.plainData.Length() > 22)
            {
                PgpUtility.CopyBytes(this.plainData.GetBytes(), 0, this.DataBuffer, this.BufferLength, this.plainData.Length() - 22);
                this.BufferLength += this.plainData.Length() - 22;
                try
                {
                    PgpUtility.UpdateCrypto(this.integrityHash, this.plainData.GetBytes(), this.plainData.Length() - 22);
                }
                catch (System.Security.Cryptography.CryptographicException ex)
                {
                    throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
                }
                this.plainData.RemoveStart(this.plainData.Length() - 22);
            }
        }
        /// <summary>
        /// On the first flush the random prefix goes in front of the buffered data and is cleared,
        /// so it is hashed and encrypted only once. Whole blocks of the combined bytes are hashed
        /// and processed, and the rest is copied back to the start of DataBuffer. An 18-byte prefix
        /// plus 30 buffered bytes with blockSize 16 gives 48 bytes, all written, leaving
        /// BufferLength 0.
        /// </summary>
        protected internal override void FlushCompressedBlock()
        {
            TextBuilder data = new TextBuilder();
            if (this.prefix.Length() > 0)
            {
                data.AppendBytes(this.prefix.GetBytes(), this.prefix.Length());
                this.prefix.Clear();
                data.AppendBytes(this.DataBuffer, this.BufferLength);
            }
            else
            {
                data.AppendBytes(this.DataBuffer, this.BufferLength);
            }
            int length = data.Length() / this.blockSize * this.blockSize;
            if (length > 0)
            {
                byte[] output = null;
                try
                {
                    PgpUtility.UpdateCrypto(this.integrityHash, data.GetBytes(), length);
                    if (this.decrypting)
                    {
                        output = this.cipher.DecryptSymmetricBlocks(data.GetBytes(), 0, length, false);
                    }
                    else
                    {
                        output = this.cipher.EncryptSymmetricBlocks(data.GetBytes(), 0, length, false);
                    }
                }
                catch (System.Exception ex)
                {
                    throw new ArchiveException(ex, 123, PgpUtility.GetErrorMessage(123));
                }
                this.WriteChunked(output, length);
            }
            this.BufferLength = data.Length() - length;
            PgpUtility.CopyBytes(data.GetBytes(), length, this.DataBuffer, 0, this.BufferLength);
        }
        /// <summary>
        /// Hashes the leftover buffered bytes, appends 211, 20 and the digest, and processes
        /// everything in one final call. The trailer therefore follows the last data byte directly,
        /// as GetIsDirectory expects when reading.
        /// </summary>
        protected internal override void FlushFinal()
        {
            TextBuilder output = new TextBuilder();
            try
            {
                TextBuffer input = new TextBuffer();
                if (this.BufferLength > 0)
                {
                    input.AppendBytesCount(this.DataBuffer, this.BufferLength);
                    PgpUtility.UpdateCrypto(this.integrityHash, this.DataBuffer, this.BufferLength);
                }
                byte[] header = new byte[2];
                header[0] = 211;
                header[1] = 20;
                // The two fixed bytes go into the hash before it is finished, so the digest covers
                // them too.
                PgpUtility.FinishCrypto(this.integrityHash, header, 2);
                input.AppendBytesCount(header, 2);
                PgpUtility.CopyCryptoBytes(this.integrityHash, input);
                if (this.decrypting)
                {
                    output.SetBytes(this.cipher.DecryptSymmetricBlocks(input.GetBytes(), 0, input.Length(), true));
                }
                else
                {
                    output.SetBytes(this.cipher.EncryptSymmetricBlocks(input.GetBytes(), 0, input.Length(), true));
                }
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 123, PgpUtility.GetErrorMessage(123));
            }
            this.WriteChunked(output.GetBytes(), output.Length());
        }
        /// <summary>
        /// Adds the version, then the body as the other data packet does, using base.GetPath() as
        /// the streaming flag and this class's GetPath() as the byte count.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.descriptionBuffer.AppendText("\r\n\tVersion: ");
            this.descriptionBuffer.AppendNumber(this.IsEnabled());
            this.descriptionBuffer.AppendText("\r\n\tEncrypted Data: ");
            if (this.HasInput() || base.GetPath())
            {
                this.descriptionBuffer.AppendText("[Dynamic Data]");
                if (this.HasInput())
                {
                    this.descriptionBuffer.AppendText(", len = ");
                    this.descriptionBuffer.AppendNumber(this.IsComplete());
                }
            }
            else
            {
                PgpUtility.AppendEncodedBytes(this.GetText(), this.GetPath(), this.descriptionBuffer);
            }
            return this.descriptionBuffer.GetText();
        }
    }
    /// <summary>
    /// Session key packet holding a version, a one-byte algorithm id, an S2K specifier and optional
    /// encrypted session key bytes; each getter calls CompletePacket before reading.
    /// </summary>
    internal sealed class SymmetricKeyEncryptedSessionKeyPacket : PacketBase
    {
        private int version;
        /// <summary>
        /// This id sizes the derived key and builds the cipher that decrypts encryptedSessionKey.
        /// </summary>
        private byte symmetricAlgorithm;
        private S2kKeyDeriver s2k = new S2kKeyDeriver();
        private TextBuilder encryptedSessionKey = new TextBuilder();
        public SymmetricKeyEncryptedSessionKeyPacket()
          : base()
        {
            this.SetTag(3);
            this.version = 4;
            this.symmetricAlgorithm = 3;
        }
        public int IsWriting()
        {
            this.CompletePacket();
            return this.version;
        }
        public byte GetText()
        {
            this.CompletePacket();
            byte algorithm = this.symmetricAlgorithm;
            return algorithm;
        }
        /// <summary>
        /// BeginWrite is called only when the value actually changes.
        /// </summary>
        public void SetSymmetricAlgorithm(byte algorithm)
        {
            if (this.symmetricAlgorithm != algorithm)
            {
                this.symmetricAlgorithm = algorithm;
                this.BeginWrite();
            }
        }
        public S2kKeyDeriver IsSubpacket()
        {
            this.CompletePacket();
            S2kKeyDeriver deriver = this.s2k;
            return deriver;
        }
        public byte[] BeginRead()
        {
            this.CompletePacket();
            byte[] data = this.encryptedSessionKey.GetBytes();
            return data;
        }
        public int GetEncryptedKeyLength()
        {
            this.CompletePacket();
            int length = this.encryptedSessionKey.Length();
            return length;
        }
        /// <summary>
        /// Derives a key from the passphrase into key, sized by GetSymmetricKeySize for the
        /// algorithm. If the packet carries encrypted session key bytes, they are decrypted with
        /// the derived key in CFB mode with a zero IV, and key's contents are replaced by the
        /// result; otherwise key keeps the derived key.
        /// </summary>
        public void EncryptSessionKey(string passphrase, TextBuffer key)
        {
            try
            {
                this.IsSubpacket().DeriveKey(key, passphrase, PgpUtility.GetSymmetricKeySize(this.symmetricAlgorithm));
                if (!(this.BeginRead() == null || this.GetEncryptedKeyLength() <= 0))
                {
                    CryptoFacade decryptor = PgpUtility.CreateCipher(
                    this.symmetricAlgorithm,
                    key.GetBytes(),
                    new byte[PgpUtility.GetKeySize(this.symmetricAlgorithm) / 8],
                    true,
                    System.Security.Cryptography.CipherMode.CFB,
                    System.Security.Cryptography.PaddingMode.None);
                    key.SetBytes(decryptor.DecryptSymmetricBlocks(this.BeginRead(), 0, this.GetEncryptedKeyLength(), true));
                }
            }
            catch (System.Exception ex)
            {
                throw new ArchiveException(ex, 130, PgpUtility.GetErrorMessage(130));
            }
        }
        /// <summary>
        /// Writes version, algorithm masked to one byte, the S2K specifier and the encrypted
        /// session key bytes, in the order OnBodyComplete reads them.
        /// </summary>
        protected internal override void WriteBody(TextBuilder output)
        {
            PacketBase.WriteNumber(output, this.version, 1);
            PacketBase.WriteNumber(output, this.symmetricAlgorithm & 255, 1);
            PacketBase.WriteTo(output, this.s2k);
            if (this.encryptedSessionKey.Length() >= 0)
            {
                output.AppendBytes(this.encryptedSessionKey.GetBytes(), this.encryptedSessionKey.Length());
            }
        }
        /// <summary>
        /// Every body byte after the S2K becomes encryptedSessionKey. The version is checked only
        /// after all fields are read, so a rejected packet still has them filled in.
        /// </summary>
        protected internal override void OnBodyComplete()
        {
            this.version = this.ReadNumber(1);
            this.symmetricAlgorithm = (byte)this.ReadNumber(1);
            this.ReadFrom(this.s2k);
            this.encryptedSessionKey.Clear();
            this.CopyBytesTo(this.encryptedSessionKey, -1);
            if (this.version != 4)
            {
                TextBuilder message = new TextBuilder();
                message.SetText("Do not support version ");
                message.AppendNumber(this.version);
                message.AppendText(" symmetric key encrypted session key packet.");
                throw new ArchiveException(108, message.GetText());
            }
        }
        /// <summary>
        /// Appends version, algorithm name, S2K text and the encoded session key bytes after what
        /// base.ToString() put in descriptionBuffer.
        /// </summary>
        public override string ToString()
        {
            base.ToString();
            this.descriptionBuffer.AppendText("\r\n\tVersion: ");
            this.descriptionBuffer.AppendNumber(this.IsWriting());
            this.descriptionBuffer.AppendText("\r\n\tSymmetric Algorithm: ");
            this.descriptionBuffer.AppendText(PgpUtility.GetSymmetricName(this.GetText()));
            this.descriptionBuffer.AppendText("\r\n\tS2K: ");
            this.descriptionBuffer.AppendText(this.s2k.ToString());
            this.descriptionBuffer.AppendText("\r\n\tEncrypted Session Key: ");
            PgpUtility.AppendEncodedBytes(this.BeginRead(), this.GetEncryptedKeyLength(), this.descriptionBuffer);
            string text = this.descriptionBuffer.GetText();
            return text;
        }
    }
}
