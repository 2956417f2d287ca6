/*
 * Implements the integrity-protected encrypted packet (tag 18, version 1). It adds to CFB
 * encryption a running integrityCipher that takes in the prefix, the plaintext and the two trailer
 * bytes 211 and 20. Twenty more bytes follow the trailer, so the last 22 plaintext bytes are
 * always held back in plainData for VerifyIntegrity. DecryptPacket and EncryptPacket work on the
 * whole body in memory. FillBuffer, FlushBuffer and FinishWrite do the same work in streaming mode
 * and feed integrityCipher as the data passes. Unlike the tag 9 packet, the cipher is not rebuilt
 * after the prefix, so one CFB stream runs over prefix and data.
 */
using System;
using System.Security.Cryptography;

namespace Compression
{
    internal sealed class SymmetricEncryptedIntegrityPacket : PacketStreamBase
    {
        /// <summary>
        /// Version octet; OnBodyParsed accepts only 1.
        /// </summary>
        private int version;
        private int blockSize;
        private bool isDecrypting;
        private CfbCipher cipher;
        /// <summary>
        /// Number of valid bytes at the start of pendingData.
        /// </summary>
        private int pendingLength;
        /// <summary>
        /// Takes in every plaintext byte in order. Skipping or repeating a call on it breaks the
        /// final comparison.
        /// </summary>
        internal CfbCipher integrityCipher;
        private TextBuffer encryptedData = new TextBuffer();
        private TextBuffer prefix = new TextBuffer();
        /// <summary>
        /// During decryption this holds plaintext not yet passed on, including the held-back
        /// 22-byte trailer that VerifyIntegrity checks.
        /// </summary>
        private TextBuffer plainData = new TextBuffer();
        /// <summary>
        /// Sized for two 131072-byte reads. Aligned processing leaves less than one block behind
        /// after each pass.
        /// </summary>
        private byte[] pendingData = new byte[262144];

        public SymmetricEncryptedIntegrityPacket()
        {
            this.SetTag(18);
            this.version = 1;
            this.isDecrypting = false;
            this.blockSize = 0;
            this.pendingLength = 0;
        }

        public int GetVersion2()
        {
            this.ParseIfPending();
            int result = this.version;
            return result;
        }

        /// <summary>
        /// This HasReader hides the base one and returns the body bytes. Calls written as
        /// base.HasReader() are the reader check; calls to this.HasReader() fetch data.
        /// </summary>
        public byte[] HasReader()
        {
            this.ParseIfPending();
            byte[] result = this.encryptedData.w();
            return result;
        }

        /// <summary>
        /// Returns the body length in bytes, despite its name.
        /// </summary>
        public int IsCritical()
        {
            this.ParseIfPending();
            int result = this.encryptedData.a();
            return result;
        }

        /// <summary>
        /// Always 1. GetVersion2 returns the parsed version instead.
        /// </summary>
        public override int GetVersion()
        {
            int result = 1;
            return result;
        }

        /// <summary>
        /// Reads the header and checks the prefix exactly as the tag 9 packet does. It then starts
        /// integrityCipher with the blockSize+2 decrypted prefix bytes and keeps the cipher
        /// running, with no rebuild.
        /// </summary>
        public void InitDecryption(byte[] key, int keyOffset, int algorithm)
        {
            try
            {
                this.isDecrypting = true;
                this.blockSize = ERR.v(algorithm) / 8;
                this.cipher = ERR.a(algorithm, key, new byte[this.blockSize], true, CipherMode.CFB, PaddingMode.None);
                TextBuffer decrypted = new TextBuffer();
                int prefixLength = this.blockSize + 2;
                int length = this.blockSize * 2;
                byte[] header = new byte[length];
                int read, total;
                byte[] chunk, plain;
                bool check = !base.HasReader();
                if (!check)
                {
                    read = this.ReadBlock(header, length);
                    // check is false only for a short first read while IsLastBlock() is true. In
                    // that case the loop below keeps reading until the header is full or a read
                    // returns nothing.
                    check = read >= length || !this.IsLastBlock();
                    if (!check)
                    {
                        total = read;
                        chunk = new byte[length];
                        while (total < length && this.IsLastBlock() && read > 0)
                        {
                            read = this.ReadBlock(chunk, length - total);
                            check = read > 0;
                            if (!check)
                            {
                                break;
                            }

                            ERR.y(chunk, 0, header, total, read);
                            total += read;
                        }

                        read = total;
                    }

                    length = ERR.PO(length, read);
                }
                else
                {
                    length = ERR.PO(length, this.IsCritical());
                    ERR.y(this.HasReader(), 0, header, 0, length);
                }

                // Both the byte-count check here and the repeated-byte check below are rewrapped
                // as code 130 by the catch at the end.
                check = length >= prefixLength;
                if (!check)
                {
                    throw new PgpException(130, "Not enough data.");
                }

                plain = this.cipher.h(header, 0, length, false);
                decrypted.j(plain);
                check = decrypted.gu(prefixLength - 3) == decrypted.gu(prefixLength - 1) && decrypted.gu(prefixLength - 4) == decrypted.gu(prefixLength - 2);
                if (!check)
                {
                    throw new PgpException(130, "The key is invalid.");
                }

                // A new integrityCipher is made for each decryption, so earlier data is never
                // mixed in.
                this.integrityCipher = ERR.B(2);
                // The prefix, including its two check bytes, is the first input to the integrity
                // hash.
                ERR.y(this.integrityCipher, decrypted.w(), prefixLength);
                this.prefix.gr(decrypted);
                this.prefix.gf(prefixLength);
                check = !base.HasReader();
                if (!check)
                {
                    // In streaming mode the decrypted bytes beyond the prefix go to plainData, so
                    // FillBuffer outputs them ahead of new data.
                    this.plainData.gr(this.prefix);
                    this.prefix.D();
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, ERR.xQ(130));
            }
        }

