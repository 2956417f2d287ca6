/*
 * Decodes variable-width LZW codes from a BodyStream and writes the expanded bytes to another,
 * passing each decoded string to an optional progress listener. Decode checks a two-byte magic
 * value and a flags byte, then loops. BitBuffer holds the raw input, is refilled in chunks and
 * hands out codes of the current width, which grows from 9 bits up to the header's limit. Decode
 * owns the dictionary and the previous string, while BitBuffer owns its byte buffer and bit
 * cursor. AlignBits and Compact are called together whenever the width grows or the dictionary is
 * cleared.
 */
using System;

namespace ConnectionProperties {

  internal sealed class LzwDecoder {

    /// <summary>
    /// A short or wrong header throws PgpException 102. Progress is bytesRead scaled by totalSize
    /// and stays 0 when totalSize is 0; for example, 500 bytes of 2000 gives 25 percent.
    /// </summary>
    public static void Decode(BodyStream input, BodyStream output, IProgressListener listener, long totalSize) {
      long bytesRead = 1L;
      int value = input.YmW();
      if (value < 0) {
        throw new PgpException(102, "Unable to read magic number");
      }
      bytesRead++;
      // The magic value is big-endian: the first byte read becomes the high half.
      int magic = (value & 255) << 8;
      value = input.YmW();
      if (value < 0) {
        throw new PgpException(102, "Unable to read magic number");
      }
      magic += value & 255;
      if (magic != 8093) {
        throw new PgpException(102, "Invalid input magic number.");
      }
      bytesRead++;
      int header = input.YmW();
      if (header < 0) {
        throw new PgpException(102, "Unable to read header");
      }
      // In the header byte, bit 7 enables block mode with the clear code 256, the low five bits
      // give the largest code width, and bits 5 and 6 must be clear.
      bool blockMode = (header & 128) > 0;
      int maxBits = header & 31;
      if (maxBits > 16) {
        throw new PgpException(102, "Data compressed with " + maxBits + " but can only handle 16.");
      }
      if ((header & 32) > 0) {
        throw new PgpException(102, "Header extension bit set");
      }
      if ((header & 64) > 0) {
        throw new PgpException(102, "Header bit 6 set");
      }
      int codeLength = 9;
      int maxCode = 511;
      bool moreInput = true;
      byte[] previous = null;
      // There is one slot for each possible code at the largest width; codes 0 to 255 are never
      // stored here because they stand for single bytes.
      byte[][] dictionary = new byte[1 << maxBits][];
      // In block mode code 256 is reserved for clear, so new strings start at 257.
      int nextCode = blockMode ? 257 : 256;
      BitBuffer bits = new BitBuffer();

      while (moreInput || bits.GetBitsAvailable() >= codeLength) {
        // code length starts at 9 and can grow to maxBits.
        if (nextCode > maxCode && codeLength < maxBits) {
          // Codes are consumed in groups of eight at the current width, so the cursor skips to the
          // end of that group before the width grows; maxCode then goes 511, 1023, 2047 and so on.
          bits.AlignBits(codeLength);
          bits.Compact();
          codeLength++;
          maxCode = (1 + maxCode) * 2 - 1;
        }

        // Input is refilled only once the cursor reaches the refill limit. A zero or negative
        // count ends the input, and only positive counts are added to bytesRead.
        if (moreInput && bits.CanRefill(codeLength)) {
          int count = bits.FillFrom(input);
          bytesRead += count > 0 ? count : 0;
          moreInput = count > 0;
        }

        // Trailing bits that are fewer than one code are dropped.
        if (!moreInput && bits.GetBitsAvailable() < codeLength) {
          break;
        }

        int code = bits.ReadBits(codeLength);
        if (blockMode && code == 256) { // clear data
          // A clear code also ends its group, so the cursor is aligned before the width, the
          // dictionary and the previous string return to their starting state.
          bits.AlignBits(codeLength);
          bits.Compact();
          dictionary = new byte[1 << maxBits][];
          nextCode = 257;
          codeLength = 9;
          maxCode = 511;
          previous = null;
        } else {
          // lookup in our dictionary
          byte[] entry;
          if (code > 255 && dictionary[code] != null && dictionary[code].Length > 0) {
            entry = dictionary[code];
          } else if (previous != null && code > 255) {
            entry = Append(previous, previous[0]);
          } else {
            // Codes 0 to 255, and the first code after the start or after a clear, are literal
            // bytes.
            entry = new byte[1];
            entry[0] = (byte) code;
          }

          if (listener != null) {
            int percent = 0;
            if (totalSize != 0L) {
              percent = (int) (100L * bytesRead / totalSize);
            }
            listener.pz(entry, "", bytesRead, percent);
          }

          if (output != null) {
            output.Vm(entry);
          }

          // Each decoded string after the first adds previous plus this string's first byte at
          // nextCode. Once the table is full, no more entries are added.
          if (previous != null && nextCode < dictionary.Length) {
            dictionary[nextCode++] = Append(previous, entry[0]);
          }

          previous = entry;
        }
      }
    }


