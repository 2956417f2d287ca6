/*
 * Passes each write straight to the sink with a false flag, and finishing sends a zero-length call
 * with a true flag.
 */
using System;
namespace DataProviders {
  sealed class LeaveOpenStream : StreamBase {
    ChunkSink sink;
    bool ownsSink = false;
    public LeaveOpenStream(ChunkSink sink, bool ownsSink) {
      this.sink = sink;
      this.ownsSink = ownsSink;
    }
    public override void WriteByte(int value) {
      // Wraps the byte in a one-element array so it takes the Write path.
      byte[] b = new byte[1];
      b[0] = (byte) value;
      this.Write(b, 0, 1);
    }
    public override void Write(byte[] buffer, int offset, int count) {
      sink.i(buffer, offset, count, false);
    }
    public override void FinishStream() {
      try {
        try {
          sink.i(Buffers.emz, 0, 0, true);
        } catch(Exception ex) {
          throw new StreamWriteException(ex);
        }
      }
      finally {
        // Runs in finally, so an owned sink still gets xN when the final call throws.
        if(ownsSink) {
          sink.xN();
        }
      }
    }
  }
}
