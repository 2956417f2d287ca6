/*
 * Collects byte arrays in a ByteBuffer, skipping null arrays, and returns their concatenation or
 * total length on demand.
 */
namespace rxo220u {
     class ByteCollector {
    public void Add(byte[] bytes) {
      bool isNull = bytes == null;
      if (!isNull) {
        this.buffer.Append(bytes);
      }
    }
    public byte[] ToArray() {
      byte[] result = this.buffer.ToArray();
      return result;
    }
    public int Length() {
      int result = this.buffer.Length();
      return result;
    }
    ByteBuffer buffer = new ByteBuffer();
}
}
