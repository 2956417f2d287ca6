/*
 * Decodes a variable-width LZW stream. After a three-byte header it reads codes through BitBuffer,
 * rebuilds the string table as it goes and writes each decoded string to output, reporting
 * progress per code. Widths start at 9 bits and grow to the header's limit, and in block mode code
 * 256 resets the table and width.
 */
using System.Data.Odbc;
using NetSuiteConnector;
namespace NetSuiteConnector {
	internal sealed class LzwDecoder {
		public static void Decode(ChannelStream input, ChannelStream output, IProgressReporter progress, long totalLength) {
			long bytesRead = 1L;
			int value = input.kYh();
			if (value < 0) {
				throw new EdiException(102, "Unable to read magic number");
			}

			bytesRead++;
			// The first two bytes form a big-endian value that must equal 8093.
			var magic = (value & 255) << 8;
			value = input.kYh();
			if (value < 0) {
				throw new EdiException(102, "Unable to read magic number");
			}

			magic += value & 255;
			if (magic != 8093) {
				throw new EdiException(102, "Invalid input magic number.");
			}

			bytesRead++;
			var flags = input.kYh();
			if (flags < 0) {
				throw new EdiException(102, "Unable to read header");
			}

			// Bit 128 enables block mode, the low five bits cap the code width, and bits 32 and 64
			// must be clear; flags 144 mean block mode with 16-bit codes.
			var blockMode = (flags & 128) > 0;
			var maxBits = flags & 31;
			if (maxBits > 16) {
				throw new EdiException(102, "Data compressed with " + maxBits + " but can only handle 16.");
			}

			if ((flags & 32) > 0) {
				throw new EdiException(102, "Header extension bit set");
			}

			if ((flags & 64) > 0) {
				throw new EdiException(102, "Header bit 6 set");
			}

			var codeBits = 9;
			var maxCode = 511;
			var moreInput = true;
			byte[] previous = null;
			var table = new byte[1 << maxBits][];
			var nextCode = blockMode ? 257 : 256;
			BitBuffer bits = new BitBuffer();
			while (moreInput || (bits.GetAvailableBits() >= codeBits)) {
				// Before widening, the reader skips to the end of the current group of codes;
				// maxCode 511 becomes 1023 at 10 bits.
				if ((nextCode > maxCode) && (codeBits < maxBits)) {
					bits.AlignTo(codeBits);
					bits.Compact();
					codeBits++;
					maxCode = (1 + maxCode) * 2 - 1;
				}

				if (moreInput && bits.CanReadCode(codeBits)) {
					var count = bits.FillFromStream(input);
					bytesRead += (count > 0) ? count : 0;
					moreInput = count > 0;
				}

				if (!moreInput && (bits.GetAvailableBits() < codeBits)) {
					break;
				}

				int code = bits.ReadBits(codeBits);
				if (blockMode && (code == 256)) {
					bits.AlignTo(codeBits);
					bits.Compact();
					table = new byte[1 << maxBits][];
					nextCode = 257;
					codeBits = 9;
					maxCode = 511;
					previous = null;
				}
				else {
					byte[] entry = null;
					if ((code > 255) && (table[code] != null) && (table[code].Length > 0)) {
						entry = table[code];
					}
					else if ((previous != null) && (code > 255) && ((table[code] == null) || (table[code].Length == 0))) {
						entry = Append(previous, previous[0]);
					}
					else {
						var single = new byte[1];
						single[0] = (byte) code;
						entry = single;
					}

					if (progress != null) {
						var percent = 0;
						if (totalLength != 0L) {
							// For example, 50 bytes read of 200 reports 25 percent.
							percent = (int) (100L * bytesRead / totalLength);
						}

						progress.mz(entry, "", bytesRead, percent);
					}

					if (output != null) {
						output.Ug(entry);
					}

					// Each new entry is the previous string plus the current string's first byte;
					// adding stops once the table is full.
					if ((previous != null) && (nextCode < table.Length)) {
						table[nextCode++] = Append(previous, entry[0]);
					}

					previous = entry;
				}
			}
		}
		private static byte[] Append(byte[] prefix, byte last) {
			var result = new byte[prefix.Length + 1];
			for (var i = 0; i < prefix.Length; ++i) {
				result[i] = prefix[i];
			}

			result[prefix.Length] = last;
			return result;
		}
	}
	internal sealed class BitBuffer {
		internal byte[] buffer = new byte[65536];
		internal int bitPosition = 0;
		internal int byteCount = 0;
		public void Compact() {
			int consumed = bitPosition / 8;
			byteCount -= consumed;
			ArrayCopier.N(this.buffer, consumed, this.buffer, 0, byteCount);
			bitPosition %= 8;
		}
		public bool CanReadCode(int codeBits) {
			// Refill is due once bitPosition reaches the last whole group of codeBits bytes; 100
			// bytes with 9-bit codes give 99 bytes, or 792 bits.
			int threshold = (byteCount - (byteCount % codeBits)) << 3;
			bool result = bitPosition >= threshold;
			return result;
		}
		public int FillFromStream(ChannelStream input) {
			Compact();
			var count = input.mY(this.buffer, byteCount, this.buffer.Length - byteCount - 1);
			if (count <= 0) {
				return count;
			}

			byteCount += count;
			return count;
		}
		public int GetAvailableBits() {
			int remainingBytes = byteCount - (bitPosition / 8);
			// Example: 10 bytes with bitPosition 12 leave 9 bytes, which is 72 bits minus 4
			// already read, giving 68.
			int available = (remainingBytes * 8) - (bitPosition % 8);
			return available;
		}
		public int ReadBits(int count) {
			int index = bitPosition / 8;
			// Reads three bytes little-endian, drops the bits already used and masks to count
			// bits; up to 16 bits plus a 7-bit offset fit in 24.
			int value = (((this.buffer[index] & 255) | ((this.buffer[index + 1] & 255) << 8) | ((this.buffer[index + 2] & 255) << 16)) >> (bitPosition % 8) & (~(-1 << count)));
			bitPosition += count;
			return value;
		}
		public void AlignTo(int codeBits) {
			var blockBits = codeBits * 8;
			// Rounds bitPosition up to a multiple of codeBits*8, a group of eight codes; with
			// 9-bit codes, 100 becomes 144 while 0 and 72 stay.
			bitPosition = (bitPosition - 1 + blockBits) - (((bitPosition - 1 + blockBits) % blockBits));
		}
	}
}
