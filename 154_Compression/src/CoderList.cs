namespace Compression {
  /// <summary>
  /// GetFolder returns a CoderBase; the cast throws on any other element type.
  /// </summary>
  internal sealed class CoderList : ItemList3 {

    // Returns the coder at the given index (0 .. Count-1).
    public CoderBase GetFolder(int index) {
      CoderBase coder = ((CoderBase)(E[index]));
      return coder;
    }
  }
}
