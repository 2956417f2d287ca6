/*
 * Encodes characters into bytes through a reusable buffer and passes each filled part to an
 * IBufferWriter. Convert is called with flush=false, so state such as a trailing high surrogate
 * stays in the encoder between writes until Reset or ResetEncoder clears it.
 */
using System.Text;

namespace DataProvider
{
  internal sealed class ChunkEncoder
  {
    private IBufferWriter output;
    private System.Text.Encoder encoder;
    private byte[] buffer;
    private char[] charBuffer;

    public ChunkEncoder(string encodingName, IBufferWriter writer) : this(4096, encodingName, writer)
    {
    }

    public ChunkEncoder(int bufferSize, string encodingName, IBufferWriter writer) : this(bufferSize, GetEncoding(encodingName), writer)
    {
    }

    public ChunkEncoder(int bufferSize, System.Text.Encoding encoding, IBufferWriter writer)
    {
      buffer = new byte[bufferSize];
      encoder = encoding.GetEncoder();
      output = writer;
      charBuffer = new char[256];
    }

    public void Write(string text)
    {
      WriteChars(text.ToCharArray(), 0, text.Length);
    }

    public void WriteChars(char[] source, int offset, int count)
    {
      int remaining = count;
      bool completed = false;
      // Loops until Convert reports completion, and each pass writes at most buffer.Length bytes.
      // For example, 10,000 ASCII characters with a 4096-byte buffer take three passes: 4096, 4096
      // and 1808 bytes.
      while (!completed)
      {
        int charsUsed = 0;
        int bytesUsed = 0;
        encoder.Convert(source, offset, remaining, buffer, 0, buffer.Length, false, out charsUsed, out bytesUsed, out completed);
        offset += charsUsed;
        remaining -= charsUsed;
        Emit(bytesUsed);
      }
    }

    public void ResetEncoder()
    {
      encoder.Reset();
    }

    public void Reset()
    {
      ResetEncoder();
    }

    private void Emit(int count)
    {
      // Nothing is written when there is no writer or when the pass produced zero bytes.
      bool flag = output == null || !(count > 0);
      if (!flag)
      {
        output.WriteBytes(buffer, 0, count);
      }
    }

    private static System.Text.Encoding GetEncoding(string encodingName)
    {
      System.Text.Encoding result = System.Text.Encoding.GetEncoding(StringUtil.xd(encodingName));
      return result;
    }
  }
}
