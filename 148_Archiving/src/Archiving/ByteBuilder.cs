using System.Linq;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    /// <summary>
    /// <para>
    /// The Buffer provides an extremely fast, 
    /// optimized mechanism for storing bytes that
    /// is more robust than byte[].  Where byte[] 
    /// work, Buffers shine.
    /// </para>
    /// 
    /// <para>
    /// Note: Threads should not try to read from the buffer, 
    /// unless they are going to manipulate its state because
    /// those operations are not thread safe.
    /// </para>
    /// </summary>
    internal class ByteBuilder {
    #region Variables

    /// <summary>
    /// The buffer holding the bytes.
    /// </summary>
    private byte[] buffer;

    /// <summary>
    /// The number of bytes actually held
    /// in the buffer.
    /// </summary>
    private int length;

    /// <summary>
    /// The original capacity of the buffer.
    /// </summary>
    private int initialCapacity;

    /// <summary>
    /// The default output encoding when converting
    /// to a string.
    /// </summary>
    private string encoding;

    /// <summary>
    /// Whether garbage collection should be invoked explicitly
    /// when the buffer grows.
    /// </summary>
    private bool collectOnGrow;

    /// <summary>
    /// Zero-length byte array instance.
    /// </summary>
    public static byte[] Empty = new byte[0];

    /// <summary>
    /// Masks of UTF-8 lead bytes.
    /// </summary>
    static byte[] leadByteMasks = new byte[] { 0xC0, 0xE0, 0xF0, 0xF8, 0xFC };

    #endregion

    #region Methods

    public ByteBuilder() {
      buffer = new byte[256];
      // -1 means no fixed capacity, so Reset keeps the grown array.
      initialCapacity = -1;
      encoding = "utf-8";
      collectOnGrow = false;
    }

    public ByteBuilder(string text)
      : this(StringUtil.Bh(text)) {
    }

    public ByteBuilder(byte[] c)
      : this(c, 0, c.Length) {
    }

    public ByteBuilder(byte[] c, int start, int length) {
      buffer = new byte[256];
      initialCapacity = -1;
      encoding = "utf-8";
      collectOnGrow = false;
      Assign(c, start, length);
    }

    public ByteBuilder(int capacity) {
      buffer = new byte[capacity];
      // Remembered so that Reset can shrink the buffer back to this size.
      initialCapacity = capacity;
      encoding = "utf-8";
      collectOnGrow = false;
    }

    /// <summary>
    /// Sets the output encoding.  Returns the buffer so that
    /// calls can be chained.
    /// </summary>
    public ByteBuilder SetEncoding(string encoding) {
      this.encoding = encoding;
      return this;
    }

    /// <summary>
    /// Sets the length of the buffer to zero without changing
    /// the original capacity.
    /// </summary>
    public void Reset() {
      length = 0;
      if (initialCapacity != -1 && buffer.Length != initialCapacity) {
        buffer = new byte[initialCapacity];
      }
    }

    /// <summary>
    /// Replaces the content of the buffer with the specified bytes.
    /// </summary>
    public ByteBuilder Assign(byte[] c, int start, int length) {
      // The data is copied in place only when it fits with at least one byte to spare; otherwise a
      // clamped copy replaces the array.
      if (buffer.Length > length) {
        Array.Copy(c, start, buffer, 0, length);
      } else {
        buffer = SliceCopy(c, start, length);
      }
      // The stored length is the requested one even if SliceCopy clamped the copied range.
      this.length = length;
      return this;
    }

    /// <summary>
    /// Appends the specified bytes to the end of the buffer.
    /// </summary>
    public ByteBuilder Append(byte[] c) {
      ByteBuilder o = AppendRange(c, 0, c.Length);
      return o;
    }

    /// <summary>
    /// Appends the specified bytes to the end of the buffer.
    /// </summary>
    public ByteBuilder AppendRange(byte[] c, int start, int end) {
      // The third argument is an end index, not a count. A null array is silently ignored.
      ByteBuilder o;
      if (c != null) {
        int count = end - start;
        EnsureCapacity(count);
        Array.Copy(c, start, buffer, length, count);
        length += count;
      }
      o = this;
      return o;
    }

    /// <summary>
    /// Appends the specified byte to the end of the buffer.
    /// </summary>
    public ByteBuilder AppendByte(byte c) {
      EnsureCapacity(1);
      buffer[length++] = c;
      ByteBuilder o = this;
      return o;
    }

    /// <summary>
    /// Deletes characters from the buffer.
    /// </summary>
    public ByteBuilder RemoveRange(int start, int end) {
      // Invalid or empty ranges are ignored without error.
      if (start >= 0 && start < end && end <= length) {
        Array.Copy(buffer, end, buffer, start, length - end);
        length -= (end - start);
      }
      ByteBuilder o = this;
      return o;
    }

    /// <summary>
    /// Ensures that there is available space to append at the
    /// given location.
    /// 
    /// At least length of space is made available.
    /// </summary>
    /// <param name="len">Length of bytes to add</param>
    private void EnsureCapacity(int len) {
      int newLength = length + len;
      if (buffer.Length < newLength) {
        // Grows to a quarter more than needed, e.g. 300 needed gives 375 bytes.
        byte[] nb = new byte[newLength + (newLength / 4)];
        Array.Copy(buffer, 0, nb, 0, length);
        buffer = nb;
        if (collectOnGrow) {
          GC.Collect();
        }
      }
    }

    /// <summary>
    /// Returns a copy of the bytes held in the buffer.
    /// </summary>
    public byte[] ToArray() {
      byte[] tb = new byte[length];
      Array.Copy(buffer, 0, tb, 0, length);
      byte[] o = tb;
      return o;
    }

    /// <summary>
    /// Returns the buffer's length.
    /// </summary>
    public int GetLength() {
      int o = length;
      return o;
    }

    /// <summary>
    /// Helper method for converting an byte array
    /// to a Buffer, with the necessary checks in place.
    /// </summary>
    public static byte[] SliceCopy(byte[] b, int start, int length) {
      byte[] o;
      if (b == null) {
        o = Empty;
      } else {
        // Out-of-range start and length are clamped rather than rejected, e.g. start 8 and length
        // 10 on 12 bytes copy 4.
        if (start < 0) {
          start = 0;
        } else if (start > b.Length) {
          start = b.Length;
        }
        if (length < 0) {
          length = 0;
        }
        if (start + length > b.Length) {
          length = b.Length - start;
        }
        o = CopyRange(b, start, length);
      }
      return o;
    }

    /// <summary>
    /// Creates a sub-buffer of bytes.
    /// </summary>
    private static byte[] CopyRange(byte[] b, int start, int length) {
      byte[] o = new byte[length];
      Array.Copy(b, start, o, 0, length);
      byte[] d = o;
      return d;
    }

    /// <summary>
    /// For searching backwards (and ONLY backwards), this method
    /// will produce a UTF-8 string from the byte buffer and
    /// remove the returned bytes from it.
    /// </summary>
    public string TakeCompleteText() {
      // Keeps an incomplete UTF-8 sequence at the end of the buffer so a later append can complete
      // it.
      int sequenceLength = 0;
      int startIndex = 0;

      if (length == 0) return "";

      for (; ; ) {
        // Walks backwards from the last byte while the bytes are continuation bytes.
        byte b = buffer[length - 1 - sequenceLength];

        // If the high bit is not set, we've reached the start
        // of a sequence.
        if ((b & 0x80) == 0) {
          break;
        }

        bool foundStart = false;
        for (int i = leadByteMasks.Length; i > 0; i--) {
          // Masks are tested from longest to shortest so that a 4-byte lead byte is not taken as a
          // 2-byte one.
          if ((b & leadByteMasks[i - 1]) == leadByteMasks[i - 1]) {
            // With four bytes and a sequence length of four, we
            // start the string at the first byte (index 0).
            startIndex = (i - sequenceLength == 0) ? 0 : sequenceLength + 1;
            foundStart = true;
            break;
          }
        }
        if (foundStart) {
          break;
        }

        // If byte 0 is reached without finding a starting byte, it
        // means that the provided data is invalid UTF-8, so it will
        // simply be incrementally removed and a future attempt to return
        // a sequence will be made.
        if (++sequenceLength >= length) {
          break;
        }
      }

      // Always decoded as UTF-8, whatever SetEncoding chose.
      string sq = StringUtil.du(buffer, 0, (length - startIndex), "utf-8");
      RemoveRange(0, (length - startIndex));
      return sq;
    }

    /// <summary>
    /// Returns the parsed bytes as a string, using the buffer's
    /// preferred encoding.
    /// </summary>
    public string GetText() {
      // Uses the configured encoding and leaves the buffer unchanged.
      string sq = StringUtil.du(buffer, 0, length, this.encoding);
      return sq;
    }

    #endregion
  }
}