        /// <summary>
        /// Decrypts the in-memory body. It takes in all but the last 22 plaintext bytes and parks
        /// those 22 in plainData. A call to VerifyIntegrity must follow before the output is
        /// trusted.
        /// </summary>
        public void DecryptPacket(byte[] key, int keyOffset, int algorithm, TextBuffer output)
        {
            try
            {
                this.InitDecryption(key, keyOffset, algorithm);
                // offset is the count of body bytes already decoded. For example, with blockSize
                // 16 and 14 bytes left in prefix, it is 14+18 = 32, the end of the 2*blockSize
                // header.
                int offset = this.prefix.a() + this.blockSize + 2;
                output.gr(this.prefix);
                output.T(this.cipher.h(this.HasReader(), offset, this.IsCritical() - offset, true));
                // The trailer bytes are not fed here, because VerifyIntegrity feeds the two
                // trailer bytes itself before it compares.
                ERR.y(this.integrityCipher, output.w(), output.a() - 22);
                this.plainData.v(output.gc(output.a() - 22), 22);
                // The output is shortened by the 22 trailer bytes held in plainData, so callers
                // see only the payload.
                output.gQ(output.a() - 22);
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, ERR.xQ(130));
            }
        }

        /// <summary>
        /// Has no try/catch of its own. EncryptPacket's catch is the one that wraps errors from it.
        /// </summary>
        public void InitEncryption(byte[] key, int keyOffset, int algorithm)
        {
            this.isDecrypting = false;
            this.blockSize = ERR.v(algorithm) / 8;
            TextBuffer prefixData = new TextBuffer();
            ERR.f(prefixData, this.blockSize + 2);
            // This sets up the same repeated pair of bytes that InitDecryption compares.
            prefixData.l(prefixData.a() - 1, prefixData.gu(prefixData.a() - 3));
            prefixData.l(prefixData.a() - 2, prefixData.gu(prefixData.a() - 4));
            this.prefix.gr(prefixData);
            this.cipher = ERR.a(algorithm, key, new byte[this.blockSize], false, CipherMode.CFB, PaddingMode.None);
            this.integrityCipher = ERR.B(2);
        }

