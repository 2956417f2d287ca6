/*
 * Holds written byte ranges as separate chunks and hands them back across chunk boundaries,
 * keeping a read position inside each chunk and a running byte count that Write raises and Read
 * lowers.
 */
namespace EvdeFen.ODBCm.AzureAD.Buffers {

internal sealed class ByteQueue {

  public int GetLength() {
    int n = length;
    return n;
  }

  public byte[] Read(int count) {
    int remaining = count;

    this.buffer.mpc();

    Edm.TB node = this.chunks.U();
    while (remaining > 0 && node != null) {
      ByteQueue.Chunk chunk = (ByteQueue.Chunk)node.j;

      // Takes what is left in this chunk or what is still wanted, whichever is smaller; chunks of
      // 3 and 5 bytes read with count 4 give 3, then 1, leaving the second at Position 1.
      int c = System.Math.Min(chunk.Data.Length - chunk.Position, remaining);

      buffer.P(chunk.Data, chunk.Position, chunk.Position + c);

      chunk.Position += c;
      remaining -= c;

      // Once Position reaches Data.Length the chunk is used up; the next node is taken before the
      // finished one goes to chunks, so the loop keeps its place.
      if (chunk.Position == chunk.Data.Length) {
        Edm.TB done = node;
        node = node.h;
        this.chunks.k(done);
      }
    }

    length -= this.buffer.mpR();

    if (this.buffer.mpE().Length == count) {
      return buffer.mpX();
    } else {
     return buffer.mpX();
    }
  }

  public void Write(byte[] data, int offset, int count) {
    ByteQueue.Chunk chunk = new ByteQueue.Chunk();
    chunk.Data = new byte[count];
    RIZ.V(data, offset, chunk.Data, 0, count);

    this.chunks.U((object)chunk);
    length += count;
  }

  Edm chunks = new Edm();
  int length = 0;
  RIH buffer = new RIH();

    public ByteQueue() {
    }
internal sealed class Chunk {
  public byte[] Data;

  public int Position;

    public Chunk() {
    }
}
}

}
