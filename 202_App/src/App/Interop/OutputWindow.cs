/*
 * Circular output buffer for a decoder. Single bytes and back-reference copies go into the window,
 * and whenever the write position reaches the end, the pending span is written to the stream.
 * streamPos marks how far data has already been written, so Flush writes only the bytes from
 * streamPos to pos.
 */
using System.IO;

namespace App.Interop
{
  internal sealed class OutputWindow
  {
    private byte[] buffer = null;
    private uint pos;
    private uint windowSize = 0;
    private uint streamPos;
    private Stream stream;
    public uint TotalPos = 0;

    public void SetWindowSize(uint size)
    {
      if (windowSize != size)
        buffer = new byte[size];
      windowSize = size;
      pos = 0;
      streamPos = 0;
    }

    /// <summary>
    /// Close first flushes anything pending to the old stream; a non-solid start also resets the
    /// positions and TotalPos.
    /// </summary>
    public void SetOutStream(Stream outStream, bool solid)
    {
      Close();
      stream = outStream;
      if (!solid)
      {
        streamPos = 0;
        pos = 0;
        TotalPos = 0;
      }
    }

    public void Close()
    {
      Flush();
      stream = null;
    }

    public void Flush()
    {
      uint size = pos - streamPos;
      if (size == 0)
        return;
      stream.Write(buffer, (int)streamPos, (int)size);
      if (pos >= windowSize)
        pos = 0;
      streamPos = pos;
    }

    public void CopyMatch(uint distance, uint len)
    {
      // Distance 0 means the previous byte. When pos - distance - 1 drops below 0 the uint wraps,
      // and adding windowSize brings it back: window 8, pos 2, distance 4 gives 5. Copying one
      // byte at a time lets a match overlap the bytes it is producing.
      uint source = pos - distance - 1;
      if (source >= windowSize)
        source += windowSize;
      for (; len != 0; len--)
      {
        if (source >= windowSize)
          source = 0;
        buffer[pos++] = buffer[source++];
        if (pos >= windowSize)
          Flush();
      }
    }

    public void PutByte(byte b)
    {
      buffer[pos++] = b;
      if (pos >= windowSize)
        Flush();
    }

    public byte GetByte(uint distance)
    {
      uint source = pos - distance - 1;
      if (source >= windowSize)
        source += windowSize;
      return buffer[source];
    }
  }
}
