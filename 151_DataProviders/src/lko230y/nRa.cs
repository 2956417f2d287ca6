/*
 * Writes bytes to a file, or splits them over numbered files of at most maxSize bytes when a limit
 * is set and the path holds '?'. bytesWritten counts the bytes in the current file. JN and
 * Efg(int) call OpenNextFile once that count reaches maxSize. OpenNextFile closes the old file,
 * puts a zero-padded counter in place of the '?' run and creates the next file. Each value
 * overload ends in JN or Efg(int), so its bytes are counted.
 */
using System;
using System.IO;

namespace lko230y
{
  internal sealed class nRa : xiT
  {
    internal xiT W = null;

    private bool overwrite = false;

    private string fileName = "";

    private long maxSize = 0L;

    private long bytesWritten = 0L;

    private int fileIndex = 0;

    public nRa(string fileName, long maxSize, bool overwrite)
    {
      this.maxSize = maxSize;
      this.fileName = fileName;
      this.overwrite = overwrite;
      OpenNextFile(fileName);
    }

    private void OpenNextFile(string path)
    {
      if (W != null && !(maxSize > 0L && path.IndexOf("?", StringComparison.Ordinal) >= 0))
      {
        bytesWritten = 0L;
        return;
      }
      try
      {
        if (W != null)
        {
          W.Ess();
        }
      }
      catch (IOException)
      {
        throw new npx(304, "Error closing file \"" + path + "\".");
      }
      bytesWritten = 0L;
      // Numbering needs a size limit and a '?' at any position; otherwise later calls keep
      // writing to the file already open.
      if (maxSize > 0L && path.IndexOf("?", StringComparison.Ordinal) >= 0)
      {
        int start = path.IndexOf("?", StringComparison.Ordinal);
        int count = 0;
        for (int i = start; i < path.Length; i++)
        {
          if (path[i] == '?')
          {
            count++;
          }
          else
          {
            break;
          }
        }
        string text = fileIndex.ToString();
        while (count > text.Length)
        {
          text = "0" + text;
        }
        path = sEm.z(path, 0, start) + text + sEm.Yt(path, start + count);
        fileIndex++;
      }
      bool exists = new spp(path).G();
      // This check runs for each numbered file. With overwrite off, the series stops with error 8
      // at the first generated name that already exists.
      if (!overwrite && exists)
      {
        throw new npx(8, "File \"" + path + "\" exists and Overwrite is set to false.");
      }
      try
      {
        W = new spD(new sGB(path));
      }
      catch (IOException)
      {
        throw new npx(3, "Cannot create file \"" + path + "\".");
      }
    }

    public override void Efg(string value)
    {
      Efg(sEm.y().GetBytes(value));
    }

    public override void Efg(long value)
    {
      // The long is cast to int and handed to Efg(int), which writes it through W.Efg and counts
      // it as one byte.
      Efg((int)value);
    }

    public override void Efg(char value)
    {
      Efg((int)value);
    }

    public override void Efg(byte[] buffer)
    {
      JN(buffer, 0, buffer.Length);
    }

    public override void JN(byte[] buffer, int offset, int length)
    {
      if (buffer == null)
      {
        throw new NullReferenceException();
      }
      if (offset < 0 || offset > buffer.Length || length < 0 || offset + length > buffer.Length || offset + length < 0)
      {
        throw new Exception();
      }
      while (length > 0)
      {
        // Example: maxSize 100, 90 bytes already in the file and 25 to write. The first 10 bytes
        // fill the file, OpenNextFile starts the next one, and the remaining 15 go there.
        int num = length;
        if (maxSize > 0L)
        {
          // Caps each chunk at the space left in the current file, so a numbered file never exceeds
          // maxSize when a limit is set.
          num = (int)Math.Min(length, maxSize - bytesWritten);
        }
        W.JN(buffer, offset, num);
        offset += num;
        length -= num;
        bytesWritten += num;
        if (maxSize > 0L && bytesWritten >= maxSize)
        {
          OpenNextFile(fileName);
        }
      }
    }

    public override void Esi()
    {
      W.Esi();
    }

    public override void Ess()
    {
      W.Ess();
    }

    public override void Efg(int value)
    {
      // Efg(int) does not roll over after its own write. A file it fills is switched here on the
      // next single-value write instead.
      if (maxSize > 0L && bytesWritten >= maxSize)
      {
        OpenNextFile(fileName);
      }
      try
      {
        W.Efg(value);
      }
      catch (IOException)
      {
        throw new npx(3, "Cannot create file \"" + fileName + "\".");
      }
      bytesWritten += 1L;
    }

    /// <summary>
    /// Returns the counter for the next numbered file, which equals the number created so far, or 0
    /// without numbering.
    /// </summary>
    public int e()
    {
      int result = fileIndex;
      return result;
    }
  }
}
