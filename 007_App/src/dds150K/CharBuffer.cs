/*
 * Collects characters one at a time in a doubling array and reads them back as a string, whole or
 * clamped to a range.
 */
using System.Runtime.CompilerServices;

namespace dds150K {
  internal sealed class CharBuffer {
    public CharBuffer() : this(16) {}
    private char[] buffer = null;
    private int length = 0;
    private int capacity = 0;
    public CharBuffer(int capacity) {
      char[] array = new char[capacity];
      this.buffer = array;
      this.capacity = capacity;
    }

    private void Grow() {
      // Doubling past int.MaxValue wraps negative, e.g. 2^30 becomes -2^31, so capacity is clamped
      // to int.MaxValue.
      this.capacity *= 2;
      if (this.capacity < 0) {
        this.capacity = int.MaxValue;
      }
      char[] array = new char[this.capacity];
      iDT.d(this.buffer, 0, array, 0, this.length);
      this.buffer = array;
    }

    public void Append(char value) {
      this.buffer[this.length++] = value;
      // Growing as soon as the array fills leaves a free slot for the next write.
      if (this.length == this.capacity) {
        this.Grow();
      }
    }

    [SpecialName]
    public int GetLength() {
      return this.length;
    }

    public void Clear() {
      // The array and capacity are kept, so later appends overwrite old characters.
      this.length = 0;
    }

    public override string ToString() {
      return new string(this.buffer, 0, this.length);
    }

    public string Substring(int start, int end) {
      // With length 5, (-3, 10) clamps to (0, 5) and returns all five characters.
      if (start < 0)
        start = 0;
      if (end > this.length)
        end = this.length;
      if (end <= start)
        return "";
      return new string(this.buffer, start, end - start);
    }
  }
}
