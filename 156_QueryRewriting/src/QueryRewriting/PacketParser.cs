/*
 * Converts PGP packets between their wire form and Packet objects. CreatePacket turns a header
 * byte into an empty typed Packet. ReadPacketsFromBuffer walks a byte range packet by packet,
 * decoding each header and length and gathering every new-format partial chunk into one packet
 * before adding it to the list. ReadPacketsFromStream decodes a single packet from a
 * PacketInputStream; for packets reporting IsPartial it reads only a leading part and leaves the
 * rest in the stream. WritePacketRange goes the other way, emitting a header byte, a length field
 * and the body for each listed packet, and the format checks raise PgpException.
 */
namespace QueryRewriting {
    using System;
    internal sealed class PacketParser
    {
        /// <summary>
        /// Maps a header byte to an empty Packet subclass chosen by its tag, and returns null for
        /// tags outside 1..21 so that each caller can raise its own error; bit 7 is not checked
        /// here, so callers test it first.
        /// </summary>
        public static Packet CreatePacket(byte header)
        {
            // Bit 6 marks the new packet format; it is stored on the packet after the switch and
            // decides how both readers and the writer handle the length field.
            bool critical = PgpHelpers.IsBitSet(header, 6);
            int tag = PgpHelpers.GetPacketTagFromHeader(header);
            Packet packet;

            // Example: tag 0 or tag 22 returns null, which both readers turn into error 107.
            if ((tag <= 0) || (tag >= 22))
            {
                return null;
            }

            packet = null;
            switch (tag)
            {
                case 1:
                    packet = new PublicKeyEncryptedSessionPacket();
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
                    packet = new EncryptedDataPacket();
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
                    packet = new UserAttributePacket();
                    break;
                case 12:
                    packet = new TrustPacket();
                    break;
                case 10:
                    packet = new MarkerPacket();
                    break;
                case 19:
                    packet = new ByteValuePacket();
                    break;
                case 13:
                    packet = new UserIdPacket();
                    break;
                case 20:
                    packet = new AeadEncryptedDataPacket();
                    break;
                case 21:
                    packet = new PaddingPacket();
                    break;
                // Tags 15 and 16 have no case and land here, keeping the tag on a generic Packet.
                default: 
                    packet = new Packet();
                    packet.SetTag(tag);   // unknown tag
                    break;
            }

            packet.SetNewPacket(critical);

            return packet;
        }

        /// <summary>
        /// True when the packet reports a length of zero or less.
        /// </summary>
        public static bool HasNoContent(Packet header)
        {
            return (header.GetLength() <= 0);
        }

        /// <summary>
        /// Parses size bytes starting at offset 0 of data.
        /// </summary>
        public static void ReadPackets(ObjectList2 pkttop, byte[] data, int size)
        {
            ReadPacketsFromBuffer(pkttop, data, 0, size);
        }