        /// <summary>
        /// Encrypts a whole payload in one call. The prefix, data and trailer are fed to
        /// integrityCipher in that order. The result of ERR.e is added to the combined bytes, and
        /// everything is encoded with the final flag true into encryptedData.
        /// </summary>
        public void EncryptPacket(byte[] key, int keyOffset, int algorithm, byte[] data, int length)
        {
            try
            {
                this.InitEncryption(key, keyOffset, algorithm);
                ERR.y(this.integrityCipher, this.prefix.w(), this.prefix.a());
                ERR.y(this.integrityCipher, data, length);
                byte[] trailer = new byte[2];
                trailer[0] = 211;
                trailer[1] = 20;
                // The trailer goes through ERR.i, not ERR.y as the prefix and data do.
                // VerifyIntegrity follows the same split on the way back.
                ERR.i(this.integrityCipher, trailer, 2);
                ByteBuffer2 combined = new ByteBuffer2();
                combined.e(this.prefix.w(), this.prefix.a());
                combined.e(data, length);
                combined.e(trailer, 2);
                // This must come after the trailer call, because the value added to combined has
                // to cover the trailer bytes too.
                ERR.e(this.integrityCipher, combined);
                this.encryptedData.j(this.cipher.B(combined.v(), 0, combined.f(), true));
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 130, ERR.xQ(130));
            }
        }

        /// <summary>
        /// Checks the 22 bytes held back by DecryptPacket or FillBuffer. There must be exactly 22,
        /// starting with 211 and 20. After those two bytes are fed, the result of ERR.e must match
        /// the remaining 20; any other case throws code 123.
        /// </summary>
        public void VerifyIntegrity()
        {
            bool modified = true;
            ByteBuffer2 hash;
            bool check = !(this.plainData.a() == 22);
            if (!check)
            {
                // If the length or the trailer bytes are wrong, modified stays true, so the packet
                // is rejected without any hash work.
                check = this.plainData.gu(0) != 211 || !(this.plainData.gu(1) == 20);
                if (!check)
                {
                    try
                    {
                        // plainData.a() - 20 is 2 here, so only the two trailer bytes are fed.
                        ERR.i(this.integrityCipher, this.plainData.w(), this.plainData.a() - 20);
                    }
                    catch (Exception ex)
                    {
                        throw new PgpException(ex, 130, ERR.xQ(130));
                    }

                    // After the two trailer bytes are removed, the 20 bytes left are compared with
                    // hash.
                    this.plainData.gf(2);
                    hash = new ByteBuffer2();
                    ERR.e(this.integrityCipher, hash);
                    modified = !hash.v(this.plainData.w(), this.plainData.a());
                }
            }

            check = !modified;
            if (!check)
            {
                throw new PgpException(123, "The decrypted data was modified.");
            }

            // Reached only when the check passes, so a failed check leaves plainData as it was.
            this.plainData.D();
        }

        protected internal override void WriteBody(TextBuffer output)
        {
            // One version octet comes before the data.
            Packet.WriteOctets(output, this.version, 1);
            bool check = this.GetTag() || this.encryptedData.a() > 0;
            if (!check)
            {
                throw new PgpException(113, ERR.xQ(113));
            }

            output.e(this.encryptedData.w(), this.encryptedData.a());
        }

        protected internal override void OnBodyParsed()
        {
            this.version = this.ReadLengthOctets(1);
            TextBuffer message;
            // Only version 1 has its data read. Any other version throws code 108 with a message
            // naming it.
            bool check = !(this.version == 1);
            if (!check)
            {
                this.encryptedData.D();
                this.CopyBytes(this.encryptedData, -1);
            }
            else
            {
                message = new TextBuffer();
                message.o("Do not support version ");
                message.B(this.version);
                message.w(" symmetrically encrypted integrity protected data packet.");
                throw new PgpException(108, message.e());
            }
        }

        /// <summary>
        /// Loops over reads until more than 22 plaintext bytes have built up, lastBlock is set or a
        /// read returns nothing. It then passes on everything except the last 22 bytes, after
        /// feeding those bytes to integrityCipher, so the trailer never reaches the caller.
        /// </summary>
        protected internal override void FillBuffer()
        {
            this.ReadOffset = 0;
            this.BufferLength = 0;
            byte[] chunk = new byte[131072];
            // As in the tag 9 packet, lastBlock starts true when IsLastBlock() is false, and it is
            // also forced true when GetPendingLength() is 0.
            bool lastBlock = !this.IsLastBlock();
            int read = 0;
            int aligned;
            bool check;
            do
            {
                read = this.ReadBlock(chunk, 131072);
                check = lastBlock || this.GetPendingLength() != 0;
                if (!check)
                {
                    lastBlock = true;
                }

                check = read <= 0;
                if (!check)
                {
                    ERR.y(chunk, 0, this.pendingData, this.pendingLength, read);
                    this.pendingLength += read;
                }

                check = this.pendingLength <= 0;
                if (!check)
                {
                    try
                    {
                        aligned = this.pendingLength / this.blockSize * this.blockSize;
                        // The final, unaligned call happens only when lastBlock is set and aligned
                        // data plus the current buffer fit under 131072 bytes.
                        check = !lastBlock || !(aligned + this.BufferLength < 131072);
                        if (!check)
                        {
                            check = !this.isDecrypting;
                            if (!check)
                            {
                                this.plainData.T(this.cipher.h(this.pendingData, 0, this.pendingLength, true));
                            }
                            else
                            {
                                this.plainData.T(this.cipher.B(this.pendingData, 0, this.pendingLength, true));
                            }

                            this.pendingLength = 0;
                        }
                        else
                        {
                            check = !this.isDecrypting;
                            if (!check)
                            {
                                this.plainData.T(this.cipher.h(this.pendingData, 0, aligned, false));
                            }
                            else
                            {
                                this.plainData.T(this.cipher.B(this.pendingData, 0, aligned, false));
                            }

                            check = aligned >= this.pendingLength;
                            if (!check)
                            {
                                // The partial block is moved to the front of pendingData. For
                                // example, with blockSize 16 and 50 pending bytes, 48 are
                                // processed and 2 move down.
                                ERR.y(this.pendingData, aligned, this.pendingData, 0, this.pendingLength - aligned);
                                this.pendingLength -= aligned;
                            }
                            else
                            {
                                this.pendingLength = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new PgpException(ex, 130, ERR.xQ(130));
                    }
                }

                // The loop needs more than 22 plaintext bytes to release anything. Otherwise the
                // 22 held back could include payload.
                check = !lastBlock && this.plainData.a() <= 22 && read > 0;
            } while (check);

            // If 22 or fewer bytes have built up, nothing is output on this call.
            check = this.plainData.a() <= 22;
            if (!check)
            {
                ERR.y(this.plainData.w(), 0, this.buffer, this.BufferLength, this.plainData.a() - 22);
                this.BufferLength += this.plainData.a() - 22;
                try
                {
                    ERR.y(this.integrityCipher, this.plainData.w(), this.plainData.a() - 22);
                }
                catch (CryptographicException ex)
                {
                    throw new PgpException(ex, 130, ERR.xQ(130));
                }

                // plainData is cut so that it keeps only its last 22 bytes.
                this.plainData.gf(this.plainData.a() - 22);
            }
        }

        /// <summary>
        /// On the first flush, the prefix is put before the buffered data. Whole blocks are then
        /// fed to integrityCipher and processed, and the remainder is copied back to the start of
        /// buffer.
        /// </summary>
        protected internal override void FlushBuffer()
        {
            TextBuffer combined = new TextBuffer();
            byte[] data = this.buffer;
            int length = this.BufferLength;
            int aligned;
            byte[] output;
            bool check = this.prefix.a() <= 0;
            if (!check)
            {
                combined.e(this.prefix.w(), this.prefix.a());
                this.prefix.D();
                combined.e(this.buffer, this.BufferLength);
                data = combined.w();
                length = combined.a();
            }

            // With blockSize 16, an 18-byte prefix and BufferLength 100, length is 118. So 112
            // bytes are processed and 6 stay buffered.
            aligned = length / this.blockSize * this.blockSize;
            check = aligned <= 0;
            if (!check)
            {
                try
                {
                    ERR.y(this.integrityCipher, data, aligned);
                    check = !this.isDecrypting;
                    if (!check)
                    {
                        output = this.cipher.h(data, 0, aligned, false);
                    }
                    else
                    {
                        output = this.cipher.B(data, 0, aligned, false);
                    }
                }
                catch (Exception ex)
                {
                    throw new PgpException(ex, 123, ERR.xQ(123));
                }

                this.WriteBlock(output, aligned);
            }

            this.BufferLength = length - aligned;
            ERR.y(data, aligned, this.buffer, 0, this.BufferLength);
        }

        /// <summary>
        /// Feeds the rest of the buffer and the trailer to integrityCipher and adds the result of
        /// ERR.e. It then processes everything with the final flag true and writes it. It must run
        /// once, after the last flush.
        /// </summary>
        protected internal override void FinishWrite()
        {
            TextBuffer output = new TextBuffer();
            try
            {
                ByteBuffer2 data = new ByteBuffer2();
                byte[] trailer;
                bool check = this.BufferLength <= 0;
                if (!check)
                {
                    data.e(this.buffer, this.BufferLength);
                    ERR.y(this.integrityCipher, this.buffer, this.BufferLength);
                }

                trailer = new byte[2];
                trailer[0] = 211;
                trailer[1] = 20;
                ERR.i(this.integrityCipher, trailer, 2);
                data.e(trailer, 2);
                ERR.e(this.integrityCipher, data);
                check = !this.isDecrypting;
                if (!check)
                {
                    output.j(this.cipher.h(data.v(), 0, data.f(), true));
                }
                else
                {
                    output.j(this.cipher.B(data.v(), 0, data.f(), true));
                }
            }
            catch (Exception ex)
            {
                throw new PgpException(ex, 123, ERR.xQ(123));
            }

            this.WriteBlock(output.w(), output.a());
        }

        public override string ToString()
        {
            base.ToString();
            base.Output.w("\r\n\tVersion: ");
            base.Output.B(this.GetVersion2());
            base.Output.w("\r\n\tEncrypted Data: ");
            string text;
            // "[Dynamic Data]" is shown in streaming mode. Otherwise the body bytes are dumped
            // using this class's HasReader and IsCritical accessors.
            bool check = !base.HasReader() && !this.GetTag();
            if (!check)
            {
                base.Output.w("[Dynamic Data]");
                check = !base.HasReader();
                if (!check)
                {
                    base.Output.w(", len = ");
                    base.Output.B(this.GetPendingLength());
                }
            }
            else
            {
                ERR.e(this.HasReader(), this.IsCritical(), base.Output);
            }

            text = base.Output.e();
            return text;
        }
    }
}
