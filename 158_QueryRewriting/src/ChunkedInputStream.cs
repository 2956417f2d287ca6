using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// This class is an implementation of the abstract class InputStream that
  /// can read information streamed to it via the Read functions.
  /// </summary>
  internal sealed class ChunkedInputStream : CipherStream, IDataSink {
    private CipherStream source = null;
    /// <summary>
    /// Holds decoded data between reads. Append writes at end, so a fill beginning at 0 relies
    /// on FillBuffer resetting both indexes; the buffer grows when a fill needs more room.
    /// </summary>
    private byte[] buffer = new byte[327680];
    private ChunkWriter chunkWriter = null;
    private int end = 0; //last byte of valid data
    private int position = 0; //index of next
    private byte[] singleByte = new byte[1];
    private bool eofSent = false;

    public ChunkedInputStream(CipherStream poaInstatusStream, int timeout) {
      this.source = poaInstatusStream;
      this.chunkWriter = new ChunkWriter(this, new object());
      this.chunkWriter.F(timeout);
    }

    /// <summary>
    /// Returns -1 only when a refill yields no data. Otherwise it returns up to len bytes, possibly
    /// fewer than asked.
    /// </summary>
    public override int Read(byte[] buf, int off, int len) {
      if (Available() <= 0) {
        FillBuffer();
        if (Available() <= 0) {
          return -1;
        }
      }

      if (len <= Available()) {
        ArrayCopier.u(buffer, this.position, buf, off, len);
        this.position += len;
        return len;
      } else {
        int amount = Available();

        ArrayCopier.u(buffer, this.position, buf, off, amount);
        this.position += amount;
        return amount;
      }
    }

    public override int Read(byte[] b) {
      int sx = Read(b, 0, b.Length);
      return sx;
    }

    public override int ReadByte() {
      int sx = this.Read(this.singleByte, 0, 1);
      int y;
      if (sx < 0) {
        y=sx;
      } else {
	    // Masking gives 0 to 255, so a data byte is never confused with the -1 end marker.
	    y=(int)(this.singleByte[0] & 255);
	  }
      
      return y;
    }

    private int Available() {
      return this.end - this.position;
    }

    public override void Close() {
      this.source.VKd();
    }

    /// <summary>
    /// Feeds source reads through the chunk writer, which calls Append to fill this buffer, until
    /// data appears or the source is exhausted.
    /// </summary>
    private void FillBuffer() {
      byte[] b = new byte[65536];
      this.end = this.position = 0;
      while (this.Available() == 0) {
        int num = this.source.VOR(b);

        if (num > 0) {
          this.chunkWriter.i(StringHelper.L(b, 0, num));
          this.chunkWriter.o(false);
        } else {
          // The end-of-stream signal goes to the writer once; later calls just stop with no data.
          if (!this.eofSent) {
            this.chunkWriter.i(null);
            this.chunkWriter.o(true);
            this.eofSent = true;
          }
          break;
        }
      }
    }

    public void Append(byte[] b) {
      if (this.end + b.Length > this.buffer.Length) {
        System.Array.Resize(ref this.buffer, System.Math.Max(this.buffer.Length * 2, this.end + b.Length));
      }
      ArrayCopier.u(b, 0, this.buffer, this.end, b.Length);
      this.end += b.Length;
    }

    public void WriteData(byte[] b) {
    }

    public void OnStatus(int i, string s) {
    }
  }
}