        /// <summary>
        /// Parses every packet in a from offset i up to i + j and appends each to pkttop. Nothing
        /// is added when a is null or shorter than i + j, while a packet that runs past the end of
        /// the range throws instead.
        /// </summary>
        public static void ReadPacketsFromBuffer(ObjectList2 pkttop, byte[] a, int i, int j)
        {
            int b = i + j;
            TextBuilder2 dataCollector;
            byte[] dt;
            byte dc;
            Packet p;
            long x;
            int ccs;
            long ds;

            if (a == null)
            {
                return;
            }

            if (PgpHelpers.SafeLength(a) < b)
            {
                return;
            }
            
            dataCollector = new TextBuilder2();
            dt = new byte[5];

            // Each pass consumes one whole packet: its header byte, then one or more length and
            // body chunks.
            while (i < b)
            {
                dataCollector.c();
                
                dc = a[i++];
                // Bit 7 must be set in every packet header byte.
                if (!PgpHelpers.IsBitSet(dc, 7))
                {
                    throw new PgpException(105, PgpHelpers.GetErrorText(105));
                }

                p = CreatePacket(dc);

                if (p == null)
                {
                    throw new PgpException(107, PgpHelpers.GetErrorText(107));
                }
                
                // retrieve length bytes
                do
                {
                    // A new-format length needs at least one more byte; the old format keeps its
                    // length type in the header byte, so nothing needs to be read yet.
                    if (p.IsNewPacket() && (i >= b))
                    {
                        throw new PgpException(105, PgpHelpers.GetErrorText(105));
                    }

                    // dt[0] holds the byte that ReadBodyLength inspects first: a fresh length byte
                    // for the new format, the header byte itself for the old format.
                    dt[0] = p.IsNewPacket() ? a[i++] : dc;
                    
                    // With true, ReadBodyLength yields how many further length bytes follow dt[0];
                    // that count must fit the four free slots of dt and the bytes left in the
                    // range. Example: x = 2 with only one byte left throws 105.
                    x = Packet.ReadBodyLength(dt, p.IsNewPacket(), true);
                    if ((x < 0) || (x > dt.Length - 1) || (x > b - i))
                    {
                        throw new PgpException(105, PgpHelpers.GetErrorText(105));
                    }

                    for (ccs = 0; ccs < x; ++ccs)
                    {
                        dt[ccs + 1] = a[i++];
                    }

                    // With false it decodes the body length from dt; values above Int32.MaxValue
                    // are rejected because the body is gathered in memory and later cast to int.
                    ds = Packet.ReadBodyLength(dt, p.IsNewPacket(), false);
                    if (ds > Int32.MaxValue)
                    {
                        throw new PgpException(105, "Cannot decode PGP Packet: packets larger than 2GB are not supported in memory mode.");
                    }

                    // Only the old format may use a negative length; a negative new-format value
                    // falls to the check below and throws.
                    if (!p.IsNewPacket() && (ds < 0))
                    {
                        // indeterminate length: the rest of the buffer belongs to this packet
                        dataCollector.U(StringHelper2.W(a, i, b - i));
                        i = b;  // drive to end of inner loop
                    }
                    else
                    {
                        // The body must lie entirely within the range, which also makes the int
                        // cast below hold.
                        if ((ds < 0) || (ds > b - i))
                        {
                            throw new PgpException(105, PgpHelpers.GetErrorText(105));
                        }

                        dataCollector.U(StringHelper2.W(a, i, (int) ds));
                        i += (int) ds;
                    }

                    // if there are more chunks, don't add the parent packets
                    // because we will add oodles of partial packets
                } while (p.IsNewPacket() && Packet.IsPartialLength(dt[0]));

                // After the last chunk, the first whose length byte is not partial, every chunk
                // body goes to the single packet p, so partial chunks never become separate list
                // entries.
                p.AppendBytes(dataCollector.Y(), dataCollector.S());
                pkttop.Add(p);
            }
            return;
        }

