/*
 * Reads and writes ASN.1 BER elements. Reading runs over a byte array bounded by position and
 * limit, or over a WdA source. ReadHeader loads tag, length and the indefinite-length and
 * end-of-contents flags into fields that the next read relies on. EnterElement narrows the codec
 * to one element's contents, while OpenConstructed and CloseConstructed pass a nested element to a
 * child codec and copy its end position back. Writing appends tag-length-value triples to output,
 * and ToArray can wrap them in an outer header.
 */
using System;
using System.IO;
using System.Text;
namespace rro150C
{
    internal sealed class Asn1Codec
    {
        /// <summary>
        /// The array being read. EnterElement replaces it with a new array holding only one
        /// element's contents.
        /// </summary>
        protected internal byte[] data = WSt.K;
        protected internal int position = 0;
        int savedPosition = 0, savedLength = 0;
        /// <summary>
        /// Array-mode reads stop here. It is the array length, or the end of a definite-length
        /// element for a child made by OpenConstructed.
        /// </summary>
        protected internal int limit = 0;
        /// <summary>
        /// Set by the latest ReadHeader. HasMore puts them back after its look-ahead.
        /// </summary>
        protected internal int tag = 0, length = 0;
        /// <summary>
        /// parentIndefinite is copied from the owner at construction. It tells a child that its
        /// element ends with an end-of-contents marker rather than at limit.
        /// </summary>
        protected internal bool indefiniteLength = false, parentIndefinite = false, endOfContents = false;
        int outerTag = 0;
        Wtx output = null;
        protected internal Asn1Codec parent = null;
        protected internal WdA stream = null;
        protected internal WdA secondaryStream = null;
        /// <summary>
        /// Write-side state. Append can switch the outer length to indefinite and choose whether
        /// ToArray adds the end marker; extraLength totals the lengths reported through Append.
        /// </summary>
        internal bool definiteLength = true, writeEndOfContents = false;
        internal int extraLength = 0;
        internal Asn1Codec(byte[] source, int elementTag, Asn1Codec owner)
        {
            data = source;
            outerTag = elementTag;
            parentIndefinite = owner.indefiniteLength;
            limit = source.Length;
            parent = owner;
        }
        internal Asn1Codec(byte[] source, int elementTag)
        {
            data = source;
            outerTag = elementTag;
            limit = source.Length;
        }
        internal Asn1Codec(byte[] source)
        {
            data = source;
            limit = source.Length;
        }
        internal Asn1Codec(WdA source, WdA secondary, int elementTag, Asn1Codec owner)
        {
            this.stream = source;
            outerTag = elementTag;
            parentIndefinite = owner.indefiniteLength;
            parent = owner;
            secondaryStream = secondary;
            // A WdA child inherits the owner's limit until OpenConstructed narrows it.
            limit = owner.limit;
        }
        internal int GetOuterTag()
        {
            return outerTag;
        }
        internal int GetTag()
        {
            return tag;
        }
        internal bool IsStreamBased()
        {
            return this.stream != null;
        }
        internal bool AtEnd()
        {
            return !this.HasMore();
        }
        /// <summary>
        /// Looks ahead by reading one header, then puts back position, length and tag. The result
        /// is false at limit, on an end-of-contents marker, or when the header runs out of data
        /// (WSH 447). Inside an indefinite parent any other header counts as more. Otherwise the
        /// element must end inside the array: with data.Length 10 and contents starting at 2,
        /// length 8 fits (2+8-1=9) but length 9 does not. indefiniteLength and endOfContents keep
        /// the values from the peeked header.
        /// </summary>
        protected internal bool HasMore()
        {
            int oldPosition = position;
            int oldLength = length;
            int oldTag = tag;
            bool result;
            try
            {
                if (this.stream == null && position >= limit)
                {
                    result = false;
                }
                else
                {
                    ReadHeader();
                    if (this.endOfContents)
                    {
                        result = false;
                    }
                    else if (parentIndefinite)
                    {
                        result = true;
                    }
                    else if (this.stream == null)
                    {
                        result = position + length - 1 < data.Length;
                    }
                    else
                    {
                        result = position + length - 1 < limit;
                    }
                    if (this.stream != null)
                    {
                        try
                        {
                            // me receives the number of header bytes just read, negated, matching
                            // the position restore below.
                            this.stream.me(oldPosition - position);
                        }
                        catch (Exception ex)
                        {
                            throw new WSH(ex);
                        }
                    }
                }
            }
            catch (WSH ex)
            {
                if (ex.a() != 447)
                {
                    throw;
                }
                result = false;
            }
            position = oldPosition;
            length = oldLength;
            tag = oldTag;
            return result;
        }
        /// <summary>
        /// Reads the next header and makes that element's contents the whole of data, with position
        /// 0 and limit set to its length. Bytes after the element are no longer reachable, so a
        /// second call enters the first nested element. Throws 447 when the declared length runs
        /// past the array.
        /// </summary>
        internal void EnterElement()
        {
            ReadHeader();
            if (position + length > data.Length)
            {
                throw new WSH(447, "No more data.");
            }
            byte[] contents = new byte[ length ];
            Wgd.R(data, position, contents, 0, length);
            data = contents;
            limit = length;
            position = savedPosition = savedLength = 0;
        }
        internal static string FormatOid(int[] parts)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                // Masking with 0xFFFFFFFF prints each arc as an unsigned 32-bit value, so -1
                // (which ParseOid produces for 4294967295) prints as 4294967295.
                builder.Append(4294967295L & parts[ i ]);
                if (i < parts.Length - 1)
                {
                    builder.Append('.');
                }
            }
            return builder.ToString();
        }
        internal Asn1Codec ReadElement()
        {
            // tag here comes from the header ReadContents just read, so the new codec keeps the
            // element's own tag as its outer tag.
            return new Asn1Codec(ReadContents(), tag);
        }
        /// <summary>
        /// Accepts up to four content bytes and does not check the tag. The value starts at -1 when
        /// the first content byte has its high bit set, which sign-extends it: contents FF 7F give
        /// -1, then -1, then -129.
        /// </summary>
        internal int ReadInteger()
        {
            ReadHeader();
            if (length > 4)
            {
                throw new WSH(446, "Error decoding.");
            }
            int value = (PeekByte() & 128) != 0 ? -1 : 0;
            for (int i = 0; i < length; i++)
            {
                value = value << 8 | ReadByte();
            }
            return value;
        }
        /// <summary>
        /// The child starts at the first content byte of the element just read and shares data, or
        /// the WdA sources. A definite element limits the child to position + length; an indefinite
        /// one leaves the inherited limit. Callers read the child and then call its
        /// CloseConstructed, which moves this codec's position past the element.
        /// </summary>
        protected internal Asn1Codec OpenConstructed()
        {
            ReadHeader();
            Asn1Codec child;
            if (this.stream == null)
            {
                child = new Asn1Codec(data, tag, this);
            }
            else
            {
                child = new Asn1Codec(this.stream, secondaryStream, tag, this);
            }
            child.position = position;
            if (!indefiniteLength)
            {
                child.limit = position + length;
            }
            return child;
        }
        protected internal void CloseConstructed()
        {
            // The child must be fully read, or 446 is thrown. Under an indefinite parent, position
            // still points at the two-byte end-of-contents marker because HasMore restored it, so
            // the marker is skipped before the position is copied to the parent.
            if (!AtEnd())
            {
                throw new WSH(446, "Error decoding.");
            }
            if (parentIndefinite)
            {
                position += 2;
                if (this.stream != null)
                {
                    try
                    {
                        ReadStreamByte();
                        ReadStreamByte();
                    }
                    catch (Exception ex)
                    {
                        throw new WSH(ex);
                    }
                }
            }
            if (parent != null)
            {
                parent.position = position;
            }
        }
        protected internal int ReadStreamByte()
        {
            try
            {
                return this.stream.jP();
            }
            catch (Exception ex)
            {
                throw new WSH(ex);
            }
        }
        internal byte[] ReadContents()
        {
            ReadHeader();
            // Definite length copies the contents and advances past them. It throws 447 when they
            // run past the array, or past limit for a WdA source.
            if (!indefiniteLength)
            {
                if (position + length > (this.stream != null ? limit : data.Length))
                {
                    throw new WSH(447, "No more data.");
                }
                byte[] contents = new byte[ length ];
                if (this.stream != null)
                {
                    for (int i = 0; i < length; i++)
                    {
                        try
                        {
                            contents[ i ] = (byte)ReadStreamByte();
                        }
                        catch (Exception ex)
                        {
                            throw new WSH(ex);
                        }
                    }
                }
                else
                {
                    Wgd.R(data, position, contents, 0, length);
                }
                position += length;
                return contents;
            }
            // Indefinite length is accepted only for constructed elements, which have bit 0x20
            // set.
            if ((tag & 32) == 0)
            {
                throw new WSH(446, "Error decoding.");
            }
            // The header just read was two bytes, a one-byte tag and 0x80. Stepping back two lets
            // OpenConstructed read it again for the child.
            position -= 2;
            if (this.stream != null)
            {
                try
                {
                    this.stream.me(-2L);
                }
                catch (Exception ex)
                {
                    throw new WSH(ex);
                }
            }
            Asn1Codec child = this.OpenConstructed();
            WuB buffer = new WuB();
            // Each nested chunk is read recursively and appended until the end-of-contents marker.
            // CloseConstructed then consumes the marker and moves this codec past it.
            while (!child.AtEnd())
            {
                buffer.g(child.ReadContents());
            }
            child.CloseConstructed();
            return buffer.a();
        }
        internal byte[] ReadBitString()
        {
            byte[] contents = ReadContents();
            // The first content byte is the count of unused bits in the last byte and must be 0–7;
            // empty contents throw 446. The count stays in the returned array.
            if (length == 0 || contents[ 0 ] > 7)
            {
                throw new WSH(446, "Error decoding.");
            }
            return contents;
        }
        internal string ReadOidString()
        {
            return FormatOid(ReadOid());
        }
        internal int[] ReadOid()
        {
            // Slot 0 is left free so the first subidentifier, which holds two arcs, can be split
            // into slots 0 and 1 at the end. At most 254 subidentifiers fit.
            int count = 1;
            int[] parts = new int[255];
            ReadHeader();
            if (length == 0)
            {
                throw new WSH(446, "Error decoding.");
            }
            int remaining = length;
            while (remaining > 0)
            {
                int value = 0;
                int current;
                do
                {
                    current = ReadByte();
                    // Checked before the shift: if any of the top seven bits are set, shifting
                    // left by seven would lose them.
                    if ((value & 0xFE000000L) != 0L)
                    {
                        throw new WSH(446, "Error decoding: subidentifier too loong.");
                    }
                    // & -129 clears the continuation bit 0x80 and keeps the seven value bits.
                    value = (value << 7) + (current & -129);
                    remaining--;
                }
                while ((current & 128) != 0);
                if (count == 255)
                {
                    throw new WSH(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
                }
                parts[ count++ ] = value;
            }
            int[] result = new int[count];
            Wgd.R(parts, 0, result, 0, count);
            // Example: contents 2A 86 48 give subidentifiers 42 and 840 (6×128+72). 42 splits into
            // 42/40=1 and 42%40=2, so the result is 1.2.840.
            int first = result[ 1 ];
            result[ 0 ] = first / 40;
            result[ 1 ] = first % 40;
            return result;
        }
        internal void ReadNull()
        {
            ReadHeader();
            if (length != 0)
            {
                throw new WSH(446, "Error decoding: malformed NULL.");
            }
        }
        internal int PeekByteOrEnd()
        {
            try
            {
                // Any WSH from PeekByte turns into -1, so callers can test for the end without
                // catching.
                return PeekByte();
            }
            catch (WSH)
            {
                return -1;
            }
        }
        internal void ReadHeader()
        {
            tag = ReadByte();
            // A low five-bit value of 31 marks a multi-byte tag, which is rejected with 305.
            if ((tag & 31) == 31)
            {
                throw new WSH(305, "Unsupported version.");
            }
            ReadLength();
        }
        internal void ReadLength()
        {
            int first = ReadByte();
            // An end-of-contents marker is a tag byte and a length byte that are both zero; the
            // test ignores bit 0x20 in each. On a marker, length and indefiniteLength keep their
            // previous values.
            this.endOfContents = ( tag & -33 ) == 0 && ( first & -33 ) == 0;
            if (this.endOfContents)
            {
                return;
            }
            // Long form: the low seven bits give the number of length bytes, with 0 meaning
            // indefinite and more than 4 rejected. For example, 82 01 F4 reads two bytes and gives
            // length 500.
            if ((first & 128) > 0)
            {
                int count = (byte)( first & -129 );
                indefiniteLength = count == 0;
                if (indefiniteLength)
                {
                    return;
                }
                if (count > 4)
                {
                    throw new WSH(446, "Error decoding.");
                }
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = length << 8 | ReadByte();
                }
            }
            else
            {
                indefiniteLength = false;
                length = first;
            }
        }
        /// <summary>
        /// Does not change position. In WdA mode the byte comes from jP and me(-1) follows. If that
        /// throws, one more jP read is tried before 447 is raised.
        /// </summary>
        protected internal int PeekByte()
        {
            if (this.stream != null)
            {
                try
                {
                    int value = ReadStreamByte() & 255;
                    this.stream.me(-1L);
                    return value;
                }
                catch (Exception)
                {
                    try
                    {
                        return ReadStreamByte() & 255;
                    }
                    catch (Exception)
                    {
                        throw new WSH(447, "No more data.");
                    }
                }
            }
            if (position >= limit)
            {
                throw new WSH(447, "No more data.");
            }
            return data[ position ] & 255;
        }
        /// <summary>
        /// In WdA mode position is increased before the read, so it also counts a byte whose read
        /// failed. A failed read gets one retry before 447.
        /// </summary>
        internal int ReadByte()
        {
            if (this.stream != null)
            {
                try
                {
                    position++;
                    return ReadStreamByte() & 255;
                }
                catch (Exception)
                {
                    try
                    {
                        return ReadStreamByte() & 255;
                    }
                    catch (Exception)
                    {
                        throw new WSH(447, "No more data.");
                    }
                }
            }
            if (position >= limit)
            {
                throw new WSH(447, "No more data.");
            }
            return data[ position++ ] & 255;
        }
        /// <summary>
        /// The only constructor that creates output. Write methods and ToArray on codecs built any
        /// other way find output null.
        /// </summary>
        internal Asn1Codec()
        {
            output = new Wtx();
        }
        /// <summary>
        /// Each run of digits is one arc and any other characters separate arcs, so "1.2.840" and "
        /// 1, 2, 840" both give [1, 2, 840], and text without digits gives an empty array. Values
        /// are parsed as long and cast to int, so 4294967295 becomes -1. More than 255 arcs
        /// overflow the buffer.
        /// </summary>
        internal static int[] ParseOid(string text)
        {
            int[] parts = new int[255];
            int count = 0, start = 0, end = 0;
            int textLength = text.Length;
            while (end < textLength)
            {
                start = end;
                while (start < textLength && !char.IsDigit(text[start]))
                {
                    start++;
                }
                end = start;
                while (end < textLength && char.IsDigit(text[end]))
                {
                    end++;
                }
                if (start != end)
                {
                    parts[ count++ ] = (int)long.Parse(WgZ.o(text, start, end));
                }
            }
            int[] result = new int[count];
            Wgd.R(parts, 0, result, 0, count);
            return result;
        }
        internal void SetOuterTag(int elementTag)
        {
            outerTag = elementTag;
        }
        internal void Append(byte[] encoded, bool definite, int addedLength, bool endMarker)
        {
            try
            {
                // A call sets definiteLength and writeEndOfContents only while definiteLength is
                // still true. After a call with definite false, later calls cannot change either
                // one. addedLength is added to extraLength on every call.
                if (definiteLength)
                {
                    definiteLength = definite;
                    this.writeEndOfContents = endMarker;
                }
                output.mt(encoded);
                this.extraLength += addedLength;
            }
            catch (IOException ex)
            {
                throw new WSH(ex);
            }
        }
        internal void WriteInteger(int value)
        {
            // 2 is the universal INTEGER tag.
            WriteInteger(value, 2);
        }
        internal void WriteNull()
        {
            // 5 is the universal NULL tag, written with no contents.
            this.WriteEmpty(5);
        }
        internal void WriteOid(string oid, int elementTag)
        {
            WriteOidValue(ParseOid(oid), elementTag);
        }
        internal void WriteOid(string oid)
        {
            // 6 is the universal OBJECT IDENTIFIER tag.
            WriteOidValue(ParseOid(oid), 6);
        }
        internal void SetSequence()
        {
            // 48 is 0x30, the constructed SEQUENCE tag.
            outerTag = 48;
        }
        internal void WriteInteger(int value, int elementTag)
        {
            // Drops leading bytes while the top nine bits are all 0 or all 1, keeping at least one
            // byte, which yields the shortest two's-complement form. 127 gives 02 01 7F, 128 needs
            // 02 02 00 80, and -1 gives 02 01 FF. The remaining bytes are then written high byte
            // first.
            uint signMask = 0xFF800000u;
            int byteCount = 4;
            while (((value & signMask) == 0 || (value & signMask) == signMask) && byteCount > 1)
            {
                byteCount--;
                value <<= 8;
            }
            try
            {
                WriteHeader(output, elementTag, byteCount);
            }
            catch (IOException ex)
            {
                throw new WSH(ex);
            }
            for (; byteCount > 0; byteCount--)
            {
                output.mt((int)((uint)value >> 24));
                value <<= 8;
            }
        }
        internal void WriteBytes(byte[] contents, int elementTag)
        {
            if (contents == null)
            {
                throw new WSH(445, "Error encoding.");
            }
            try
            {
                WriteHeader(output, elementTag, contents.Length);
                output.mt(contents);
            }
            catch (IOException ex)
            {
                throw new WSH(ex);
            }
        }
        internal void WriteBitString(byte[] contents, int elementTag)
        {
            // Uses the same unused-bits rule as ReadBitString: non-null, non-empty and a first
            // byte of 0–7, otherwise 445.
            bool valid = contents != null && contents.Length != 0 && !(contents[ 0 ] > 7);
            if (!valid)
            {
                throw new WSH(445, "Error encoding.");
            }
            WriteBytes(contents, elementTag);
        }
        internal void WriteEmpty(int elementTag)
        {
            try
            {
                WriteHeader(output, elementTag, 0);
            }
            catch (IOException ex)
            {
                throw new WSH(ex);
            }
        }
        void WriteOidValue(int[] parts, int elementTag)
        {
            // The first two arcs share one byte as 40×first+second; with fewer than two arcs a
            // single 0 is written instead. Each later arc is written in base 128, highest group
            // first, with bit 0x80 on every byte but the last.
            int index = 0;
            Wtx encoded = new Wtx();
            if (parts.Length < 2)
            {
                encoded.mt(0);
                index++;
            }
            else
            {
                encoded.mt(40 * parts[ 0 ] + parts[ 1 ]);
                index += 2;
            }
            while (index < parts.Length)
            {
                uint value = (uint)parts[ index++ ];
                if (value < 127u)
                {
                    encoded.mt((long)value);
                    continue;
                }
                uint topMask = 127u;
                int topShift = 0;
                uint mask = 127u;
                int shift = 0;
                // Finds the highest seven-bit group that has any bit set. The mask covers shifts
                // 0, 7, 14, 21 and 28, and the group at 28 has only four bits (0xF0000000) before
                // the next shift clears the mask to 0.
                while (mask != 0u)
                {
                    if ((value & mask) != 0u)
                    {
                        topMask = mask;
                        topShift = shift;
                    }
                    mask <<= 7;
                    shift += 7;
                }
                while (topMask != 127u)
                {
                    // Shifting the four-bit top mask 0xF0000000 right by 7 gives 0x1E00000, which
                    // misses three bits of that group. It is therefore widened to the full group
                    // mask 0xFE00000.
                    if (topMask == 0x1E00000u)
                    {
                        topMask = 0xFE00000u;
                    }
                    encoded.mt((long)( ( value & topMask ) >> topShift | 128u ));
                    topMask >>= 7;
                    topShift -= 7;
                }
                // Example: 840 has its top group at shift 7, so it is written as 86 then 48, which
                // ReadOid decodes back to 840.
                encoded.mt((long)( value & topMask ));
            }
            byte[] bytes = encoded.W();
            try
            {
                WriteHeader(output, elementTag, bytes.Length);
                output.mt(bytes);
            }
            catch (IOException ex)
            {
                throw new WSH(ex);
            }
        }
        static void WriteHeader(WdA target, int elementTag, int contentLength)
        {
            target.mt(elementTag);
            WriteLength(target, contentLength);
        }
        static void WriteIndefiniteHeader(WdA target, int elementTag)
        {
            target.mt(elementTag);
            // A length byte of 0x80 marks an indefinite length.
            target.mt(128);
        }
        /// <summary>
        /// Uses the short form below 128. Otherwise it writes 0x80 plus the number of significant
        /// bytes (up to four), then those bytes high first; for example, 500 gives 82 01 F4.
        /// </summary>
        static void WriteLength(WdA target, int contentLength)
        {
            if (contentLength < 128)
            {
                target.mt(contentLength);
                return;
            }
            int byteCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if (contentLength >> 8 * i != 0)
                {
                    byteCount = i + 1;
                }
            }
            target.mt(byteCount | 128);
            for (int i = byteCount; i > 0; i--)
            {
                target.mt((long)( ( contentLength >> ( 8 * i - 8 ) ) & 255 ));
            }
        }
        internal bool IsDefiniteLength()
        {
            return definiteLength;
        }
        internal int GetExtraLength()
        {
            return this.extraLength;
        }
        internal void SetDefiniteLength(bool definite)
        {
            definiteLength = definite;
        }
        internal bool GetWriteEndOfContents()
        {
            return this.writeEndOfContents;
        }
        internal byte[] ToArray()
        {
            // With outer tag 0, the written elements come back without a header. Otherwise they
            // are wrapped in a definite header whose length is output.J(), or in an indefinite
            // header. In the indefinite case a two-byte zero end marker follows when
            // writeEndOfContents is set; without that flag, extraLength grows by 2, the marker's
            // size, on every such call.
            if (outerTag == 0)
            {
                return output.W();
            }
            Wtx result = new Wtx();
            try
            {
                if (definiteLength)
                {
                    WriteHeader(result, outerTag, (int)output.J());
                }
                else
                {
                    WriteIndefiniteHeader(result, outerTag);
                    if (!this.writeEndOfContents)
                    {
                        this.extraLength += 2;
                    }
                }
                result.mt(output.W());
                if (!definiteLength && this.writeEndOfContents)
                {
                    result.mt(new byte[2]);
                }
                return result.W();
            }
            catch (IOException ex)
            {
                throw new WSH(ex);
            }
        }
    }
}
