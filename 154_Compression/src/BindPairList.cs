namespace Compression {
  /// <summary>
  /// GetCoder returns IntQuad entries; the cast throws on any other element type.
  /// </summary>
  internal sealed class BindPairList : ItemList3 {

    // Returns the entry at the given index (0 .. Count-1).
    public IntQuad GetCoder(int index) {
      IntQuad entry = ((IntQuad)(E[index]));
      return entry;
    }
  }
}
