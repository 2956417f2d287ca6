/*
 * Encodes and decodes ASN.1 tag-length-value data over a byte array. Decoding moves a position
 * cursor up to limit. ReadHeader and ReadLength parse one tag byte and a length, the Read methods
 * consume the value, HasMore peeks and then restores the cursor, and SeekTo skips whole elements
 * using a cached index. OpenValue returns a child view that shares the buffer, and CloseValue
 * hands the view's position back to its parent. Encoding appends to output: BeginTag and EndTag
 * patch lengths through a stack of open offsets, and Finish can wrap everything in outerTag. Parse
 * and ParseAll build a separate tree of child codecs from one complete TLV.
 */
namespace ruo200u {

	using System;
	using System.IO;
	using System.Text;

	internal sealed class DerCodec {
		/// <summary>
		/// Bytes being decoded. Positions, limits and cached offsets all index into this array, and
		/// a view made by OpenValue shares the same array with its parent.
		/// </summary>
		protected internal byte[] buffer = WQt.ecv;
		/// <summary>
		/// Read cursor. ReadByte advances it, and any read at or beyond limit raises 447.
		/// </summary>
		protected internal int position = 0;
		/// <summary>
		/// lastOffset and lastIndex cache SeekTo's last result: lastOffset is where element number
		/// lastIndex starts, so a forward seek resumes there instead of rescanning from 0.
		/// </summary>
		private int lastOffset = 0;
		private int lastIndex = 0;
		/// <summary>
		/// Exclusive end of the readable region; a view over a definite-length value stops at that
		/// value's end.
		/// </summary>
		protected internal int limit = 0;
		/// <summary>
		/// tag, length, indefinite and endOfContents hold what the most recent
		/// ReadHeader/ReadLength found.
		/// </summary>
		protected internal int tag = 0;
		protected internal int length = 0;
		protected internal bool indefinite = false;
		/// <summary>
		/// Copied from the parent's indefinite flag when OpenValue builds this view. It is true
		/// when the opened element used indefinite length, and CloseValue then skips its two
		/// end-of-contents bytes.
		/// </summary>
		protected internal bool parentIndefinite = false;
		protected internal bool endOfContents = false;
		/// <summary>
		/// Tag that Finish and WriteNested put around the encoded output; 0 means no wrapper.
		/// CopyValue sets it to the tag of the copied element.
		/// </summary>
		private int outerTag = 0;
		/// <summary>
		/// Encoded bytes accumulate here; only the parameterless constructor and Reset create it.
		/// </summary>
		private YRF output;
		protected internal DerCodec parent = null;
		/// <summary>
		/// When false, Finish writes an indefinite-length wrapper even if no indefinite content was
		/// added.
		/// </summary>
		internal bool preferDefinite = true;
		/// <summary>
		/// Non-zero once WriteEncoding has received an encoding with an indefinite part; Finish
		/// then switches to an indefinite header.
		/// </summary>
		internal int indefiniteOffset = 0;
		/// <summary>
		/// Stack of output offsets where BeginTag wrote a header; EndTag pops them in reverse
		/// order.
		/// </summary>
		private WQz openOffsets = new WQz();
		/// <summary>
		/// Filled by Parse for constructed elements; it stays null until then, which ChildCount
		/// reports as 0.
		/// </summary>
		private WQz children = null;

		/// <summary>
		/// Builds a view for OpenValue that shares the parent's array; the caller sets position and
		/// limit afterwards.
		/// </summary>
		internal DerCodec(byte[] data, int outerTag, DerCodec parent) {
			buffer = data;
			this.outerTag = outerTag;
			parentIndefinite = parent.indefinite;
			limit = data.Length;
			this.parent = parent;
		}

		/// <summary>
		/// Wraps a standalone value; outerTag records the tag the value came from.
		/// </summary>
		internal DerCodec(byte[] data, int outerTag) {
			buffer = data;
			this.outerTag = outerTag;
			limit = data.Length;
		}

		internal DerCodec(byte[] data) {
			buffer = data;
			limit = data.Length;
		}

		/// <summary>
		/// Clears the decode state and starts a fresh output so the instance can encode again;
		/// preferDefinite, children and the indefinite flags keep their values.
		/// </summary>
		internal void Reset() {
			output = new YRF();
			buffer = WQt.ecv;
			outerTag = 0;
			parent = null;
			position = 0;
			lastOffset = 0;
			lastIndex = 0;
			limit = 0;
			tag = 0;
			length = 0;
			indefiniteOffset = 0;
			openOffsets.Clear();
		}

		public int GetLength() {
			return length;
		}

		internal int GetOuterTag() {
			return outerTag;
		}

		internal int GetTag() {
			return tag;
		}

		internal byte[] GetBuffer() {
			return buffer;
		}

		internal bool AtEnd() {
			return !(HasMore());
		}

