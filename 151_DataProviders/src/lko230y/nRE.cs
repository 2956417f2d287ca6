/*
 * Reads bytes from one file or from a numbered series of files read back to back, chosen by a run
 * of '?' after the path's first character. OpenNextFile closes the current inner reader, puts a
 * zero-padded counter in place of the '?' run and opens the next file. EsE and Esf call it when
 * the inner reader's Esf reports 0. The series ends when a later file fails to open, leaving inner
 * null.
 */
using System;
using System.IO;

namespace lko230y
{
  internal sealed class nRE : xiT
  {
    private xiT inner;

    private string fileName = "";

    private bool multiFile = false;

    private int fileIndex = 0;

    public nRE(string fileName)
    {
      this.fileName = fileName;
      OpenNextFile(fileName);
    }

    private void OpenNextFile(string path)
    {
      try
      {
        if (inner != null)
        {
          inner.Ess();
        }
      }
      catch (IOException)
      {
        throw new npx(304, "Error closing file \"" + path + "\".");
      }
      // IndexOf > 0 means a '?' at the start of the path does not turn numbering on. For
      // "log??.dat" with fileIndex 3, the run is two long and the path becomes "log03.dat". A
      // counter wider than the run, such as 12 for one '?', is used whole.
      if (path.IndexOf("?", StringComparison.Ordinal) > 0)
      {
        multiFile = true;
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
      // fileIndex has already been advanced in numbered mode, so only the first file of a series,
      // or the single file, must exist.
      if (fileIndex == (multiFile ? 1 : 0) && !exists)
      {
        throw new npx(4, "File \"" + path + "\" does not exist.");
      }
      try
      {
        inner = new spV(new sGF(path));
      }
      catch (IOException)
      {
        // An IOException on a later numbered file ends the series quietly. Numbering stops, inner
        // stays null so EsE returns -1 and Esf 0, and fileIndex drops back to the count of files
        // opened.
        if (fileIndex > (multiFile ? 1 : 0))
        {
          inner = null;
          multiFile = false;
          fileIndex--;
          return;
        }
        throw new npx(4, "Cannot open file \"" + path + "\" for reading.");
      }
    }

    public override int EsE()
    {
      if (multiFile && Esf() == 0)
      {
        OpenNextFile(fileName);
      }
      int result = (inner == null) ? (-1) : inner.EsE();
      return result;
    }

    public override int EfD(byte[] buffer)
    {
      return JL(buffer, 0, buffer.Length);
    }

    public override int JL(byte[] buffer, int offset, int length)
    {
      if (buffer == null)
      {
        throw new NullReferenceException();
      }
      if (offset < 0 || offset > buffer.Length || length < 0 || offset + length > buffer.Length || offset + length < 0)
      {
        throw new Exception();
      }
      int result;
      if (length == 0)
      {
        result = 0;
      }
      else
      {
        int num = EsE();
        if (num == -1)
        {
          result = -1;
        }
        else
        {
          buffer[offset] = (byte)num;
          int i = 1;
          try
          {
            // An IOException while filling the buffer is dropped, and the count of bytes already
            // stored is returned.
            while (i < length)
            {
              num = EsE();
              if (num == -1)
              {
                break;
              }
              if (buffer != null)
              {
                buffer[offset + i] = (byte)num;
              }
              i++;
            }
          }
          catch (IOException)
          {
          }
          result = i;
        }
      }
      return result;
    }

    public override long Efx(long count)
    {
      long result = inner.Efx(count);
      return result;
    }

    public override int Esf()
    {
      if (multiFile && inner.Esf() == 0)
      {
        OpenNextFile(fileName);
      }
      int result = (inner == null) ? 0 : inner.Esf();
      return result;
    }

    public override void Ess()
    {
      if (inner != null)
      {
        inner.Ess();
      }
    }

    public override bool EEZ()
    {
      bool result = inner.EEZ();
      return result;
    }

    /// <summary>
    /// Returns the number of numbered files opened so far, or 0 for a plain path.
    /// </summary>
    public int e()
    {
      int result = fileIndex;
      return result;
    }
  }
}
