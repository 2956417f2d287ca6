namespace EvdeFen.ODBCm.AzureAD.Buffers {

internal sealed class WriteSequencer {

  public long GetPosition() {
    long c = position;
    return c;
  }

  public byte[] GetReady() {
    byte[] data = ready;
    return data;
  }

  /// <summary>
  /// Returns -1 if everything is already written, 0 when data became ready, 1 when it is held.
  /// </summary>
  public int Add(long offset, byte[] data) {
    ready = null;

    long start = offset;

    long size = data.Length;
    // no write required, at or before our byte range.
    if (!(start + size > position)) return -1;

    if (start < position) {
      // partly written already, keep only the part not yet written.
      int x = (int)(position - start);
      size -= x;
      // Example: position 100, offset 90, 30 bytes gives x = 10 and keeps 20 bytes starting at
      // 100.
      data = RIc.U(data, x, (int)size);
      start = position;
    }

    if (start == position) {
      // write can be in the existing chunk.
      if (pending.B() || ((WriteSequencer.PendingChunk)pending.o().j).Offset > start + size) {
        // the next pending chunk starts beyond this data.
        position += size;
        ready = data;
        return 0;
      }

    // merge if needed, write the data, unload it.
      RIH merged = new RIH();
      merged.M(data);
      long end = start + size;
      // merge the byte[]s, cull elements in the ranges, keep one set of byte[] for r/w.
      Edm.TB node = pending.o();
      for (; node != null; node = node.h) {
        WriteSequencer.PendingChunk chunk = (WriteSequencer.PendingChunk)node.j;
        // Pending chunks are ordered by offset, so the first one past the end stops the merge.
        if (end < chunk.Offset) break;
        // Chunks wholly inside the merged range add nothing; overlapping ones add only their tail
        // past end.
        if (end < chunk.End()) {
          int x = (int)(end - chunk.Offset);
          merged.P(chunk.Data, x, chunk.Data.Length);
          end = chunk.End();
        }
      }

      // Chunks before node are now covered by the released data and are dropped.
      if (node != null) {
        pending.C(node);
      } else {
        pending.q();
      }
      position = end;
      ready = merged.mpX();
      return 0;

    } else {
      // hold the data until the gap before it is filled.

      WriteSequencer.PendingChunk chunk = new WriteSequencer.PendingChunk(start, data);
      // Kept by start offset so the merge can walk chunks in stream order.
      pending.o(start, (object) chunk);
      return 1;
    }
  }

  public void Reset() {
    position = 0L;
    pending.q();
    ready = null;
  }

  long position = 0L;

  EdN pending = new EdN();

  byte[] ready = null;

    public WriteSequencer() {
    }
private sealed class PendingChunk {
  public long Offset = 0L;

  public byte[] Data = null;

  public PendingChunk(long offset, byte[] data) {
    Offset = offset;
    Data = data;
  }

  public long End() {
    return Offset + (Data == null ? 0 : Data.Length);
  }
}
}

}