		//
		// Functions that don't "consume" the buffer
		//
		protected internal bool HasMore() {
			// Peeks at the next header without consuming it. Position, length and tag are saved
			// and restored, while indefinite and endOfContents keep what the peeked header set.
			int savedPosition = this.position;
			int savedLength = this.length;
			int savedTag = this.tag;
			bool _return;
			try {
				if (this.position < this.limit) {
					ReadHeader();
					if (endOfContents) {
						_return = false;
					}
					else {
						// Inside an indefinite-length view there is no known end, so any header
						// that is not end-of-contents counts as more data.
						if (parentIndefinite) {
							_return = true;
						}
						else {
							// For a definite header, the value's last byte must lie inside the
							// buffer. Example: position 2 after the header and length 3 put the
							// last byte at 4, so the buffer needs at least 5 bytes.
							_return = ((this.position + length) - 1)<buffer.Length;
						}
					}
				}
				else {
					_return = false;
				}
			}
			catch(YKM ce) {
				// Running out of bytes (447, which ReadByte and PeekByte throw) means there are no
				// more elements; any other error propagates.
				if (ce.W() == 447) {
					_return = false;
				}
				else {
					throw ce;
				}
			}
			this.position = savedPosition;
			this.length = savedLength;
			this.tag = savedTag;
			return _return;
		}

		//
		// These functions "consume" the buffer
		//

		internal void DiscardDecoded() { //Forget the decoded bytes.
			// Example: limit 10 and position 4 give a new 6-byte buffer that holds the unread
			// bytes, with position 0 and limit 6. lastOffset and lastIndex are not touched here;
			// TakeFirst resets them.
			limit = limit - position;
			byte[] tmp = buffer;
			buffer = new byte[limit];
			Array.Copy(tmp, position, buffer, 0, limit);
			position = 0;
		}

		internal void KeepValueOnly() { //Stop decoding. Keep the value of the current element.
			// Reads the current element's header, then keeps only its value bytes and resets the
			// seek cache, so later reads and SeekTo work inside that value.
			ReadHeader();
			if (position + length > buffer.Length) {
				throw new YKM(447, "No more data.");
			}
			byte[] tmp = new byte[length];
			Array.Copy(buffer, position, tmp, 0, length);
			buffer = tmp;
			position = lastOffset = lastIndex = 0;
			limit = length;
		}

		internal static string OidToString(int[] arcs) {
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			int count = arcs.Length;
			for(int i = 0;i < count;i++) {
				// Each arc is masked to its unsigned 32-bit value, so a negative int prints as a
				// large positive number.
				text.Append(((long)(0xffffffffL&arcs[i])).ToString());
				if (i < count - 1) {
					 text.Append('.');
				}
			}
			string _return = text.ToString();
			return _return;
		}

		internal byte[] TakeFirst() { //decode 1 full TLV and return it. (The TLV is removed from the underlying array).
			// SeekTo(1) from the start leaves lastOffset at the end of the first element, so
			// buffer[0..lastOffset) is that whole TLV. Example: 02 01 05 30 00 returns 02 01 05
			// and leaves 30 00 in the buffer.
			if (HasMore()) {
				SeekTo(1);
				byte[] _return = new byte[lastOffset];
				Array.Copy(buffer, 0, _return, 0, _return.Length);
				DiscardDecoded();
				// After DiscardDecoded the position is 0, so the seek cache and header state
				// restart at the new beginning.
				lastOffset = position;
				lastIndex = 0;
				tag = 0;
				length = 0;
				outerTag = 0;
				return _return;
			}
			else {
				return null;
			}
		}

		internal DerCodec CopyValue() { //Return the value as a copy.
			// ReadBytes consumes the current element; the new codec keeps that element's tag as
			// outerTag.
			DerCodec _return = new DerCodec(ReadBytes(), tag);
			return _return;
		}

		internal DerCodec CopyValueAt(int index) {
			DerCodec _return = new DerCodec(ReadBytesAt(index), tag);
			return _return;
		}

		internal int ReadIntAt(int index) {
			SeekTo(index);
			int _return = ReadInt();
			return _return;
		}

		internal int ReadInt() {
			// A value longer than four bytes is accepted only when every extra leading byte is
			// zero; the remaining bytes, at most four, are read big-endian.
			ReadHeader();
			if (length > 4) {
				for(int i = 0;i < length - 4;i++) {
					if (ReadByte()!=0) {
						throw new YKM(446, "Error decoding.");
					}
				}
			}
			// Starting from -1 when the top bit of the first kept byte is set extends the sign.
			// Example: content FF 7F gives (-1<<8|0xFF) = -1, then (-1<<8|0x7F) = -129.
			int _return = (((PeekByte() & 128)!=0)?-1:0);
			for(int i = 0;i < Math.Min(length, 4);i++) {
				_return = _return << 8 | ReadByte();
			}
			return _return;
		}

		internal byte[] ReadBytesAt(int index) {
			SeekTo(index);
			byte[] _return = ReadBytes();
			return _return;
		}

