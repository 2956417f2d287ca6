/*
 * Converts between raw bytes and packet objects held in a HeaderCollection. CreateBlock reads a
 * header byte and picks the packet class for its tag. DecodeRange walks a byte array, and
 * DecodeStream reads one packet from an IArmorReader; both rebuild bodies that may be split across
 * several length-prefixed chunks, then append them to the packet. EncodeRange does the reverse:
 * for each packet in an index range it writes a header byte, a length field and the body.
 * Malformed input raises PgpException 105, and a header whose tag has no packet raises 107.
 */
namespace Compression
{
    using System;

    internal sealed class BlockFactory
    {
        /// <summary>
        /// Bit 6 of the header byte selects new or old format and is stored on the packet. Tags
        /// outside 1 to 19 return null, which both decoders turn into error 107. Tags in range with
        /// no dedicated class, such as 15 or 16, get a plain Packet that carries the tag.
        /// </summary>
        public static Packet CreateBlock(byte d)
        {
            bool e = PacketUtil.IsBitSet(d, 6);
            int h = PacketUtil.GetPacketTag(d);
            Packet k = null;
            if ((h > 0) && (h < 20))
            {
                Packet l;
                switch (h)
                {
                    case 1:
                        l = new PublicKeyEncryptedSessionKeyPacket();
                        break;

                    case 11:
                        l = new LiteralDataPacket();
                        break;

                    case 8:
                        l = new CompressedDataPacket();
                        break;

                    case 3:
                        l = new SymmetricKeyEncryptedSessionKeyPacket();
                        break;

                    case 4:
                        l = new OnePassSignaturePacket();
                        break;

                    case 9:
                        l = new SymmetricEncryptedDataPacket();
                        break;

                    case 18:
                        l = new SymmetricEncryptedIntegrityPacket();
                        break;

                    case 5:
                        l = new SecretKeyPacket();
                        break;

                    case 7:
                        l = new SecretSubkeyPacket();
                        break;

                    case 14:
                        l = new PublicSubkeyPacket();
                        break;

                    case 6:
                        l = new PublicKeyPacket();
                        break;

                    case 2:
                        l = new SignaturePacket();
                        break;

                    case 17:
                        l = new AttributeData();
                        break;

                    case 12:
                        l = new MarkerBlock();
                        break;

                    case 10:
                        l = new ReferenceBlock();
                        break;

                    case 19:
                        l = new EndMarkerBlock();
                        break;

                    case 13:
                        l = new SpanBlock();
                        break;

                    default:
                        l = new Packet();
                        l.SetTag(h);
                        break;
                }
                l.SetNewFormat(e);
                k = l;
            }
            return k;
        }

        /// <summary>
        /// Any length of zero or below counts as empty.
        /// </summary>
        public static bool IsEmpty(Packet d)
        {
            bool e = d.GetLength() <= 0;
            return e;
        }

        /// <summary>
        /// Decodes the first h bytes of e, starting at offset 0.
        /// </summary>
        public static void DecodeAll(HeaderCollection d, byte[] e, int h)
        {
            DecodeRange(d, e, 0, h);
        }

        /// <summary>
        /// Decodes packets from e[h] up to but not including e[h + l] and adds each to d. A null
        /// array, or one shorter than h + l, is skipped without raising an error.
        /// </summary>
        public static void DecodeRange(HeaderCollection d, byte[] e, int h, int l)
        {
            int o = h + l;
            if (!((e == null) || (PacketUtil.GetArrayLength(e) < o)))
            {
                // p gathers one packet's body across its chunks and is cleared before each new
                // header. r holds one length octet plus up to four further length bytes.
                TextBuffer p = new TextBuffer();
                byte[] r = new byte[5];
                while (h < o)
                {
                    p.Clear();
                    byte s = e[h++];
                    // Bit 7 must be set on every header byte; otherwise the data is not at a
                    // packet boundary.
                    bool z7 = PacketUtil.IsBitSet(s, 7);
                    if (!z7)
                    {
                        throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                    }
                    Packet t = CreateBlock(s);
                    bool z8 = t != null;
                    if (!z8)
                    {
                        throw new PgpException(107, PacketUtil.GetErrorMessage(107));
                    }
                    do
                    {
                        if (t.IsNewFormat() && (h >= o))
                        {
                            throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                        }
                        // Old-format packets carry their length type inside the header byte, so s
                        // is reused as the first length octet. New-format packets read a separate
                        // octet, which is why the h >= o check above is needed.
                        r[0] = t.IsNewFormat() ? e[h++] : s;
                        // The first call gives how many further length bytes follow. That count
                        // must fit in r's four spare slots and in the bytes left in the range.
                        int v = Packet.DecodeBodyLength(r, t.IsNewFormat(), true);
                        if ((v < 0) || (v > r.Length - 1) || (v > o - h))
                        {
                            throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                        }
                        for (int w = 0; w < v; w++)
                        {
                            r[w + 1] = e[h++];
                        }
                        int x = Packet.DecodeBodyLength(r, t.IsNewFormat(), false);
                        // A negative old-format length means the body has no stated size and runs
                        // to the end of the range.
                        bool z9 = !t.IsNewFormat() && (x < 0);
                        if (z9)
                        {
                            p.AppendArray(ArrayUtilities.Slice(e, h, o - h));
                            h = o;
                        }
                        else
                        {
                            if ((x < 0) || (x > o - h))
                            {
                                throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                            }
                            p.AppendArray(ArrayUtilities.Slice(e, h, x));
                            h += x;
                        }
                    }
                    while (t.IsNewFormat() && Packet.IsPartialLengthOctet(r[0]));
                    t.Append(p.GetBuffer(), p.GetLength());
                    d.Add(t);
                }
            }
        }

