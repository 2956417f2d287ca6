namespace QueryRewriting {
    /// <summary>
    /// Forward-only reader over a byte array. It keeps a stack of open elements so it can tell when
    /// a constructed element has no more children, and it can copy every consumed byte into a
    /// nested capture.
    /// </summary>
    internal sealed class AsnParser : AsnCodecBase {
        private byte[] buffer = EmptyArrays.edg; // ASN.1 binary buffer
        private int position = 0; // offset of the current read position
        private int length = 0; // number of valid bytes in the buffer
        private AsnElement current = null; // innermost open element
        /// <summary>
        /// Stack of capture start offsets into rawData, one per pending BeginRawData call; the
        /// innermost capture is the last entry.
        /// </summary>
        private int[] rawDataStarts = null; // start points of the raw data being grabbed
        /// <summary>
        /// Non-null only while at least one capture is open. Read appends every consumed byte here.
        /// </summary>
        private BufferUtils rawData = null; // raw data receiver

        public AsnParser(byte[] data) {
            if (data == null) {
                data = EmptyArrays.edg;
            }
            // A null array is treated as empty, so the first read throws "no more ASN.1 data"
            // rather than a null reference error.
            this.SetInput(data, 0);
        }
        public AsnParser(byte[] data, int offset) {
            this.SetInput(data, offset);
        }
        private void EnsureAvailable(int count) {
            if (this.Remaining() < count) {
                throw new As4Exception(447, "CAsnParser: no more ASN.1 data to read.");
            }
        } // EnsureAvailable
        private int Remaining() {
            return length - position;
        } // Remaining
        private int PeekByte() {
            byte[] bytes = Peek(1);
            return bytes[0] & 255;
        } // PeekByte
        ///<summary>Read the specified number of bytes without moving the current position.</summary>
        private byte[] Peek(int count) {
            return PeekAt(0, count);
        } // Peek
        ///<summary>Read the specified bytes at an offset from the current position
        /// without moving the current position.</summary>
        private byte[] PeekAt(int offset, int count) {
            // Checks that offset + count bytes remain, so a header cut off by the end of the
            // buffer throws instead of reading past length.
            EnsureAvailable(offset + count);
            return StringHelper.L(buffer, position + offset, count);
        } // PeekAt
        ///<summary>Read the specified bytes at an offset from the current position.
        /// If there are not enough bytes left, the remaining bytes are used instead.</summary>
        private byte[] PeekAvailable(int offset, int count) {
            // Returns a short or empty array near the end of the buffer instead of throwing. The
            // indefinite-length scan relies on this to probe the tail in chunks.
            if (offset >= this.Remaining()) {
                return EmptyArrays.edg;
            }
            if (offset + count > this.Remaining()) {
                count = this.Remaining() - offset;
            }
            return PeekAt(offset, count);
        } // PeekAvailable
        ///<summary>Get the ASN.1 element's header information.</summary>
        ///<param name="offset">The offset to the current position for the element header.</param>
        ///<param name="headerLength">Return the length of the header in bytes.</param>
        ///<param name="contentLength">Return the length of the content data in bytes.</param>
        ///<param name="trailerLength">Return the length of the end-of-contents marker in bytes.</param>
        ///<remarks>It DOES NOT change the current position.</remarks>
        private void GetElementSize(int offset, int[] headerLength, int[] contentLength, int[] trailerLength) {
            byte[] header = PeekAt(offset, 2);
            int lengthByte = header[1] & 255;
            if (lengthByte < 128) {
                // Short form, where one length byte below 0x80 is the content length. For example,
                // 04 05 means a 2-byte header and 5 content bytes.
                headerLength[0] = 2;
                trailerLength[0] = 0;
                contentLength[0] = lengthByte;
            } else {
                int lengthBytes = lengthByte & 127;
                if (lengthBytes == 0) {
                    // special case for indefinite-length
                    headerLength[0] = 2;
                    // Indefinite length has no length bytes. The content ends with a two-byte 00
                    // 00 marker, counted here as the trailer.
                    trailerLength[0] = 2;
                    int childOffset = offset + 2;
                    if ((header[0] & 32) == 32) {
                        // constructed: add up the sizes of the children
                        byte[] next = PeekAt(childOffset, 2);
                        int[] childHeader = new int[1];
                        int[] childContent = new int[1];
                        int[] childTrailer = new int[1];
                        // Children are summed until an end-of-contents marker starts at the next
                        // child offset. Each child's own trailer is part of the parent's content
                        // length.
                        while (next[0] != 0 || next[1] != 0) {
                            // Reset on each pass because the recursive call adds into
                            // contentLength instead of assigning it.
                            childHeader[0] = 0;
                            childContent[0] = 0;
                            childTrailer[0] = 0;
                            GetElementSize(childOffset, childHeader, childContent, childTrailer);
                            int childSize = childHeader[0] + childContent[0] + childTrailer[0];
                            contentLength[0] += childSize;
                            childOffset += childSize;
                            next = PeekAt(childOffset, 2);
                        }
                    } else {
                        // primitive: scan for the 0x00, 0x00 terminator
                        byte[] chunk = PeekAvailable(childOffset, 128);
                        bool found = false;
                        while (!found) {
                            // Stops at length - 1 so chunk[i + 1] stays in range.
                            for (int i = 0; i < chunk.Length - 1; i++) {
                                if (chunk[i] == 0 && chunk[i + 1] == 0) {
                                    contentLength[0] += i;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found) {
                                if (chunk.Length < 2) {
                                    throw new As4Exception(446, "CAsnParser: Can not find the 0x00, 0x00.");
                                }
                                // Advances by one byte less than the chunk, so a 00 00 pair split
                                // across two chunks is still found in the next chunk.
                                contentLength[0] += chunk.Length - 1;
                                childOffset += chunk.Length - 1;
                                chunk = PeekAvailable(childOffset, 128);
                            }
                        }
                    }
                } else {
                    // The long-form value is read into an int, so at most 4 length bytes are
                    // accepted here. ReadLength accepts up to 8.
                    if (lengthBytes > 4) {
                        throw new As4Exception(446, "CAsnParser: Element is too long.");
                    }
                    header = PeekAt(offset, 2 + lengthBytes);
                    // Big-endian length bytes. For example, 82 01 2C gives lengthBytes = 2, header
                    // length 4 and content length 300.
                    int value = StringHelper.D(header, 2, lengthBytes);
                    headerLength[0] = 2 + lengthBytes;
                    trailerLength[0] = 0;
                    contentLength[0] = value;
                }
            }
        } // GetElementSize
        ///<summary>Get the total length of the current element.</summary>
        private int GetElementLength() {
            int[] headerLength = new int[1];
            int[] contentLength = new int[1];
            int[] trailerLength = new int[1];
            GetElementSize(0, headerLength, contentLength, trailerLength);
            // Header plus content plus the 00 00 trailer, if there is one. This is the number of
            // bytes that ReadRawElement consumes.
            return headerLength[0] + contentLength[0] + trailerLength[0];
        } // GetElementLength
        ///<summary>Skip the specified number of the bytes.</summary>
        private void Skip(int count) {
            // Goes through Read so that skipped bytes still count toward the open elements and
            // still land in a raw-data capture.
            Read(count);
        } // Skip
        ///<summary>Read one byte.</summary>
        private int ReadByte() {
            byte[] bytes = Read(1);
            return bytes[0] & 255;
        } // ReadByte
        ///<summary>Read the specified number of the bytes from the current
        /// position in the buffer.</summary>
        ///<remarks>If there are not enough bytes left in the buffer to read,
        /// an exception will be thrown.</remarks>
        private byte[] Read(int count) {
            EnsureAvailable(count);
            byte[] bytes = StringHelper.L(buffer, position, count);
            position += count;
            // Every consumed byte, including nested headers, is added to every open element.
            // HasMoreChildren compares this count against DeclaredLength, so reading around this
            // method would break child detection.
            AddReadToParents(count);
            if (rawData != null) {
                rawData.P(bytes);
            }
            return bytes;
        } // Read
        ///<summary>Read the bytes up to 2 consecutive bytes 0x00 and skip them.</summary>
        ///<remarks>It is used to find the end position of an indefinite-length element.</remarks>
        private byte[] ReadUntilEndOfContents() {
            // Scans from the current position for the first 00 00 pair. It returns the bytes
            // before the pair and consumes the pair as well.
            for (int i = position; i < length - 1; i++) {
                if (buffer[i] == 0 && buffer[i + 1] == 0) {
                    byte[] content = Read(i - position);
                    Skip(2);
                    return content;
                }
            }
            // Reached when no 00 00 pair exists before the end of the buffer. Nothing has been
            // consumed at that point.
            throw new As4Exception(446, "CAsnParser: Can not find the 0x00, 0x00.");
        } // ReadUntilEndOfContents
        ///<summary>Inform all parent elements that some more bytes have been read.</summary>
        private void AddReadToParents(int count) {
            // Walks from the innermost element up to the root, so a byte read inside nested
            // elements counts once for each enclosing element.
            for (AsnElement element = this.current; element != null; element = element.Parent) {
                element.ContentBytes += count;
            }
        } // AddReadToParents
        ///<summary>Allocate an object to save new ASN.1 element information.</summary>
        private AsnElement PushElement() {
            AsnElement element = new AsnElement();
            if (this.current == null) {
                this.current = element;
            } else {
                // Each element has at most one Child link, which always points at the next open
                // element down the stack.
                this.current.Child = element;
                element.Parent = this.current;
                this.current = element;
            }
            return element;
        } // PushElement
        ///<summary>Remove the last allocated ASN.1 element information object.</summary>
        private AsnElement PopElement() {
            if (this.current == null) {
                throw new As4Exception(446, "CAsnParser: no more element to pop.");
            }
            AsnElement element = this.current;
            this.current = this.current.Parent;
            if (this.current != null) {
                // Unlinks the popped element so its parent no longer points at a closed child.
                this.current.Child = null;
            }
            return element;
        } // PopElement
        ///<summary>Begins parsing the specified byte array at the specified offset.</summary>
        public void SetInput(byte[] data, int offset) {
            // The buffer is held as given, not copied, and length is always the full array length.
            // The offset only moves the read position.
            buffer = data;
            position = offset;
            length = data.Length;
        } // SetInput
        ///<summary>Determine whether the data at the current position is complete.</summary>
        public bool IsWellFormed() {
            try {
                if (this.Remaining() >= 2) {
                    int tag = PeekTag();
                    if ((tag & 32) == 32) {
                        // For a constructed element, only the header is required. The check passes
                        // when all long-form length bytes fit in the first 6 bytes, and the
                        // children may still be missing.
                        byte[] header = PeekAvailable(0, 6);
                        int lengthByte = header[1] & 255;
                        if ((lengthByte & 128) > 0) {
                            int lengthBytes = lengthByte & 127;
                            if (lengthBytes > header.Length - 2) {
                                return false;
                            }
                        }
                        return true;
                    }
                    // For a primitive element, the whole element, including any indefinite
                    // trailer, must already be present.
                    int total = this.GetElementLength();
                    if (this.Remaining() >= total) {
                        return true;
                    }
                }
                // Also reached with fewer than 2 bytes left. This is still complete when an open
                // definite-length element has no children left.
                if (!(this.current == null || this.current.IsIndefinite() || HasMoreChildren())) {
                    return true;
                }
            } catch (System.Exception) {
            }
            return false;
        } // IsWellFormed
        ///<summary>Get the current offset in the buffer.</summary>
        public int GetPosition() {
            return position;
        } // GetPosition
        ///<summary>Begins to grab all raw ASN.1 data in the current element.</summary>
        public void BeginRawData() {
            if (rawData == null) {
                rawData = new BufferUtils();
                rawDataStarts = new int[1];
            } else {
                // Nested captures push the current size of the shared buffer as their start. The
                // outermost capture starts at 0.
                int[] starts = new int[rawDataStarts.Length + 1];
                for (int i = 0; i < rawDataStarts.Length; i++) {
                    starts[i] = rawDataStarts[i];
                }
                starts[rawDataStarts.Length] = rawData.r();
                rawDataStarts = starts;
            }
        } // BeginRawData
        ///<summary>Ends to grab all raw ASN.1 data in the current element.</summary>
        ///<returns>Returns a byte array that contains all raw ASN.1
        /// byte stream in current element.</returns>
        public byte[] EndRawData() {
            if (rawData == null) {
                throw new As4Exception(446, "CAsnParser: beginRawData() is missing.");
            }
            int start = rawDataStarts[rawDataStarts.Length - 1];
            // Returns the bytes from this capture's start to the end of the shared buffer. Any
            // outer capture still keeps these bytes.
            byte[] data = rawData.tR(start);
            int[] starts = new int[rawDataStarts.Length - 1];
            for (int i = 0; i < rawDataStarts.Length - 1; i++) {
                starts[i] = rawDataStarts[i];
            }
            rawDataStarts = starts;
            // The shared buffer is dropped only when the outermost capture ends. After that, Read
            // stops recording.
            if (rawDataStarts.Length == 0) {
                rawDataStarts = null;
                rawData = null;
            }
            return data;
        } // EndRawData
        ///<summary>Get the next ASN.1 tag without reading it.</summary>
        public int PeekTag() {
            return PeekByte();
        } // PeekTag
        ///<summary>Read an ASN.1 tag.</summary>
        public int ReadTag() {
            return this.ReadByte();
        } // ReadTag
        ///<summary>Read the current element's length.</summary>
        ///<returns>The length, or -1 for an indefinite-length element.</returns>
        public long ReadLength() {
            long value;
            int first = this.ReadByte();
            // Long form, where the low 7 bits give the number of length bytes that follow. For
            // example, 82 01 2C is 300.
            if ((first & 128) > 0) {
                int count = first & 127;
                if (count == 0) {
                    // 0x80 means indefinite length. Callers use -1 as the marker for this case.
                    return -1L;
                }
                // At most 8 length bytes, so the value fits in a long.
                if (count > 8) {
                    throw new As4Exception(446, "CAsnParser: Invalid encoding for the element length.");
                }
                value = 0L;
                byte[] bytes = Read(count);
                for (int i = 0; i < count; i++) {
                    value = value << 8 | bytes[i] & 255;
                }
            } else {
                value = first;
            }
            // An 8-byte length with its top bit set shifts into a negative long and is rejected
            // here.
            if (value < 0L) {
                throw new As4Exception(446, "CAsnParser: Invalid encoding for the element length.");
            }
            return value;
        } // ReadLength
        ///<summary>Determine whether the current position holds an end-of-contents marker.</summary>
        public bool IsEndOfContents() {
            return this.Remaining() >= 2 && buffer[position] == 0 && buffer[position + 1] == 0;
        } // IsEndOfContents
        ///<summary>Begins to parse a new ASN.1 element.</summary>
        public void BeginElement(int tag) {
            if (PeekByte() != tag) {
                throw new As4Exception(446, "CAsnParser: expect '" + tag + "' but get '" + PeekByte() + "'");
            }
            // The tag byte has already been checked, so only its consumption is needed. Both the
            // tag and the length count toward the parent element, not toward the new one.
            this.ReadByte();
            long declaredLength = ReadLength();
            // Pushed after the header is read, so ContentBytes of the new element starts at 0 and
            // counts only its content.
            AsnElement element = PushElement();
            element.Tag = tag;
            element.DeclaredLength = declaredLength;
        } // BeginElement
        ///<summary>Ends an ASN.1 element.</summary>
        public void EndElement() {
            // Popped before the 00 00 marker is read, so those two bytes count toward the parent
            // only.
            AsnElement element = PopElement();
            if (element.IsIndefinite()) {
                Read(2);
            }
        } // EndElement
        ///<summary>Begins to parse an ASN.1 Sequence element.</summary>
        public void BeginSequence() {
            this.BeginElement(48);
        }
        ///<summary>Ends to parse an ASN.1 Sequence element.</summary>
        public void EndSequence() {
            // With no open element, the tag check is skipped and EndElement throws.
            if (!(this.current == null || this.current.Tag == 48)) {
                throw new As4Exception(446, "CAsnParser: expect Sequence tag to end");
            }
            this.EndElement();
        }
        ///<summary>Begins to parse an ASN.1 Set element.</summary>
        public void BeginSet() {
            this.BeginElement(49);
        }
        ///<summary>Ends to parse an ASN.1 Set element.</summary>
        public void EndSet() {
            if (!(this.current == null || this.current.Tag == 49)) {
                throw new As4Exception(446, "CAsnParser: expect Set tag to end");
            }
            this.EndElement();
        }
        ///<summary>Determine whether there are more child elements in the parent element.</summary>
        public bool HasMoreChildren() {
            if (this.current == null) {
                throw new As4Exception(446, "CAsnParser: hasMoreChild() must been invoked after beginElement().");
            }
            if (this.current.IsIndefinite()) {
                // indefinite-length: is the end-of-contents marker next?
                byte[] next = Peek(2);
                return next[0] != 0 || next[1] != 0;
            }
            // definite-length: is there any more data?
            return this.current.ContentBytes < this.current.DeclaredLength;
        } // HasMoreChildren
        ///<summary>Get the entire ASN.1 element, including the header and content.</summary>
        public byte[] ReadRawElement() {
            int total = this.GetElementLength();
            return Read(total);
        } // ReadRawElement
        ///<summary>Get the content bytes for the ASN.1 element.</summary>
        public byte[] ReadContent() {
            int tag = this.ReadByte();
            long contentLength = ReadLength();
            if (contentLength == -1L) {
                // An indefinite primitive is read up to its marker. An indefinite constructed
                // element has to be walked with BeginElement instead.
                if ((tag & 32) != 0) {
                    throw new As4Exception(446, "CAsnParser: Indefinite element contains children.");
                }
                return ReadUntilEndOfContents();
            }
            // Read takes an int count, so larger lengths are rejected before the cast.
            if (contentLength > 2147483647L) {
                throw new As4Exception(446, "CAsnParser: Element is too long (>0x7FFFFFFF).");
            }
            return Read((int)contentLength);
        } // ReadContent
        ///<summary>Get the integer value.</summary>
        public int ReadInteger() {
            return DecodeInteger();
        } // ReadInteger
        ///<summary>Read the ASN.1 bit string type.</summary>
        ///<remarks>The unused bits count is skipped.</remarks>
        public byte[] ReadBitString() {
            byte[] content = this.ReadContent();
            // Requires at least the unused-bits byte, and that byte must be 0 to 7. The byte is
            // then dropped without being applied to the data.
            if (!(content.Length != 0 && !(content[0] > 7))) {
                throw new As4Exception(446, "CAsnParser: invalid bitString.");
            }
            // A content of only the unused-bits byte is an empty bit string.
            if (content.Length == 1) {
                return EmptyArrays.edg;
            }
            byte[] bits = new byte[content.Length - 1];
            ArrayCopier.u(content, 1, bits, 0, bits.Length);
            return bits;
        } // ReadBitString
        ///<summary>Returns the integer value of the Int32 type.</summary>
        public int DecodeInteger() {
            byte[] content = this.ReadContent();
            // Only values that fit in a signed 32-bit int are accepted.
            if (content.Length > 4) {
                throw new As4Exception(446, "CAsnParser: Int32 value is too long (> 4 bytes).");
            }
            // Content with the high bit set in its first byte is negative. It is padded with 0xFF
            // to 4 bytes, so 80 becomes FF FF FF 80, which is -128. Positive short values are
            // passed on unpadded.
            if (!(content.Length >= 4 || content[0] < 128)) {
                // sign-extend a short negative value to 4 bytes
                byte[] padded = new byte[4];
                int i = 0;
                for (; i < 4 - content.Length; i++) {
                    padded[i] = 255;
                }
                for (int j = 0; i < padded.Length; i++, j++) {
                    padded[i] = content[j];
                }
                content = padded;
            }
            return StringHelper.qj(content);
        } // DecodeInteger
        ///<summary>Returns the bool value of the bool type.</summary>
        public bool ReadBoolean() {
            // Accepts only the exact encoding 01 01 00 or 01 01 FF. Peek is used so nothing is
            // consumed when validation fails.
            byte[] bytes = Peek(3);
            if (bytes[0] != 1) {
                throw new As4Exception(446, "CAsnParser: Expect bool.");
            }
            if (bytes[1] != 1) {
                throw new As4Exception(446, "CAsnParser: Invalid length for bool.");
            }
            if (!(bytes[2] == 0 || (bytes[2] & 255) == 255)) {
                throw new As4Exception(446, "CAsnParser: Invalid value for bool.");
            }
            Skip(3);
            return (bytes[2] & 255) == 255;
        } // ReadBoolean
        ///<summary>Reads the null value of the null type.</summary>
        public void ReadNull() {
            // NULL must be exactly 05 00.
            byte[] bytes = Peek(2);
            if (bytes[0] != 5) {
                throw new As4Exception(446, "CAsnParser: Expect NULL.");
            }
            if (bytes[1] != 0) {
                throw new As4Exception(446, "CAsnParser: Invalid length for NULL.");
            }
            Skip(2);
        } // ReadNull
        ///<summary>Returns the string value of the Object Identifier(OID) type.</summary>
        public string ReadObjectIdentifier() {
            byte[] content = this.ReadContent();
            if (content.Length == 0) {
                throw new As4Exception(446, "CAsnParser: Invalid length for OID.");
            }
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            // Slot 0 is kept free because the first encoded value is split into the first two arcs
            // after parsing.
            int[] parts = new int[255];
            int count = 1;
            int index = 0;
            while (index < content.Length) {
                int value = 0;
                while (index < content.Length) {
                    int octet = content[index] & 255;
                    // Each arc is base-128, and bytes with the high bit set continue it. For
                    // example, 86 48 is 6 * 128 + 72 = 840.
                    value = (value << 7) + (octet & 127);
                    index++;
                    if ((octet & 128) == 0) {
                        break;
                    }
                    // If any of the top 7 bits are set, the next 7-bit shift would overflow the
                    // int, so the OID is rejected.
                    if ((value & 4261412864L) != 0L) {
                        throw new As4Exception(446, "CAsnParser: failed to parse ParseOID");
                    }
                }
                parts[count] = value;
                count++;
                // Rejects OIDs that need more than 254 parts once the first value is split.
                if (count == parts.Length) {
                    throw new As4Exception(446, "CAsnParser: failed to parse ParseOID (too many OID parts)");
                }
            }
            // The first encoded value is 40 * X + Y. For example, 42 gives 1 and 2, so the OID
            // starts "1.2".
            parts[0] = parts[1] / 40;
            parts[1] = parts[1] % 40;
            for (int i = 0; i < count; i++) {
                if (i > 0) {
                    text.Append(".");
                }
                text.Append(parts[i]);
            }
            return text.ToString();
        } // ReadObjectIdentifier
        ///<summary>Returns the bytes value of the OctetString type.</summary>
        public byte[] ReadOctetString() {
            return this.ReadContent();
        } // ReadOctetString
        ///<summary>Reads the string value of the IA5String type.</summary>
        public string ReadIA5String() {
            return this.ReadAsciiString();
        } // ReadIA5String
        ///<summary>Reads the string value of the VisibleString type.</summary>
        public string ReadVisibleString() {
            return this.ReadAsciiString();
        } // ReadVisibleString
        ///<summary>Reads the content as an ASCII string.</summary>
        ///<remarks>This method does not check whether the string contains
        /// illegal characters.</remarks>
        public string ReadAsciiString() {
            byte[] content = this.ReadContent();
            return StringHelper.qp(content);
        } // ReadAsciiString
        ///<summary>Returns the content bytes of an element of any type.</summary>
        public byte[] ReadRawContent() {
            return this.ReadContent();
        } // ReadRawContent
        ///<summary>Reads the string value of the UTF8String type.</summary>
        public string ReadUtf8String() {
            byte[] content = this.ReadContent();
            return StringHelper.qW(content);
        } // ReadUtf8String
        ///<summary>Reads the string value of the BMPString type.</summary>
        public string ReadBmpString() {
            byte[] content = this.ReadContent();
            // BMPString is UCS-2 big-endian, two bytes per character.
            if (content.Length % 2 != 0) {
                throw new As4Exception(446, "CAsnParser: Invalid length for BMPString.");
            }
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; i < content.Length; i += 2) {
                char c = (char)((content[i] & 255) << 8 | content[i + 1] & 255);
                text.Append(c);
            }
            return text.ToString();
        } // ReadBmpString
        ///<summary>Returns the string value of the Time type.</summary>
        ///<remarks>No verification has been done to ensure that the string contains correct time information.</remarks>
        public string ReadTimeString() {
            int tag = PeekTag();
            // Tag 23 is UTCTime and tag 24 is GeneralizedTime. The tag is only peeked here, and
            // the chosen reader consumes the element.
            if (tag == 23) {
                return ReadUtcTimeString();
            }
            if (tag == 24) {
                return this.ReadGeneralizedTimeString();
            }
            throw new As4Exception(446, "CAsnParser: Invalid tag for Time.");
        } // ReadTimeString
        ///<summary>Returns the value of the Time type.</summary>
        public TimestampFormatter ReadTime() {
            int tag = PeekTag();
            if (tag == 23) {
                return TimestampFormatter.k(ReadUtcTimeString(), true);
            }
            if (tag == 24) {
                return TimestampFormatter.k(this.ReadGeneralizedTimeString(), false);
            }
            throw new As4Exception(446, "CAsnParser: Invalid tag for Time.");
        } // ReadTime
        ///<summary>Returns the string value of the UTCTime.</summary>
        public string ReadUtcTimeString() {
            byte[] content = this.ReadContent();
            return StringHelper.qp(content);
        } // ReadUtcTimeString
        ///<summary>Returns the string value of the GeneralizedTime.</summary>
        public string ReadGeneralizedTimeString() {
            byte[] content = this.ReadContent();
            return StringHelper.qp(content);
        } // ReadGeneralizedTimeString
    } // class AsnParser

    /// <summary>
    /// Writer that appends to a growable buffer. A constructed element's length is inserted once
    /// EndElement knows the content size.
    /// </summary>
    internal sealed class AsnBuilder : AsnCodecBase {
        private BufferUtils buffer = new BufferUtils();
        private AsnElement current = null;

        ///<summary>Allocate an object to save new ASN.1 element information.</summary>
        private AsnElement PushElement() {
            AsnElement element = new AsnElement();
            if (current == null) {
                current = element;
            } else {
                current.Child = element;
                element.Parent = current;
                current = element;
            }
            return element;
        } // PushElement
        ///<summary>Remove the last allocated ASN.1 element information object.</summary>
        private AsnElement PopElement() {
            if (current == null) {
                throw new As4Exception(446, "CAsnBuilder: no more element to pop.");
            }
            AsnElement element = current;
            current = current.Parent;
            if (current != null) {
                current.Child = null;
            }
            return element;
        } // PopElement
        ///<summary>Add a byte into the internal buffer.</summary>
        private void WriteByte(int value) {
            // Only the low 8 bits of value are written.
            buffer.j((byte)(value & 255));
            AddWrittenToParents(1);
        } // WriteByte
        ///<summary>Add a byte array into the buffer.</summary>
        private void WriteBytes(byte[] data) {
            buffer.P(data);
            AddWrittenToParents(data.Length);
        } // WriteBytes
        ///<summary>Insert a byte array into the buffer at the specified offset.</summary>
        private void InsertBytes(byte[] data, int offset) {
            buffer.G(data, offset);
            // Inserted bytes still count toward every still-open parent, because the parent's
            // length is also written later from ContentBytes.
            AddWrittenToParents(data.Length);
        } // InsertBytes
        ///<summary>Inform all parent elements that some more bytes have been written.</summary>
        private void AddWrittenToParents(int count) {
            for (AsnElement element = current; element != null; element = element.Parent) {
                element.ContentBytes += count;
            }
        } // AddWrittenToParents
        ///<summary>Encode the element's length in DER format.</summary>
        private byte[] EncodeLength(long value) {
            // DER short form for lengths below 128.
            if (value < 128L) {
                return new byte[] { (byte)(value & 255L) };
            }
            byte[] bytes = new byte[9];
            int index = 8;
            // Bytes are filled from the end. For example, 300 gives 01 2C at index 7 and 8, then
            // 0x82 at index 6, so the result is 82 01 2C.
            while (value > 0L) {
                bytes[index] = (byte)(value & 255L);
                value >>= 8;
                index--;
            }
            bytes[index] = (byte)(128 | 8 - index);
            return StringHelper.L(bytes, index, 9 - index);
        } // EncodeLength
        ///<summary>Begins to add an element into the buffer.</summary>
        public void BeginElement(int tag) {
            // The tag is written before the push, so it counts toward the parent's content, not
            // toward the new element.
            WriteByte(tag);
            AsnElement element = this.PushElement();
            element.Tag = tag;
            // start position
            element.StartOffset = buffer.r();
        } // BeginElement
        ///<summary>Ends to add an element into the buffer.</summary>
        public void EndElement() {
            // Popped first, so the inserted length bytes count only toward the enclosing elements.
            AsnElement element = PopElement();
            // Nothing in this builder sets DeclaredLength, so it stays 0 and elements always take
            // the definite-length branch.
            if (element.DeclaredLength == -1L) {
                // indefinite length terminator
                this.WriteBytes(new byte[2]);
            } else {
                // The length is only known now, so it is inserted at the element's start.
                InsertBytes(EncodeLength(element.ContentBytes), element.StartOffset);
            }
        } // EndElement
        ///<summary>Add an ASN.1 'Sequence' into the buffer and begin to encode its components.</summary>
        public void BeginSequence() {
            BeginElement(48);
        } // BeginSequence
        ///<summary>Ends the 'Sequence' started by BeginSequence().</summary>
        public void EndSequence() {
            // With no open element, the tag check is skipped and PopElement throws.
            if (!(current == null || current.Tag == 48)) {
                throw new As4Exception(445, "CAsnBuilder: expect Sequence tag to end");
            }
            EndElement();
        } // EndSequence
        ///<summary>Add an ASN.1 'Set' into the buffer.</summary>
        public void BeginSet() {
            BeginElement(49);
        } // BeginSet
        ///<summary>Ends the 'Set' started by BeginSet().</summary>
        public void EndSet() {
            if (!(current == null || current.Tag == 49)) {
                throw new As4Exception(445, "CAsnBuilder: expect Set tag to end");
            }
            EndElement();
        } // EndSet
        ///<summary>Adds a complete ASN.1 element.</summary>
        ///<param name="tag">The ASN.1 element's tag.</param>
        ///<param name="content">The element's content data.</param>
        public void WriteElement(int tag, byte[] content) {
            WriteByte(tag);
            this.WriteBytes(EncodeLength(content.Length));
            this.WriteBytes(content);
        } // WriteElement
        ///<summary>Add an already encoded byte array into the buffer.</summary>
        ///<remarks>The data must be in DER format.</remarks>
        public void WriteRawContent(byte[] data) {
            this.WriteBytes(data);
        } // WriteRawContent
        ///<summary>Add an 'ENUMERATED' component into the buffer.</summary>
        public void WriteEnumerated(int value) {
            // Only the low byte is written, so values must be 0 to 127 to read back as the same
            // positive number.
            this.WriteElement(10, new byte[] { (byte)(value & 255) });
        } // WriteEnumerated
        ///<summary>Add an 'INTEGER' component into the buffer.</summary>
        public void WriteInteger(byte[] value) {
            this.WriteElement(2, value);
        } // WriteInteger
        ///<summary>Add an 'INTEGER' component into the buffer.</summary>
        public void WriteInteger(int value) {
            this.WriteElement(2, EncodeInteger(value));
        } // WriteInteger
        ///<summary>Add an 'INTEGER' component with the specified tag into the buffer.</summary>
        public void WriteTaggedInteger(int tag, int value) {
            this.WriteElement(tag, EncodeInteger(value));
        } // WriteTaggedInteger
        ///<summary>Add a 'BOOLEAN' component into the buffer.</summary>
        public void WriteBoolean(bool value) {
            if (value) {
                this.WriteBytes(new byte[]{1, 1, 255});
            } else {
                this.WriteBytes(new byte[]{1, 1, 0});
            }
        } // WriteBoolean
        ///<summary>Add a 'NULL' component into the buffer.</summary>
        public void WriteNull() {
            this.WriteBytes(new byte[]{5, 0});
        } // WriteNull
        ///<summary>Add a 'BitString' component into the buffer.</summary>
        public void WriteBitString(byte[] data) {
            WriteTaggedBitString(3, data);
        } // WriteBitString
        ///<summary>Add a 'BitString' component with the specified tag into the buffer.</summary>
        public void WriteTaggedBitString(int tag, byte[] data) {
            // Prepends an unused-bits count of 0, so the data is always whole bytes.
            byte[] content = new byte[data.Length + 1];
            content[0] = 0;
            ArrayCopier.u(data, 0, content, 1, data.Length);
            this.WriteElement(tag, content);
        } // WriteTaggedBitString
        ///<summary>Add an 'OctetString' component into the buffer.</summary>
        public void WriteOctetString(byte[] data) {
            this.WriteElement(4, data);
        } // WriteOctetString
        ///<summary>Add an 'OCTETSTRING' component into the buffer.</summary>
        public void WriteOctetStringFromString(string text) {
            this.WriteElement(4, StringHelper.qr(text));
        } // WriteOctetStringFromString
        ///<summary>Add a 'UTF8String' component into the buffer.</summary>
        public void WriteUtf8String(string text) {
            this.WriteElement(12, StringHelper.qI(text));
        } // WriteUtf8String
        ///<summary>Add an 'IA5String' component into the buffer.</summary>
        public void WriteIA5String(string text) {
            this.WriteElement(22, StringHelper.qr(text));
        } // WriteIA5String
        ///<summary>Add a 'T61STRING' component into the buffer.</summary>
        public void WriteT61String(string text) {
            this.WriteElement(20, StringHelper.qr(text));
        } // WriteT61String
        ///<summary>Add a 'BMPSTRING' component into the buffer.</summary>
        public void WriteBmpString(string text) {
            byte[] content = new byte[text.Length * 2];
            for (int i = 0; i < text.Length; i++) {
                // Writes UTF-16 code units as big-endian pairs. Characters outside the basic plane
                // become two surrogate pairs, and ReadBmpString reads them back the same way.
                int c = text[i] & 65535;
                content[i * 2] = (byte)(c >> 8 & 255);
                content[i * 2 + 1] = (byte)(c & 255);
            }
            this.WriteElement(30, content);
        } // WriteBmpString
        ///<summary>Add a printable string.</summary>
        ///<remarks>This method validates the specified string to
        /// ensure it does not contain non-printable characters.</remarks>
        public void WritePrintableString(string text) {
            if (!IsPrintableString(text)) {
                throw new As4Exception(445, "CAsnBuilder: invalid printable string '" + text + "'");
            }
            this.WriteElement(19, StringHelper.qr(text));
        } // WritePrintableString
        ///<summary>Add a time component into the buffer.</summary>
        ///<remarks>A 13 character string is written as 'UTCTime', any other as 'GeneralizedTime'.</remarks>
        public void WriteTimeString(string text) {
            // Strings of exactly 13 characters are written with tag 23 (UTCTime), and all other
            // lengths with tag 24 (GeneralizedTime).
            if (text.Length == 13) {
                WriteUtcTimeString(text);
            } else {
                WriteGeneralizedTimeString(text);
            }
        } // WriteTimeString
        ///<summary>Add a 'UTCTime' component into the buffer.</summary>
        ///<remarks>No checking for the format of 'UTCTime'.</remarks>
        public void WriteUtcTimeString(string text) {
            this.WriteElement(23, StringHelper.qr(text));
        } // WriteUtcTimeString
        ///<summary>Add a 'GeneralizedTime' component into the buffer.</summary>
        ///<remarks>No checking for the format of 'GeneralizedTime'.</remarks>
        public void WriteGeneralizedTimeString(string text) {
            this.WriteElement(24, StringHelper.qr(text));
        } // WriteGeneralizedTimeString
        ///<summary>Add a 'GeneralizedTime' component into the buffer.</summary>
        public void WriteTime(TimestampFormatter time) {
            string text = time.E(false);
            WriteGeneralizedTimeString(text);
        } // WriteTime
        ///<summary>Add an 'OBJECT IDENTIFIER' component into the buffer.</summary>
        ///<remarks>No checking for the format of OID.</remarks>
        public void WriteObjectIdentifier(string oid) {
            WriteTaggedObjectIdentifier(6, oid);
        } // WriteObjectIdentifier
        ///<summary>Add an Object Identifier (OID) component with the specified tag into the buffer.</summary>
        public void WriteTaggedObjectIdentifier(int tag, string oid) {
            string[] parts = StringHelper.u(oid, ".", true);
            long[] values = new long[parts.Length];
            for (int i = 0; i < parts.Length; i++) {
                try {
                    values[i] = StringHelper.qS(parts[i]);
                } catch (System.Exception) {
                    throw new As4Exception(445, "CAsnBuilder: invalid OID string \"" + oid + "\"");
                }
            }
            BufferUtils encoded = new BufferUtils();
            // The first two arcs share one byte, 40 * X + Y. For example, "1.2" gives 42. The
            // input needs at least two parts.
            encoded.j((byte)(values[0] * 40L + values[1] & 255L));
            for (int i = 2; i < values.Length; i++) {
                long value = values[i];
                int shift = 0;
                // Finds the highest 7-bit group. For example, 840 gives shift 7, because 840 >> 14
                // is 0.
                while ((value >> (shift + 7)) > 0L) {
                    shift += 7;
                }
                for (; shift > 0; shift -= 7) {
                    // Every group except the last carries the continuation bit. For example, 840
                    // is encoded as 86 48.
                    encoded.j((byte)(value >> shift & 127L | 128L));
                }
                encoded.j((byte)(value & 127L));
            }
            this.WriteElement(tag, encoded.u());
        } // WriteTaggedObjectIdentifier
        ///<summary>Read all built ASN.1 data.</summary>
        public byte[] GetBytes() {
            return buffer.u();
        } // GetBytes
        ///<summary>Check if a text is a valid printable string.</summary>
        public static bool IsPrintableString(string text) {
            for (int i = 0; i < text.Length; i++) {
                char c = text[i];
                // On top of the PrintableString set, '*', '&', '@' and '_' are also accepted.
                if (!IsPrintableChar(c) && c != '*' && c != '&' && c != '@' && c != '_') {
                    return false;
                }
            }
            return true;
        } // IsPrintableString
        ///<summary>Determines whether a character is a valid printable character.</summary>
        private static bool IsPrintableChar(char c) {
            if ('a' <= c && c <= 'z' || 'A' <= c && c <= 'Z' || '0' <= c && c <= '9') {
                return true;
            }
            switch (c) {
            case ' ':
            case '\'':
            case '(':
            case ')':
            case '+':
            case ',':
            case '-':
            case '.':
            case '/':
            case ':':
            case '=':
            case '?':
                return true;
            }
            return false;
        } // IsPrintableChar
        ///<summary>Encode an integer into the ASN.1 format.</summary>
        private static byte[] EncodeInteger(long value) {
            byte[] bytes = new byte[16];
            // Negative values are written as 8 big-endian two's-complement bytes. Leading 0xFF
            // bytes are then trimmed while the next byte still has its high bit set, which keeps
            // the sign. For example, -1 gives FF and -129 gives FF 7F.
            if (value < 0L) {
                for (int i = 0; i < 8; i++) {
                    bytes[i] = (byte)(value >> (8 - i - 1) * 8 & 255L);
                }
                int skip = 0;
                for (int i = 0; i < 7; i++) {
                    if (bytes[i] != 255 || (bytes[i + 1] & 128) != 128) {
                        break;
                    }
                    skip++;
                }
                return StringHelper.L(bytes, skip, 8 - skip);
            }
            // Values 0 to 127 need only one byte.
            if (value < 128L) {
                return new byte[] { (byte)(value & 255L) };
            }
            int index = 8;
            while (value > 0L) {
                bytes[index] = (byte)(value & 255L);
                value >>= 8;
                index--;
            }
            // A leading 00 is added when the top byte has its high bit set, so the value is not
            // read back as negative. For example, 128 gives 00 80.
            if ((bytes[index + 1] & 128) != 0) {
                bytes[index] = 0;
                index--;
            }
            return StringHelper.L(bytes, index + 1, 8 - index);
        } // EncodeInteger
    } // class AsnBuilder

    /// <summary>
    /// Open-element record shared by the parser and the builder, linked both ways to form the
    /// element stack.
    /// </summary>
    internal sealed class AsnElement : AsnCodecBase { // ASN.1 element information
        public int Tag; // element tag
        public long DeclaredLength; // content length, -1 for indefinite length
        /// <summary>
        /// Counts content bytes only. The element's own tag and length bytes are counted toward its
        /// parent.
        /// </summary>
        public long ContentBytes; // bytes read or written so far
        public int StartOffset; // element start point position
        ///<summary>Determine whether an element is indefinite-length.</summary>
        public bool IsIndefinite() {
            return DeclaredLength == -1L;
        } // IsIndefinite

        public AsnElement Parent = null;
        public AsnElement Child = null;
    } // AsnElement
}
