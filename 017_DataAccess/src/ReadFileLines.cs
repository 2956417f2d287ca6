/*
 * Splits a text file into lines on a configurable separator, setting data and line outputs and
 * calling req.kv once per line. The file is read one byte at a time into a buffer. After each
 * byte, FindSeparator tests whether the buffer now ends with the separator encoded in the chosen
 * encoding. If so, the bytes before it are decoded and emitted and the buffer restarts. Whatever
 * remains after the last separator is emitted as a final line, even when empty.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Windows.Forms;
using System.IO;
using System.Runtime;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace DataAccess
{
  using global::System.Web;

  internal class ReadFileLines : IOperation
  {
    internal static int[] Indices;

    public string GetDescriptor( )
    {
      String rsbScript = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
      + "<input name=file desc='The name of the file to read.' required=true/>"
      + "<input name=separator desc='The separator of the file.' default='\n' />"
      + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
      + "<output name=line desc='The Line number of the file'/>"
      + "<output name=data desc='The file data.'/></rsb:info>";

      return rsbScript;
    }

    public void Execute( ExecutionContext req )
    {
      IFileService fileService = (FileServiceProvider) req.vl( "file.service" );

      string relFile;

      try
      {
        relFile = Utility.U( req.vt(req.vD( "file" )), "utf-8" );
      }
      catch( Exception e )
      {
        throw new ConversionException( "file:readLine", Utility.y( e ) );
      }

      string file;
      string separator = "\n";
      IFileStream reader = null;
      string encoding = "";

      try
      {
        file = fileService.vH( relFile );

        reader = (IFileStream) fileService.Hv( relFile, "r", false );

        separator = req.vD("separator");
        encoding = (req.vD("encoding") ?? "UTF-8").ToUpper();

        int len;
        // Line numbers start at 1 and advance only after a line is emitted.
        int line = 1;

        byte[] onebyte = new byte[1];
        byte[] fdata = new byte[0];

        while ((len = reader.vY(onebyte)) != -1)
        {
          fdata = Concat(fdata, onebyte);
          int i = FindSeparator(fdata, separator, encoding);
          if (i != -1)
          {
            // Truncate drops the separator bytes at the end, so data holds only the line content.
            req.kP("data", Utility.o(Truncate(fdata, i), encoding));
            req.kP("line", line.ToString());
            req.kv(@"File read.", @"File data for " + file);

            fdata = new byte[0];
            line++;
          }
        }

        reader.vH();
        // Cleared after closing so the finally block does not close it a second time.
        reader = null;

        req.kP("data", Utility.o(fdata, encoding));
        req.kP("line", line.ToString());
        req.kv(@"File read.", @"File data for " + file);
      }
      catch (IOException e)
      {
        throw new ConversionException("file:read", Utility.y(e));
      }
      finally
      {
        // Closes the reader when an exception left it open.
        if (reader != null)
        {
          reader.vH();
        }
      }
    }

    /// <summary>
    /// Compares the separator's bytes with the buffer's tail, last byte first, and returns the
    /// index where the separator starts, or -1. Example: buffer a, b, 0x0A with separator \n: the
    /// bytes match, cloop reaches -1 with dl at 1, and 2 is returned. A buffer shorter than the
    /// separator runs dl down to -1 and returns -1.
    /// </summary>
    private int FindSeparator(byte[] fdata, String separator, String encoding)
    {
      // The separator is matched in the file encoding.
      Encoding enc = Encoding.GetEncoding(encoding);
      byte[] dataArray = enc.GetBytes(separator);
      int cloop = -1;
      int dl = 0;
      cloop = dataArray.Length - 1;
      dl = fdata.Length - 1;

      while ((cloop >= 0) && (dl >= 0))
      {
        if (dataArray[cloop] != fdata[dl])
        {
          return -1;
        }
        cloop--;
        dl--;
      }
      if (cloop == -1)
      {
        return dl+1;
      }
      else if (dl == -1)
      {
        return -1;
      }
      return -1;
    }

    /// <summary>
    /// Returns b1 followed by all of b2 in a new array.
    /// </summary>
    private byte[] Concat(byte[] b1, byte[] b2)
    {
      byte[] b3 = new byte[b1.Length + b2.Length];
      for( int i = 0; i < b1.Length; i++ )
        b3[i] = b1[i];

      int j = b1.Length;
      for( int k = 0; k < b2.Length; j++, k++ )
        b3[j] = b2[k];

      return b3;
    }
    /// <summary>
    /// Copies the first size bytes of data; size must not exceed data.Length.
    /// </summary>
    private byte[] Truncate(byte[] data, int size)
    {
      byte[] d2 = new byte[size];
      for (int i = 0; i < d2.Length; i++)
        d2[i] = data[i];
      return d2;
    }
  }
}
