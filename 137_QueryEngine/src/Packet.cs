/*
 * Base for all packet kinds: it holds the first byte, the packet number and the frame list, and it
 * picks the concrete packet class from the first byte. On receive, ReadProtectedPayload reads the
 * length, and DecodePacketNumber removes header protection, rewriting FirstByte and the
 * packet-number bytes in the buffer. The ciphertext, header bytes and nonce then go to
 * ctx.SealPacket, and the result is parsed into frames. On send, the frames are encoded, the
 * length and truncated packet number are written, the plaintext goes to ctx.OpenPacket, and header
 * protection is applied last. ctx.packetNumber is the reference for both truncating and expanding
 * packet numbers.
 */
using System;
using System.Linq;
using System.Text;
namespace QueryEngine
{
    /// <summary>
    /// This class handles the quic transport packet.
    /// </summary>
    internal class Packet
    {
        /// <summary>
        /// The first byte of the packet.
        /// </summary>
        protected internal int FirstByte = 0x80;
        /// <summary>
        /// Packet number.
        /// </summary>
        protected internal long PacketNumber = 0L;
        /// <summary>
        /// Frame data.
        /// </summary>
        protected internal ExtensionList Frames = null;
        /// <summary>
        /// The buffer position at the end of the payload.
        /// </summary>
        protected internal int PayloadEnd = -1;

        /// <summary>
        /// Gets the first byte of this packet.
        /// </summary>
        public int GetFirstByte()
        {
            int i = this.FirstByte;
            return i;
        }

        /// <summary>
        /// Gets the packet number of this packet.
        /// </summary>
        public long GetPacketNumber()
        {
            long l = this.PacketNumber;
            return l;
        }

        /// <summary>
        /// Sets the packet number of this packet.
        /// </summary>
        public void SetPacketNumber(long pn)
        {
            this.PacketNumber = pn;
        }

        /// <summary>
        /// Gets how many frames in this packet.
        /// </summary>
        public int GetFrameCount()
        {
            // Frames stays null until AddFrame is first called, so a packet without frames reports
            // 0.
            int count = this.Frames == null ? 0 : this.Frames.Count;
            return count;
        }

        /// <summary>
        /// Gets the buffer position at the end of the payload of this packet.
        /// </summary>
        public int GetPayloadEnd()
        {
            int i = this.PayloadEnd;
            return i;
        }

        /// <summary>
        /// Gets the list of frames in this packet.
        /// </summary>
        public ExtensionList GetFrames()
        {
            ExtensionList array = this.Frames;
            return array;
        }

        /// <summary>
        /// Determines whether this packet has a long header.
        /// </summary>
        public bool IsLongHeader()
        {
            // Bit 0x80 of the first byte marks a long header; because of the default 0x80, a new
            // packet counts as long-header until FirstByte changes.
            bool b = (this.FirstByte & 0x80) == 0x80;
            return b;
        }

        /// <summary>
        /// Adds a specified frame to the packet.
        /// </summary>
        /// <param name="frame">The frame to add</param>
        public void AddFrame(Frame frame)
        {
            // The list is created on the first frame, so Frames is null for packets that never
            // receive one.
            if (this.Frames == null)
            {
                this.Frames = new ExtensionList();
            }
            this.Frames.Add(frame);
        }

        /// <summary>
        /// Gets the type of this packet.
        /// </summary>
        public virtual int GetPacketType()
        {
            // The base class has no type and returns -1.
            int length = -1;
            return length;
        }