		//Return the value as a view on the original buffer.
		protected internal DerCodec OpenValue() {
			// The view starts at the value's first byte and shares this buffer. This codec's
			// position stays just after the header until the view's CloseValue copies the view's
			// end position back.
			ReadHeader();
			DerCodec _return = null;
			_return = new DerCodec(buffer, tag, this);
			_return.position = position;
			// For an indefinite length the view keeps the full limit and depends on HasMore seeing
			// end-of-contents.
			if (!(indefinite)) {
				_return.limit = position + length;
			}
			return _return;
		}

		protected internal void CloseValue() {
			// The view must have consumed everything up to its end or its end-of-contents,
			// otherwise 446 is raised.
			if (!(AtEnd())) {
				throw new YKM(446, "Error decoding.");
			}
			if (parentIndefinite) {
				// Skips the two end-of-contents bytes of an indefinite-length element so the
				// parent resumes after them.
				position = position + 2;
			}
			if (parent != null) {
				parent.position = position;
			}
		}

		internal byte[] ReadBytes() {
			ReadHeader();
			// Definite length: copies exactly length bytes and moves past them. The bounds check
			// is against the buffer end, not limit.
			if (!(indefinite)) {
				if (position + length > buffer.Length) {
					throw new YKM(447, "No more data.");
				}
				byte[] value = new byte[length];
				Array.Copy(buffer, position, value, 0, length);
				position = position + length;
			return value;
			}
			else {
				if ((tag | 32)==0) {
					throw new YKM(446, "Error decoding.");
				}
				// An indefinite header is exactly two bytes (the tag and 0x80), so stepping back
				// two lets OpenValue read it again and walk the segments. The result of each
				// segment's recursive ReadBytes is passed to collector, and collector's result is
				// returned.
				position = position - 2;
				DerCodec inner = this.OpenValue();
				Yup collector = new Yup();
				while(!(inner.AtEnd())) {
					collector.e(inner.ReadBytes());
				}
				inner.CloseValue();
			return collector.K();
			}
		}

		internal byte[] ReadBitString() {
			// The first content byte holds the number of unused bits in the last byte (0 to 7); it
			// is stripped from the result.
			byte[] value = ReadBytes();
			if (length==0||value[0] > 7) {
				throw new YKM(446, "Error decoding.");
			}
			// A lone count byte means an empty bit string.
			if (value.Length == 1) {
				return WQt.ecv;
			}
			else {
				byte[] bits = new byte[value.Length - 1];
				Array.Copy(value, 1, bits, 0, bits.Length);
			return bits;
			}
		}

		internal int[] ReadOidAt(int index) {
			SeekTo(index);
			int[] _return = ReadOid();
			return _return;
		}

		internal string ReadOidString() {
			string _return = OidToString(ReadOid());
			return _return;
		}

