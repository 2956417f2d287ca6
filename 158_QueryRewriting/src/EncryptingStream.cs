using System;
using System.Security.Cryptography;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// Class to encrypt output stream.
  /// </summary>
  internal sealed class EncryptingStream : CipherStream {
    /// <summary>
    /// The plaintext buffer holds BUFFER_SIZE blocks, measured by CipherFactory.N. Each full flush
    /// hands whole blocks to TransformBlock.
    /// </summary>
    private const int BUFFER_SIZE = 10000;
    private CipherStream stream = null;
    private ICryptoTransform mtTransform = null;
    private byte[] buffer = null;
    private int bufPtr  = 0;

    public EncryptingStream(CipherStream xoutputStream, ICryptoTransform xcryptoTransform) {
      this.stream = xoutputStream;
      this.mtTransform = xcryptoTransform;
      this.buffer = new byte[CipherFactory.N(xcryptoTransform) * BUFFER_SIZE];
    }

    public override void Flush() {
      // Flushing applies the final transform, including any padding, so further writes after Flush
      // start a new encryption sequence.
      FlushBlock(true);
      this.stream.VKO();
    }
    
    public override void WriteByte(int b) {
      // A full buffer is flushed before the byte is stored, so a flush never sees an empty buffer
      // on this path.
      if(this.bufPtr >= buffer.Length) {
        FlushBlock(false);
      }

      buffer[this.bufPtr++] = (byte)b;
    }

    public override void Write(byte[] b) {
      Write(b, 0, b.Length);
    }

    public override void Write(byte[] b, int off, int len) {
      int cnt = 0;

      while(cnt < len) { // Is there anything left to write?
        // Is there room in the buffer?
        if(this.bufPtr >= buffer.Length) {
          FlushBlock(false);
        }

        // Determine amount of space in current buffer
        int amt = Math.Min(len - cnt,(buffer.Length - this.bufPtr));

        // Copy over bytes
        ArrayCopier.u(b, off+cnt, buffer, this.bufPtr, amt);
        cnt += amt;

        this.bufPtr += amt;
      }
    }

    /// <summary>
    /// A full buffer that is not the last uses TransformBlock, with output sized by
    /// CipherFactory.F. Otherwise TransformFinalBlock handles the remainder.
    /// </summary>
    public void FlushBlock(bool lastBuffer) {
      byte[] outBuf;
      int len;

      // With nothing buffered, no final block is produced, so the final transform is skipped
      // entirely.
      if(this.bufPtr == 0) {
        return; //if closed before finish, nothing in buffer, nothing to do..
      }

      try {
        if(this.bufPtr == buffer.Length && !lastBuffer) { // Write a whole block
          outBuf = new byte[CipherFactory.F(mtTransform) * BUFFER_SIZE];
          len = mtTransform.TransformBlock(buffer, 0, this.bufPtr, outBuf, 0);
          this.stream.pp(outBuf, 0, len);
        } else { // last partial block
          this.stream.VOw(mtTransform.TransformFinalBlock(buffer, 0, this.bufPtr));
        }
      } catch (Exception e) {
        throw new As4Exception(2801, "Error Encrypting data: " + As4Exception.t(e)); 
      }

      // The pointer resets only after a successful transform; on failure the buffered data stays.
      this.bufPtr = 0;
    }

    public override void Close() {
      Flush();
      stream.VKd();
    }
  }
}
