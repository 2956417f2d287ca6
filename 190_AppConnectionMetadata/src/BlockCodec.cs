/*
 * Turns raw bytes or a reader stream into typed packet objects, and writes packet lists back out
 * as bytes. CreateBlock reads the header byte's format bit and tag and picks the packet class. The
 * decoders then read the length field, gather the body into a ByteBuffer and call Parse. The
 * length comes from header bits in the old format, or from the bytes that follow in the new
 * format, possibly over several partial chunks. For encrypted packets DecodeStream buffers only a
 * leading prefix and records the remaining data length on the packet. The encoders build each
 * header from the tag and format flag.
 */
namespace App.ConnectionMetadata
{
    // Packet creation/parsing factory implementation.
    internal sealed class BlockCodec
    {
        public static MpiWriter CreateBlock(byte header)
        {
            // Bit 6 of the header marks the new packet format; it later decides how the length
            // field is read and written.
            bool newFormat = PacketHelper.IsBitSet(header, 6);
            int tag = PacketHelper.GetPacketTag(header);
            MpiWriter packet, result;
            // Only tags 1 to 19 are accepted; anything else, tag 0 included, yields null, which
            // both decoders turn into error 107.
            bool valid = tag > 0 && tag < 20;
            if (!valid)
            {
                result = null;
            }
            else
            {
                packet = null;
                int key = tag;
                switch (key)
                {
                    case 1:
                        packet = new PublicKeyEncryptedSessionKey();
                        break;
                    case 11:
                        packet = new LiteralDataPacket();
                        break;
                    case 8:
                        packet = new CompressedDataPacket();
                        break;
                    case 3:
                        packet = new SymmetricKeyEncryptedSessionKeyPacket();
                        break;
                    case 4:
                        packet = new OnePassSignaturePacket();
                        break;
                    case 9:
                        packet = new SymmetricEncryptedDataPacket();
                        break;
                    case 18:
                        packet = new SymmetricIntegrityProtectedDataPacket();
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
                        packet = new SmallBlock();
                        break;
                    case 12:
                        packet = new WideBlock();
                        break;
                    case 10:
                        packet = new ListBlock();
                        break;
                    case 19:
                        packet = new PairBlock();
                        break;
                    case 13:
                        packet = new MarkerBlock();
                        break;
                    // Tags in range with no class of their own (15 and 16) get a plain MpiWriter
                    // carrying the tag, so the tag is still kept.
                    default:
                        packet = new MpiWriter();
                        packet.SetTag(tag);
                        break;
                }
                // The format flag is stored on the packet because the length decoders and the
                // encoder all branch on IsNewFormat.
                packet.SetNewFormat(newFormat);
                result = packet;
            }
            return result;
        }

        public static bool IsEmpty(MpiWriter packet)
        {
            // A data length of zero or less counts as empty, so a negative length is also treated
            // as empty.
            bool empty = packet.GetDataLength() <= 0;
            return empty;
        }

