/*
 * Reads a whole file through the document's file service, decodes it in the chosen encoding and
 * pushes it out as one data value. Bytes are collected in blocks of up to 2046 into one growing
 * array and decoded only once at the end. This way a multi-byte character split across two blocks
 * still decodes whole.
 */
using System;

using System.IO;

namespace cco150I
{
  /// <summary>
  /// Reads a text file and pushes the data out.
  /// </summary>
  internal class yIO : pe
  {
    public string oY()
    {
      string info = "<rsb:info desc='Reads a text file and pushes the data out.'>";
      info += "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
      info += "<input name=file desc='The name of the file to read.' required=true/>";
      info += "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />";
      info += "<output name=data desc='The file data.'/>";
      info += "</rsb:info>";
      return info;
    }

    public void QP(yfj doc)
    {
      yyu fileService = (yyO)doc.Ie("file.service");
      string path;
      try
      {
        path = yIn.M(doc.IN(doc.IJ("file")), "utf-8");
      }
      catch (System.Exception e)
      {
        throw new yfS("file:read", yIn.u(e));
      }

      string fullPath;
      string data = "";
      string encoding = null;
      try
      {
        fullPath = fileService.ID(path);
        encoding = (doc.IJ("encoding") ?? "UTF-8").ToUpper();

        yWe file = (yWe)fileService.w(path, "r", false);

        int length;
        byte[] dataBytes = new byte[0];
        byte[] block = new byte[2046];
        // Only the count of bytes returned by each read is appended, because the block may still
        // hold bytes from an earlier, longer read; -1 ends the loop.
        while ((length = file.It(block)) > -1)
        {
          dataBytes = concatBytes(dataBytes, block, length);
        }

        data = yIn.a(dataBytes, encoding);
        file.QY();
      }
      catch (System.IO.IOException e)
      {
        throw new yfS("file:read", yIn.u(e));
      }

      // The row is emitted only after the file has been read and closed without an I/O error.
      doc.of("data", data);
      doc.oL("File read.", "File data for " + fullPath);
    }

    private byte[] concatBytes(byte[] orig, byte[] add, int addLength)
    {
      byte[] bytes = new byte[orig.Length + addLength];
      for (int i = 0; i < orig.Length; i++)
      {
        bytes[i] = orig[i];
      }
      for (int i = 0; i < addLength; i++)
      {
        bytes[orig.Length + i] = add[i];
      }
      return bytes;
    }
  }
}
