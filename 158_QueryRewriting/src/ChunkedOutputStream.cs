using System;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// Class to output data to ProcOutputStreams.
  /// </summary>
  internal sealed class ChunkedOutputStream : CipherStream, IDataSink {
    private CipherStream target = null;
    /// <summary>
    /// Data is sent in chunks of up to 65536 bytes, through the chunk writer to WriteData.
    /// </summary>
    private byte[] buffer = new byte[65536];
    private ChunkWriter chunkWriter = null;
    private int count = 0;

    public ChunkedOutputStream(CipherStream poaOutToProc, int timeout) {
      this.target = poaOutToProc;
      this.chunkWriter = new ChunkWriter(this, new object());
      this.chunkWriter.F(timeout);
    }

    public override void WriteByte(int b) {
      if(this.count >= buffer.Length) {
        FlushBuffer();
      }

      buffer[this.count++] = (byte)b;
    }

    public override void Write(byte[] b) {
      this.Write(b, 0, b.Length);
    }

    /// <summary>
    /// off advances along with cnt, so each pass copies the next part of the input.
    /// </summary>
    public override void Write(byte[] b, int off, int len) {
      int cnt = 0;

      while(cnt < len) { // Is there anything left to write?
        // Is there room in the buffer?
        if(this.count >= buffer.Length) {
          FlushBuffer();
        }

        // Determine amount of space in current buffer
        int amt = Math.Min(this.buffer.Length - this.count, len - cnt);

        // Copy over bytes
        ArrayCopier.u(b, off, this.buffer, this.count, amt);

        // Update all the ptrs
        this.count += amt;
        off += amt;
        cnt +=amt;
      }
    }

    private void FlushBuffer() {
      // An empty buffer is still handed to the chunk writer.
      this.chunkWriter.i(StringHelper.L(this.buffer, 0, this.count));
      this.chunkWriter.o();
      this.count = 0;
    }

    public override void Flush() {
      this.FlushBuffer();
      this.target.VKO();
    }

    public override void Close() {
      try {
        // Errors from the final flush are ignored so the target still gets closed.
        Flush();
      } catch (Exception) {
      }

      this.target.VKd();
    }

    public void Append(byte[] b) {
    }

    /// <summary>
    /// Failures to write to the target are passed on to the caller.
    /// </summary>
    public void WriteData(byte[] b) {
      this.target.pp(b, 0, b.Length);
    }

    public void OnStatus(int i, string s) {
    }
  }
}
