/*
 * Decrypts a chunked AEAD-encrypted data packet and writes its header. ParseBody reads the
 * version, the algorithm IDs, the chunk-size octet and the IV, and either buffers all of the
 * ciphertext or leaves it in the stream. SetSessionKey must run next, because it sizes the chunk
 * buffer and stores the key. FillBuffer then pulls in ciphertext and hands it to ProcessData,
 * which carries partial chunks across calls in chunkBuffer and counts finished chunks in
 * chunkIndex. Each chunk gets its own cipher, built from that index, and after the last chunk a
 * final tag is checked.
 */
using System;
namespace QueryRewriting {
    internal sealed class AeadEncryptedDataPacket : BufferedPacketStream {
        /// <summary>
        /// Size exponent for chunks: a chunk holds 1 &lt;&lt; (chunkSizeOctet + 6) bytes, so the
        /// default 6 gives 4096.
        /// </summary>
        private int chunkSizeOctet;

        private byte[] iv;

        private byte[] encryptedData;

        private bool hasSessionKey;

        /// <summary>
        /// Holds ciphertext read by FillBuffer until ProcessData takes it. pendingCount is reset
        /// after every ProcessData call, so this buffer never holds more than one 131072-byte read.
        /// </summary>
        private byte[] pendingBuffer = new byte[262144];

        private int pendingCount;

        /// <summary>
        /// Holds one chunk's ciphertext plus its tag. chunkLength counts the filled bytes and
        /// survives across ProcessData calls, so one chunk may span several reads.
        /// </summary>
        private byte[] chunkBuffer;

        private int chunkLength;

        /// <summary>
        /// Total plaintext bytes produced so far. The final tag's associated data includes this
        /// value.
        /// </summary>
        private long processedLength;

        /// <summary>
        /// Number of finished chunks. Both the nonce and the associated data depend on it, so it
        /// must advance exactly once per chunk.
        /// </summary>
        private long chunkIndex;

        private byte[] sessionKey;

        private byte aeadAlgorithm;

        private byte cipherAlgorithm;

        private CryptoEngine cipher;

        /// <summary>
        /// These are defaults for a new packet, including the AEAD ID 2 that ParseBody requires.
        /// Parsing overwrites them.
        /// </summary>
        public AeadEncryptedDataPacket() {
            SetTag(20);
            cipherAlgorithm = 9;
            aeadAlgorithm = 2;
            chunkSizeOctet = 6;
            chunkIndex = 0L;
            pendingCount = 0;
            chunkLength = 0;
            processedLength = 0L;
        }

        /// <summary>
        /// Parse runs first so that chunkSizeOctet and aeadAlgorithm come from the packet before
        /// the buffer is sized. This call must come before FillBuffer or FinishChunk, which use
        /// chunkBuffer and sessionKey.
        /// </summary>
        public void SetSessionKey(byte[] key, int length) {
            ((Packet)this).Parse();
            hasSessionKey = true;
            // The shift applies after the addition: octet 6 gives 1 << 12 = 4096, and 16, the
            // largest octet ParseBody allows, gives 1 << 22. The buffer has room for one tag as
            // well, because each chunk's ciphertext carries its tag.
            int chunkSize = 1 << chunkSizeOctet + 6;
            chunkBuffer = new byte[chunkSize + PgpHelpers.GetAeadTagSize(aeadAlgorithm)];
            chunkLength = 0;
            processedLength = 0L;
            sessionKey = StringHelper2.W(key, 0, length);
        }

        /// <summary>
        /// Refuses with error 113 when no IV is set, or when ResetState() is false and no
        /// ciphertext is buffered.
        /// </summary>
        protected internal override void WriteBody(TextBuilder2 output) {
            bool flag = iv != null && (ResetState() || encryptedData != null);
            if (!flag) {
                throw new PgpException(113, PgpHelpers.GetErrorText(113));
            }
            Packet.WriteUInt(output, 1, 1);
            Packet.WriteUInt(output, (int)cipherAlgorithm, 1);
            Packet.WriteUInt(output, (int)aeadAlgorithm, 1);
            Packet.WriteUInt(output, chunkSizeOctet, 1);
            output.R(iv, iv.Length);
            flag = encryptedData != null;
            if (flag) {
                output.R(encryptedData, encryptedData.Length);
            }
        }