        /// <summary>
        /// Reads at most one packet from d and adds it to e. A first byte of zero or below,
        /// including end of stream, leaves e unchanged. The packet is added before its body is
        /// read, so e holds it even if a later read throws.
        /// </summary>
        public static void DecodeStream(IArmorReader d, HeaderCollection e)
        {
            Packet h = null;
            int l = 0;
            l = d.ReadByte();
            bool z36 = l > 0;
            if (z36)
            {
                byte o = (byte)(l & 255);
                bool z9 = PacketUtil.IsBitSet(o, 7);
                if (!z9)
                {
                    throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                }
                h = CreateBlock(o);
                bool z10 = h != null;
                if (!z10)
                {
                    throw new PgpException(107, PacketUtil.GetErrorMessage(107));
                }
                e.Add(h);
                byte[] p = new byte[5];
                // r is the transfer buffer, and each Read asks for at most 131072 bytes. s forces
                // another pass when a literal packet's header is not yet complete.
                byte[] r = new byte[131072];
                bool s = false;
                TextBuffer t = new TextBuffer();
                bool more;
                do
                {
                    if (h.IsNewFormat())
                    {
                        l = d.ReadByte();
                        if (l < 0)
                        {
                            throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                        }
                        p[0] = (byte)l;
                    }
                    else
                    {
                        p[0] = o;
                    }
                    int v = Packet.DecodeBodyLength(p, h.IsNewFormat(), true);
                    for (int w = 0; w < v; w++)
                    {
                        l = d.ReadByte();
                        if (l < 0)
                        {
                            throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                        }
                        p[w + 1] = (byte)l;
                    }
                    int x = Packet.DecodeBodyLength(p, h.IsNewFormat(), false);
                    // Packets for which HasPartialLength is true are streamed. Only their leading
                    // bytes are buffered here; the reader is handed to the packet, and the rest of
                    // the chunk is recorded through SetPendingLength.
                    if (h.HasPartialLength())
                    {
                        PacketStreamBase z = (PacketStreamBase)h;
                        bool lastBlock = false;
                        z.SetReader(d);
                        if (h.IsNewFormat())
                        {
                            // lastBlock is true when the octet is a partial-length octet, that is,
                            // when more chunks follow this one.
                            lastBlock = Packet.IsPartialLengthOctet(p[0]);
                            z.SetLastBlock(lastBlock);
                        }
                        if (h.GetTag() == 11)
                        {
                            LiteralDataPacket literal = (LiteralDataPacket)h;
                            if (lastBlock)
                            {
                                // The GetVersion() prefix is read only once. If earlier passes
                                // already buffered it, nothing is read and l is 0, so x is not
                                // reduced twice.
                                int buffered = t.GetLength();
                                if (buffered == 0)
                                {
                                    l = d.Read(r, z.GetVersion());
                                    if (l != z.GetVersion())
                                    {
                                        throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                                    }
                                    t.Append(r, z.GetVersion());
                                    buffered = l;
                                }
                                else
                                {
                                    l = 0;
                                }
                                x -= l;
                                int headerLength = literal.GetHeaderLength(t.GetBuffer());
                                int total = z.GetVersion() + headerLength;
                                // pending is how many bytes of this chunk lie past the literal
                                // header. Example: GetVersion() is 2, the header length is 10, and
                                // a 512-byte chunk arrives on an empty buffer. Then buffered is 2,
                                // x becomes 510, total is 12, pending is 500 and x is set to 10,
                                // so only the rest of the header is read here.
                                int pending = buffered + x - total;
                                if (pending < 0)
                                {
                                    // The header extends past this chunk, so the whole chunk is
                                    // buffered and the loop runs again for the next length octet.
                                    s = true;
                                }
                                else
                                {
                                    s = false;
                                    x = total - buffered;
                                    z.SetPendingLength(pending);
                                }
                            }
                            else if (t.GetLength() > 0)
                            {
                                // Earlier chunks already hold the prefix and part of the literal
                                // header, so this final chunk only supplies the rest of it.
                                s = false;
                                int headerEnd = z.GetVersion() + literal.GetHeaderLength(t.GetBuffer());
                                z.SetPendingLength(t.GetLength() + x - headerEnd);
                                x = headerEnd - t.GetLength();
                            }
                            else
                            {
                                // With nothing buffered yet, the prefix is read first so
                                // GetHeaderLength can inspect it. Pending is the chunk length
                                // minus the prefix and the header, and only the header bytes are
                                // read next.
                                l = d.Read(r, z.GetVersion());
                                if (l < z.GetVersion())
                                {
                                    throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                                }
                                z.SetPendingLength(x - z.GetVersion() - literal.GetHeaderLength(r));
                                x = literal.GetHeaderLength(r);
                                t.Append(r, z.GetVersion());
                            }
                        }
                        else
                        {
                            // Other streamed packets buffer only the GetVersion() prefix and leave
                            // the rest of the chunk pending.
                            z.SetPendingLength(x - z.GetVersion());
                            x = z.GetVersion();
                        }
                        // Reads exactly x bytes in pieces of up to 131072; an early end of stream
                        // counts as malformed input.
                        while (x > 0)
                        {
                            l = d.Read(r, (x != -1) && (x < 131072) ? x : 131072);
                            if (l <= 0)
                            {
                                throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                            }
                            t.Append(r, l);
                            x -= l;
                        }
                    }
                    else
                    {
                        // A length of -1 means read until the stream ends, which is accepted. For
                        // a stated length, ending early throws.
                        while ((x > 0) || (x == -1))
                        {
                            l = d.Read(r, (x != -1) && (x < 131072) ? x : 131072);
                            if (l <= 0)
                            {
                                if (x == -1)
                                {
                                    break;
                                }
                                throw new PgpException(105, PacketUtil.GetErrorMessage(105));
                            }
                            t.Append(r, l);
                            if (x != -1)
                            {
                                x -= l;
                            }
                        }
                    }
                    // Streamed packets stop after one pass unless s is set, leaving later chunks
                    // to the packet's reader. Other new-format packets keep looping while the
                    // length octet is partial.
                    more = s || (!h.HasPartialLength() && h.IsNewFormat() && Packet.IsPartialLengthOctet(p[0]));
                }
                while (more);
                // Bytes gathered over all passes are appended to the packet in one call.
                h.Append(t.GetBuffer(), t.GetLength());
            }
        }

