/*
 * Reads ASN.1 elements in tag, length and content order from a byte array, moving one cursor
 * forward as it goes. ReadValue reads a whole element, while ReadTag and ReadLength let a caller
 * read the header alone and then the content. Every byte read goes through ReadBytes. ReadBytes
 * checks the bounds, moves the cursor, adds the count to each linked counter and copies the bytes
 * into the capture buffer when one is set.
 */
namespace NetSuiteConnector {
    internal sealed class AsnParser {
		private byte[] data = Buffers.D;

		private int position = 0;

		private int dataLength = 0;

		private ByteCounter counters = null;

		private int[] lengths = null;

		private ByteBuffer capture = null;

		public AsnParser(byte[] data, int offset) {
			this.data = data;
			position = offset;
			dataLength = data.Length;
		}

		/// <summary>
		/// Throws error 447 when fewer than count bytes remain. Every read calls this first, so the
		/// cursor never passes dataLength.
		/// </summary>
		private void EnsureAvailable(int count) {
			bool available = Remaining() >= count;

			if (!available) {
				throw new EdiException(447, "CAsnParser: no more ASN.1 data to read.");
			}
		}

		private int Remaining() {
			int remaining = dataLength - position;
			return remaining;
		}

		private void Skip(int count) {
			ReadBytes(count);
		}

		private int ReadByte() {
			byte[] bytes = ReadBytes(1);
			// Masking keeps the value in 0..255 as an int.
			int value = bytes[0] & 255;
			return value;
		}

		private byte[] ReadBytes(int count) {
			this.EnsureAvailable(count);
			byte[] bytes = EdiText.u(data, position, count);
			position += count;
			this.AddToCounters(count);

			bool capturing = capture != null;

			if (capturing) {
				capture.A(bytes);
			}

			byte[] result = bytes;
			return result;
		}

		/// <summary>
		/// Reads indefinite-length content by scanning for the first pair of zero bytes. It returns
		/// the bytes before the pair and also consumes the pair. For example, with 41 42 00 00 at
		/// the cursor it returns 41 42 and the cursor moves by 4. The loop stops one byte before
		/// the end so that index + 1 stays in range. If there is no pair, it throws 446.
		/// </summary>
		private byte[] ReadIndefiniteContent() {
			int index = position;

			while (index < dataLength - 1) {
				bool found = data[index] == 0 && data[index + 1] == 0;

				if (found) {
					byte[] content = this.ReadBytes(index - position);
					this.Skip(2);
					return content;
				}

				index++;
			}

			throw new EdiException(446, "CAsnParser: Can not find the 0x00, 0x00.");
		}

		/// <summary>
		/// Walks the chain through Next, so every counter in the chain counts each byte read.
		/// </summary>
		private void AddToCounters(int count) {
			ByteCounter counter = counters;

			while (counter != null) {
				counter.ByteTotal += count;
				counter = counter.Next;
			}
		}

		public int GetPosition() {
			int result = this.position;
			return result;
		}

		public int ReadTag() {
			int tag = ReadByte();
			return tag;
		}

		/// <summary>
		/// A first byte below 128 is the length itself. Otherwise the low 7 bits give the number of
		/// big-endian length bytes that follow: 82 01 F4 gives 2 bytes and a length of 500. A lone
		/// 0x80 means indefinite length and returns -1. More than 8 length bytes are rejected.
		/// </summary>
		public long ReadLength() {
			long value = 0;
			int first = ReadByte();
			byte[] bytes;
			int index;
			long result;
			bool longForm = (first & 128) > 0;

			if (longForm) {
				first &= 127;
				longForm = first == 0;

				if (longForm) {
					result = -1;
					return result;
				}

				longForm = first > 8;

				if (longForm) {
					throw new EdiException(446, "CAsnParser: Invalid encoding for the element length.");
				}

				value = 0;
				bytes = ReadBytes(first);
				index = 0;

				while (index < first) {
					value = value << 8 | bytes[index] & 255;
					index++;
				}
			} else {
				value = first;
			}

			// With 8 length bytes, a set top bit shifts into the sign bit of the long, and that
			// case is rejected here.
			longForm = value < 0;

			if (longForm) {
				throw new EdiException(446, "CAsnParser: Invalid encoding for the element length.");
			}

			result = value;
			return result;
		}

		/// <summary>
		/// Only peeks: the cursor stays put, and the result is true when the next two bytes are an
		/// end-of-contents pair.
		/// </summary>
		public bool AtEndOfContents() {
			bool result = Remaining() >= 2 && data[position] == 0 && data[position + 1] == 0;
			return result;
		}

		/// <summary>
		/// Returns only the content of the next element. Indefinite length is accepted only when
		/// bit 0x20 of the tag is clear, and the content then ends at the first 00 00. Definite
		/// lengths above int.MaxValue are rejected because ReadBytes takes an int.
		/// </summary>
		public byte[] ReadValue() {
			int tag = ReadByte();
			long length = this.ReadLength();
			byte[] value;
			bool indefinite = length == -1;

			if (indefinite) {
				bool constructed = (tag & 32) != 0;

				if (constructed) {
					throw new EdiException(446, "CAsnParser: Indefinite element contains children.");
				}

				value = this.ReadIndefiniteContent();
			} else {
				bool tooLong = length > int.MaxValue;

				if (tooLong) {
					throw new EdiException(446, "CAsnParser: Element is too long (>0x7FFFFFFF).");
				}

				value = ReadBytes((int)length);
			}

			return value;
		}
	}
}