        /// <summary>
        /// Decodes one packet from the stream and adds it to pkttop; a first byte of 0 or end of
        /// stream (-1) adds nothing, and further packets need further calls.
        /// </summary>
        public static void ReadPacketsFromStream(PacketInputStream humungousDataStream, ObjectList2 pkttop)
        {
            Packet gfqPacket = null;
            int bf = 0;

            bf = humungousDataStream.ReadByte();

            if (bf > 0)
            {
                int ccs;
                byte dr = (byte)(bf & 0xff);
                long j;
                byte[] dt, databuf;
                bool flag;
                TextBuilder2 dataCollector;

                if (!PgpHelpers.IsBitSet(dr, 7))
                {
                    throw new PgpException(105, PgpHelpers.GetErrorText(105));
                }

                gfqPacket = CreatePacket(dr);

                if (gfqPacket == null)
                {
                    throw new PgpException(107, PgpHelpers.GetErrorText(107));
                }

                // The packet is listed before its body is read, so an exception later on leaves it
                // in pkttop.
                pkttop.Add(gfqPacket);

                dt = new byte[5];
                // Each read is capped at 0x20000 bytes, the size of this buffer.
                databuf = new byte[131072]; // 2^17
                // flag asks the outer loop for another pass when an intermediate literal chunk is
                // too short for the literal's leading fields.
                flag = false;
                dataCollector = new TextBuilder2();
                do
                {
                    if (gfqPacket.IsNewPacket())
                    {
                        bf = humungousDataStream.ReadByte();
                        
                        if (bf < 0)    // indicates EOF
                        {
                            throw new PgpException(105, PgpHelpers.GetErrorText(105));
                        }

                        dt[0] = (byte)bf;
                    }
                    else
                    {
                        dt[0] = dr;
                    }

                    // Same two-step length decoding as the buffer reader, except that each length
                    // byte read must not hit end of stream.
                    j = Packet.ReadBodyLength(dt, gfqPacket.IsNewPacket(), true);
                    ccs = 0;

                    while (ccs < j)
                    {
                        bf = humungousDataStream.ReadByte();
                        
                        if (bf < 0)   // indicated EOF, this is a problem
                        {
                            throw new PgpException(105, PgpHelpers.GetErrorText(105));
                        }

                        dt[ccs + 1] = (byte)bf;
                        ccs++;
                    }

                    j = Packet.ReadBodyLength(dt, gfqPacket.IsNewPacket(), false);

                    // Packets reporting IsPartial must be BufferedPacketStream subclasses; they
                    // keep the stream through SetInput, so only a leading part is read now and
                    // SetRemaining records what is left unread.
                    if (gfqPacket.IsPartial())
                    {
                        BufferedPacketStream tad = (BufferedPacketStream) gfqPacket;
                        bool intermediate = false;
                        int bytesIn;
                        
                        tad.SetInput(humungousDataStream);
                        
                        if (gfqPacket.IsNewPacket())
                        {
                            // intermediate is true when the new-format length byte announces a
                            // partial chunk; the same value is passed to SetLastPacket.
                            intermediate = Packet.IsPartialLength(dt[0]);
                            tad.SetLastPacket(intermediate);
                        }

                        // Tag 11 is the LiteralDataPacket created by CreatePacket.
                        if (gfqPacket.GetTag() == 11)
                        {
                            LiteralDataPacket lit = (LiteralDataPacket) gfqPacket;

                            // With intermediate lengths the literal header is counted
                            // against the collected data to find how much body remains.
                            if (intermediate)
                            {
                                // On a first pass dataFieldsLen is zero, so the leading
                                // tad.GetPacketLength() bytes are read and collected; a later
                                // pass, with flag set, reads nothing new here.
                                int dataFieldsLen = dataCollector.S();
                                if (dataFieldsLen == 0)
                                {
                                    bytesIn = humungousDataStream.Read(databuf, tad.GetPacketLength());
                                    // it's better to be certain and cast to an int again because if our
                                    // buffer isn't long enough, we may overrun it
                                    if (bytesIn != (long) tad.GetPacketLength())
                                    {
                                        throw new PgpException(105, PgpHelpers.GetErrorText(105));
                                    }
                                    dataCollector.R(databuf, tad.GetPacketLength());
                                    dataFieldsLen = bytesIn;
                                }
                                else
                                {
                                    bytesIn = 0;
                                }

                                j -= (long) bytesIn;    // how much lefts in the special body?

                                int actualLen;
                                int len;
                                long adjLen;

                                actualLen = lit.GetPacketLength(dataCollector.Y());   // calc special literal body length
                                len = tad.GetPacketLength() + actualLen;            // how much data we know will be there
                                // Example: chunk length 512, tad.GetPacketLength() 6, actualLen
                                // 20: j becomes 506, len 26 and adjLen 6 + 506 - 26 = 486, so 20
                                // more bytes are read below and 486 are left as remaining.
                                adjLen = dataFieldsLen + j - len;       // add remaining know data length

                                // A negative adjLen means this chunk ends before len bytes, so
                                // flag keeps the outer loop going to read the next chunk length.
                                if (adjLen < 0)
                                {
                                    flag = true; 
                                }
                                else
                                {
                                    flag = false;
                                    
                                    j = len - dataFieldsLen;
                                    tad.SetRemaining(adjLen);
                                }
                            }
                            else
                            {
                                // Without intermediate lengths the whole body length j is known;
                                // the leading bytes are read first, and lit.GetPacketLength on
                                // them says how many more to collect.
                                bytesIn = humungousDataStream.Read(databuf, (int) tad.GetPacketLength());
                                if (bytesIn < tad.GetPacketLength())
                                {
                                    throw new PgpException(105, PgpHelpers.GetErrorText(105));
                                }
                                // Example: j 1000, tad.GetPacketLength() 6,
                                // lit.GetPacketLength(databuf) 10: remaining becomes 984 and j
                                // becomes 10.
                                tad.SetRemaining(j - tad.GetPacketLength() - lit.GetPacketLength(databuf));
                                j = lit.GetPacketLength(databuf);
                                dataCollector.R(databuf, (int) tad.GetPacketLength());                            
                            }
                            // now we go back to our regularly scheduled parsing routine!
                        }
                        else
                        {
                            // unknown length
                            tad.SetRemaining(j - tad.GetPacketLength());
                            // Only tad.GetPacketLength() bytes are collected now; the rest of j is
                            // left in the stream as remaining.
                            j = tad.GetPacketLength();
                        }

                        // Reads exactly j bytes in pieces of at most 0x20000; a read returning 0
                        // or less before that throws.
                        while (j > 0)
                        {
                            bytesIn = humungousDataStream.Read(databuf, (j != -1) && (j < 0x20000) ? ((int) j) : 0x20000);
                            if (bytesIn > 0)
                            {
                                dataCollector.R(databuf, bytesIn);
                                j -= bytesIn;
                            }
                            else
                            {
                                throw new PgpException(105, PgpHelpers.GetErrorText(105));
                            }
                        }
                    }
                    else    // we've got a straightforward parser
                    {
                        // and a few short packets at the end
                        while (j > 0 || (j == -1))
                        {
                            // With j == -1 (indeterminate length) reading goes on until Read
                            // returns nothing, then stops without error; a known j must be met in
                            // full.
                            ccs = humungousDataStream.Read(databuf, (j != -1) && (j < 0x20000) ? ((int) j) : 0x20000);
                            if (ccs > 0)
                            {
                                dataCollector.R(databuf, ccs);
                                
                                if (j != -1)
                                {
                                    j -= ccs;
                                }
                            }
                            else
                            {
                                if (j == -1)
                                {
                                    break;
                                }

                                throw new PgpException(105, PgpHelpers.GetErrorText(105));
                            }
                        }
                    }
                } while (flag || (!gfqPacket.IsPartial() && gfqPacket.IsNewPacket() && Packet.IsPartialLength(dt[0])));
                
                // Non-partial new-format packets loop while the chunk length byte is partial, so
                // all chunks land in this one packet.
                gfqPacket.AppendBytes(dataCollector.Y(), dataCollector.S());
            }
            return;
        }