    /// <summary>
    /// Returns a new array one byte longer than source, with last at the end; source itself is left
    /// unchanged.
    /// </summary>
    private static byte[] Append(byte[] source, byte last) {
      byte[] result = new byte[source.Length + 1];
      for (int i = 0; i < source.Length; i++) {
        result[i] = source[i];
      }
      result[source.Length] = last;
      return result;
    }

    public LzwDecoder() {
    }

    private static int[] hashTable = new int[69019];
    private static int[] codeTable = new int[69019];

  }

  /// <summary>
  /// Holds raw input bytes and a bit cursor into them; codes are read least significant bit first.
  /// </summary>
  internal sealed class BitBuffer {
    // Buffer to read and decompress data
    internal byte[] buffer = new byte[0x10000];
    internal int bitPosition = 0;
    internal int bytesFilled = 0;

    public BitBuffer() {
    }

    // Removes processed data from the input buffer
    public void Compact() {
      // Whole bytes already consumed are shifted out of the front of the buffer, and the bit
      // offset within the current byte is kept.
      int consumed = bitPosition / 8;
      bytesFilled -= consumed;
      IoUtil.CopyArray(buffer, consumed, buffer, 0, bytesFilled);
      bitPosition %= 8;
    }

    // Whether the read position has reached the point where more data should be read
    public bool CanRefill(int codeLength) {
      // The shift binds looser than the subtraction, so the limit is bytesFilled rounded down to a
      // multiple of codeLength, in bits; for example, 100 bytes with 9-bit codes gives 99 * 8 =
      // 792.
      int limit = bytesFilled - bytesFilled % codeLength << 3;
      return bitPosition >= limit;
    }

    // Read more data from the underlying stream
    public int FillFrom(BodyStream stream) {
      this.Compact(); // First remove the processed data.
      // At most buffer.Length - bytesFilled - 1 bytes are read, so one byte at the end of the
      // buffer is always left unfilled.
      int count = stream.pm(buffer, bytesFilled, buffer.Length - bytesFilled - 1);
      if (count > 0) {
        bytesFilled += count;
      }
      return count;
    }

    // Get the total number of bits available in the input buffer
    public int GetBitsAvailable() {
      int remaining = bytesFilled - bitPosition / 8;
      // Example: with bytesFilled 10 and bitPosition 13, 9 bytes remain, which is 72 - 5 = 67
      // bits.
      return remaining * 8 - bitPosition % 8;
    }

    // Read the specified number of bits
    public int ReadBits(int count) {
      int index = bitPosition / 8;
      // Three bytes are combined little-endian, so a code of up to 16 bits plus a bit offset of up
      // to 7 fits within the 24 bits read.
      int word = buffer[index] & 255 | (buffer[index + 1] & 255) << 8 | (buffer[index + 2] & 255) << 16;
      int value = word >> bitPosition % 8 & ~(-1 << count);
      bitPosition += count;
      return value;
    }

    // Advances to the next multiple of the given code length in bytes
    public void AlignBits(int codeLength) {
      int step = codeLength * 8;
      // Rounds bitPosition up to the next multiple of step and leaves exact multiples unchanged;
      // for example, step 72 and position 100 gives 171 - 27 = 144, and position 0 stays 0.
      bitPosition = bitPosition - 1 + step - (bitPosition - 1 + step) % step;
    }
  }
}
