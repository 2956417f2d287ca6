/*
 * Converts between raw bytes and OpenPGP-style packet objects. CreateItem turns a header byte into
 * a packet of the class matching its tag. DecodeSegment and DecodeStream read headers, length
 * fields and bodies into an EntryList, and EncodeRange writes packets back out with fresh headers.
 * Both decoders use a five-byte header scratch array and call PacketBase.DecodeLength twice: first
 * for how many extra length bytes to read, then for the body length. New-format partial lengths
 * are handled by looping over chunks, while streamed packets get only their leading bytes buffered
 * and leave the rest in the source for the stream to read.
 */
using System;
namespace QueryRewriting {
    internal sealed class BlockCodec {
        /// <summary>
        /// Bit 6 of the header picks the new format and PgpUtil.GetPacketTag gives the tag; tags
        /// outside 1 to 19 return null, which both decoders turn into an exception.
        /// </summary>
        public static PacketBase CreateItem(byte header) {
            bool newFormat = PgpUtil.IsBitSet(header, 6);
            int tag = PgpUtil.GetPacketTag(header);
            if (tag <= 0 || tag >= 20) {
                return null;
            }
            PacketBase packet;
            switch (tag) {
            case 1:
                packet = new PublicKeyEncSessionPacket();
                break;
            case 11:
                packet = new DocumentSignature();
                break;
            case 8:
                packet = new CompressedPacket();
                break;
            case 3:
                packet = new SymmetricKeyEncSessionPacket();
                break;
            case 4:
                packet = new FourChunk();
                break;
            case 9:
                packet = new SymmetricEncDataPacket();
                break;
            case 18:
                packet = new SymmetricEncIntegrityPacket();
                break;
            case 5:
                packet = new SecretKeyPacket();
                break;
            case 7:
                packet = new SecretSubkeyPacket();
                break;
            case 14:
                packet = new PublicSubkeyPacket();
                break;
            case 6:
                packet = new PublicKeyPacket();
                break;
            case 2:
                packet = new SignaturePacket();
                break;
            case 17:
                packet = new PgpUserIdPacket();
                break;
            case 12:
                packet = new TwelveChunk();
                break;
            case 10:
                packet = new TenChunk();
                break;
            case 19:
                packet = new LengthPrefixedBlock();
                break;
            case 13:
                packet = new ThirteenChunk();
                break;
            // Only tags 15 and 16 reach here, giving a plain PacketBase that keeps its tag.
            default:
                packet = new PacketBase();
                packet.SetTag(tag);
                break;
            }
            // The decoders read IsNewFormat to decide whether a separate length byte follows the
            // header byte.
            packet.SetNewFormat(newFormat);
            return packet;
        }
        /// <summary>
        /// A body length of zero or less counts as empty.
        /// </summary>
        public static bool IsEmpty(PacketBase packet) {
            return packet.GetBodyLength() <= 0;
        }
        public static void DecodeBuffer(EntryList list, byte[] data, int length) {
            DecodeSegment(list, data, 0, length);
        }
        /// <summary>
        /// Decodes every packet in data from offset up to offset+count into list. If data is null
        /// or shorter than that range, it returns with nothing added; a malformed header throws
        /// after earlier packets were already added.
        /// </summary>
        public static void DecodeSegment(EntryList list, byte[] data, int offset, int count) {
            int end = offset + count;
            if (data == null || PgpUtil.GetLength(data) < end) {
                return;
            }
            ByteBuffer body = new ByteBuffer();
            // Byte 0 holds the first length byte and bytes 1 to 4 hold the extra length bytes.
            byte[] header = new byte[5];
            while (offset < end) {
                // Cleared per packet because all partial-length chunks of one packet are appended
                // into it.
                body.Clear();
                byte first = data[offset++];
                // Bit 7 must be set in every packet header byte.
                if (!PgpUtil.IsBitSet(first, 7)) {
                    throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                }
                PacketBase packet = CreateItem(first);
                if (packet == null) {
                    throw new PgpException(107, PgpUtil.GetErrorMessage(107));
                }
                bool more;
                do {
                    // New format keeps its length in the bytes after the header byte; old format
                    // encodes the length type in the header byte itself, so that byte is passed as
                    // byte 0.
                    if (packet.IsNewFormat()) {
                        if (offset >= end) {
                            throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                        }
                        header[0] = data[offset++];
                    }
                    else {
                        header[0] = first;
                    }
                    // The first call yields how many more length bytes follow, and they must fit
                    // both in header and in what is left of the segment.
                    int lengthBytes = PacketBase.DecodeLength(header, packet.IsNewFormat(), true);
                    if (lengthBytes < 0 || lengthBytes > header.Length - 1 || lengthBytes > end - offset) {
                        throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                    }
                    for (int k = 0; k < lengthBytes; k++) {
                        header[k + 1] = data[offset++];
                    }
                    int bodyLength = PacketBase.DecodeLength(header, packet.IsNewFormat(), false);
                    // A negative length in old format runs to the end of the segment; for example,
                    // with 40 bytes left, all 40 become the body and the outer loop stops.
                    if (!packet.IsNewFormat() && bodyLength < 0) {
                        body.Append(ByteUtil.CopyRange(data, offset, end - offset));
                        offset = end;
                    }
                    else {
                        if (bodyLength < 0 || bodyLength > end - offset) {
                            throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                        }
                        body.Append(ByteUtil.CopyRange(data, offset, bodyLength));
                        offset += bodyLength;
                    }
                    // A partial-length byte means another length header and chunk follow for the
                    // same packet, so the loop reads again and appends.
                    more = packet.IsNewFormat() && PacketBase.IsPartialLength(header[0]);
                }
                while (more);
                packet.SetBody(body.GetBytes(), body.GetLength());
                list.Add(packet);
            }
        }
        /// <summary>
        /// Reads exactly one packet from source and adds it to list before its body is read; a
        /// first read of zero or less returns with nothing added.
        /// </summary>
        public static void DecodeStream(IArmorEncoder source, EntryList list) {
            int value = source.ReadByte();
            if (value <= 0) {
                return;
            }
            byte first = (byte)(value & 255);
            if (!PgpUtil.IsBitSet(first, 7)) {
                throw new PgpException(105, PgpUtil.GetErrorMessage(105));
            }
            PacketBase packet = CreateItem(first);
            if (packet == null) {
                throw new PgpException(107, PgpUtil.GetErrorMessage(107));
            }
            list.Add(packet);
            byte[] header = new byte[5];
            // Each read is capped at 131072 bytes.
            byte[] chunk = new byte[131072];
            // Stays true while a partial-length tag 11 packet has not yet buffered its full
            // header, which forces another chunk header to be read.
            bool pending = false;
            ByteBuffer body = new ByteBuffer();
            do {
                if (packet.IsNewFormat()) {
                    value = source.ReadByte();
                    if (value < 0) {
                        throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                    }
                    header[0] = (byte)value;
                }
                else {
                    header[0] = first;
                }
                int lengthBytes = PacketBase.DecodeLength(header, packet.IsNewFormat(), true);
                for (int k = 0; k < lengthBytes; k++) {
                    value = source.ReadByte();
                    if (value < 0) {
                        throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                    }
                    header[k + 1] = (byte)value;
                }
                int remaining = PacketBase.DecodeLength(header, packet.IsNewFormat(), false);
                // Streamed packets buffer only their leading bytes into body, and SetRemaining
                // tells the stream how many body bytes it must still read from source itself.
                if (packet.IsStreamed()) {
                    IEncryptionStream stream = (IEncryptionStream)packet;
                    bool partial = false;
                    stream.SetSource(source);
                    if (packet.IsNewFormat()) {
                        partial = PacketBase.IsPartialLength(header[0]);
                        stream.SetPartial(partial);
                    }
                    if (packet.GetTag() == 11) {
                        DocumentSignature literal = (DocumentSignature)packet;
                        // The first chunk supplies GetVersion() bytes, and GetHeaderSize on them
                        // decides how much more to buffer. For example, with GetVersion() 1, a
                        // 512-byte chunk and header size 10, headerSize is 11 and excess is
                        // 1+511-11 = 501, so 10 more bytes are buffered and 501 are left to the
                        // stream.
                        if (partial) {
                            int buffered = body.GetLength();
                            if (buffered == 0) {
                                value = source.Read(chunk, stream.GetVersion());
                                if (value != stream.GetVersion()) {
                                    throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                                }
                                body.Write(chunk, stream.GetVersion());
                                buffered = value;
                            }
                            else {
                                value = 0;
                            }
                            remaining -= value;
                            int headerSize = stream.GetVersion() + literal.GetHeaderSize(body.GetBytes());
                            int excess = buffered + remaining - headerSize;
                            // If the chunk is too short for the header, all of its remaining bytes
                            // are buffered and the next pass reads another length header.
                            if (excess < 0) {
                                pending = true;
                            }
                            else {
                                pending = false;
                                remaining = headerSize - buffered;
                                stream.SetRemaining(excess);
                            }
                        }
                        else {
                            // With a fixed length, body gets GetVersion() bytes plus the header
                            // size read from them, and the stream gets the rest of the declared
                            // length.
                            value = source.Read(chunk, stream.GetVersion());
                            if (value < stream.GetVersion()) {
                                throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                            }
                            stream.SetRemaining(remaining - stream.GetVersion() - literal.GetHeaderSize(chunk));
                            remaining = literal.GetHeaderSize(chunk);
                            body.Write(chunk, stream.GetVersion());
                        }
                    }
                    else {
                        // Other streamed packets buffer only GetVersion() bytes.
                        stream.SetRemaining(remaining - stream.GetVersion());
                        remaining = stream.GetVersion();
                    }
                    while (remaining > 0) {
                        // Asks for the remaining count, or 131072 when more than that is left.
                        value = source.Read(chunk, remaining != -1 && remaining < 131072 ? remaining : 131072);
                        if (value <= 0) {
                            throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                        }
                        body.Write(chunk, value);
                        remaining -= value;
                    }
                }
                else {
                    // A length of -1 means read until the source returns zero or less.
                    while (remaining > 0 || remaining == -1) {
                        value = source.Read(chunk, remaining != -1 && remaining < 131072 ? remaining : 131072);
                        if (value <= 0) {
                            if (remaining == -1) {
                                break;
                            }
                            throw new PgpException(105, PgpUtil.GetErrorMessage(105));
                        }
                        body.Write(chunk, value);
                        if (remaining != -1) {
                            remaining -= value;
                        }
                    }
                }
            }
            while (pending || !packet.IsStreamed() && packet.IsNewFormat() && PacketBase.IsPartialLength(header[0]));
            packet.SetBody(body.GetBytes(), body.GetLength());
        }
        /// <summary>
        /// A null list writes nothing.
        /// </summary>
        public static void EncodeList(EntryList list, ByteBuffer output) {
            if (list == null) {
                return;
            }
            EncodeRange(list, 0, list.Count, output);
        }
        /// <summary>
        /// Writes the packets from start to end-1, each with a new header and one length field
        /// sized to its current body.
        /// </summary>
        public static void EncodeRange(EntryList list, int start, int end, ByteBuffer output) {
            ByteBuffer body = new ByteBuffer();
            for (int index = start; list != null && index < end; index++) {
                PacketBase packet = (PacketBase)list[index];
                // Bit 7 is always set; the new format adds bit 6 and the low six tag bits.
                int header = 128;
                body.Put(packet.GetBody(), packet.GetBodyLength());
                if (packet.IsNewFormat()) {
                    header |= 64;
                    header |= packet.GetTag() & 63;
                    output.WriteByte((byte)(header & 255));
                    PacketBase.WriteNewLength(output, body.GetLength(), false);
                }
                else {
                    int lengthBytes;
                    // Old format holds four tag bits in bits 2 to 5 and the length size in bits 0
                    // to 1. For a 300-byte body, 300 > 255, so bit 0 is set and a two-byte length
                    // of 300 follows.
                    header |= (packet.GetTag() & 15) << 2;
                    if (body.GetLength() > 65535) {
                        header |= 2;
                        lengthBytes = 4;
                    }
                    else if (body.GetLength() > 255) {
                        header |= 1;
                        lengthBytes = 2;
                    }
                    else {
                        lengthBytes = 1;
                    }
                    output.WriteByte((byte)(header & 255));
                    PgpUtil.WriteBigEndian(output, body.GetLength(), lengthBytes);
                }
                output.Write(body.GetBytes(), body.GetLength());
            }
        }
    }
}