        //
        // methods related to parsing packets
        //
        // read packets from input byte array
        public static void DecodeBlockList(PacketList packets, byte[] data, int length)
        {
            // Decodes from the start of the array; length is the byte count to read, not an end
            // index.
            BlockCodec.DecodeBlockRange(packets, data, 0, length);
        }
        // read packets from input byte array
        public static void DecodeBlockRange(PacketList packets, byte[] data, int offset, int length)
        {
            // end is exclusive: offset 3 and length 10 give end 13, and the array must hold at
            // least 13 bytes.
            int end = offset + length;
            ByteBuffer body;
            byte[] lengthBytes;
            byte header;
            MpiWriter packet;
            int extraCount, index, chunkLength;
            // A null array, or one shorter than end, decodes nothing and leaves packets unchanged
            // instead of throwing.
            bool ok = data != null && !(PacketHelper.GetLength(data) < end);
            if (!ok)
            {
                // empty input, ok
            }
            else
            {
                body = new ByteBuffer();
                // One body buffer is reused for every packet and cleared at the top of each pass;
                // lengthBytes holds the first length byte plus up to four extra bytes.
                lengthBytes = new byte[5];
                while (offset < end)
                {
                    body.Clear(); // reset buffer
                    header = data[offset++];
                    // a valid packet starts with the high bit set
                    ok = PacketHelper.IsBitSet(header, 7);
                    if (!ok)
                    {
                        throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                    }
                    // Each header starts a new packet; a null from CreateBlock means the tag is
                    // not supported.
                    packet = BlockCodec.CreateBlock(header);
                    ok = packet != null;
                    if (!ok)
                    {
                        throw new PgpException(107, PacketHelper.GetErrorMessage(107));
                    }
                    // Runs once for old-format packets and for new-format packets with a definite
                    // length. A new-format partial length repeats it, so every chunk is appended
                    // to the same body before Parse.
                    do
                    {
                        // read size from input
                        if (packet.IsNewFormat() && offset >= end)
                        {
                            throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                        }
                        // New format takes its length from the next byte, and each partial chunk
                        // has its own. Old format encodes the length type in the header byte, so
                        // the header is passed instead.
                        lengthBytes[0] = packet.IsNewFormat() ? data[offset++] : header;
                        // With true, DecodeLength reports how many extra length bytes follow; the
                        // check keeps that count inside lengthBytes (under 5) and inside the
                        // remaining input.
                        extraCount = MpiWriter.DecodeLength(lengthBytes, packet.IsNewFormat(), true);
                        if (extraCount < 0 || extraCount >= lengthBytes.Length || extraCount > end - offset)
                        {
                            throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                        }
                        for (index = 0; index < extraCount; index++)
                        {
                            lengthBytes[index + 1] = data[offset++];
                        }
                        // With false it returns the chunk length from the collected bytes; a
                        // negative old-format result is taken as an indeterminate length that runs
                        // to end.
                        chunkLength = MpiWriter.DecodeLength(lengthBytes, packet.IsNewFormat(), false);
                        if (!packet.IsNewFormat() && chunkLength < 0)
                        {
                            // copy remaining array into buffer
                            body.Append(ByteArrayUtilities.Slice(data, offset, end - offset));
                            // Setting offset to end also ends the outer loop, so nothing after an
                            // indeterminate-length packet is read.
                            offset = end; // done parsing
                        }
                        else
                        {
                            // read data for this chunk
                            if (chunkLength < 0 || chunkLength > end - offset)
                            {
                                // A new-format negative length, or a chunk longer than the input
                                // left, is rejected with error 105.
                                throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                            }
                            body.Append(ByteArrayUtilities.Slice(data, offset, chunkLength));
                            offset += chunkLength;
                        }
                    } while (packet.IsNewFormat() && MpiWriter.IsPartialLength(lengthBytes[0]));
                    // Parse sees only the joined body bytes, with every length header stripped
                    // out.
                    packet.Parse(body.GetBuffer(), body.GetLength());
                    // this packet is complete
                    packets.Add(packet);
                }
            }
        }

