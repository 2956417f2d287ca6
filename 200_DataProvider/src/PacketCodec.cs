/*
 * Converts between raw OpenPGP packet bytes and PacketBase objects. CreateCodec turns a header
 * byte into an empty packet of the matching class and records whether the header is new-format.
 * ReadPackets frames every packet in a byte array, joins its body chunks and hands them to the
 * packet. DecodeStream does the same for one packet read from an InputStream, leaving long bodies
 * of streaming packets unread behind the stream. EncodeRange goes the other way, and all of these
 * branch on IsComplete, which carries the new-format flag set by CreateCodec.
 */
namespace DataProvider
{
    using System;

    internal sealed class PacketCodec
    {
        /// <summary>
        /// Bit 6 of the header selects the new format, and the tag from GetPacketTag must lie in
        /// 1..19. Each listed tag gets its own packet class, and callers raise error 107 when null
        /// comes back.
        /// </summary>
        public static PacketBase CreateCodec(byte header)
        {
            bool newFormat = PgpUtility.IsBitSet(header, 6);
            int tag = PgpUtility.GetPacketTag(header);
            PacketBase result;
            // Tag 0 and tags of 20 or more have no packet class here, so null is returned without
            // reaching the switch.
            if (tag <= 0 || tag >= 20)
            {
                result = null;
            }
            else
            {
                PacketBase packet = null;
                switch (tag)
                {
                    case 1:
                        packet = new PublicKeyEncryptedSessionKeyPacket();
                        break;
                    case 11:
                        packet = new LinearCodec();
                        break;
                    case 8:
                        packet = new CompressedDataPacket();
                        break;
                    case 3:
                        packet = new SymmetricKeyEncryptedSessionKeyPacket();
                        break;
                    case 4:
                        packet = new CodecType4();
                        break;
                    case 9:
                        packet = new SymmetricEncryptedDataPacket();
                        break;
                    case 18:
                        packet = new SymmetricEncryptedIntegrityPacket();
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
                        packet = new CodecType17();
                        break;
                    case 12:
                        packet = new CodecType12();
                        break;
                    case 10:
                        packet = new CodecType10();
                        break;
                    case 19:
                        packet = new CodecType19();
                        break;
                    case 13:
                        packet = new CodecType13();
                        break;
                    // Within the accepted range only tags 15 and 16 reach this case, and the
                    // generic PacketBase is the only packet given its tag through SetTag.
                    default:
                        packet = new PacketBase();
                        packet.SetTag(tag);
                        break;
                }
                // IsComplete reports this flag from here on. True means the length bytes follow
                // the header byte; false means the length type sits in the header byte itself.
                packet.SetComplete(newFormat);
                result = packet;
            }
            return result;
        }

        /// <summary>
        /// True when GetPath, the count EncodeRange passes along with BuildBytes, is zero or
        /// negative.
        /// </summary>
        public static bool IsEmpty(PacketBase packet)
        {
            bool result = packet.GetPath() <= 0;
            return result;
        }

        /// <summary>
        /// Parses the first length bytes of data, starting at offset 0.
        /// </summary>
        public static void ReadPackets(ItemList packets, byte[] data, int length)
        {
            ReadPackets(packets, data, 0, length);
        }

        /// <summary>
        /// Packets are added in input order. Truncation or a bad header throws ArchiveException 105
        /// and an unknown tag throws 107; packets parsed before the failure stay in the list.
        /// </summary>
        public static void ReadPackets(
            ItemList packets,
            byte[] data,
            int offset,
            int length
        )
        {
            int end = offset + length;// end of value
            // A null array, or one shorter than offset plus length, makes the call return without
            // adding anything and without an exception.
            bool check = (data == null) || (PgpUtility.SafeLength(data) < end);
            if (check)
            {
                return;
            }
            // buffer and header are created once and reused for every packet; header holds the
            // lead byte plus up to four length bytes.
            TextBuilder buffer = new TextBuilder();
            byte[] header = new byte[5];
            while (offset < end)
            {
                buffer.s();
                byte first = data[offset++];
                // Bit 7 of a packet's first byte must be set; a clear bit means the byte at this
                // position is not a packet header, so 105 is raised.
                check = PgpUtility.IsBitSet(first, 7);
                if (!check)
                {
                    throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                }
                PacketBase packet = CreateCodec(first);
                check = packet != null;
                if (!check)
                {
                    throw new ArchiveException(107, PgpUtility.GetErrorMessage(107));
                }
                // Each pass reads one length header and one body chunk. Only new-format packets
                // whose length byte is a partial-length header take further passes.
                do
                {
                    // A new-format packet needs at least one length byte after its tag byte.
                    if (packet.IsComplete() && offset >= end)
                    {
                        throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                    }
                    // For the old format the length type lives in the tag byte, so first is
                    // decoded again instead of reading another byte.
                    header[0] = packet.IsComplete() ? data[offset++] : first;
                    // The first DecodeLength call counts the length bytes still to read after
                    // header[0]. More than four would overrun header, and more than what is left
                    // would read past end; both are rejected.
                    int extraBytes = PacketBase.DecodeLength(header, packet.IsComplete(), true);
                    if (extraBytes < 0 || extraBytes > header.Length - 1 || extraBytes > end - offset)
                    {
                        throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                    }
                    for (int index = 0; index < extraBytes; index++)
                    {
                        header[index + 1] = data[offset++];
                    }
                    int bodyLength = PacketBase.DecodeLength(header, packet.IsComplete(), false);
                    // A negative bodyLength is accepted only for an old-format packet, where the
                    // body runs to end. For a new-format packet it is an error, as is any length
                    // beyond the remaining bytes.
                    if (packet.IsComplete() || bodyLength >= 0)
                    {
                        if (bodyLength < 0 || bodyLength > end - offset)
                        {
                            throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                        }
                        buffer.p(StringHelper.yV(data, offset, bodyLength));
                        offset += bodyLength;
                    }
                    else
                    {
                        // The rest of the input becomes this packet's body and offset jumps to
                        // end, so no further packet is read.
                        buffer.p(StringHelper.yV(data, offset, (end - offset)));
                        offset = end;
                    }
                }
                while (packet.IsComplete() && PacketBase.IsPartialLengthHeader(header[0]));
                packet.AppendBytes(buffer.l(), buffer.x());
                packets.Add((object)packet);
            }
        }

