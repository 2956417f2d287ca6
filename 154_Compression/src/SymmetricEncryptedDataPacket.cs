/*
 * Implements the packet that carries block-cipher data in CFB mode with no integrity check (tag
 * 9). It can work on a whole body in memory or as a stream. For the in-memory path, DecryptPacket
 * or EncryptPacket calls the matching Init method and then runs the cipher over the whole payload.
 * For the streaming path, FillBuffer reads data and FlushBuffer and FinishWrite write it, and all
 * three rely on the Init method having already set blockSize, cipher and the isDecrypting flag.
 * The random prefix, blockSize+2 bytes long, is checked by its two repeated bytes and then
 * dropped.
 */
using System;
using System.Security.Cryptography;

namespace Compression
{
    internal sealed class SymmetricEncryptedDataPacket : PacketStreamBase
    {
        /// <summary>
        /// Cipher block size in bytes, taken as ERR.v(algorithm)/8. Every aligned length and the
        /// blockSize+2 prefix are computed from it, so an Init method must run before FillBuffer or
        /// FlushBuffer, which divide by it.
        /// </summary>
        private int blockSize;
        /// <summary>
        /// Chooses which cipher call the streaming methods use: h when true, B when false.
        /// </summary>
        private bool isDecrypting;
        private CfbCipher cipher;
        /// <summary>
        /// Holds the blockSize+2 prefix bytes. FlushBuffer discards them on its first call.
        /// </summary>
        private TextBuffer prefix = new TextBuffer();
        /// <summary>
        /// Holds bytes FillBuffer has read but not yet run through the cipher. Between calls it
        /// keeps any tail shorter than a block.
        /// </summary>
        private TextBuffer pending = new TextBuffer();
        /// <summary>
        /// Holds the packet body as written by WriteBody or as filled by OnBodyParsed and
        /// EncryptPacket.
        /// </summary>
        private TextBuffer encryptedData = new TextBuffer();

        public SymmetricEncryptedDataPacket()
        {
			this.SetTag(9);
        }

        /// <summary>
        /// Always returns 0, because this packet has no version octet; WriteBody writes none and
        /// OnBodyParsed reads none.
        /// </summary>
        public override int GetVersion()
        {
            int version = 0;
            return version;
        }

        /// <summary>
        /// Reads or copies the first 2*blockSize bytes and runs them through a zero-IV cipher. It
        /// checks the prefix's repeated bytes, then builds the working cipher that every later call
        /// uses.
        /// </summary>
        public void InitDecryption(byte[] key, int keyOffset, int algorithm)
        {
            try
            {
                this.isDecrypting = true;
                this.blockSize = ERR.v(algorithm) / 8;
                // This first cipher uses an all-zero IV and is used only to decode the header; the
                // cipher is replaced again after the prefix check.
                this.cipher = ERR.a(algorithm, key, new byte[this.blockSize], true, CipherMode.CFB, PaddingMode.None);
                int prefixLength = this.blockSize + 2;
                int length = this.blockSize * 2;
                byte[] header = new byte[length];
                int read;
                TextBuffer decrypted;
                byte[] plain;
                // check is true when no reader is attached. In that case the header comes from the
                // in-memory body (the else branch) instead of from the stream.
                bool check = !this.HasReader();
                if (!check)
                {
                    read = this.ReadBlock(header, length);
                    // A short first read while IsLastBlock() is true is topped up by repeated
                    // reads until header holds length bytes or a read returns nothing.
                    if (read < length && this.IsLastBlock())
                    {
                        int total = read;
                        byte[] chunk = new byte[length];
                        while (total < length && this.IsLastBlock() && read > 0)
                        {
                            read = this.ReadBlock(chunk, length - total);
                            if (read <= 0)
                            {
                                break;
                            }
                            ERR.y(chunk, 0, header, total, read);
                            total += read;
                        }
                        read = total;
                    }
                    // From here length is the number of header bytes actually available, as given
                    // by ERR.PO from the wanted and received counts.
                    length = ERR.PO(length, read);
                }
                else
                {
                    length = ERR.PO(length, this.GetLength());
                    ERR.y(this.GetBody(), 0, header, 0, length);
                }

                // At least blockSize+2 bytes are needed. With a 16-byte block that is 18, so a
                // 10-byte body fails here.
                check = length >= prefixLength;
                if (!check)
                {
                    throw new PgpException(130, "Not enough data.");
                }

                decrypted = new TextBuffer();
                plain = this.cipher.h(header, 0, length, false);
                decrypted.j(plain);
                // This is the key check. With blockSize 16, prefixLength is 18, so decrypted byte
                // 15 must equal byte 17 and byte 14 must equal byte 16. A wrong key almost never
                // satisfies both.
                check = decrypted.gu(prefixLength - 3) == decrypted.gu(prefixLength - 1) && decrypted.gu(prefixLength - 4) == decrypted.gu(prefixLength - 2);
                if (!check)
                {
                    throw new PgpException(130, "The key is invalid.");
                }

                // The cipher is rebuilt with an IV argument taken from header at offset 2 with
                // length blockSize. Later data is processed under this new cipher, not under the
                // zero-IV one.
                this.cipher = ERR.a(algorithm, key, ArrayUtilities.Q(header, 2, this.blockSize), true, CipherMode.CFB, PaddingMode.None);
                this.prefix.v(header, length);
                this.prefix.gf(prefixLength);
                check = !this.HasReader();
                // In streaming mode, prefix is handed to pending through gr, so FillBuffer sees
                // those bytes before it reads from the stream.
                if (!check)
                {
                    this.pending.gr(this.prefix);
                    this.prefix.D();
                }
            }
            catch (Exception ex)
            {
                // Every failure in the try, including the "Not enough data" and "The key is
                // invalid" exceptions thrown above, reaches callers as a code 130 PgpException
                // with the first error as its inner exception.
                throw new PgpException(ex, 130, ERR.xQ(130));
            }
        }

