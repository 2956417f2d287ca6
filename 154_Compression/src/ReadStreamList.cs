namespace Compression {
  /// <summary>
  /// Typed view over ItemList3; the cast throws if the element is not an InStream.
  /// </summary>
  internal sealed class ReadStreamList : ItemList3 {

    // Returns the stream at the given index (0 .. Count-1).
    public InStream GetReadStream(int index) {
      InStream stream = ((InStream)(E[index]));
      return stream;
    }
  }
}
