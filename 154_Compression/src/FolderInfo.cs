/*
 * Holds one folder's coders, sizes, bind pairs, entry indices and CRC, which ArchiveEncoder fills
 * and serializes. The lookups match bind pairs by input or output index, and FindMainPackSize uses
 * the output lookup to pick a pack size.
 */
namespace Compression {
  internal sealed class FolderInfo {
    internal CoderList Folders = new CoderList();

    internal UnpackInfo UnpackSizes = new UnpackInfo();

    internal BindPairList Coders = new BindPairList();

    internal int ItemCount = 0;

    internal IndexList SubStreamCounts = new IndexList();

    internal UnpackSizeList PackSizes = new UnpackSizeList();

    internal bool IsCompressed = false;

    internal int Crc = 0;

    internal PackStreamList2 PackStreams = new PackStreamList2();

    internal StreamSizeInfo BindPairs = new StreamSizeInfo();

    internal IndexList PackedStreamIndices = new IndexList();

    /// <summary>
    /// Sums NumOutStreams over every item in PackStreams.
    /// </summary>
    internal int SumPackSizes() {
      int total = 0;
      for(int index = 0; index < PackStreams.i(); index++) {
        total += (PackStreams.B(index).NumOutStreams);
      }
      return total;
    }

    // Returns the index of the bind pair whose input index matches, or -1.
    internal int FindBindPairIndexByIn(int inIndex) {
      for(int index = 0; index < BindPairs.i(); index++) {
        StreamTotals pair = (BindPairs.G(index));
        if((pair.InIndex == inIndex)) {
          return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// Scans PackSizes from the last index down and returns the first size whose index is no bind
    /// pair's OutIndex. It returns 0 when PackSizes.o() is true or when no index qualifies.
    /// </summary>
    internal long FindMainPackSize() {
      if(PackSizes.o()) {
        return ((long)0);
      }
      for(int index = ((PackSizes.i()) - 1); index >= 0; index--) {
        if((FindBindPairIndexByOut(index) < 0)) {
          return (PackSizes.m(index));
        }
      }
      return ((long)0);
    }

    // Returns the index of the bind pair whose output index matches, or -1.
    internal int FindBindPairIndexByOut(int outIndex) {
      for(int index = 0; index < BindPairs.i(); index++) {
        if((BindPairs.G(index).OutIndex == outIndex)) {
          return index;
        }
      }
      return -1;
    }

    /// <summary>
    /// True when any item in PackStreams has the method id 116459265; false for a null or empty
    /// list.
    /// </summary>
    internal bool HasTargetCoder() {
      if((PackStreams != null) && (PackStreams.i() > 0)) {
        int count = (PackStreams.i());
        for(int index = 0; index < count; index++) {
          if(((PackStreams.B(index).MethodId) == ((long)116459265))) {
            return true;
          }
        }
      }
      return false;
    }
  }
}