        /// <summary>
        /// Reads a single packet from the reader into packets; a first ReadByte result of zero or
        /// less reads nothing at all.
        /// </summary>
        public static void DecodeStream(IArmorReader reader, PacketList packets)
        {
            MpiWriter packet = null;
            int value = 0;
            value = reader.ReadByte();
            byte header;
            byte[] lengthBytes, chunk;
            bool needMore;
            ByteBuffer body;
            int extraCount, index, remaining;
            EncryptedPacketBase encrypted;
            bool partial;
            LiteralDataPacket literal;
            int buffered, headerLength, prefixLength, dataLength;
            // flag is reused throughout this method and often holds the negation of the test, so
            // most branches read as "if not (condition)".
            bool flag = value <= 0;
            if (!flag)
            {
                header = (byte)(value & 255);
                flag = PacketHelper.IsBitSet(header, 7);
                if (!flag)
                {
                    throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                }
                packet = BlockCodec.CreateBlock(header);
                flag = packet != null;
                if (!flag)
                {
                    throw new PgpException(107, PacketHelper.GetErrorMessage(107));
                }
                // The packet is added to the list before its body is read; Parse runs only after
                // the loop ends.
                packets.Add(packet);
                lengthBytes = new byte[5];
                // Body bytes pass through this 131072-byte buffer, never more than that per Read
                // call.
                chunk = new byte[131072];
                needMore = false;
                body = new ByteBuffer();
                do
                {
                    // New format reads a fresh length byte from the reader on each pass; old
                    // format reuses the header byte, whose low bits carry the length type.
                    flag = !packet.IsNewFormat();
                    if (!flag)
                    {
                        value = reader.ReadByte();
                        flag = value >= 0;
                        if (!flag)
                        {
                            throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                        }
                        lengthBytes[0] = (byte)value;
                    }
                    else
                    {
                        lengthBytes[0] = header;
                    }
                    // read size from input
                    extraCount = MpiWriter.DecodeLength(lengthBytes, packet.IsNewFormat(), true);
                    // Reads the extra length bytes that DecodeLength asked for; the stream ending
                    // before they arrive is error 105.
                    for (index = 0; index < extraCount; index++)
                    {
                        value = reader.ReadByte();
                        flag = value >= 0;
                        if (!flag)
                        {
                            throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                        }
                        lengthBytes[index + 1] = (byte)value;
                    }
                    // remaining is this chunk's length; the non-encrypted branch treats -1 as
                    // "read until the stream ends".
                    remaining = MpiWriter.DecodeLength(lengthBytes, packet.IsNewFormat(), false);
                    flag = !packet.IsEncrypted();
                    if (!flag)
                    {
                        // Encrypted packets are not buffered whole. After ReadHeader, only a
                        // leading prefix goes into body, and the rest of the length is recorded
                        // with SetDataLength.
                        encrypted = (EncryptedPacketBase)packet;
                        partial = false;
                        encrypted.ReadHeader(reader);
                        flag = !packet.IsNewFormat();
                        if (!flag)
                        {
                            // Only new-format packets can be partial; for old format partial stays
                            // false, so a literal packet takes the non-partial branches.
                            partial = MpiWriter.IsPartialLength(lengthBytes[0]);
                            encrypted.SetPartial(partial);
                        }
                        // Tag 11 has its own header whose length GetHeaderLength reads from the
                        // first bytes, so its prefix is GetVersion() bytes plus that header.
                        flag = !(packet.GetTag() == 11);
                        if (!flag)
                        {
                            literal = (LiteralDataPacket)packet;
                            flag = !partial; // isChunk
                            if (!flag)
                            {
                                // On the first partial chunk body is empty, so exactly
                                // GetVersion() bytes are read into it; on later chunks body
                                // already holds earlier bytes and nothing is read here.
                                buffered = body.GetLength();
                                flag = !(buffered == 0);
                                if (!flag)
                                {
                                    value = reader.Read(chunk, encrypted.GetVersion());
                                    flag = value == encrypted.GetVersion();
                                    if (!flag)
                                    {
                                        throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                                    }
                                    body.Append(chunk, encrypted.GetVersion());
                                    buffered = value;
                                }
                                else
                                {
                                    value = 0;
                                }
                                // remaining becomes the bytes left in this chunk after what was
                                // just read.
                                remaining -= value;
                                headerLength = literal.GetHeaderLength(body.GetBuffer());
                                prefixLength = encrypted.GetVersion() + headerLength;
                                // Example: GetVersion() 10, header length 6, chunk length 512
                                // gives buffered 10, remaining 502, prefix 16 and dataLength 496.
                                // remaining then becomes 6, so only the rest of the prefix is
                                // read.
                                dataLength = buffered + remaining - prefixLength;
                                flag = dataLength >= 0;
                                if (!flag)
                                {
                                    // The chunk ends before the prefix is complete. The whole
                                    // chunk is read into body below, and the loop repeats for the
                                    // next chunk, recomputing with the larger body.
                                    needMore = true;
                                }
                                else
                                {
                                    needMore = false;
                                    remaining = prefixLength - buffered;
                                    encrypted.SetDataLength(dataLength);
                                }
                            }
                            else if (body.GetLength() > 0)
                            {
                                // A final non-partial chunk after earlier partial ones: body
                                // already holds bytes, so the data length and the prefix bytes
                                // still missing come from its length.
                                needMore = false;
                                prefixLength = encrypted.GetVersion() + literal.GetHeaderLength(body.GetBuffer());
                                encrypted.SetDataLength(body.GetLength() + remaining - prefixLength);
                                remaining = prefixLength - body.GetLength();
                            }
                            else
                            {
                                // A single definite-length packet: read the GetVersion() bytes,
                                // take the header length from them, and leave remaining at just
                                // the header bytes.
                                value = reader.Read(chunk, encrypted.GetVersion());
                                flag = value >= encrypted.GetVersion();
                                if (!flag)
                                {
                                    throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                                }
                                encrypted.SetDataLength(remaining - encrypted.GetVersion() - literal.GetHeaderLength(chunk));
                                remaining = literal.GetHeaderLength(chunk);
                                body.Append(chunk, encrypted.GetVersion()); // not chunked, read whole thing
                            }
                        }
                        else
                        {
                            // Other encrypted packets keep only GetVersion() bytes in body, and
                            // the rest of the length becomes the data length.
                            encrypted.SetDataLength(remaining - encrypted.GetVersion());
                            remaining = encrypted.GetVersion();
                        }
                        // Reads the rest of the prefix in slices of at most 131072 bytes; a read
                        // of zero or less before it is done is error 105.
                        while (remaining > 0)
                        {
                            value = reader.Read(chunk, remaining != -1 && remaining < 131072 ? remaining : 131072);
                            flag = value <= 0;
                            if (!flag)
                            {
                                body.Append(chunk, value);
                                remaining -= value;
                            }
                            else
                            {
                                throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                            }
                        }
                    }
                    else
                    {
                        // Non-encrypted packets are read whole. A definite length must arrive in
                        // full, while -1 reads until the reader returns zero or less, which ends
                        // the loop normally.
                        while (remaining > 0 || remaining == -1)
                        {
                            value = reader.Read(chunk, remaining != -1 && remaining < 131072 ? remaining : 131072);
                            flag = value <= 0;
                            if (!flag)
                            {
                                body.Append(chunk, value);
                                flag = remaining == -1;
                                if (!flag)
                                {
                                    remaining -= value;
                                }
                            }
                            else
                            {
                                flag = !(remaining == -1);
                                if (!flag)
                                {
                                    break;
                                }
                                throw new PgpException(105, PacketHelper.GetErrorMessage(105));
                            }
                        }
                    }
                    // Loop again while the literal prefix is still incomplete, or for a
                    // non-encrypted new-format packet with a partial length byte; encrypted
                    // packets never repeat on a partial length alone.
                    flag = needMore || !packet.IsEncrypted() && packet.IsNewFormat() && MpiWriter.IsPartialLength(lengthBytes[0]);
                } while (flag);
                // create packet
                packet.Parse(body.GetBuffer(), body.GetLength());
            }
        }