        /// <summary>
        /// Decrypts a body held in memory in one pass and writes the result into output.
        /// </summary>
        public void DecryptPacket(byte[] key, int keyOffset, int algorithm, TextBuffer output)
        {
            try
            {
                this.InitDecryption(key, keyOffset, algorithm);
                // The header bytes are skipped and the rest is processed with the final flag true.
                // For example, with blockSize 16 and a 100-byte body, the call starts at offset 18
                // and covers 82 bytes.
                output.j(this.cipher.h(this.GetBody(), this.blockSize + 2, this.GetLength() - this.blockSize - 2, true));
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, ERR.xQ(130));
            }
        }

        /// <summary>
        /// Builds the prefix that InitDecryption will later check. It encodes it with a zero-IV
        /// cipher into encryptedData and then rebuilds the cipher from that output.
        /// </summary>
        public void InitEncryption(byte[] key, int keyOffset, int algorithm)
        {
            try
            {
                this.isDecrypting = false;
                this.blockSize = ERR.v(algorithm) / 8;
                TextBuffer prefixData = new TextBuffer();
                // prefixData is given blockSize+2 bytes by ERR.f.
                ERR.f(prefixData, this.blockSize + 2);
                // The last two bytes are overwritten with copies of the bytes two places earlier.
                // This forms the repeated pair that InitDecryption compares.
                prefixData.l(prefixData.a() - 1, prefixData.gu(prefixData.a() - 3));
                prefixData.l(prefixData.a() - 2, prefixData.gu(prefixData.a() - 4));
                this.prefix.gr(prefixData);
                this.cipher = ERR.a(algorithm, key, new byte[this.blockSize], false, CipherMode.CFB, PaddingMode.None);
                this.encryptedData.j(this.cipher.B(this.prefix.w(), 0, this.prefix.a(), true));
                // As on the decrypt side, the working cipher takes an IV argument from the encoded
                // prefix at offset 2 with length blockSize.
                this.cipher = ERR.a(algorithm, key, ArrayUtilities.Q(this.encryptedData.w(), 2, this.blockSize), false, CipherMode.CFB, PaddingMode.None);
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, ERR.xQ(130));
            }
        }

        public void EncryptPacket(byte[] key, int keyOffset, int algorithm, byte[] data, int length)
        {
            try
            {
                this.InitEncryption(key, keyOffset, algorithm);
                // The processed payload is added after the already encoded prefix in
                // encryptedData.
                this.encryptedData.T(this.cipher.B(data, 0, length, true));
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, ERR.xQ(130));
            }
        }

        /// <summary>
        /// Refills the read buffer from pending data. Only whole blocks are processed, with the
        /// final flag false, until the last chunk fits in the buffer; then everything left is
        /// processed with the final flag true.
        /// </summary>
        protected internal override void FillBuffer()
        {
            this.ReadOffset = 0;
            this.BufferLength = 0;
            byte[] chunk = new byte[131072];
            // Despite its name, lastBlock starts true when IsLastBlock() is false. It is also
            // forced true when GetPendingLength() is 0.
            bool lastBlock = !this.IsLastBlock();
            int read = 0;
            read = this.ReadBlock(chunk, 131072);
            int aligned;
            TextBuffer output;
            bool check = lastBlock || this.GetPendingLength() != 0;
            if (!check)
            {
                lastBlock = true;
            }

            check = read <= 0;
            if (!check)
            {
                this.pending.e(chunk, read);
            }

            check = this.pending.a() <= 0;
            if (!check)
            {
                try
                {
                    // Rounds pending down to whole blocks. With blockSize 16 and 50 pending bytes,
                    // aligned is 48.
                    aligned = this.pending.a() / this.blockSize * this.blockSize;
                    output = new TextBuffer();
                    // The final, unaligned call runs only when lastBlock is set and the aligned
                    // data still fits in the 131072-byte buffer. Otherwise only aligned bytes are
                    // processed and the tail waits for the next call.
                    check = !lastBlock || !(aligned + this.BufferLength < 131072);
                    if (!check)
                    {
                        check = !this.isDecrypting;
                        if (!check)
                        {
                            output.j(this.cipher.h(this.pending.w(), 0, this.pending.a(), true));
                        }
                        else
                        {
                            output.j(this.cipher.B(this.pending.w(), 0, this.pending.a(), true));
                        }

                        // All of pending has now been consumed by the final call.
                        this.pending.D();
                        ERR.y(output.w(), 0, this.buffer, this.BufferLength, output.a());
                        this.BufferLength += output.a();
                    }
                    else
                    {
                        check = !this.isDecrypting;
                        if (!check)
                        {
                            output.j(this.cipher.h(this.pending.w(), 0, aligned, false));
                        }
                        else
                        {
                            output.j(this.cipher.B(this.pending.w(), 0, aligned, false));
                        }

                        // Only the first aligned bytes are removed from pending; the partial block
                        // stays for the next refill.
                        this.pending.gf(aligned);
                        ERR.y(output.w(), 0, this.buffer, this.BufferLength, output.a());
                        this.BufferLength += aligned;
                    }
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex, 130, ERR.xQ(130));
                }
            }
        }

        /// <summary>
        /// Writes out as many whole blocks of buffered output as there are and keeps the remainder
        /// for the next flush or for FinishWrite.
        /// </summary>
        protected internal override void FlushBuffer()
        {
            int aligned;
            byte[] output;
            // The prefix is discarded at the first flush and never written from here.
            bool check = this.prefix.a() <= 0;
            if (!check)
            {
                this.prefix.D();
            }

            // With blockSize 16 and BufferLength 50, 48 bytes are processed and written. The
            // remaining 2 bytes move to the start of buffer.
            aligned = this.BufferLength / this.blockSize * this.blockSize;
            check = aligned <= 0;
            if (!check)
            {
                try
                {
                    check = !this.isDecrypting;
                    if (!check)
                    {
                        output = this.cipher.h(this.buffer, 0, aligned, false);
                    }
                    else
                    {
                        output = this.cipher.B(this.buffer, 0, aligned, false);
                    }
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex, 123, ERR.xQ(123));
                }

                this.WriteBlock(output, aligned);
            }

            this.BufferLength -= aligned;
            ERR.y(this.buffer, aligned, this.buffer, 0, this.BufferLength);
        }

        /// <summary>
        /// Processes whatever is still buffered with the final flag true, so a partial last block
        /// is handled, and then writes it. This should run once, after the last FlushBuffer.
        /// </summary>
        protected internal override void FinishWrite()
        {
            TextBuffer output = new TextBuffer();
            try
            {
                TextBuffer data = new TextBuffer();
                bool check = this.BufferLength <= 0;
                if (!check)
                {
                    data.e(this.buffer, this.BufferLength);
                }

                check = !this.isDecrypting;
                if (!check)
                {
                    output.j(this.cipher.h(data.w(), 0, data.a(), true));
                }
                else
                {
                    output.j(this.cipher.B(data.w(), 0, data.a(), true));
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 123, ERR.xQ(123));
            }

            this.WriteBlock(output.w(), output.a());
        }

        protected internal override void WriteBody(TextBuffer output)
        {
            // Writing is refused with code 113 unless GetTag() is true or encryptedData holds
            // bytes.
            bool check = this.GetTag() || this.encryptedData.a() > 0;
            if (!check)
            {
                throw new PgpException(113, ERR.xQ(113));
            }

            output.e(this.encryptedData.w(), this.encryptedData.a());
        }

        protected internal override void OnBodyParsed()
        {
            this.encryptedData.D();
            // The whole rest of the body is copied into encryptedData, with -1 as the count.
            this.CopyBytes(this.encryptedData, -1);
        }

        public override string ToString()
        {
            base.ToString();
            base.Output.w("\r\n\tEncrypted Data: ");
            string text;
            // In streaming mode the body is shown as "[Dynamic Data]", with the pending length if
            // a reader is attached. Otherwise the stored body bytes are dumped.
            bool check = !this.HasReader() && !this.GetTag();
            if (!check)
            {
                base.Output.w("[Dynamic Data]");
                check = !this.HasReader();
                if (!check)
                {
                    base.Output.w(", len = ");
                    base.Output.B(this.GetPendingLength());
                }
            }
            else
            {
                ERR.e(this.GetBody(), this.GetLength(), base.Output);
            }

            text = base.Output.e();
            return text;
        }
    }
}
