/*
 * Pairs an input index with an output index, used as FolderInfo's bind pairs.
 */
namespace Compression {
  internal sealed class StreamTotals {
    internal int InIndex;

    internal int OutIndex;

    public StreamTotals() {
    }
  }
}
