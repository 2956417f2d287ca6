/*
 * Base for every packet type: holds the first header byte, packet number, frame list and encoded
 * length, and provides the packet protection the subclasses share. ReadPacket peeks at the first
 * byte and version to pick a subclass. The subclass parses its header and calls
 * ReadProtectedPayload, or ReadProtectedHeader then DecryptFrames. These remove header protection,
 * rebuild the full packet number from its truncated form and the keys' last packet number, build
 * the nonce, run the keys' cipher call and parse the frames. Writing goes the other way: serialize
 * the frames, write a truncated packet number, run the cipher with the header as associated data,
 * append, then mask the header.
 */
using System;
using System.Text;

namespace DataProvider {
    internal class QuicPacket {
        public int GetHeaderFlags() {
            return HeaderFlags;
        }

        public long GetPacketNumber() {
            return PacketNumber;
        }

        public void SetPacketNumber(long packetNumber) {
            PacketNumber = packetNumber;
        }

        public int FrameCount() {
            return Frames == null ? 0 : Frames.Count;
        }

        public int GetEncodedLength() {
            return EncodedLength;
        }

        public ItemList GetFrames() {
            return Frames;
        }

        public bool IsLongHeader() {
            // Bit 0x80 of the first byte marks a long header.
            return (HeaderFlags & 128) == 128;
        }

        public void AddFrame(Frame frame) {
            // The list is created on first use; FrameCount, HasAckElicitingFrame and
            // HasNonCloseFrames treat a null list as empty.
            if (Frames == null) {
                Frames = new ItemList();
            }

            Frames.Add(frame);
        }

        public virtual int GetTypeCode() {
            return -1;
        }

        public bool HasAckElicitingFrame() {
            for (int i = 0; Frames != null && i < Frames.Count; i++) {
                if (((Frame) Frames[i]).IsAckEliciting()) {
                    return true;
                }
            }

            return false;
        }

        public virtual bool HasNonCloseFrames() {
            for (int i = 0; Frames != null && i < Frames.Count; i++) {
                Frame frame = (Frame) Frames[i];
                // Any frame other than an ACK or CONNECTION_CLOSE frame makes this true; an empty
                // or null list gives false.
                if (!(frame is AckFrame || frame is ConnectionCloseFrame)) {
                    return true;
                }
            }

            return false;
        }