        protected internal override void ParseBody() {
            int version = ReadUInt(1);
            bool flag = version != 1;
            if (!flag) {
                cipherAlgorithm = (byte)ReadUInt(1);
                aeadAlgorithm = (byte)ReadUInt(1);
                // GetIvLength runs before the AEAD check, but only ID 2 passes that check, so the
                // IV read here is 15 bytes.
                int ivLength = GetIvLength(aeadAlgorithm);
                flag = aeadAlgorithm == 2;
                if (!flag) {
                    string text = "Do not support AEAD Algorithm ID " + aeadAlgorithm;
                    throw new PgpException(108, text);
                }
                chunkSizeOctet = ReadUInt(1);
                flag = chunkSizeOctet <= 16;
                if (!flag) {
                    string text = "Do not support AEAD chunk size octet " + chunkSizeOctet;
                    throw new PgpException(108, text);
                }
                // When StartReading() holds, only the IV is read and the ciphertext stays in the
                // stream for FillBuffer. Otherwise every remaining byte is kept in encryptedData.
                flag = !base.StartReading();
                if (!flag) {
                    iv = new byte[ivLength];
                    ReadInner(iv, ivLength);
                    encryptedData = null;
                }
                else {
                    iv = ReadBytes(ivLength);
                    encryptedData = ReadBytes(-1);
                }
                return;
            }
            throw new PgpException(108, "Do not support version " + version + " AEAD Encrypted Data Packet.");
        }

        public override string ToString() {
            ((Packet)this).Parse();
            base.ToString();
            descriptionBuffer.R("\r\n\tVersion: 1");
            descriptionBuffer.R("\r\n\tCipher Algorithm: ");
            descriptionBuffer.R(PgpHelpers.GetSymmetricName(cipherAlgorithm));
            descriptionBuffer.R("\r\n\tAEAD Algorithm: ");
            descriptionBuffer.R(PgpHelpers.GetAeadName(aeadAlgorithm));
            descriptionBuffer.R("\r\n\tChunk Size: ");
            descriptionBuffer.J(chunkSizeOctet);
            descriptionBuffer.R("\r\n\tIV: ");
            if (iv != null) {
                PgpHelpers.AppendEncodedBytes(iv, iv.Length, descriptionBuffer);
            }
            descriptionBuffer.R("\r\n\tEncrypted Data: ");
            // For streamed data this prints a placeholder instead of bytes, and while
            // StartReading() holds it prints the IsCritical() value as the length.
            bool flag = base.StartReading() || ResetState();
            if (flag) {
                descriptionBuffer.R("[Dynamic Data]");
                if (base.StartReading()) {
                    descriptionBuffer.R(", len = ");
                    descriptionBuffer.O(IsCritical());
                }
            }
            return descriptionBuffer.b();
        }

        public override int GetPacketLength() {
            int length = 4;
            return length;
        }