		internal int[] ReadOid() {
			// Slot 0 is left free because the first encoded subidentifier is later split into the
			// first two arcs; at most 254 subidentifiers fit.
			int count = 1;
			int[] values = new int[255];
			ReadHeader();
			// Empty content returns the single arc 0.
			if (length == 0) {
				int[] empty = new int[1];
				return empty;
			}
			else {
				for(int remaining = length;remaining > 0;) {
					int value = 0;
					int next;
					// Base-128 decoding: each byte adds its low seven bits (bit 7 is cleared by &
					// -129), and a set bit 7 means another byte follows. The check before the
					// shift rejects a subidentifier that has grown too long to take another seven
					// bits.
					do {
						next = this.ReadByte();
						if ((value & 4261412864L)!=0) {
							throw new YKM(446, "Error decoding: subidentifier too long.");
						}
						value = (value << 7) + (next & -129);
						remaining--;
					} while((next & 128)!=0);
					if (count == 255) {
						throw new YKM(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
					}
					values[count++] = value;
				}
				int[] result = new int[count];
				Array.Copy(values, 0, result, 0, count);
				// Example: content 2A 86 48 gives the subidentifiers 42 and (6<<7)+72 = 840. 42
				// splits into 42/40 = 1 and 42%40 = 2, giving 1.2.840.
				int first = result[1];
				result[0] = first/40;
				result[1] = first%40;
			return result;
			}
		}

		internal string ReadOidStringAt(int index) {
			string _return = OidToString(ReadOidAt(index));
			return _return;
		}

		internal void ReadHeader() {
			// Only single-byte tags are handled; a tag whose low five bits are all set raises 305.
			tag = ReadByte();
			if ((tag & 31) == 31) {
				throw new YKM(305, "Unsupported version.");
			}
			ReadLength();
		}

		internal void ReadLength() {
			int first = ReadByte();
			// End-of-contents is a tag byte and a first length byte that are each 0 or 0x20, since
			// & -33 ignores bit 5.
			endOfContents = ((tag & -33) == 0) && ((first & -33) == 0) ? true : false;
			if (endOfContents) { //End-of-contents octets
				return;
			}
			// Long form: the low seven bits give the number of length bytes, and 0 means
			// indefinite, which leaves length as it was. At most four length bytes are accepted.
			// Example: 82 01 2C gives 300.
			if ((first & 128) > 0) {
				first = (byte)(first & -129);
				indefinite = (first == 0) ? true : false;
				if (indefinite) {
					return;
				}
				if (first > 4) {
					throw new YKM(446, "Error decoding.");
				}
				length = 0;
				for(int i = 0;i < first;i++) {
					length = length << 8 | ReadByte();
				}
			}
			else {
				indefinite = false;
				length = first;
			}
			// A four-byte length with its top bit set becomes negative and is rejected.
			if (length < 0) {
				throw new YKM(446, "Error decoding.");
			}
		}

		protected internal int PeekByte() { //Peek 1 byte
			int value;
			if (position < limit) {
				// Masked to 0..255 so bytes with the high bit set don't come back negative.
				value = buffer[position] & 255;
			}
			else {
				throw new YKM(447, "No more data.");
			}
			return value;
		}

		internal int GetPosition() {
			return position;
		}

		internal int ReadByte() {

			int value;
			if (position < limit) {
				value = buffer[position++] & 255;
			}
			else {
				throw new YKM(447, "No more data.");
			}
			return value;
		}

		internal void SeekTo(int index) {
			// A backward seek restarts from offset 0, while a forward seek continues from the
			// cached element. Indexes count elements from the buffer start, not from position.
			if (index < lastIndex) {
				lastIndex = lastOffset = 0;
			}
			int start = lastOffset;
			position = start;
			// Each step skips one header plus length value bytes. Example: SeekTo(2) over 02 01 05
			// 04 02 AA BB leaves position at 7.
			while(lastIndex < index) {
				ReadHeader();
				position = position + length;
				lastIndex++;
			}
			// lastOffset now marks where element index starts; TakeFirst uses it as the byte count
			// of the skipped prefix.
			lastOffset = position;
		}

		internal DerCodec() {
			// Encoding constructor; the data constructors leave output unset.
			output = new YRF();
		}

		internal static int[] ParseOid(string text) {
			// Takes each run of decimal digits as one arc, so any non-digit characters separate
			// arcs. Example: "1.2.840" gives {1, 2, 840}, and an empty string gives an empty
			// array. At most 255 arcs fit, and each run is parsed as a long and then cast to int.
			int[] values = new int[255];
			int count = 0;
			int start = 0;
			int end = 0;
			int textLength = text.Length;
			while(end < textLength) {
				start = end;
				while(start < textLength && !(char.IsDigit(text[start]))) {
					start++;
				}
				end = start;
				while(end < textLength && char.IsDigit(text[end])) {
					end++;
				}
				if (start != end) {
					values[count++] = ((int)(long.Parse(text.Substring(start, end-start))));
				}
			}
			int[] result = new int[count];
			Array.Copy(values, 0, result, 0, count);
			int[] _return = result;
			return _return;
		}

		//
		// These functions encode DER objects
		//

		internal void SetOuterTag(int type) {
			// Finish wraps the output in this tag unless it is 0.
			outerTag = type;
		}

		internal void WriteEncoding(DerEncoding encoding) {
			// The incoming indefinite offset is moved by output.M(), read before the data is
			// appended, and stored so that Finish uses an indefinite-length header for this codec.
			if (encoding.IndefiniteOffset > 0) {
				int lenlen = encoding.IndefiniteOffset + (int)output.M();
				indefiniteOffset = lenlen;
			}
			try {
				// IO failures are rethrown wrapped in YKM, as in the other writers.
				output.rV(encoding.Data);
			}
			catch (IOException zE) {
				throw new YKM(zE);
			}
		}

		internal void WriteRaw(byte[] data) {
			try {
				output.rV(data);
			}
			catch (IOException ce) {
				throw new YKM(ce);
			}
		}

		internal void WriteOctetString(byte[] data) {
			WriteTlv(data, 4);
		}

		internal void WriteInt(int value) {
			WriteInt(value, 2);
		}

		internal void WriteTaggedInt(int type, int value) {
			// Explicit tagging: the INTEGER is written inside a constructed tag whose length
			// EndTag fills in.
			BeginTag(type);
			WriteInt(value);
			EndTag();
		}

		internal void WriteBool(bool value, int type) {
			try {
				WriteHeader(output, type, 1);
				// One content byte: 0xFF for true, 0 for false.
				output.rV((value) ? 255 : 0);
			}
			catch (IOException ce) {
				throw new YKM(ce);
			}
		}

		internal void WriteBool(bool value) {
			WriteBool(value, 1);
		}

		internal void WriteTaggedBool(int type, bool value) {
			BeginTag(type);
			WriteBool(value);
			EndTag();
		}

		internal void WriteBytes(byte[] data, int type) {
			WriteTlv(data, type);
		}

		internal void WriteNull() {
			WriteEmpty(5);
		}

		internal void WriteOid(string oid, int type) {
			WriteOidValue(ParseOid(oid), type);
		}

		internal void WriteOid(string oid) {
			WriteOidValue(ParseOid(oid), 6);
		}

		internal void SetSequence() {
			outerTag = 48;
		}

		internal void WriteInt(int value, int type) {
			// Drops leading bytes that only repeat the sign, shifting value left so the first kept
			// byte sits at the top; at least one byte stays. Example: 5 gives one byte 05, 128
			// gives two bytes 00 80, and -1 gives one byte FF.
			uint mask = 4286578688u;
			int count = 4;
			while(((value & mask) == 0 || (value & mask) == mask) && count > 1) {
				count--;
				value <<= 8;
			}
			try {
				WriteHeader(output, type, count);
			}
			catch(IOException ce) {
				throw new YKM(ce);
			}
			// Emits the kept bytes from the top of value, shifting one byte out each round.
			for(mask = 4278190080u;count > 0;count--) {
				output.rV((int) (byte)((value & mask) >> 24));
				value <<= 8;
			}
		}

		internal void WriteTlv(byte[] data, int type) {
			// Null data raises 445; an empty array is written as a zero-length value.
			if (data == null) {
				throw new YKM(445, "Error encoding.");
			}
			try {
				WriteHeader(output, type, data.Length);
				output.rV(data);
			}
			catch(IOException ce) {
				throw new YKM(ce);
			}
		}

		internal void WriteUnsignedInteger(byte[] data) {
			WriteUnsigned(data, 2);
		}

		internal void WriteUnsigned(byte[] data, int type) {//Write value + 'sign bit' optimization.
			if (data == null) {
				throw new YKM(445, "Error encoding.");
			}
			// A leading 0x00 is added only when there is at least 1 byte and the first has its
			// top bit set, which keeps the value non-negative.
			bool needsPadding = (data.Length > 0 && (data[0] & 255) >= 128 == true) ? true : false;
			try {
				// Example: {0x80} with type 2 is written as 02 02 00 80.
				WriteHeader(output, type, data.Length + (needsPadding ? 1 : 0));
				if (needsPadding) {
					output.rV(0);
				}
				output.rV(data);
			}
			catch(IOException ce) {
				throw new YKM(ce);
			}
		}

		internal void WritePositive(byte[] data, int type) { //explicitly specify that the value has a positive-sense encoding.
			// Always prepends a zero byte, unlike WriteUnsigned, which adds one only when the top
			// bit is set. Example: {0x01} becomes the value 00 01.
			if (data == null || data.Length == 0) {
				throw new YKM(445, "Error encoding.");
			}
			byte[] padded = new byte[data.Length + 1];
			padded[0] = 0;
			Array.Copy(data, 0, padded, 1, data.Length);
			WriteTlv(padded, type);
		}

		internal void WriteBitString(byte[] data, int type) { //explicitly specify that the bitstring has x unused bits.
			// The caller supplies the unused-bit count as the first byte; it must be present and
			// at most 7.
			if (data == null || data.Length == 0 || data[0] > 7) {
				throw new YKM(445, "Error encoding.");
			}
			WriteTlv(data, type);
		}

		internal void WriteEmpty(int type) { //Encodes empty value.
			try {
				WriteHeader(output, type, 0);
			}
			catch(IOException ce) {
				throw new YKM(ce);
			}
		}

		//Encodes an OBJECT IDENTIFIER with base-128 subidentifiers.
		private void WriteOidValue(int[] arcs, int type) {
			// Example: {1, 2, 840} gives a first byte of 40*1+2 = 42, then 840 becomes 86 48, so
			// the value is 2A 86 48. With fewer than two arcs, a single 0 byte is written in their
			// place.
			int count = arcs.Length;
			int index = 0;
			YRF encoded = new YRF();
			if (count < 2) {
				encoded.rV(0);
				index++;
			}
			else {
				encoded.rV(40*arcs[0]+arcs[1]);
				index = index + 2;
			}
			while(index < count) {
				uint arc = (uint) arcs[index++];
				if (0u <= arc && arc < 127u) { //Each subidentifier representing a value less than 127 is encoded in a single octet with bit 8 set to zero
					encoded.rV((long)arc);
					continue;
				}
				//Each subsidentifier representing a value greater than 127 is encoded using multiple octets.
				uint highMask = 127u;
				int highShift = 0;
				uint scanMask = 127u;
				int scanShift = 0;
				while(scanMask != 0u) {
					if ((arc & scanMask)!=0u) {
						highMask = scanMask;
						highShift = scanShift;
					}
					scanMask <<= 7;
					scanShift = scanShift + 7;
				}
				while(highMask != 127u) {
					if (highMask == 31457280u) { //Test if we are overflowing the mask.
						highMask = 266338304u;
					}
					encoded.rV((long)(((arc & highMask) >> highShift) | 128u));
					highMask >>= 7;
					highShift = highShift - 7;
				}
				encoded.rV((long) (arc & highMask));
			}
			byte[] bytes = encoded.H();
			try {
				WriteHeader(output, type, bytes.Length);
				output.rV(bytes);
			}
			catch(IOException ap) {
				throw new YKM(ap);
			}
		}

		internal void WriteNested(DerCodec inner) {
			try {
				// The inner bytes get a definite-length header with the inner outerTag, or are
				// copied bare when that tag is 0. The inner codec's indefinite settings are not
				// consulted.
				if (inner.outerTag != 0) {
					WriteHeader(output, inner.outerTag, (int)inner.output.M());
				}
				output.rV(inner.output.H());
			}
			catch(IOException ce) {
				throw new YKM(ce);
			}
		}

		/// <summary>
		/// The tag byte, then the length field.
		/// </summary>
		private static void WriteHeader(YRF stream, int type, int valueLength) {
			stream.rV(type);
			WriteLengthField(stream, valueLength);
		}

		/// <summary>
		/// The tag followed by 0x80; the content must end with two zero bytes.
		/// </summary>
		private static void WriteIndefiniteHeader(YRF stream, int type) {
			stream.rV(type);
			stream.rV(128); //Indefinite length encoding
		}

		private static void WriteLengthField(YRF stream, int value) {
			// Below 128 the value itself is the single length byte. Example: 300 needs two length
			// bytes and is written as 82 01 2C.
			if (value < 128) { //Short length encoding
				stream.rV(value);
			}
			else { //Long length encoding
				int byteCount = 0;
				for(int i = 0;i < 4;i++) {
					if ((value >> 8*i) != 0) {
						byteCount = i + 1;
					}
				}
				stream.rV(byteCount|128);
				for(int i = byteCount;i > 0;i--) {
					stream.rV((long)(uint)((value >> (8 * i - 8)) & 255));
				}
			}
		}

		internal void SetPreferDefinite(bool value) {
			preferDefinite = value;
		}

		internal byte[] ToArray() {
			DerEncoding encoding = Finish();
			return encoding.Data;
		}

		internal DerEncoding Finish() { //Finalize the encoding and return it with the offset of its indefinite-length part.
			DerEncoding encoding = new DerEncoding();
			// An indefinite header shifts the recorded offset by its two bytes, and two zero
			// end-of-contents bytes are appended after the content.
			if (outerTag != 0) {
				YRF header = new YRF();
				try {
					if (indefiniteOffset > 0 || !preferDefinite) {
						WriteIndefiniteHeader(header, outerTag);
						encoding.IndefiniteOffset = indefiniteOffset + 2;
					}
					else {
						WriteHeader(header, outerTag, (int)output.M());
					}
					header.rV(output.H());
					if (encoding.IndefiniteOffset != 0) {
						header.rV(new byte[2]);
					}
					encoding.Data = header.H();
				}
				catch(IOException ce) {
					throw new YKM(ce);
				}
			}
			else {
				// Without an outer tag the content is returned as it is, along with any recorded
				// indefinite offset.
				encoding.Data = output.H();
				encoding.IndefiniteOffset = indefiniteOffset;
			}
			return encoding;
		}

		//
		// These functions decode TLV
		//

		public static bool IsValid(byte[] data) {
			// By default the data must be exactly one TLV with nothing after it.
			bool _return = IsValid(data, false);
			return _return;
		}

		public static bool IsValid(byte[] data, bool allowTrailing) {
			int start = 0;
			int end = data.Length;
			int[] tagOut = new int[1];
			int[] valueStart = new int[1];
			int[] valueEnd = new int[1];
			int[] tlvStart = new int[1];
			int[] tlvEnd = new int[1];
			bool found = TryParseTlv(data, start, end, tagOut, valueStart, valueEnd, tlvStart, tlvEnd);
			bool _return;
			if (!(found)) {
				_return = false;
			}
			else {
				if (allowTrailing) {
					// Trailing bytes after the first element are allowed here.
					_return = tlvStart[0] == start && tlvEnd[0] <= end; //Check that the element fits in the data.
				}
				else {
					_return = tlvStart[0] == start && tlvEnd[0] == end; //Check that all bytes are consumed.
				}
			}
			return _return;
		}

		//Verify if data[start..end-1] starts with something that encodes a TLV.
		//The length must fit in [start..end-1], or else false is returned.
		private static bool TryParseTlv(byte[] data, int start, int end, int[] tagOut, int[] valueStart, int[] valueEnd, int[] tlvStart, int[] tlvEnd) {
			//Decode the tag.
			int offset = start;
			int valueLength = 0;
			bool isIndefinite = false;
			tlvStart[0] = offset;
			// At least a tag byte and a length byte are needed.
			if (end - offset < 2) {
				return false;
			}
			tagOut[0] = data[offset++] & 255;
			//Decode the length.
			int lengthByte = data[offset++] & 255;
			// A 00 00 pair parses as a two-byte end-of-contents element.
			if (tagOut[0] == 0 && lengthByte == 0) {
				valueStart[0] = offset;
				valueEnd[0] = offset;
				tlvEnd[0] = offset;
				return true;
			}
			if ((lengthByte & 128) > 0) {
				lengthByte = (ushort)(lengthByte & -129);
				if (lengthByte > 4) { //Too large a value for me to care.
					return false;
				}
				if (lengthByte == 0) {
					isIndefinite = true;
				}
				else {
					// The length bytes must themselves fit before end.
					if (offset + lengthByte > end) {
						return false;
					}
					for(int i = 0;i < lengthByte;i++) {
						valueLength = valueLength << 8 | data[offset++] & 255;
					}
				}
			}
			else {
				valueLength = lengthByte;
			}
			if (valueLength < 0) { //Too large.
				return false;
			}
			valueStart[0] = offset;
			if (isIndefinite) { //Indefinite length.
				// Constructed indefinite content (bit 5 set): inner elements are parsed one after
				// another until a two-byte element with tag 0 marks the end. Example: 30 80 02 01
				// 05 00 00 gives a value that ends at offset 5 and an element that ends at 7.
				if ((tagOut[0] & 32) == 32) {//Can only contain TLV-encoding
					int[] innerTag = new int[1];
					int[] innerValueStart = new int[1];
					int[] innerValueEnd = new int[1];
					int[] innerStart = new int[1];
					int[] innerEnd = new int[1];
					int next = offset;
					while(next<end && TryParseTlv(data, next, end, innerTag, innerValueStart, innerValueEnd, innerStart, innerEnd)) {
						if (innerTag[0] == 0 && innerEnd[0] - innerStart[0] == 2) { //Found an end crap.
							valueEnd[0] = innerEnd[0] - 2;
							tlvEnd[0] = innerEnd[0];
							return true;
						}
						next = innerEnd[0];
					}
					return false;
				}
				else { //Can only contain binary content.
					// Primitive indefinite content is searched byte by byte for a pair of bytes
					// that are each 0 or 0x20.
					for(int i = offset;i < end - 1;i++) { //Look for an end crap.
						byte first = data[i];
						byte second = data[i + 1];
						if ((first & -33) == 0 && (second & -33) == 0) { //Found an end crap.
							valueEnd[0] = i;
							tlvEnd[0] = i + 2;
							return true;
						}
					}
					return false;
				}
			}
			//Definite length. Check that the entire value can fit in [start..end-1].
			if (offset + valueLength > end) {
				return false;
			}
			valueEnd[0] = offset + valueLength;
			tlvEnd[0] = offset + valueLength;
			return true;
		}

		public void Parse() {
			// The region from position to limit must be exactly one TLV, otherwise 446 is raised.
			// For a constructed tag, each element in the value becomes a child codec; primitive
			// elements get no children.
			int[] tagOut = new int[1];
			int[] valueStart = new int[1];
			int[] valueEnd = new int[1];
			int[] tlvStart = new int[1];
			int[] tlvEnd = new int[1];
			bool found = ScanTlv(position, limit, tagOut, valueStart, valueEnd, tlvStart, tlvEnd);
			if (!(found)) {
				throw new YKM(446, "No more data.");
			}
			if (tlvEnd[0] != limit) {
				throw new YKM(446, "Too much data.");
			}
			tag = tagOut[0];
			if ((tag & 32) == 32) {
				children = new WQz();
				int next = valueStart[0];
				int stop = valueEnd[0];
				while(next < stop) {
					found = ScanTlv(next, stop, tagOut, valueStart, valueEnd, tlvStart, tlvEnd);
					if (!(found)) {
						throw new YKM(446, "No more data.");
					}
					// The child codec is built from YKd.L applied to the span tlvStart..tlvEnd,
					// and its tag is recorded directly, so its own position starts at the child's
					// header.
					DerCodec child = new DerCodec(YKd.L(buffer, tlvStart[0], tlvEnd[0] - tlvStart[0]));
					child.tag = tagOut[0];
					children.Add(child);
					next = tlvEnd[0];
				}
			}
		}

		public void ParseAll() {
			// Recurses so that every constructed descendant gets its list of children.
			Parse();
			for(int i = 0;i < ChildCount();i++) {
				GetChild(i).ParseAll();
			}
		}

		public int ChildCount() {
			return (children == null) ? 0 : children.i();
		}

		public DerCodec GetChild(int index) {
			return (DerCodec)children.c(index);
		}

		public DerCodec FindChild(int childTag) {
			// Returns the first child with the given tag, or null.
			for(int i = 0;i < ChildCount();i++) {
				if (GetChild(i).GetTag() == childTag) {
					return GetChild(i);
				}
			}
			return null;
		}
		//Verify if buffer[start..end-1] starts with something that encodes a TLV.
		//The length must fit in [start..end-1], or else an exception is thrown.
		private bool ScanTlv(int start, int end, int[] tagOut, int[] valueStart, int[] valueEnd, int[] tlvStart, int[] tlvEnd) {
			// The same scan as TryParseTlv, but over buffer. A length field longer than four bytes
			// or a negative length raises 446 instead of returning false, while a definite value
			// that does not fit still returns false.
			int offset = start;
			int valueLength = 0;
			bool isIndefinite = false;
			tlvStart[0] = offset;
			tagOut[0] = buffer[offset++] & 255;
			int lengthByte = buffer[offset++] & 255;
			if (tagOut[0] == 0 && lengthByte == 0) {
				valueStart[0] = offset;
				valueEnd[0] = offset;
				tlvEnd[0] = offset;
				return true;
			}
			if ((lengthByte & 128) > 0) { //Length is encoded on many bytes.
				lengthByte = (byte)(lengthByte & -129);
				if (lengthByte > 4) { //Too large a value for me to care.
					throw new YKM(446, "Error decoding.");
				}
				if (lengthByte == 0) {
					isIndefinite = true;
				}
				else {
					for(int i = 0;i < lengthByte;i++) {
						valueLength = valueLength << 8 | buffer[offset++] & 255;
					}
				}
			}
			else {
				valueLength = lengthByte;
			}
			if (valueLength < 0) { //Too large.
				throw new YKM(446, "Error decoding.");
			}
			valueStart[0] = offset;
			if (isIndefinite) { //Indefinite-Length delimitated value. Need to find the "end crap" to determine the possition of the end of the content.
				if ((tagOut[0] & 32) == 32) { //Can only contains TLV.
					int[] innerTag = new int[1];
					int[] innerValueStart = new int[1];
					int[] innerValueEnd = new int[1];
					int[] innerStart = new int[1];
					int[] innerEnd = new int[1];
					int next = offset;
					while(next<end && ScanTlv(next, end, innerTag, innerValueStart, innerValueEnd, innerStart, innerEnd)) {
						if (innerTag[0] == 0 && innerEnd[0] - innerStart[0] == 2) { //End crap detected.
							valueEnd[0] = innerEnd[0] - 2;
							tlvEnd[0] = innerEnd[0];
							return true;
						}
						next = innerEnd[0];
					}
					return false;
				}
				else { //Can only contain octetstring.
					for(int i = offset;i < end - 1;i++) { //Try to find the end crap.
						byte first = buffer[i];
						byte second = buffer[i + 1];
						if ((first & -33) == 0 && (second & -33) == 0) { //End crap detected.
							valueEnd[0] = i;
							tlvEnd[0] = i + 2;
							return true;
						}
					}
					return false;
				}
			}
			//Definite length. Check that the entire value can fit in [start..end-1].
			if (offset + valueLength > end) {
				return false;
			}
			else {
				valueEnd[0] = offset+valueLength;
				tlvEnd[0] = offset+valueLength;
				return true;
			}
		}

		public void BeginTag(int type) { //Opens a tag whose length field is completed by EndTag.
			// Records where the header starts and writes the tag with 0x80 as a placeholder
			// length. EndTag pops this offset and either patches the length or keeps the
			// indefinite marker.
			PushOffset((int)output.M());
			try {
				output.rV(new byte[]{(byte)type, (byte)0x80});
			}
			catch(Exception ce) {
				throw new YKM(ce);
			}
		}

		public void EndTag() {
			EndTag(false);
		}

		public void EndTag(bool indefiniteEnd) {
			int start = PopOffset();
			if (!(indefiniteEnd)) {
				// The content length is everything written after the two header bytes. Example:
				// 200 bytes give count 1, the header becomes 81 C8, and the content moves one byte
				// right.
				int lenlen = (int)output.M()  - (start+2);
				byte[] encoded = output.H();
				if (lenlen < 128) {
					encoded[start+1] = (byte)(lenlen);
				}
				else {
					byte[] lengthBytes = new byte[4];
					int count = 0;
					for(int remaining = lenlen;remaining>0;remaining >>= 8) {
						lengthBytes[3 - count] = (byte) (remaining & 255);
						count++;
					}
					encoded[start+1] = (byte)(count | 128);
					// Splicing in length bytes only moves bytes after start+2. Enclosing tags that
					// are still open started earlier, so their recorded offsets stay valid, and
					// their own EndTag counts the added bytes.
					byte[] expanded = new byte[encoded.Length + count];
					Array.Copy(encoded, 0, expanded, 0, start+2);
					Array.Copy(lengthBytes, 4-count, expanded, start+2, count);
					Array.Copy(encoded, start+2, expanded, start+2+count, encoded.Length - start - 2);
					encoded = expanded;
				}
				output.e();
				try {
					output.rV(encoded);
				}
				catch(Exception ce) {
					throw new YKM(ce);
				}
			}
			else {
				// An indefinite end keeps the 0x80 marker and appends the two zero end-of-contents
				// bytes.
				try {
					output.rV(new byte[2]);
				}
				catch(Exception ce) {
					throw new YKM(ce);
				}
			}
		}

		public void BeginSequence() {
			BeginTag(48); //sequence
		}

		public void EndSequence() {
			EndSequence(false);
		}

		public void EndSequence(bool indefiniteEnd) {
			EndTag(indefiniteEnd);
		}

		private void PushOffset(int offset) {//The following encoded objects are encapsulated by length
			openOffsets.Add(offset);
		}

		private int PopOffset() { //The most recently opened length is finalized
			// An EndTag without a matching BeginTag raises 445.
			if (openOffsets.i() <= 0) {
				throw new YKM(445, "Asn encoding error.");
			}
			int offset = (int)openOffsets.c();
			openOffsets.a(openOffsets.i() - 1);
			return offset;
		}
	}
}