        /// <summary>
        /// A null list writes nothing; otherwise every packet in it is written, in order.
        /// </summary>
        public static void WritePackets(ObjectList2 pkttop, TextBuilder2 serialStream)
        {
            if (pkttop == null)
            {
                return;
            }

            WritePacketRange(pkttop, 0, pkttop.Count, serialStream);
        }

        /// <summary>
        /// Writes the packets from index cDS up to but excluding a2; a null pkttop writes nothing.
        /// </summary>
        public static void WritePacketRange(ObjectList2 pkttop, int cDS, int a2, TextBuilder2 serialStream)
        {
            TextBuilder2 packetWriter = new TextBuilder2();
            int bf;
            for (bf = cDS; ((pkttop != null) && (bf < a2)); ++bf)
            {
                Packet MEM = (Packet) pkttop[bf];
                int dr = 0x80;  // bit 7 is always set
                packetWriter.t(MEM.GetBytes(), MEM.GetLength());
                
                if (MEM.IsNewPacket())
                {
                    // New format: 0xC0 plus the six-bit tag, then the length as encoded by
                    // WriteBodyLength. Example: tag 11 gives header 0xCB.
                    dr |= 0x40;
                    dr |= (MEM.GetTag() & 0x3f);

                    serialStream.N((byte)(dr & 0xff));
                    Packet.WriteBodyLength(serialStream, packetWriter.S(), false);
                }
                else
                {
                    int Bytes;

                    // Old format: the tag sits in bits 2 to 5, so only its low four bits fit, and
                    // the length type goes in bits 0 to 1.
                    dr |= (MEM.GetTag() & 0xf) << 2;
                    // The length field takes the smallest of 1, 2 or 4 bytes. Example: a 300-byte
                    // body sets type 1 and writes 300 in two bytes, so tag 2 gives header 0x80 |
                    // 0x08 | 0x01 = 0x89.
                    if (packetWriter.S() > 65535)
                    {
                        dr |= 0x2;
                        Bytes = 4;
                    }
                    else if (packetWriter.S() > 255)
                    {
                        dr |= 0x1;
                        Bytes = 2;
                    }
                    else
                    {
                        Bytes = 1;
                    }

                    serialStream.N((byte) (dr & 0xff));
                    PgpHelpers.AppendBigEndianBytes(serialStream, packetWriter.S(), Bytes);
                }
                
                serialStream.R(packetWriter.Y(), packetWriter.S());
            }
            return;
        }
    }
}