        /// <summary>
        /// Reads up to 131072 bytes per pass and decrypts everything that is pending. The loop
        /// stops at the first pass that yields plaintext, or when the data is final or a read
        /// returns nothing. Any failure, including a bad final tag, is rethrown as error 130.
        /// </summary>
        protected internal override void FillBuffer() {
            readOffset = 0;
            bufferCount = 0;
            byte[] readBuffer = new byte[131072];
            bool isFinal = !Parse();
            int count = 0;
            bool flag;
            do {
                count = ReadInner(readBuffer, 131072);
                // The data counts as final from the start when Parse() returned false, or once
                // IsCritical() reaches zero. Final data tells ProcessData to treat the trailing
                // bytes as the closing tag.
                flag = isFinal || IsCritical() != 0L;
                if (!flag) {
                    isFinal = true;
                }
                flag = count > 0;
                if (flag) {
                    PgpHelpers.CopyBytes(readBuffer, 0, pendingBuffer, pendingCount, count);
                    pendingCount += count;
                }
                flag = pendingCount > 0;
                if (flag) {
                    try {
                        byte[] output = ProcessData(pendingBuffer, 0, pendingCount, isFinal);
                        // ProcessData copies every pending byte into chunkBuffer or into the final
                        // tag, so the pending count can restart at zero.
                        pendingCount = 0;
                        flag = output == null || !(output.Length > 0);
                        if (!flag) {
                            // The buffer grows only when the new plaintext will not fit after the
                            // bytes already held. For example, 100 held plus 5000 new in a
                            // 4096-byte buffer makes a 5100-byte array that keeps the first 100
                            // bytes.
                            flag = output.Length + bufferCount <= buffer.Length;
                            if (!flag) {
                                byte[] temp = new byte[output.Length + bufferCount];
                                ArrayUtil.U(buffer, 0, temp, 0, bufferCount);
                                buffer = temp;
                            }
                            ArrayUtil.U(output, 0, buffer, bufferCount, output.Length);
                            bufferCount += output.Length;
                            break;
                        }
                    } catch (Exception ex) {
                        throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
                    }
                }
                flag = !isFinal && count > 0;
            } while (flag);
        }

        protected internal override void FlushBuffer() {
            throw new PgpException(123, PgpHelpers.GetErrorText(112));
        }

        /// <summary>
        /// When a session key is set, the buffered bytes go through ProcessData as final input;
        /// otherwise CryptoSettings.a is written. Either way the result goes to WriteChunked and
        /// the buffer is emptied.
        /// </summary>
        protected internal override void FinishChunk() {
            try {
                byte[] output = CryptoSettings.a;
                bool flag = hasSessionKey;
                if (flag) {
                    output = ProcessData(buffer, 0, bufferCount, true);
                }
                WriteChunked(output, output.Length);
                bufferCount = 0;
            } catch (Exception ex) {
                throw new PgpException(ex, 130, PgpHelpers.GetErrorText(130));
            }
        }

        /// <summary>
        /// Builds 13 bytes of associated data: the tag with its top two bits set (tag 20 gives
        /// 0xD4), version 1, the cipher ID, the AEAD ID, the chunk octet, and chunkIndex written
        /// into bytes 5–12.
        /// </summary>
        private byte[] BuildAssociatedData() {
            byte[] data = new byte[13];
            data[0] = (byte)(GetTag() | 0xC0);
            data[1] = 1;
            data[2] = cipherAlgorithm;
            data[3] = aeadAlgorithm;
            data[4] = (byte)chunkSizeOctet;
            StringHelper2.q(chunkIndex, data, 5, 8);
            return data;
        }

