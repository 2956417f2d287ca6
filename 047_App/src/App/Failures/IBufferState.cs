/*
 * Declares buffer state: a limit, auto-flush and strict switches, an attached gPU sink, chunk
 * writes by offset and count, seeking, clearing, closing, read-ahead, a tag and a long total.
 */
namespace App.Failures {
  using System.Windows.Forms;
  using System.Net.Sockets;

  internal interface IBufferState {
    void SetLimit(int limit);
    void SetAutoFlush(bool enabled);
    void AttachSink(gPU sink);
    void ClearBuffer();
    void SetStrict(bool enabled);
    void WriteChunk(byte[] buffer,int offset,int count);
    void SeekTo(int position);
    void Close();
    void ReadAhead();
    void SetTag(string tag);
    void SetTotal(long total);
  }
}
