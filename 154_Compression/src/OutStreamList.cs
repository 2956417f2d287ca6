namespace Compression {
  /// <summary>
  /// Typed view over ItemList3; the cast throws if the element is not an OutStream.
  /// </summary>
  internal sealed class OutStreamList : ItemList3 {

    // Returns the stream at the given index (0 .. Count-1).
    public OutStream GetWriteStream(int index) {
      OutStream stream = ((OutStream)(E[index]));
      return stream;
    }
  }
}