        /// <summary>
        /// A null collection writes nothing; otherwise every packet is encoded in index order.
        /// </summary>
        public static void EncodeAll(HeaderCollection d, TextBuffer e)
        {
            bool h = !(d == null);
            if (h)
            {
                EncodeRange(d, 0, d.Count, e);
            }
        }

        /// <summary>
        /// Encodes packets at indices e up to but not including h into l; a null d writes nothing.
        /// </summary>
        public static void EncodeRange(HeaderCollection d, int e, int h, TextBuffer l)
        {
            TextBuffer o = new TextBuffer();
            for (int p = e; ((d != null) && (p < h)); ++p)
            {
                Packet r = (Packet)d[p];
                // Bit 7 is always set in the header byte. Bit 6 marks new format, which keeps the
                // tag in the low six bits.
                int s = 128;
                o.SetContent(r.GetBody(), r.GetLength());
                bool z14 = r.IsNewFormat();
                if (z14)
                {
                    s |= 64;
                    s |= r.GetTag() & 63;
                    l.AppendByte((byte)(s & 255));
                    Packet.WriteNewFormatLength(l, o.GetLength(), false);
                }
                else
                {
                    int t = 0;
                    // Old format keeps four tag bits in bits 2 to 5 and a length type in bits 0
                    // and 1: type 0 for one length byte, 1 for two, 2 for four. Example: tag 11
                    // with a 300-byte body gives 128 | 44 | 1 = 173, followed by a two-byte
                    // length.
                    s |= (r.GetTag() & 15) << 2;
                    bool z15 = o.GetLength() > 65535;
                    if (z15)
                    {
                        s |= 2;
                        t = 4;
                    }
                    else
                    {
                        bool z16 = o.GetLength() > 255;
                        if (z16)
                        {
                            s |= 1;
                            t = 2;
                        }
                        else
                        {
                            t = 1;
                        }
                    }
                    l.AppendByte((byte)(s & 255));
                    PacketUtil.WriteNumber(l, (long)o.GetLength(), t);
                }
                // The body follows the length field directly.
                l.Append(o.GetBuffer(), o.GetLength());
            }
        }
    }
}
