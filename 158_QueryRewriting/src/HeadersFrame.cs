/*
 * Builds and parses HTTP/2 HEADERS frames (type 1) and provides the HPACK header coding that
 * PushPromiseFrame also uses. Serialize encodes the owning stream's RequestHeaders against the
 * connection's InboundHeaderTable. Parse strips padding and priority fields, then decodes the
 * header block against the OutboundHeaderTable into an AssertionList of HeaderField items.
 * EncodeHeaders and DecodeHeaders change the dynamic tables as they go, so frames must be encoded
 * and decoded in the exact order they are sent or received.
 */
using QueryRewriting;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
    internal sealed class HeadersFrame : Http2Frame
    {
        /// <summary>
        /// Sets useHuffman, which Serialize passes to EncodeHeaders to choose Huffman-coded or
        /// plain literal strings.
        /// </summary>
        public void SetSendEndStream(bool value)
        {
            this.useHuffman = value;
        }

        public AssertionList Headers()
        {
            AssertionList result = this.headers;
            return result;
        }

        /// <summary>
        /// Flag 1 is END_STREAM, 4 is END_HEADERS and 32 is PRIORITY; MarkEndStream and
        /// MarkEndHeaders set these without clearing the other flags.
        /// </summary>
        public bool IsEndStream()
        {
            bool result = (this.Flags() & 1) == 1;
            return result;
        }

        public bool IsEndHeaders()
        {
            bool result = (this.Flags() & 4) == 4;
            return result;
        }

        public bool HasPriority()
        {
            bool result = (this.Flags() & 32) == 32;
            return result;
        }

        public void MarkEndStream()
        {
            SetFlags(this.Flags() | 1);
        }

        public void MarkEndHeaders()
        {
            SetFlags(this.Flags() | 4);
        }
        private bool useHuffman = true;
        private int padLength = 0;
        private int weight = 0;
        /// <summary>
        /// Filled by Parse when PRIORITY is set, and written back by Serialize under the same
        /// condition.
        /// </summary>
        private int streamDependency = 0;
        private AssertionList headers = new AssertionList();
        private Http2Stream stream = null;

        public HeadersFrame(Http2Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Returns true for names in ConnectionHeaders, compared case-insensitively, and for "te"
        /// with any value other than "trailers"; every other header, including "te: trailers",
        /// gives false.
        /// </summary>
        public static bool IsConnectionSpecificHeader(string name, string value)
        {
            for (int i = 0; i < ConnectionHeaders.Length; i++)
            {
                if (StringHelper.EqualsIgnoreCase(name, ConnectionHeaders[i]))
                {
                    return true;
                }
                if (StringHelper.EqualsIgnoreCase(name, "te") && !StringHelper.EqualsIgnoreCase(value, "trailers"))
                {
                    return true;
                }
            }
            return false;
        }

        public override byte[] Serialize()
        {
            FrameBuffer buffer = new FrameBuffer();
            // Padding is written only when padLength was set by Parse, and the dependency and
            // weight only when the PRIORITY flag is already set.
            if (this.padLength > 0)
            {
                buffer.PutInt8(this.padLength);
                SetFlags(this.Flags() | 8);
            }
            if (HasPriority())
            {
                buffer.PutInt32(this.streamDependency);
                buffer.PutInt8(this.weight);
            }
            // The connection's DebugLabel is passed as the comma-separated list of header names
            // that are never indexed; an empty label marks no names.
            buffer.PutBytes(EncodeHeaders(this.useHuffman, this.stream.RequestHeaders, this.stream.Connection().InboundHeaderTable(), this.stream.Connection().DebugLabel()));
            if (this.padLength > 0)
            {
                buffer.PutBytes(new byte[this.padLength]);
            }
            SetFrameType(1);
            SetPayload(buffer.ToArray());
            byte[] result = base.Serialize();
            return result;
        }

        public override void Parse(byte[] frame)
        {
            base.Parse(frame);
            FrameBuffer buffer = new FrameBuffer(this.Payload());
            byte[] block;
            if ((this.Flags() & 8) == 8)
            {
                this.padLength = buffer.GetByte() & 255;
                // The pad length is compared with the whole payload length; a value equal to it or
                // greater throws PROTOCOL_ERROR.
                if (this.padLength >= PayloadLength())
                {
                    throw new As4Exception(1, "PROTOCOL_ERROR: Received HeadersFrame has padLength greater than dataLength");
                }
            }
            if (HasPriority())
            {
                this.streamDependency = buffer.GetInt32();
                this.weight = buffer.GetByte() & 255;
            }
            block = buffer.GetRemainingBytes();
            // The trailing padLength bytes are left out of the header block.
            this.headers = DecodeHeaders(block, 0, block.Length - this.padLength, this.stream);
        }

        /// <summary>
        /// Encodes an HPACK prefixed integer. Values below 2^prefixBits - 1 fit in the first byte.
        /// Larger values fill the prefix, then continue in 7-bit groups, low group first, with 128
        /// marking that more follow. For example, 1337 with 5 bits gives 31, then 1306 becomes 154
        /// (26 + 128), then 10. The bits above the prefix are left 0 for the caller to OR in.
        /// </summary>
        public static byte[] EncodeInteger(int value, int prefixBits)
        {
            ByteBuffer buffer = new ByteBuffer();
            int maxPrefix = (1 << prefixBits) - 1;
            // A value equal to the maximum also takes the long form, so 31 with 5 bits encodes as
            // 31, 0.
            if (value < maxPrefix)
            {
                buffer.Append((byte)(value & 255));
            }
            else
            {
                buffer.Append((byte)(maxPrefix & 255));
                value -= maxPrefix;
                while (value >= 128)
                {
                    buffer.Append((byte)(value % 128 + 128 & 255));
                    value /= 128;
                }
                buffer.Append((byte)(value & 255));
            }
            byte[] result = buffer.ToArray();
            return result;
        }

        /// <summary>
        /// Reverses EncodeInteger. It masks the representation bits off the first byte. If all
        /// prefix bits are 1, it adds each following byte's low 7 bits at increasing 7-bit shifts
        /// until a byte lacks 128. For example, 31, 154, 10 gives 31 + 26 + 10 * 128 = 1337.
        /// </summary>
        public static int DecodeInteger(FrameBuffer buffer, int prefixBits)
        {
            int maxPrefix = (1 << prefixBits) - 1;
            int value = buffer.GetByte() & 255 & maxPrefix;
            if (value >= maxPrefix)
            {
                int shift = 0;
                int next;
                do
                {
                    next = buffer.GetByte() & 255;
                    value += (next & 127) * (1 << shift);
                    shift += 7;
                }
                while ((next & 128) == 128);
            }
            return value;
        }

        /// <summary>
        /// Encodes each header in the shortest form the table allows. A full name-and-value match
        /// becomes one indexed field; a name match becomes an indexed name plus a literal value;
        /// otherwise both name and value are literals. Names are lower-cased first, and names
        /// listed in sensitiveNames are never added to the table.
        /// </summary>
        public static byte[] EncodeHeaders(bool huffman, AssertionList headers, HeaderTable table, string sensitiveNames)
        {
            string[] sensitive = sensitiveNames.Length > 0 ? StringHelper.Split(sensitiveNames, ",", true) : new string[0];
            FrameBuffer buffer = new FrameBuffer();
            for (int n = 0; n < headers.Count; n++)
            {
                bool neverIndex = false;
                string name = ((HeaderField)headers[n]).Name().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                string value = ((HeaderField)headers[n]).Value();
                for (int i = 0; i < sensitive.Length; i++)
                {
                    if (StringHelper.EqualsIgnoreCase(name, sensitive[i]))
                    {
                        neverIndex = true;
                        break;
                    }
                }
                byte[] encoded;
                byte[] lengthPrefix;
                int index = table.IndexOf(new HeaderField(name, value));
                if (index != -1)
                {
                    // Indexed field: 128 plus a 7-bit-prefixed index.
                    encoded = EncodeInteger(index, 7);
                    encoded[0] |= 128;
                    buffer.PutBytes(encoded);
                }
                else
                {
                    index = table.IndexOfName(name);
                    if (index != -1)
                    {
                        // Sensitive names get a 4-bit-prefixed index with the top four bits
                        // cleared and are not added to the table; other names get a 6-bit prefix
                        // with 64 and are added below.
                        if (neverIndex)
                        {
                            encoded = EncodeInteger(index, 4);
                            encoded[0] &= 15;
                        }
                        else
                        {
                            encoded = EncodeInteger(index, 6);
                            encoded[0] |= 64;
                        }
                        buffer.PutBytes(encoded);
                    }
                    else
                    {
                        // A literal name follows: the lead byte is 0 for sensitive names and 64
                        // for names that will be indexed.
                        if (neverIndex)
                        {
                            buffer.PutByte(0);
                        }
                        else
                        {
                            buffer.PutByte(64);
                        }
                        // A Huffman string sets 128 on its length, which counts encoded bytes; a
                        // plain string uses its character count as the length.
                        if (huffman)
                        {
                            encoded = HuffmanCoder.Encode(name);
                            lengthPrefix = EncodeInteger(encoded.Length, 7);
                            lengthPrefix[0] |= 128;
                            buffer.PutBytes(lengthPrefix);
                            buffer.PutRange(encoded, 0, encoded.Length);
                        }
                        else
                        {
                            lengthPrefix = EncodeInteger(name.Length, 7);
                            buffer.PutBytes(lengthPrefix);
                            buffer.PutBytes(StringHelper.GetBytes(name));
                        }
                    }
                    if (huffman)
                    {
                        encoded = HuffmanCoder.Encode(value);
                        lengthPrefix = EncodeInteger(encoded.Length, 7);
                        lengthPrefix[0] |= 128;
                        buffer.PutBytes(lengthPrefix);
                        buffer.PutRange(encoded, 0, encoded.Length);
                    }
                    else
                    {
                        lengthPrefix = EncodeInteger(value.Length, 7);
                        buffer.PutBytes(lengthPrefix);
                        buffer.PutBytes(StringHelper.GetBytes(value));
                    }
                    // Every indexed entry is added to the table, and the table's maximum is set
                    // back to 4096 after each addition.
                    if (!neverIndex)
                    {
                        table.Add(name, value);
                        table.SetMaxSize(4096);
                    }
                }
            }
            byte[] result = buffer.ToArray();
            return result;
        }

        private static string ReadString(FrameBuffer buffer)
        {
            // The Huffman bit must be peeked before DecodeInteger consumes the byte and masks that
            // bit off.
            int first = buffer.PeekAt(buffer.Offset());
            bool huffman = (first & 128) == 128;
            int length = DecodeInteger(buffer, 7);
            string result;
            if (huffman)
            {
                result = HuffmanCoder.Decode(buffer.GetBytes(length));
            }
            else
            {
                result = StringHelper.GetString(buffer.GetBytes(length));
            }
            return result;
        }

        /// <summary>
        /// Decodes until the buffer offset plus offset reaches length, choosing the representation
        /// from the high bits of the first byte; every byte value falls into exactly one branch.
        /// Only forms starting with 64 add entries to the table. Size updates change the table
        /// limit without yielding a header.
        /// </summary>
        public static AssertionList DecodeHeaders(byte[] data, int offset, int length, Http2Stream stream)
        {
            HeaderTable table = stream.Connection().OutboundHeaderTable();
            AssertionList headers = new AssertionList();
            FrameBuffer buffer = new FrameBuffer(data);
            while (buffer.Offset() + offset < length)
            {
                int index = 0;
                string name = "";
                string value = "";
                int first = buffer.PeekAt(buffer.Offset());
                // Pattern 1xxxxxxx: an indexed field, taking both name and value from the table.
                if ((first & 128) == 128)
                {
                    index = DecodeInteger(buffer, 7);
                    name = table.Get(index).Name();
                    value = table.Get(index).Value();
                }
                else if ((first & 64) == 64)
                {
                    // Pattern 01xxxxxx: a literal that is added to the table. Exactly 64 means the
                    // name is also a literal, and its type byte is skipped before the name is
                    // read.
                    if (first != 64)
                    {
                        index = DecodeInteger(buffer, 6);
                        name = table.Get(index).Name();
                    }
                    else
                    {
                        buffer.GetByte();
                        name = ReadString(buffer);
                    }
                    value = ReadString(buffer);
                    table.Add(name, value);
                    // After each addition the table limit follows the connection's
                    // HeaderTableSize, which size updates may have changed.
                    table.SetMaxSize(stream.Connection().HeaderTableSize());
                }
                else if ((first & 240) == 16)
                {
                    // Pattern 0001xxxx: a never-indexed literal, which is not added to the table.
                    if (first != 16)
                    {
                        index = DecodeInteger(buffer, 4);
                        name = table.Get(index).Name();
                    }
                    else
                    {
                        buffer.GetByte();
                        name = ReadString(buffer);
                    }
                    value = ReadString(buffer);
                }
                else if ((first & 15) == first)
                {
                    // Pattern 0000xxxx: a literal without indexing, which is not added to the
                    // table.
                    if (first != 0)
                    {
                        index = DecodeInteger(buffer, 4);
                        name = table.Get(index).Name();
                    }
                    else
                    {
                        buffer.GetByte();
                        name = ReadString(buffer);
                    }
                    value = ReadString(buffer);
                }
                else if ((first & 32) == 32)
                {
                    // Pattern 001xxxxx: a table size update. The new size is stored on the
                    // connection and applied at once, and no header is emitted.
                    int tableSize = DecodeInteger(buffer, 5);
                    stream.Connection().SetHeaderTableSize(tableSize);
                    table.SetMaxSize(tableSize);
                    stream.Connection().LogMessage("HTTP/2 Headers frame received. SETTINGS_HEADER_TABLE_SIZE : " + tableSize + ".", "Info");
                    continue;
                }
                headers.Add(new HeaderField(name, value));
            }
            return headers;
        }
        /// <summary>
        /// IsConnectionSpecificHeader compares these names case-insensitively.
        /// </summary>
        private static string[] ConnectionHeaders = new string[] { "connection", "keep-alive", "proxy-connection", "transfer-encoding", "upgrade" };
    }
}
