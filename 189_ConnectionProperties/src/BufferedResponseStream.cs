using System.IO;

namespace ConnectionProperties {
  // Provides a byte stream that collects the written data in memory.
  // When the stream is closed, the collected data is handed to the
  // transfer listener.
  internal sealed class BufferedResponseStream: ByteStream {
    private ITransferListener listener=null;// receives the data on close
    private MemoryOutputSink buffer=null;// collected data

    // Construct a stream that writes into memory, optionally starting
    // with the listener's current buffer.
    public BufferedResponseStream(ITransferListener listener,bool append) {
      this.listener=listener;
      buffer=new MemoryOutputSink();
      if(append) {
        // Append starts from a copy of the listener's current buffer, if any.
        byte[] byteBuf=listener.GetBuffer();
        if(byteBuf!=null&&byteBuf.Length>0) {
          buffer.Write(byteBuf,0,byteBuf.Length);
        }
      }
    }

    // n will be converted into an unsigned byte
    public override void WriteByte(int n) {
      // Only the low eight bits are written, e.g. 256 becomes 0.
      Write(new byte[] { (byte)(n&0xFF) },0,1);
    }

    // if the stream is closed, throws IOException
    public override void Write(byte[] byteBuff,int index,int n) {
      if(buffer==null) { throw new IOException("The stream is closed."); }
      buffer.Write(byteBuff,index,n);
    }

    public override void Close() {
      // The collected bytes go to the listener only once, on the first Close; later writes throw.
      if(buffer!=null) {
        buffer.Flush();
        listener.SetBuffer(buffer.ToArray());
        buffer.Close();
        buffer=null;
      }
    }
  }
}