        /// <summary>
        /// Reads at most one packet and adds it to packets; nothing happens when the first read
        /// result is zero or negative. The packet is added before its body is read, so after an
        /// exception the list already holds it.
        /// </summary>
        public static void DecodeStream(InputStream input, ItemList packets)
        {
            PacketBase packet = null;
            int value = 0;
            value = input.bQh();
            if (value > 0)
            {
                byte first = (byte)(value & 255);
                bool check = PgpUtility.IsBitSet(first, 7);
                if (!check)
                {
                    throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                }
                packet = CreateCodec(first);
                check = (packet != null);
                if (!check)
                {
                    throw new ArchiveException(107, PgpUtility.GetErrorMessage(107));
                }
                packets.Add((object)packet);
                byte[] header = new byte[5];
                // Bodies are read in slices of at most 131072 bytes through chunk.
                byte[] chunk = new byte[131072];
                // pending keeps the outer loop going while a tag-11 partial chunk has not yet
                // covered the expected leading bytes.
                bool pending = false;
                TextBuilder buffer = new TextBuilder();
                // The loop repeats while pending, or for a non-streaming new-format packet whose
                // last length byte is a partial-length header; later chunks of a streaming packet
                // are left to the stream.
                do
                {
                    if (packet.IsComplete())
                    {
                        value = input.bQh();
                        // A negative read result at any header byte counts as truncation and
                        // raises 105.
                        if (value < 0)
                        {
                            throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                        }
                        header[0] = (byte)value;
                    }
                    else
                    {
                        header[0] = first;
                    }
                    int extraBytes = PacketBase.DecodeLength(header, packet.IsComplete(), true);
                    for (int index = 0; index < extraBytes; index++)
                    {
                        value = input.bQh();
                        if (value < 0)
                        {
                            throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                        }
                        header[index + 1] = (byte)value;
                    }
                    int bodyLength = PacketBase.DecodeLength(header, packet.IsComplete(), false);
                    // Here the packet must be a BufferedPacketStream or the cast throws
                    // InvalidCastException. SetInput and SetRemaining leave the unread part of the
                    // body to the stream.
                    if (packet.IsPartialLength())
                    {
                        BufferedPacketStream stream = (BufferedPacketStream)packet;
                        bool partial = false;
                        stream.SetInput(input);
                        // Only a new-format packet can carry a partial-length header; for the old
                        // format partial stays false.
                        if (packet.IsComplete())
                        {
                            partial = PacketBase.IsPartialLengthHeader(header[0]);
                            stream.SetHeaderWritten(partial);
                        }
                        if (packet.GetText() == 11)
                        {
                            LinearCodec linear = (LinearCodec)packet;
                            if (partial)
                            {
                                // On the first pass nothing is buffered yet, so exactly
                                // GetFormatVersion bytes are read first. On later passes value is
                                // 0 and nothing is subtracted.
                                int buffered = buffer.x();
                                if (buffered == 0)
                                {
                                    value = input.ND(chunk, stream.GetFormatVersion());
                                    if (value != stream.GetFormatVersion())
                                    {
                                        throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                                    }
                                    buffer.H(chunk, stream.GetFormatVersion());
                                    buffered = value;
                                }
                                else
                                {
                                    value = 0;
                                }
                                bodyLength -= value;
                                int prefixLength = linear.x(buffer.l());
                                int expected = stream.GetFormatVersion() + prefixLength;
                                // Example: GetFormatVersion 6, first chunk length 512 and linear.x
                                // giving 10. After the 6 bytes bodyLength is 506, expected is 16
                                // and surplus is 6 + 506 - 16 = 496, so 10 more bytes are read and
                                // 496 are left for the stream.
                                int surplus = buffered + bodyLength - expected;
                                if (surplus < 0)
                                {
                                    // This chunk ends before the expected bytes are gathered, so
                                    // all of it is read and the outer loop takes the next length
                                    // header.
                                    pending = true;
                                }
                                else
                                {
                                    pending = false;
                                    bodyLength = expected - buffered;
                                    stream.SetRemaining(surplus);
                                }
                            }
                            else
                            {
                                // Example with a fixed length: bodyLength 500, GetFormatVersion 6
                                // and linear.x(chunk) 10 leave 484 for the stream. The loop below
                                // then reads the 10 bytes that follow the first 6.
                                value = input.ND(chunk, stream.GetFormatVersion());
                                if (value < stream.GetFormatVersion())
                                {
                                    throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                                }
                                stream.SetRemaining(bodyLength - stream.GetFormatVersion() - linear.x(chunk));
                                bodyLength = linear.x(chunk);
                                buffer.H(chunk, stream.GetFormatVersion());
                            }
                        }
                        else
                        {
                            // Other streaming packets keep only the first GetFormatVersion bytes;
                            // bodyLength 1000 with GetFormatVersion 16 reads 16 bytes and leaves
                            // 984 for the stream.
                            stream.SetRemaining(bodyLength - stream.GetFormatVersion());
                            bodyLength = stream.GetFormatVersion();
                        }
                        // Reads until bodyLength bytes are gathered; a read that returns nothing
                        // before that throws 105.
                        while (bodyLength > 0)
                        {
                            value = input.ND(chunk, 
                                (bodyLength != -1 && bodyLength < 131072) ? bodyLength : 131072);
                            if (value > 0)
                            {
                                buffer.H(chunk, value);
                                bodyLength -= value;
                            }
                            else
                            {
                                throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                            }
                        }
                    }
                    else
                    {
                        // Packets that are not streamed get their whole body read here. With
                        // bodyLength -1 reading stops at the first read that returns nothing,
                        // while a known length must be met in full or 105 is raised.
                        while ((bodyLength > 0) || (bodyLength == -1))
                        {
                            value = input.ND(chunk, 
                                (bodyLength != -1 && bodyLength < 131072) ? bodyLength : 131072);
                            if (value > 0)
                            {
                                buffer.H(chunk, value);

                                if (bodyLength != -1)
                                {
                                    bodyLength -= value;
                                }
                            }
                            else if (bodyLength == -1)
                            {
                                break;
                            }
                            else
                            {
                                throw new ArchiveException(105, PgpUtility.GetErrorMessage(105));
                            }
                        }
                    }
                }
                while (pending || (!packet.IsPartialLength() && packet.IsComplete() && PacketBase.IsPartialLengthHeader(header[0])));
                // All gathered bytes go to the packet in one call, after every chunk has been
                // read.
                packet.AppendBytes(buffer.l(), buffer.x());
            }
        }