        /// <summary>
        /// Determines whether the packet has any frames
        /// that are ack-eliciting.
        /// </summary>
        public bool HasAckElicitingFrame()
        {
            // Stops at the first ack-eliciting frame; a null frame list gives false.
            for (int i = 0; this.Frames != null && i < this.Frames.Count; ++i)
            {
                bool b = ((Frame)this.Frames[i]).IsAckEliciting();
                if (b)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines whether the packet has any frames
        /// other than acknowledgement and connection close frames.
        /// </summary>
        public virtual bool IsProbing()
        {
            for (int i = 0; this.Frames != null && i < this.Frames.Count; ++i)
            {
                Frame p = (Frame)this.Frames[i];
                // Any frame other than AckFrame or ConnectionCloseFrame makes the result true; a
                // list holding only those two kinds, or no list, gives false.
                if (!(p is AckFrame || p is ConnectionCloseFrame))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Determines the type of a packet from its first byte.
        /// Returns -1 if the type can not be determined.
        /// </summary>
        public static int ReadPacketType(QuicBuffer buffer)
        {
            int start = ((IBufferCursor)buffer).W();
            int i = buffer.W(start) & 0xFF;
            int version;
            // For a long header, a zero from M(start + 1) yields 0x80, the value Parse treats as
            // version negotiation; otherwise the high four bits choose the type. Example: first
            // byte 0xE3 masks to 0xE0 = 224, which is a handshake packet in Parse. High nibbles
            // 0x8 to 0xB give -1, and any short header gives 0x40.
            if ((i & (0x80)) == (0x80))
            {
                int j = ((IBufferCursor)buffer).M(start + 1);
                if (j == 0)
                {
                    version = 0x80;
                }
                else if ((i & 240) == (192))
                {
                    version = 0xc0;
                }
                else if ((i & 240) == (208))
                {
                    version = 208;
                }
                else if ((i & 240) == (224))
                {
                    version = 224;
                }
                else if ((i & 240) == (240))
                {
                    version = 240;
                }
                else
                {
                    version = -1;
                }
            }
            else
            {
                version = 0x40;
            }
            return version;
        }

        /// <summary>
        /// Creates different objects when the first 2 bits are different.
        /// </summary>
        public static Packet Parse(QuicBuffer buffer, TlsHandshakeSession conn)
        {
            int start = ((IBufferCursor)buffer).W();
            int temp = buffer.W(start) & 0xFF;
            //long header packet
            Packet packet;
            // This dispatch mirrors ReadPacketType exactly; keep the two in step when adding a
            // packet kind.
            if ((temp & (0x80)) == (0x80))
            {
                int version = ((IBufferCursor)buffer).M(start + 1);
                // The zero check runs before the type bits, so a zero value wins whatever the low
                // bits say.
                if (version == 0)
                {
                    VersionNegotiationPacket p = new VersionNegotiationPacket();
                    p.ReadBody(buffer, conn);
                    packet = p;
                }
                else if ((temp & 240) == (192))
                {
                    InitialPacket p = new InitialPacket();
                    p.ReadBody(buffer, conn);
                    packet = p;
                }
                else if ((temp & 240) == (208))
                {
                    ZeroRttPacket p = new ZeroRttPacket();
                    p.ReadBody(buffer, conn);
                    packet = p;
                }
                else if ((temp & 240) == (224))
                {
                    HandshakePacket p = new HandshakePacket();
                    p.ReadBody(buffer, conn);
                    packet = p;
                }
                else if ((temp & 240) == (240))
                {
                    RetryPacket p = new RetryPacket();
                    p.ReadBody(buffer, conn);
                    packet = p;
                }
                else
                {
                    // Long-header first bytes with a high nibble of 0x8 to 0xB are rejected here,
                    // whereas ReadPacketType returns -1 for them.
                    throw new CertificateException("Invalid packet type: " + temp);
                }
            }
            //short header packet
            else
            {
                // Every first byte without bit 0x80 is taken as a 1-RTT packet; no other bits are
                // checked.
                OneRttPacket p = new OneRttPacket();
                p.ReadBody(buffer, conn);
                packet = p;
            }
            return packet;
        }

        /// <summary>
        /// Decodes the payload of this packet from a specified buffer.
        /// </summary>
        /// <param name="buffer">The buffer to read the payload from.</param>
        /// <param name="conn">The connection session.</param>
        public virtual void ReadBody(QuicBuffer buffer, TlsHandshakeSession conn)
        {
        }

        /// <summary>
        /// Encodes the payload of this packet to a specified buffer.
        /// </summary>
        /// <param name="buffer">The buffer to write the payload to.</param>
        /// <param name="conn">The connection session.</param>
        public virtual void WriteBody(QuicBuffer buffer, TlsHandshakeSession conn)
        {
        }

        /// <summary>
        /// Reads the payload length, the packet number and the protected payload.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        /// <param name="start">The start position of the packet.</param>
        /// <param name="ctx">The packet protection keys.</param>
        protected internal void ReadProtectedPayload(QuicBuffer buffer, int start, PacketProtectionKeys ctx)
        {
            // The length read here spans the packet number, the ciphertext and the 16-byte tag,
            // and it is handed on unchanged.
            int length = (int)buffer.ReadVarInt();
            try
            {
                ReadAndDecryptPayload(buffer, start, length, ctx);
            }
            catch (Exception exp)
            {
                // Any exception from decoding or frame parsing is rethrown as a
                // CertificateException whose text includes CertificateException.T(exp).
                throw new CertificateException("Failed to parse payload: " + CertificateException.T(exp));
            }
        }
        /// <summary>
        /// Reads the protected packet number.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        /// <param name="start">The start position of the packet.</param>
        /// <param name="ctx">The packet protection keys.</param>
        protected internal void ReadPacketNumber(QuicBuffer buffer, int start, PacketProtectionKeys ctx)
        {
            // DecodePacketNumber also unmasks FirstByte and the packet-number bytes in the buffer,
            // so this must run once and before DecryptPayload, which depends on both.
            this.PacketNumber = this.DecodePacketNumber(buffer, start, ctx);
        }
        /// <summary>
        /// Decoding payload.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        /// <param name="start">The start position of the packet.</param>
        /// <param name="length">The length of the packet number and payload.</param>
        /// <param name="cry">The packet protection keys.</param>
        protected internal void DecryptPayload(QuicBuffer buffer, int start, int length, PacketProtectionKeys cry)
        {
            // The low two bits of the unmasked first byte are the packet-number length minus one;
            // for example, binary 01 means 2 bytes.
            int pnLength = (this.FirstByte & 0x03) + 1;
            // The associated data is the span from start up to W(), taken before the ciphertext is
            // requested.
            byte[] buf = buffer.v(start, ((IBufferCursor)buffer).W() - start);
            byte[] iv = this.BuildNonce(cry.packetIv, this.PacketNumber);
            // length covers the packet number, the ciphertext and a 16-byte tag. With length 50
            // and a 2-byte packet number, 32 ciphertext bytes are requested, followed by the 16
            // tag bytes.
            byte[] cipher = buffer.Wv(length - pnLength - 16);
            byte[] tag = buffer.Wv(16);
            byte[] pld = cry.SealPacket(cipher, buf, iv, tag);
            // The bytes returned by ctx.SealPacket are parsed into the frame list, replacing any
            // frames already present.
            this.Frames = Frame.ParseFrames(pld);
        }
        /// <summary>
        /// Writes the payload length and the protected payload.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        /// <param name="start">The start position of the packet.</param>
        /// <param name="ctx">The packet protection keys.</param>
        protected internal void WriteProtectedPayload(QuicBuffer buffer, int start, PacketProtectionKeys ctx)
        {
            byte[] body = this.EncodeFrames();
            // Example: 30 bytes of frames and a 1-byte packet number give a length of 30 + 1 + 16
            // = 47.
            int payloadLength = body.Length + this.GetEncodedPacketNumberLength(this.PacketNumber, ctx) + 16;
            // The length is written before EncryptPayload, so it lies inside the associated data
            // taken from start.
            buffer.WriteVarInt(payloadLength);
            try
            {
                this.EncryptPayload(buffer, start, body, ctx);
            }
            catch (Exception exp)
            {
                // Failures from encoding are rethrown as CertificateException.
                throw new CertificateException(exp);
            }
        }

        /// <summary>
        /// Writes the protected payload without its length.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        /// <param name="start">The start position of the packet.</param>
        /// <param name="ctx">The packet protection keys.</param>
        protected internal void WriteEncryptedPayload(QuicBuffer buffer, int start, PacketProtectionKeys ctx)
        {
            // Follows the same steps as WriteProtectedPayload, except that no length field is
            // written before the packet number.
            byte[] body = this.EncodeFrames();
            int payloadLength = body.Length + this.GetPacketNumberLength() + 16;
            try
            {
                this.EncryptPayload(buffer, start, body, ctx);
            }
            catch (Exception exp)
            {
                throw new CertificateException(exp);
            }
        }

        /// <summary>
        /// Appends the information about the frames to the given builder.
        /// </summary>
        /// <param name="builder">The builder to append to.</param>
        protected internal void AppendFrames(StringBuilder builder)
        {
            if (Frames != null && Frames.Count > 0)
            {
                for (int i = 0; i < Frames.Count; i++)
                {
                    Frame frame = (Frame)Frames[i];
                    // Each frame is appended as a space followed by its ToString text.
                    builder.Append(" " + frame.ToString());
                }
            }
        }

        private void ReadAndDecryptPayload(QuicBuffer buffer, int start, int length, PacketProtectionKeys ctx)
        {
            //packet number 구하기.
            this.PacketNumber = DecodePacketNumber(buffer, start, ctx);
            // Header protection has been removed by now, so these bits give the real length minus
            // one.
            int pnLength = (this.FirstByte & 0x03) + 1;
            // The associated data runs from start up to W() as it stands after DecodePacketNumber,
            // so it includes the header fields read so far.
            byte[] AAD = buffer.v(start, ((IBufferCursor)buffer).W() - start);
            byte[] IV = this.BuildNonce(ctx.packetIv, this.PacketNumber);
            // The ciphertext length is length minus the packet-number length minus the 16-byte
            // tag.
            byte[] cipher = buffer.Wv(length - pnLength - 16);
            byte[] tag = buffer.Wv(16);
            // Errors thrown from here on reach the catch in ReadProtectedPayload.
            byte[] payload = ctx.SealPacket(cipher, AAD, IV, tag);
            this.Frames = Frame.ParseFrames(payload);
        }

        /// <summary>
        /// Encoding payload.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        /// <param name="start">The start position of the packet.</param>
        /// <param name="body">The encoded frames.</param>
        /// <param name="ctx">The packet protection keys.</param>
        private void EncryptPayload(QuicBuffer buffer, int start, byte[] body, PacketProtectionKeys ctx)
        {
            // offset records where the packet number starts; ProtectHeader needs it to locate both
            // the sample and the bytes to mask.
            int offset = ((IBufferCursor)buffer).W();
            //EncodedPkLen
            int packetNumberLength = GetEncodedPacketNumberLength(this.PacketNumber, ctx);
            // Only the low 1 to 4 bytes of PacketNumber are written; for example, 0x1234 with
            // length 1 keeps 0x34.
            if (packetNumberLength == 1)
            {
                buffer.k((int)(this.PacketNumber & 0xff));
            }
            else if (packetNumberLength == 2)
            {
                buffer.p((int)(this.PacketNumber & 0xffff));
            }
            else if (packetNumberLength == 3)
            {
                buffer.WC((int)(this.PacketNumber & 0xffffff));
            }
            else if (packetNumberLength == 4)
            {
                buffer.Wh(this.PacketNumber);
            }
            // The length minus one is ORed into the low two bits, and the byte is passed to
            // buffer.W at start so that the associated data carries it. OR only sets bits, so
            // FirstByte's own low two bits must be zero for the encoded length to be right.
            int flags = this.FirstByte | (byte)(packetNumberLength - 1);
            buffer.W(start, (byte)(flags & 0xff));
            // The associated data covers the whole header through the packet number, before any
            // masking is applied.
            byte[] AAD = buffer.v(start, ((IBufferCursor)buffer).W() - start);
            byte[] iv = this.BuildNonce(ctx.packetIv, this.PacketNumber);
            // The plaintext frames, associated data and nonce go to ctx.OpenPacket, and its result
            // is appended after the packet number.
            byte[] cipher = ctx.OpenPacket(body, AAD, iv);
            buffer.x(cipher);

            // Header protection must come last: its sample is taken from the bytes appended above,
            // and masking any earlier would change the associated data.
            this.ProtectHeader(buffer, start, offset, ctx);
        }

        /// <summary>
        /// Decodes packet number.
        /// </summary>
        /// <param name="buffer">The input buffer.</param>
        /// <param name="start">The start position of the packet.</param>
        /// <param name="ctx">The packet protection keys.</param>
        private long DecodePacketNumber(QuicBuffer buffer, int start, PacketProtectionKeys ctx)
        {
            int offset = ((IBufferCursor)buffer).W();
            // The sample is 16 bytes starting 4 bytes past the packet-number start, whatever the
            // real length is, because the length bits are still masked at this point.
            byte[] pnMask = buffer.v(offset + 4, 16);
            byte[] ret = ctx.TransformChaCha(pnMask);
            if (this.IsLongHeader())
            {
                // In C#, & binds tighter than ^, so only the low 4 bits (long header) or low 5
                // bits (short header) of the first byte are unmasked.
                this.FirstByte = (this.FirstByte ^ ret[0] & 0xf);
            }
            else
            {
                this.FirstByte = (this.FirstByte ^ ret[0] & 0x1f);
            }
            // The unmasked first byte is passed to buffer.W at start, so associated data taken
            // later includes it.
            buffer.W(start, (byte)(this.FirstByte & 0xff));
            // This value is the length minus one, from 0 to 3.
            int packetNumberLength = this.FirstByte & 3;
            offset = ((IBufferCursor)buffer).W();
            for (int i = 0; i <= packetNumberLength; i++)
            {
                // Each packet-number byte is XORed with the next mask byte, ret[1 + i], and passed
                // back to buffer.W at the same index.
                buffer.W(offset + i, (byte)((buffer.W(offset + i) ^ ret[1 + i]) & 0xff));
            }
            long encodedPn = 0;
            if (packetNumberLength == 0)
            {
                encodedPn = buffer.B() & 0xFF;
            }
            else if (packetNumberLength == 1)
            {
                encodedPn = buffer.x() & 0xFFFF;
            }
            else if (packetNumberLength == 2)
            {
                encodedPn = buffer.e();
            }
            else if (packetNumberLength == 3)
            {
                encodedPn = buffer.k();
            }
            // The 1- to 4-byte value obtained above is expanded to a full packet number around
            // ctx.packetNumber.
            long pn = this.DecodeTruncatedPacketNumber(encodedPn, (packetNumberLength + 1), ctx);
            return pn;
        }

        /// <summary>
        /// Applies the header protection to the first byte and the packet number.
        /// </summary>
        /// <param name="buffer">The output buffer.</param>
        /// <param name="start">The start position of the packet.</param>
        /// <param name="offset">The position of the packet number.</param>
        /// <param name="ctx">The packet protection keys.</param>
        private void ProtectHeader(QuicBuffer buffer, int start, int offset, PacketProtectionKeys ctx)
        {
            int flags = buffer.W(start);
            // The length bits are read before masking, because afterwards they would be scrambled.
            int packetNumberLength = flags & 3;
            // The sample position is the same as in DecodePacketNumber, so both sides derive the
            // same mask.
            byte[] pnMask = buffer.v(offset + 4, 16);
            byte[] ret = ctx.TransformChaCha(pnMask);
            if (this.IsLongHeader())
            {
                flags = (flags ^ ret[0] & 0xf);
            }
            else
            {
                flags = (flags ^ ret[0] & 0x1f);
            }
            buffer.W(start, (byte)(flags & 0xff));
            for (int i = 0; i <= packetNumberLength; i++)
            {
                buffer.W(offset + i, (byte)((buffer.W(offset + i) ^ (ret[1 + i])) & 0xff));
            }
        }

        /// <summary>
        /// Calculates the expected length of the encoded packet number.
        /// </summary>
        /// <param name="pn">The packet number.</param>
        /// <param name="ctx">The packet protection keys.</param>
        private int GetEncodedPacketNumberLength(long pn, PacketProtectionKeys ctx)
        {
            // s is the distance from ctx.packetNumber, or pn + 1 when that reference is negative.
            // Each halving while s > 1 adds one bit. For pn 300 and ctx.packetNumber 10, s = 290
            // halves 8 times, giving 9 bits and (9 + 7) / 8 = 2 bytes; for pn 5 with a negative
            // reference, s = 6 gives 3 bits and 1 byte.
            long s = (ctx.packetNumber >= 0) ? (pn - ctx.packetNumber) : (pn + 1);
            int ret = 1;

            while (s > 1)
            {
                s = s >> 1;
                ret++;
            }
            int len = (ret + 7) / 8;//8bit
            return len;
        }

        /// <summary>
        /// Decodes the packet number from a truncated packet number.
        /// </summary>
        /// <param name="encodedPn">The truncated packet number.</param>
        /// <param name="pnLength">The length of the truncated packet number in bytes.</param>
        /// <param name="ctx">The packet protection keys.</param>
        private long DecodeTruncatedPacketNumber(long encodedPn, int pnLength, PacketProtectionKeys ctx)
        {
            int pnWin = pnLength * 8;
            // The expected number is one above ctx.packetNumber, and the candidate takes its upper
            // bits; it is moved one window up or down when it lies more than half a window away.
            // With 1 byte, ctx.packetNumber 254 and encoded 2 give candidate 2, which is at most
            // 255 - 128, so the result is 258. ctx.packetNumber 299 and encoded 250 give candidate
            // 506, which is above 300 + 128, so the result is 250.
            long exPn = ctx.packetNumber + 1;
            long pnInt = 1L << pnWin;
            long pnHalf = pnInt / 2;
            long pnMask = pnInt - 1;
            long candPn = ((exPn & (~pnMask)) | encodedPn);
            long pn;
            // The second test keeps the upward move from passing 2^62.
            if (candPn <= (exPn - pnHalf) && candPn < (4611686018427387904L - pnInt)) //2^62-pnInt
            {
                pn = candPn + pnInt;
            }
            else if (candPn > exPn + pnHalf)
            {
                pn = candPn - pnInt;
            }
            else
            {
                pn = candPn;
            }
            return pn;
        }

        /// <summary>
        /// Gets the Iv(nonce).
        /// </summary>
        /// <param name="rand">The packet IV.</param>
        /// <param name="pn">The packet number.</param>
        private byte[] BuildNonce(byte[] rand, long pn)
        {
            // nonce is a new array as long as rand, so the XOR below never changes rand.
            byte[] nonce = new byte[rand.Length];

            //avoid to directly modify iv value.
            ByteStringHelper.C(pn, nonce, nonce.Length - 8, 8);
            // ByteStringHelper.C was given pn and the last 8 positions of nonce; with a 12-byte
            // IV, for example, it is pointed at offset 4. XORing with rand then yields the
            // per-packet IV.
            for (int i = 0; i < nonce.Length; i++)
            {
                nonce[i] ^= rand[i];
            }
            byte[] iv = nonce;
            return iv;
        }

        /// <summary>
        /// Calculates the expected length of the packet number.
        /// </summary>
        private int GetPacketNumberLength()
        {
            int length;
            // The thresholds are the largest values that fit in 1, 2, 3 and 4 bytes: 256 needs 2
            // bytes, and numbers above 4294967295 give -1.
            if (PacketNumber <= 255)
            {
                length = 1;
            }
            else if (PacketNumber <= 65535)
            {
                length = 2;
            }
            else if (PacketNumber <= 16777215)
            {
                length = 3;
            }
            else if (PacketNumber <= 4294967295L)
            {
                length = 4;
            }
            else
            {
                length = -1;
            }
            return length;
        }

        /// <summary>
        /// Encodes the payload.
        /// </summary>
        private byte[] EncodeFrames()
        {
            QuicBuffer buffer = new QuicBuffer();
            // Frames must be non-null here, so at least one AddFrame call has to come before
            // protection. Each frame writes itself, in list order, into a fresh QuicBuffer, and
            // buffer.Q() of that buffer becomes the plaintext body.
            for (int i = 0; i < Frames.Count; i++)
            {
                Frame frame = (Frame)Frames[i];
                frame.Write(buffer);
            }
            byte[] body = buffer.Q();
            return body;
        }
    }
}