        /// <summary>
        /// Once the buffer holds a chunk plus its tag, that chunk is decrypted. With isFinal, the
        /// last tag-size bytes of the input are split off, the short last chunk is decrypted, and
        /// the final tag is verified. Returns all plaintext produced in this call, which may be
        /// empty.
        /// </summary>
        private byte[] ProcessData(byte[] input, int offset, int length, bool isFinal) {
            ByteBuffer2 output = new ByteBuffer2();
            int total = length;
            int chunkCapacity = chunkBuffer.Length;
            int tagSize = PgpHelpers.GetAeadTagSize(aeadAlgorithm);
            int position = 0;
            while (position < total) {
                bool flag = chunkLength == 0;
                if (flag) {
                    byte[] associatedData = BuildAssociatedData();
                    byte[] nonce = new byte[iv.Length];
                    ComputeNonce(nonce);
                    cipher = PgpHelpers.CreateAeadCipher((int)cipherAlgorithm, (int)aeadAlgorithm, sessionKey, nonce, associatedData, tagSize, true);
                }
                int remaining = total - position;
                flag = chunkLength < chunkCapacity;
                if (flag) {
                    int space = chunkCapacity - chunkLength;
                    int copied = ((space > remaining) ? remaining : space);
                    ArrayUtil.U(input, offset + position, chunkBuffer, chunkLength, copied);
                    chunkLength += copied;
                    position += copied;
                    remaining -= copied;
                }
                // The final tag is the last tagSize bytes of the stream. With tag size t and 3
                // bytes still unread, t − 3 bytes come from the end of chunkBuffer and 3 bytes
                // come from the input.
                bool isLastChunk = isFinal && chunkLength <= chunkCapacity && remaining < tagSize;
                flag = chunkLength == chunkCapacity || isLastChunk;
                if (flag) {
                    byte[] finalTag = new byte[tagSize];
                    flag = isLastChunk;
                    if (flag) {
                        int tagInChunk = tagSize - remaining;
                        chunkLength -= tagInChunk;
                        ArrayUtil.U(chunkBuffer, chunkLength, finalTag, 0, tagInChunk);
                        ArrayUtil.U(input, offset + position, finalTag, tagInChunk, remaining);
                    }
                    // An empty last chunk is skipped, so chunkIndex does not advance for it.
                    flag = chunkLength > 0;
                    if (flag) {
                        byte[] processed = cipher.DecryptBlockData(chunkBuffer, 0, chunkLength, true);
                        processedLength += processed.Length;
                        output.q(processed);
                        chunkLength = 0;
                        chunkIndex++;
                    }
                    flag = isLastChunk;
                    if (flag) {
                        byte[] expectedTag = ComputeFinalTag();
                        flag = StringHelper2.GG(expectedTag, finalTag);
                        if (!flag) {
                            throw new PgpException(130, "Invalid final AEAD authentication tag.");
                        }
                        break;
                    }
                }
            }
            byte[] result = output.b();
            return result;
        }

        /// <summary>
        /// Uses 21 bytes of associated data: the chunk header with chunkIndex equal to the number
        /// of chunks processed, followed by processedLength in bytes 13–20. It then encrypts empty
        /// input under a nonce from that same index and returns the result as the tag.
        /// </summary>
        private byte[] ComputeFinalTag() {
            int tagSize = PgpHelpers.GetAeadTagSize(aeadAlgorithm);
            byte[] associatedData = BuildAssociatedData();
            byte[] finalData = new byte[21];
            ArrayUtil.U(associatedData, 0, finalData, 0, associatedData.Length);
            StringHelper2.q(processedLength, finalData, 13, 8);
            byte[] nonce = new byte[iv.Length];
            ComputeNonce(nonce);
            cipher = PgpHelpers.CreateAeadCipher((int)cipherAlgorithm, (int)aeadAlgorithm, sessionKey, nonce, finalData, tagSize, false);
            byte[] tag = cipher.EncryptBlockData(CryptoSettings.a, 0, 0, true);
            return tag;
        }

        private int GetIvLength(int algorithm) {
            int length;
            bool flag = algorithm == 2;
            if (!flag) {
                length = 16;
            }
            else {
                length = 15;
            }
            return length;
        }

        /// <summary>
        /// XORs chunkIndex into the last eight bytes of the copied IV, lowest byte last. With a
        /// 15-byte IV and index 0x0102, byte 13 is XORed with 0x01 and byte 14 with 0x02; index 0
        /// leaves the IV unchanged.
        /// </summary>
        private void ComputeNonce(byte[] nonce) {
            PgpHelpers.CopyBytes(iv, 0, nonce, 0, nonce.Length);
            int start = nonce.Length - 8;
            long index = chunkIndex;
            int position = 7;
            while (position >= 0) {
                nonce[start + position] ^= (byte)(index & 0xFF);
                index >>= 8;
                position--;
            }
        }
    }
}