        /// <summary>
        /// A null list writes nothing; otherwise every packet in it is written.
        /// </summary>
        public static void EncodeAll(ItemList packets, TextBuilder output)
        {
            bool check = (packets == null);
            if (check)
            {
                return;
            }
            EncodeRange(packets, 0, packets.Count, output);
        }

        /// <summary>
        /// Writes packets from start up to but not including end, each as a header byte, a length
        /// and the body. Bit 7 of the header byte is always set.
        /// </summary>
        public static void EncodeRange(ItemList packets, int start, int end, TextBuilder output)
        {
            TextBuilder body = new TextBuilder();
            for (int index = start; packets != null && index < end; index++)
            {
                int header = 128;
                PacketBase packet = (PacketBase)packets[index];
                body.C(packet.BuildBytes(), packet.GetPath());
                // New-format header: bit 6 is set and the tag fills the low six bits, followed by
                // the length from EncodeLength.
                if (packet.IsComplete())
                {
                    header |= 64;
                    header |= packet.GetText() & 63;
                    output.NH((byte)(header & 255));
                    PacketBase.EncodeLength(output, body.x(), false);
                }
                else
                {
                    // Old-format header: the tag's low four bits go into bits 2 to 5, and the low
                    // two bits pick 1, 2 or 4 length bytes by body size. Tag 8 with a 300-byte
                    // body gives 128 | 32 | 1 = 161 and a two-byte length.
                    int lengthSize = 0;
                    header |= (packet.GetText() & 15) << 2;
                    if (body.x() > 65535)
                    {
                        header |= 2;
                        lengthSize = 4;
                    }
                    else if (body.x() > 255)
                    {
                        header |= 1;
                        lengthSize = 2;
                    }
                    else
                    {
                        lengthSize = 1;
                    }
                    output.NH((byte)(header & 255));
                    PgpUtility.AppendNumber(output, (long)body.x(), lengthSize);
                }
                output.H(body.l(), body.x());
            }
        }
    }
}