        public static int ReadPacketType(PacketBuffer3 buffer) {
            // Peeks without moving the position and returns the first-byte pattern ReadPacket
            // dispatches on: 64 for any short header, 128 for version negotiation, or -1 when the
            // top bit is set but no type pattern matches.
            int position = buffer.GetPosition();
            int firstByte = buffer.GetByteAt(position) & 255;
            if ((firstByte & 128) != 128) {
                return 64;
            }

            // The version check comes before the type bits, so any long header whose next four
            // bytes are zero is version negotiation whatever its type bits.
            if (buffer.GetInt32At(position + 1) == 0) {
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

        public static QuicPacket ReadPacket(PacketBuffer3 buffer, TlsHandshake handshake) {
            int position = buffer.GetPosition();
            int firstByte = buffer.GetByteAt(position) & 255;
            QuicPacket packet;
            if ((firstByte & 128) != 128) {
                packet = new OneRttPacket();
            }
            else if (buffer.GetInt32At(position + 1) == 0) {
                packet = new VersionNegotiationPacket();
            }
            else if ((firstByte & 240) == 192) {
                packet = new InitialPacket();
            }
            else if ((firstByte & 240) == 208) {
                packet = new ZeroRttPacket();
            }
            else if ((firstByte & 240) == 224) {
                packet = new HandshakePacket();
            }
            else if ((firstByte & 240) == 240) {
                packet = new RetryPacket();
            }
            else {
                // Returns null without consuming bytes when the top bit is set but the upper four
                // bits match no known type.
                return null;
            }

            // The subclass advances the buffer through the whole packet and sets EncodedLength.
            packet.ReadBody(buffer, handshake);
            return packet;
        }

        public virtual void ReadBody(PacketBuffer3 buffer, TlsHandshake handshake) {
        }

        public virtual void WriteBody(PacketBuffer3 buffer, TlsHandshake handshake) {
        }

        protected internal void ReadProtectedPayload(PacketBuffer3 buffer, int headerStart, PacketKeys keys) {
            // The length covers the packet number, ciphertext and tag, and is checked against the
            // unread bytes before the cast to int.
            long length = buffer.ReadVarInt();
            if (length < 0L || length > buffer.RemainingCount()) {
                throw new ArchiveException("Invalid packet length: " + length);
            }

            try {
                ReadPayload(buffer, headerStart, (int) length, keys);
            }
            catch (Exception e) {
                throw new ArchiveException("Failed to parse payload: " + ArchiveException.A(e));
            }
        }

        protected internal void ReadProtectedHeader(PacketBuffer3 buffer, int headerStart, PacketKeys keys) {
            // For short headers, which must know the packet number and key-phase bit before
            // choosing keys, and then call DecryptFrames.
            PacketNumber = RemoveHeaderProtection(buffer, headerStart, keys);
        }

        protected internal void DecryptFrames(PacketBuffer3 buffer, int headerStart, int length, PacketKeys keys) {
            // The low two bits of the unmasked first byte hold the packet-number length minus one.
            int packetNumberLength = (HeaderFlags & 3) + 1;
            // At least the packet number and the 16-byte tag must fit; with a 2-byte packet
            // number, any length below 18 is rejected.
            if (length < packetNumberLength + 16) {
                throw new ArchiveException("Invalid packet length: " + length);
            }
            // Associated data is every header byte from headerStart through the packet number,
            // already unmasked in the buffer.
            byte[] header = buffer.GetSegment(headerStart, buffer.GetPosition() - headerStart);
            byte[] nonce = BuildNonce(keys.Iv, PacketNumber);
            // Example: a length of 50 with a 2-byte packet number leaves 32 bytes of ciphertext
            // before the 16-byte tag.
            byte[] cipherText = buffer.ReadBytes(length - packetNumberLength - 16);
            byte[] tag = buffer.ReadBytes(16);
            byte[] payload = keys.Encrypt(cipherText, header, nonce, tag);
            Frames = Frame.ParseFrames(payload);
        }

        protected internal void WriteProtectedPacket(PacketBuffer3 buffer, int headerStart, PacketKeys keys) {
            byte[] payload = SerializeFrames();
            // The length field counts the packet number and the 16-byte tag as well as the frames,
            // and is written before EncryptAndWrite because it is part of the header.
            int length = payload.Length + GetPacketNumberLength(PacketNumber, keys) + 16;
            buffer.WriteVarInt(length);
            try {
                EncryptAndWrite(buffer, headerStart, payload, keys);
            }
            catch (Exception e) {
                throw new ArchiveException(e);
            }
        }

        /// <summary>
        /// Same as WriteProtectedPacket but without the length field, for short headers whose
        /// payload runs to the end.
        /// </summary>
        protected internal void WriteEncryptedPacket(PacketBuffer3 buffer, int headerStart, PacketKeys keys) {
            byte[] payload = SerializeFrames();
            try {
                EncryptAndWrite(buffer, headerStart, payload, keys);
            }
            catch (Exception e) {
                throw new ArchiveException(e);
            }
        }

        protected internal void AppendFrameDescriptions(StringBuilder builder) {
            if (Frames != null && Frames.Count > 0) {
                for (int i = 0; i < Frames.Count; i++) {
                    Frame frame = (Frame) Frames[i];
                    builder.Append(" " + frame.ToString());
                }
            }
        }

        private void ReadPayload(PacketBuffer3 buffer, int headerStart, int length, PacketKeys keys) {
            // Removing header protection also reads past the packet number; the remaining steps
            // match DecryptFrames.
            PacketNumber = RemoveHeaderProtection(buffer, headerStart, keys);
            int packetNumberLength = (HeaderFlags & 3) + 1;
            if (length < packetNumberLength + 16) {
                throw new ArchiveException("Invalid packet length: " + length);
            }
            byte[] header = buffer.GetSegment(headerStart, buffer.GetPosition() - headerStart);
            byte[] nonce = BuildNonce(keys.Iv, PacketNumber);
            byte[] cipherText = buffer.ReadBytes(length - packetNumberLength - 16);
            byte[] tag = buffer.ReadBytes(16);
            byte[] payload = keys.Encrypt(cipherText, header, nonce, tag);
            Frames = Frame.ParseFrames(payload);
        }

        private void EncryptAndWrite(PacketBuffer3 buffer, int headerStart, byte[] payload, PacketKeys keys) {
            int packetNumberOffset = buffer.GetPosition();
            // Must equal the length WriteProtectedPacket counted in the length field; both come
            // from GetPacketNumberLength with the same inputs.
            int packetNumberLength = GetPacketNumberLength(PacketNumber, keys);
            if (packetNumberLength == 1) {
                buffer.WriteByteValue((int) (PacketNumber & 255L));
            }
            else if (packetNumberLength == 2) {
                buffer.WriteUInt16((int) (PacketNumber & 65535L));
            }
            else if (packetNumberLength == 3) {
                buffer.WriteInt24((int) (PacketNumber & 16777215L));
            }
            else if (packetNumberLength == 4) {
                buffer.WriteUInt32(PacketNumber);
            }

            // The packet-number length minus one goes into the low two bits, and the first byte is
            // rewritten in the buffer so the associated data carries it.
            int flags = HeaderFlags | (packetNumberLength - 1);
            buffer.SetByteAt(headerStart, (byte) (flags & 255));
            byte[] header = buffer.GetSegment(headerStart, buffer.GetPosition() - headerStart);
            byte[] nonce = BuildNonce(keys.Iv, PacketNumber);
            // The header, still unmasked, is bound to the ciphertext; header protection comes only
            // after the ciphertext is appended, since its sample is taken from the ciphertext.
            byte[] encrypted = keys.Decrypt(payload, header, nonce);
            buffer.Append(encrypted);
            ApplyHeaderProtection(buffer, headerStart, packetNumberOffset, keys);
        }

        private long RemoveHeaderProtection(PacketBuffer3 buffer, int headerStart, PacketKeys keys) {
            int position = buffer.GetPosition();
            // The 16-byte sample begins four bytes after the start of the packet number, whatever
            // the packet number's actual length.
            byte[] sample = buffer.GetSegment(position + 4, 16);
            byte[] mask = keys.ComputeHeaderMask(sample);
            // Long headers unmask the low four bits of the first byte, and short headers the low
            // five, which include the key-phase bit.
            if (IsLongHeader()) {
                HeaderFlags ^= mask[0] & 15;
            }
            else {
                HeaderFlags ^= mask[0] & 31;
            }

            // The unmasked byte is written back so the associated data built later matches what
            // the sender protected.
            buffer.SetByteAt(headerStart, (byte) (HeaderFlags & 255));
            int packetNumberBytes = HeaderFlags & 3;
            position = buffer.GetPosition();
            // Unmasks one to four packet-number bytes in place with mask bytes 1 to 4 before they
            // are read.
            for (int i = 0; i <= packetNumberBytes; i++) {
                buffer.SetByteAt(position + i, (byte) ((buffer.GetByteAt(position + i) ^ mask[1 + i]) & 255));
            }

            long truncated = 0L;
            if (packetNumberBytes == 0) {
                truncated = buffer.ReadByte() & 255;
            }
            else if (packetNumberBytes == 1) {
                truncated = buffer.ReadInt16() & 65535;
            }
            else if (packetNumberBytes == 2) {
                truncated = buffer.ReadInt24();
            }
            else if (packetNumberBytes == 3) {
                truncated = buffer.ReadInt32();
            }

            return DecodePacketNumber(truncated, packetNumberBytes + 1, keys);
        }

        private void ApplyHeaderProtection(PacketBuffer3 buffer, int headerStart, int packetNumberOffset, PacketKeys keys) {
            // The packet-number length is read from the first byte before masking, because masking
            // hides those bits.
            int flags = buffer.GetByteAt(headerStart);
            int packetNumberBytes = flags & 3;
            byte[] sample = buffer.GetSegment(packetNumberOffset + 4, 16);
            byte[] mask = keys.ComputeHeaderMask(sample);
            if (IsLongHeader()) {
                flags ^= mask[0] & 15;
            }
            else {
                flags ^= mask[0] & 31;
            }

            buffer.SetByteAt(headerStart, (byte) (flags & 255));
            for (int i = 0; i <= packetNumberBytes; i++) {
                buffer.SetByteAt(packetNumberOffset + i, (byte) ((buffer.GetByteAt(packetNumberOffset + i) ^ mask[1 + i]) & 255));
            }
        }

        private int GetPacketNumberLength(long packetNumber, PacketKeys keys) {
            // Sizes the truncated packet number from its distance to the keys' last packet number,
            // or from the number plus one when that is negative. Example: last 10 and number 300
            // give a range of 290, the loop ends with bits at 9, and the result is 2 bytes; with
            // no last number, packet 0 needs 1 byte.
            long range = keys.lastPacketNumber >= 0L ? packetNumber - keys.lastPacketNumber : packetNumber + 1L;
            int bits = 1;
            while (range > 1L) {
                range >>= 1;
                bits++;
            }

            return (bits + 7) / 8;
        }

        /// <summary>
        /// Picks the value nearest to one past the keys' last packet number whose low bits equal
        /// the truncated number. Example: last 250 and truncated 3 in one byte give expected 251,
        /// window 256 and candidate 3; since 3 is at most 251 minus 128, the result is 259.
        /// </summary>
        private long DecodePacketNumber(long truncated, int length, PacketKeys keys) {
            int bits = length * 8;
            long expected = keys.lastPacketNumber + 1L;
            long window = 1L << bits;
            long halfWindow = window / 2L;
            long mask = window - 1L;
            long candidate = expected & ~mask | truncated;
            // Moving up a window happens only when the result stays below 2^62.
            if (candidate <= expected - halfWindow && candidate < 4611686018427387904L - window) {
                return candidate + window;
            }

            if (candidate > expected + halfWindow) {
                return candidate - window;
            }

            return candidate;
        }

        private byte[] BuildNonce(byte[] iv, long packetNumber) {
            // StringHelper.d is given the packet number and the last eight positions of a zeroed
            // nonce the size of the IV, and each byte is then XORed with the IV.
            byte[] nonce = new byte[iv.Length];
            StringHelper.d(packetNumber, nonce, nonce.Length - 8, 8);
            for (int i = 0; i < nonce.Length; i++) {
                nonce[i] ^= iv[i];
            }

            return nonce;
        }

        private int GetPacketNumberSize() {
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
            // Frames must not be null when writing, because its Count is read without a check.
            PacketBuffer3 buffer = new PacketBuffer3();
            for (int i = 0; i < Frames.Count; i++) {
                Frame frame = (Frame) Frames[i];
                frame.WriteTo(buffer);
            }

            return buffer.ToArray();
        }

        /// <summary>
        /// 128 sets only the long-header bit; subclasses set their type bits in their constructors.
        /// </summary>
        protected internal int HeaderFlags = 128;
        protected internal long PacketNumber = 0L;
        protected internal ItemList Frames = null;
        /// <summary>
        /// Stays -1 until a read or write sets it.
        /// </summary>
        protected internal int EncodedLength = -1;
    }
}