        //
        // methods related to writing packets out into a buffer
        //
        public static void EncodeBlockList(PacketList packets, ByteBuffer output)
        {
            // A null list writes nothing; otherwise every packet is encoded in list order.
            bool hasPackets = !(packets == null);
            if (!hasPackets)
            {
                return;
            }
            BlockCodec.EncodeBlockRange(packets, 0, packets.Count, output);
        }

        /// <summary>
        /// Encodes packets[start] up to but not including packets[end], appending header, length
        /// and body for each to output.
        /// </summary>
        public static void EncodeBlockRange(PacketList packets, int start, int end, ByteBuffer output)
        {
            // One buffer is reused; SetContents replaces its contents with each packet's data and
            // data length.
            ByteBuffer body = new ByteBuffer();
            for (int index = start; ; index++)
            {
                bool done = packets == null || index >= end;
                if (done) break;
                MpiWriter packet = (MpiWriter)packets[index];
                // 128 sets bit 7, which every header needs and both decoders check.
                int header = 128;
                body.SetContents(packet.GetData(), packet.GetDataLength());
                int lengthSize;
                bool oldFormat = !packet.IsNewFormat();
                if (!oldFormat)
                {
                    // New format uses bit 6 plus a six-bit tag, followed by a length written by
                    // WriteNewFormatLength.
                    header |= 64;
                    header |= (packet.GetTag() & 63);
                    output.AppendByte((byte)(header & 255));
                    MpiWriter.WriteNewFormatLength(output, body.GetLength(), false);
                }
                else
                {
                    lengthSize = 0;
                    // Old format keeps four tag bits in bits 2 to 5, and its low two bits choose
                    // the length field: 0 for one byte, 1 for two, 2 for four.
                    header |= (packet.GetTag() & 15) << 2;
                    // Example: tag 11 with a 300-byte body gives header 128 | 44 | 1 = 173 and a
                    // two-byte length, since 300 is over 255 but not over 65535.
                    oldFormat = body.GetLength() <= 65535;
                    if (!oldFormat)
                    { // use 4 byte size
                        header |= 2;
                        lengthSize = 4;
                    }
                    else
                    {
                        oldFormat = body.GetLength() <= 255;
                        if (!oldFormat)
                        { // use 2 byte size
                            header |= 1;
                            lengthSize = 2;
                        }
                        else
                        {
                            // use 1 byte size
                            lengthSize = 1;
                        }
                    }
                    output.AppendByte((byte)(header & 255));
                    // The length is written in exactly lengthSize bytes, matching the type bits
                    // set above.
                    PacketHelper.WriteBigEndian(output, body.GetLength(), lengthSize);
                }
                // The body follows its header directly, with nothing between consecutive packets.
                output.Append(body.GetBuffer(), body.GetLength());
            }
        }
    }
}
