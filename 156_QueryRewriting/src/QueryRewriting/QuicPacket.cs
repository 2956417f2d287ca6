/*
 * Serves as the base for every packet kind, holding the first byte, packet number, frame list and
 * encoded length. ParsePacket inspects the first byte and the version, builds the matching
 * subclass and calls its ReadBody. ReadBody reads the header, then uses ParsePayload or
 * DecryptFrames to strip header protection, recover the full packet number and open the AEAD
 * payload into frames. For writing, a subclass writes its header and calls EncryptAndWrite or
 * EncryptAndWriteShort. These serialize the frames, write the truncated packet number, seal the
 * payload and apply header protection last. The keys' highestPacketNumber drives both the
 * truncation length and the decoding window.
 */
using System;
using System.Text;
namespace QueryRewriting {
    internal class QuicPacket {
        public int GetFirstByte() {
            return HeaderFlags;
        }
        public long GetPacketNumber() {
            return PacketNumber;
        }
        public void SetPacketNumber(long packetNumber) {
            PacketNumber = packetNumber;
        }
        public int GetFrameCount() {
            // Frames stays null until the first AddFrame or a decrypted payload, so a packet
            // without frames reports 0.
            return Frames == null ? 0 : Frames.Count;
        }
        public int GetPacketLength() {
            return PacketLength;
        }
        public ObjectList2 GetFrames() {
            return Frames;
        }
        public bool IsLongHeader() {
            // The top bit of the first byte marks a long header.
            return (HeaderFlags & 128) == 128;
        }
        public void AddFrame(Frame frame) {
            if (Frames == null) {
                Frames = new ObjectList2();
            }
            Frames.Add(frame);
        }
        /// <summary>
        /// A value of -1 means no packet-number space. Subclasses return 0 for initial, 1 for
        /// handshake, and 2 for both 0-RTT and short-header packets.
        /// </summary>
        public virtual int PacketNumberSpace() {
            return -1;
        }
        public bool HasAckElicitingFrame() {
            for (int i = 0; Frames != null && i < Frames.Count; i++) {
                if (((Frame)Frames[i]).IsAckEliciting()) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true as soon as one frame is neither an ACK nor a connection-close frame. A
        /// packet holding only those frames, or no frames at all, gives false.
        /// </summary>
        public virtual bool IsProbePacket() {
            for (int i = 0; Frames != null && i < Frames.Count; i++) {
                Frame frame = (Frame)Frames[i];
                if (!(frame is AckFrame || frame is ConnectionCloseFrame)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns 64 for a short header and 128 when the version after the first byte is 0.
        /// Otherwise it returns the high nibble of the first byte when it is 192, 208, 224 or 240.
        /// Any other long-header nibble, such as 144, gives -1.
        /// </summary>
        public static int GetHeaderType(PacketWriter buffer) {
            int position = buffer.c();
            int firstByte = buffer.t(position) & 255;
            if ((firstByte & 128) != 128) {
                return 64;
            }
            int version = buffer.H(position + 1);
            if (version == 0) {
                return 128;
            }
            if ((firstByte & 240) == 192) {
                return 192;
            }
            if ((firstByte & 240) == 208) {
                return 208;
            }
            if ((firstByte & 240) == 224) {
                return 224;
            }
            if ((firstByte & 240) == 240) {
                return 240;
            }
            return -1;
        }
        public static QuicPacket ParsePacket(PacketWriter buffer, TlsSession session) {
            int position = buffer.c();
            int firstByte = buffer.t(position) & 255;
            if ((firstByte & 128) != 128) {
                ShortHeaderPacket shortPacket = new ShortHeaderPacket();
                shortPacket.ReadBody(buffer, session);
                return shortPacket;
            }
            int version = buffer.H(position + 1);
            if (version == 0) {
                VersionNegotiationPacket negotiation = new VersionNegotiationPacket();
                negotiation.ReadBody(buffer, session);
                return negotiation;
            }
            LongHeaderPacket packet = null;
            int type = firstByte & 240;
            // The two accepted versions assign the type bits differently. For version 1, 192 is
            // Initial, 208 is 0-RTT, 224 is Handshake and 240 is Retry. For 1798521807 each type
            // moves one step: 208 is Initial, 224 is 0-RTT, 240 is Handshake and 192 is Retry. The
            // subclass constructors set the same bits when writing.
            if (version == 1) {
                if (type == 192) {
                    packet = new InitialPacket(version);
                } else if (type == 208) {
                    packet = new ZeroRttPacket(version);
                } else if (type == 224) {
                    packet = new HandshakePacket(version);
                } else if (type == 240) {
                    packet = new RetryPacket(version);
                }
            } else if (version == 1798521807) {
                if (type == 208) {
                    packet = new InitialPacket(version);
                } else if (type == 224) {
                    packet = new ZeroRttPacket(version);
                } else if (type == 240) {
                    packet = new HandshakePacket(version);
                } else if (type == 192) {
                    packet = new RetryPacket(version);
                }
            } else {
                // Any other version throws with code 1001 before a packet is built.
                throw new PgpException(1001, "Unsupported QUIC Version: " + version);
            }
            // If no branch matched, the packet type is invalid.
            if (packet == null) {
                throw new PgpException("Invalid packet type: " + firstByte);
            }
            packet.ReadBody(buffer, session);
            return packet;
        }
        public virtual void ReadBody(PacketWriter buffer, TlsSession session) {
        }
        public virtual void WriteBody(PacketWriter buffer, TlsSession session) {
        }
        protected internal void ParsePayload(PacketWriter buffer, int headerStart, PacketProtection keys) {
            // The length is checked against ((BitBuffer)buffer).F() before the cast to int. Any
            // failure while opening the payload is rethrown as PgpException with the cause's text.
            long length = buffer.F();
            if (length < 0L || length > ((BitBuffer)buffer).F()) {
                throw new PgpException("Invalid packet length: " + length);
            }
            try {
                DecodePayload(buffer, headerStart, (int)length, keys);
            } catch (Exception ex) {
                throw new PgpException("Failed to parse payload: " + PgpException.D(ex));
            }
        }
        /// <summary>
        /// Used by short-header packets, which check the key phase between reading the packet
        /// number and decrypting.
        /// </summary>
        protected internal void ReadPacketNumber(PacketWriter buffer, int headerStart, PacketProtection keys) {
            PacketNumber = RemoveHeaderProtection(buffer, headerStart, keys);
        }
        protected internal void DecryptFrames(PacketWriter buffer, int headerStart, int length, PacketProtection keys) {
            // length covers the packet number, the ciphertext and the 16-byte tag, so the
            // ciphertext size is length minus both. The header bytes from headerStart up to this
            // point, now unmasked, serve as the associated data.
            int packetNumberLength = (HeaderFlags & 3) + 1;
            byte[] header = buffer.D(headerStart, buffer.c() - headerStart);
            byte[] nonce = BuildNonce(keys.iv, PacketNumber);
            byte[] cipherText = buffer.CO(length - packetNumberLength - 16);
            byte[] tag = buffer.CO(16);
            byte[] plainText = keys.OpenPayload(cipherText, header, nonce, tag);
            Frames = Frame.W(plainText);
        }
        protected internal void EncryptAndWrite(PacketWriter buffer, int headerStart, PacketProtection keys) {
            byte[] payload = SerializeFrames();
            // The length value is the payload plus the truncated packet-number bytes plus 16 for
            // the tag. For example, 50 bytes of frames with a 2-byte number gives 68. It is
            // written before sealing because the header bytes up to the packet number become the
            // associated data.
            int length = payload.Length + GetPacketNumberLength(PacketNumber, keys) + 16;
            buffer.c(length);
            try {
                ProtectAndWrite(buffer, headerStart, payload, keys);
            } catch (Exception ex) {
                throw new PgpException(ex);
            }
        }
        protected internal void EncryptAndWriteShort(PacketWriter buffer, int headerStart, PacketProtection keys) {
            // Short headers carry no length field, so protection starts right after the connection
            // ID.
            byte[] payload = SerializeFrames();
            try {
                ProtectAndWrite(buffer, headerStart, payload, keys);
            } catch (Exception ex) {
                throw new PgpException(ex);
            }
        }
        protected internal void AppendFrames(StringBuilder builder) {
            if (Frames != null && Frames.Count > 0) {
                for (int i = 0; i < Frames.Count; i++) {
                    Frame frame = (Frame)Frames[i];
                    builder.Append(" " + frame.ToString());
                }
            }
        }
        private void DecodePayload(PacketWriter buffer, int headerStart, int length, PacketProtection keys) {
            // Header protection must come off first, because the packet-number length sits in the
            // masked low bits of the first byte.
            PacketNumber = RemoveHeaderProtection(buffer, headerStart, keys);
            int packetNumberLength = (HeaderFlags & 3) + 1;
            int cipherTextLength = length - packetNumberLength - 16;
            // For example, a length of 20 with a 2-byte number leaves 2 ciphertext bytes, while a
            // length of 10 would go negative and throws.
            if (cipherTextLength < 0) {
                throw new PgpException("Invalid packet length: " + length);
            }
            byte[] header = buffer.D(headerStart, buffer.c() - headerStart);
            byte[] nonce = BuildNonce(keys.iv, PacketNumber);
            byte[] cipherText = buffer.CO(cipherTextLength);
            byte[] tag = buffer.CO(16);
            byte[] plainText = keys.OpenPayload(cipherText, header, nonce, tag);
            Frames = Frame.W(plainText);
        }
        private void ProtectAndWrite(PacketWriter buffer, int headerStart, byte[] payload, PacketProtection keys) {
            // The steps run in a fixed order. First the truncated number is written and its length
            // is recorded in the low two bits of the first byte. Next the payload is sealed with
            // the still-unmasked header as associated data, and the result is appended. Only then
            // is the header masked, since the mask sample lies four bytes past the packet-number
            // start inside the sealed bytes.
            int packetNumberOffset = buffer.c();
            int packetNumberLength = GetPacketNumberLength(PacketNumber, keys);
            if (packetNumberLength == 1) {
                buffer.CX((int)(PacketNumber & 255L));
            } else if (packetNumberLength == 2) {
                buffer.CE((int)(PacketNumber & 65535L));
            } else if (packetNumberLength == 3) {
                buffer.CH((int)(PacketNumber & 16777215L));
            } else if (packetNumberLength == 4) {
                buffer.CF(PacketNumber);
            }
            // The length bits go into the buffer copy of the first byte, and HeaderFlags itself
            // keeps its value.
            int flags = HeaderFlags | (packetNumberLength - 1);
            buffer.k(headerStart, (byte)(flags & 255));
            byte[] header = buffer.D(headerStart, buffer.c() - headerStart);
            byte[] nonce = BuildNonce(keys.iv, PacketNumber);
            byte[] sealedPayload = keys.SealPayload(payload, header, nonce);
            buffer.b(sealedPayload);
            ApplyHeaderProtection(buffer, headerStart, packetNumberOffset, keys);
        }
        private long RemoveHeaderProtection(PacketWriter buffer, int headerStart, PacketProtection keys) {
            // The mask sample is taken four bytes after the packet-number offset whatever the real
            // number length, because that length is still hidden. Long headers unmask the low 4
            // bits of the first byte and short headers the low 5, which include the key-phase bit.
            // Only then are the 1–4 number bytes, counted from the unmasked length bits, XORed
            // with mask bytes 1 onward.
            int packetNumberOffset = buffer.c();
            byte[] sample = buffer.D(packetNumberOffset + 4, 16);
            byte[] mask = keys.ComputeHeaderMask(sample);
            if (IsLongHeader()) {
                HeaderFlags ^= mask[0] & 15;
            } else {
                HeaderFlags ^= mask[0] & 31;
            }
            buffer.k(headerStart, (byte)(HeaderFlags & 255));
            int lengthBits = HeaderFlags & 3;
            packetNumberOffset = buffer.c();
            for (int i = 0; i <= lengthBits; i++) {
                buffer.k(packetNumberOffset + i, (byte)((buffer.t(packetNumberOffset + i) ^ mask[1 + i]) & 255));
            }
            long truncated = 0L;
            // lengthBits values 0 to 3 select a read of a 1- to 4-byte truncated number.
            if (lengthBits == 0) {
                truncated = buffer.O() & 255;
            } else if (lengthBits == 1) {
                truncated = buffer.E() & 65535;
            } else if (lengthBits == 2) {
                truncated = buffer.b();
            } else if (lengthBits == 3) {
                truncated = buffer.V();
            }
            return DecodePacketNumber(truncated, lengthBits + 1, keys);
        }
        private void ApplyHeaderProtection(PacketWriter buffer, int headerStart, int packetNumberOffset, PacketProtection keys) {
            // Mirrors RemoveHeaderProtection but reads the length bits before masking, since here
            // the first byte is still unmasked.
            int flags = buffer.t(headerStart);
            int lengthBits = flags & 3;
            byte[] sample = buffer.D(packetNumberOffset + 4, 16);
            byte[] mask = keys.ComputeHeaderMask(sample);
            if (IsLongHeader()) {
                flags ^= mask[0] & 15;
            } else {
                flags ^= mask[0] & 31;
            }
            buffer.k(headerStart, (byte)(flags & 255));
            for (int i = 0; i <= lengthBits; i++) {
                buffer.k(packetNumberOffset + i, (byte)((buffer.t(packetNumberOffset + i) ^ mask[1 + i]) & 255));
            }
        }
        private int GetPacketNumberLength(long packetNumber, PacketProtection keys) {
            // The range runs from keys.highestPacketNumber, or is packetNumber + 1 when that value
            // is negative. bits counts halvings until the range reaches 1 and is then rounded up
            // to whole bytes. For example, 300 with no previous number gives a range of 301, which
            // needs 9 bits and so 2 bytes. A number one above the highest gives 1 byte, as does
            // any range of 0 or less.
            long range = keys.highestPacketNumber >= 0L ? packetNumber - keys.highestPacketNumber : packetNumber + 1L;
            int bits = 1;
            while (range > 1L) {
                range >>= 1;
                bits++;
            }
            return (bits + 7) / 8;
        }
        private long DecodePacketNumber(long truncated, int length, PacketProtection keys) {
            // Rebuilds the full number nearest to expected = highest + 1. The truncated bits
            // replace the low bits of expected, and the candidate moves one window when it lies
            // more than half a window away, kept between 0 and 2^62. For example, a 1-byte 0x05
            // with expected 300 gives 261, while with expected 510 it gives 261 + 256 = 517. A
            // 1-byte 0xF0 with expected 300 gives 496 − 256 = 240.
            int bits = length * 8;
            long expected = keys.highestPacketNumber + 1L;
            long window = 1L << bits;
            long halfWindow = window / 2L;
            long mask = window - 1L;
            long candidate = expected & ~mask | truncated;
            if (candidate <= expected - halfWindow && candidate < 4611686018427387904L - window) {
                return candidate + window;
            }
            if (candidate > expected + halfWindow && candidate >= window) {
                return candidate - window;
            }
            return candidate;
        }
        private byte[] BuildNonce(byte[] iv, long packetNumber) {
            // iv must be at least 8 bytes, because StringHelper2.q is given offset nonce.Length −
            // 8. Every nonce byte is then XORed with the matching iv byte.
            byte[] nonce = new byte[iv.Length];
            StringHelper2.q(packetNumber, nonce, nonce.Length - 8, 8);
            for (int i = 0; i < nonce.Length; i++) {
                nonce[i] ^= iv[i];
            }
            return nonce;
        }
        /// <summary>
        /// Sizes the packet number from its value alone; values above 2^32-1 give -1.
        /// </summary>
        private int GetEncodedPacketNumberLength() {
            if (PacketNumber <= 255L) {
                return 1;
            }
            if (PacketNumber <= 65535L) {
                return 2;
            }
            if (PacketNumber <= 16777215L) {
                return 3;
            }
            if (PacketNumber <= 4294967295L) {
                return 4;
            }
            return -1;
        }
        private byte[] SerializeFrames() {
            PacketWriter writer = new PacketWriter();
            // Frames must be non-null here, so at least one frame has to be added before a packet
            // is written.
            for (int i = 0; i < Frames.Count; i++) {
                Frame frame = (Frame)Frames[i];
                frame.Write(writer);
            }
            return writer.J();
        }
        /// <summary>
        /// The value 128 sets the long-header bit, and most subclasses replace it in their
        /// constructors.
        /// </summary>
        protected internal int HeaderFlags = 128;
        protected internal long PacketNumber = 0L;
        protected internal ObjectList2 Frames = null;
        /// <summary>
        /// Stays -1 until ReadBody or WriteBody records the encoded size.
        /// </summary>
        protected internal int PacketLength = -1;
    }
}
