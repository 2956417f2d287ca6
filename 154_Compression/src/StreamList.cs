namespace Compression {
  /// <summary>
  /// Typed view over ItemList3; the cast throws if the element is not a CoderStream.
  /// </summary>
  internal sealed class StreamList : ItemList3 {

    // Returns the stream at the given index (0 .. Count-1).
    public CoderStream GetMemoryBuffer(int index) {
      CoderStream stream = ((CoderStream)(E[index]));
      return stream;
    }
  }
}
