/*
 * Holds a Stream for a binary value, which is an empty MemoryStream by default or the given object
 * cast to Stream.
 */
using System.IO;

namespace fpp240k {
  internal class Blob {
    System.IO.Stream stream;

    internal Blob() { stream = new System.IO.MemoryStream(); }
    internal Blob(object stream) { this.stream = (System.IO.Stream)stream; }

    internal System.IO.Stream GetStream() { return stream; }
    internal void SetStream(System.IO.Stream stream) { this.stream = stream; }
  }
}
