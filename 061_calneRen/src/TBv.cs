/*
 * Reads a file one byte at a time and produces one record per separator-delimited piece, with its
 * text in data and a 1-based counter in line, each followed by wM. Every byte is appended to a
 * buffer, and encompr checks whether the buffer now ends with the encoded separator. On a match,
 * cut drops the separator before the piece is decoded, and the buffer restarts empty. Whatever
 * remains at end of file becomes the last record.
 */
using System;
using System.IO;
using System.Text;

namespace calneRen
{
  internal class TBv : UF
  {
    public string FL()
    {
      return "<rsb:info desc='Reads a text file and pushes the data out.'>"
        //Namespaces
      + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"

        //input declarations
      + "<input name=file desc='The name of the file to read.' required=true/>"
      + "<input name=separator desc='The separator of the file.' default='\n' />"
      + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"

        //output declarations
      + "<output name=line desc='The Line number of the file'/>"
      + "<output name=data desc='The file data.'/>"

      + "</rsb:info>";
    }

    public void kY(TdN appinst)
    {
      TXB fops = (TXr)appinst.CH("file.service");

      string filename;
      try
      {
        filename = TWq.S(appinst.CC((string)appinst.Ck("file")), "utf-8");
      }
      catch (Exception e)
      {
        throw new TdG("file:readLine", TWq.Le(e));
      }

      string abspath = null;
      // row starts as a newline but is replaced by the separator input once the file is open.
      string row = "\n";
      TJq inst = null;
      string encoding = "";
        try
        {
          abspath = fops.NM(filename);
          inst = (TJq)fops.X(filename, "r", false);
          row = appinst.Ck("separator");
          encoding = (appinst.Ck("encoding") ?? "UTF-8").ToUpper();
          int read;
          int lineCount = 1;
          byte[] temp = new byte[1];
          byte[] buffer = new byte[0];
          // Because the check runs after every single byte, a multi-byte separator is detected as
          // soon as its last byte arrives.
          while ((read = inst.CG(temp)) != -1)
          {

            buffer = Join(buffer, temp);

            int result = encompr(buffer, row, encoding);
            if (result != -1)
            {
              appinst.wd("data", TWq.J(cut(buffer, result), encoding));
              appinst.wd("line", lineCount.ToString());
              appinst.wM("File read.", "File data for " + abspath);
              buffer = new byte[0];
              lineCount++;
            }
          }
          // inst is cleared after NL so the finally block does not call NL a second time. The
          // final record is set even when the buffer is empty, for example when the file ends with
          // a separator.
          inst.NL();
          inst = null;
          appinst.wd("data", TWq.J(buffer, encoding));
          appinst.wd("line", lineCount.ToString());
          appinst.wM("File read.", "File data for " + abspath);
        }
      catch (System.IO.IOException e)
      {
        throw new TdG("file:read", TWq.Le(e));
      }
      finally
      {
        if (inst != null)
        {
          inst.NL();
        }
      }
    }

    /// <summary>
    /// Compares the separator's bytes in the given encoding with the tail of the buffer, last byte
    /// first, and returns where the separator starts, or -1. For example, "\n" in UTF-8 is the
    /// single byte 0x0A; with buffer 61 62 0A that byte matches and the result is 2, so cut keeps
    /// 61 62. A buffer shorter than the separator runs out first and also gives -1.
    /// </summary>
    private int encompr(byte[] join, String rowSep, String encoding)
    {
      Encoding enC = Encoding.GetEncoding(encoding);

      byte[] rowSepC = enC.GetBytes(rowSep);

      int j = -1;
      int i = 0;
      j = rowSepC.Length - 1;
      i = join.Length - 1;

      while (j >= 0 && i >= 0)
      {
        if (rowSepC[j] != join[i]) return -1;
        j--;
        i--;
      }

      if (j == -1)
      {
        return i + 1;

      }
      else if (i == -1)
      {
        return (-1);
      }
      else
      {
        return (-1);
      }
    }
    /// <summary>
    /// Appends all of newCont, which here is the one-byte temp array.
    /// </summary>
    private byte[] Join(byte[] cont, byte[] newCont)
    {
      byte[] tot = new byte[cont.Length + newCont.Length];
      int k = 0;
      for (int i = 0; i < cont.Length; i++)
      {
        tot[k] = cont[i];
        k++;
      }
      for (int i = 0; i < newCont.Length; i++)
      {
        tot[k] = newCont[i];
        k++;
      }
      return tot;
    }

    private byte[] cut(byte[] join, int last)
    {
      // Keeps bytes 0 to last-1, where last is the separator start returned by encompr.
      byte[] tot = new byte[last];
      for (int i = 0; i < tot.Length; i++)
      {
        tot[i] = join[i];
      }
      return tot;
    }

  }
}
