/*
 * Reads a text file as separator-delimited lines and emits one item per line. Bytes are read one
 * at a time into a growing array. After each byte, LastIndexOf checks whether the array now ends
 * with the separator, encoded in the chosen encoding. On a match, Subset keeps the bytes before
 * the separator; these go to PCX.h with the encoding and are emitted with the line number. Bytes
 * left when the stream ends form a final item.
 */
using System;

using MelmeTro;
using System.Text;

using System.Data;
using MelmeTro.Resources;

namespace brarenex {
  internal class PjP : Ob {
    public void oP(PVI context) {
      PPw fileService = (PPC)context.vX("file.service");
      string paths;
      try {
        paths = PCX.N(context.vS(context.vt("file")), "utf-8");
      }
      catch(Exception ex) {
        throw new PVQ("file:readLine", PCX.K(ex));
      }
      string fileName;
      string separator = "\n";
      PLs s = null;
      string encoding = "";
      try {
        fileName = fileService.kD(paths);
        s = (PLs)fileService.D(paths, "r", false);
        separator = context.vt("separator");
        encoding = (context.vt("encoding") ?? "UTF-8").ToUpper();
        int c = 0;
        int line = 1;
        // A one-byte buffer lets the separator test run after every byte. Combine copies the whole
        // array on each byte, so the cost grows with line length.
        byte[] buffer = new byte[1]; // buffer size
        byte[] bytes = new byte[0];
        while((c = s.vc(buffer)) != -1) {
          bytes = this.Combine(bytes, buffer);
          int index = this.LastIndexOf(bytes, separator, encoding);
          if (index != -1)
          {
            context.JJ("data", PCX.h(this.Subset(bytes, index), encoding));
            context.JJ("line", line.ToString());
            context.Jo("File read.", "File data for " + fileName);
            // The array resets after each emitted line, so separator bytes never appear in the
            // data output.
            bytes = new byte[0];
            line++;
          }
        }

        s.kP();
        // Setting s to null stops the finally block from calling kP a second time.
        s = null;
        // This final item is emitted even when bytes is empty. For example, a file that ends with
        // the separator yields a last item with empty data.
        context.JJ("data", PCX.h(bytes, encoding));
        context.JJ("line", line.ToString());
        context.Jo("File read.", "File data for " + fileName);
      }
      catch(System.IO.IOException ioe) {
        throw new PVQ("file:read", PCX.K(ioe));
      }
      finally {
        if (s != null) {
          s.kP();
        }
      }
    }

    /// <summary>
    /// Returns the index where the separator starts if bytes ends with it, otherwise -1. Example:
    /// bytes "ab\n" (3 bytes) with a one-byte "\n" separator compares s=0 with b=2, which matches,
    /// then returns b+1 = 2, the length of "ab". If bytes is shorter than the separator, b reaches
    /// -1 first and the result is -1. The encoding is looked up on every call.
    /// </summary>
    private int LastIndexOf(byte[] bytes, string sep, string encodingName) {
      Encoding encoding = Encoding.GetEncoding(encodingName);
      byte[] separator = encoding.GetBytes(sep);
      int s = -1;
      int b = 0;
      s = separator.Length - 1;
      b = bytes.Length - 1;
      while (s >= 0 && b >= 0)
      {
        if (separator[s] != bytes[b])
        {
          return -1;
        }
        s--;
        b--;
      }

      if (s == -1)
      {
        return b + 1;
      }

      if (b == -1)
      {
        return -1;
      }

      return -1;
    }

    /// <summary>
    /// Returns a new array holding all of a1 followed by all of a2.
    /// </summary>
    private byte[] Combine(byte[] a1, byte[] a2) {
      byte[] b = new byte[a1.Length + a2.Length];
      for(int i = 0; i < a1.Length; i++)
        b[i] = a1[i];
      for(int i = 0; i < a2.Length; i++)
        b[i+a1.Length] = a2[i];
      return b;
    }

    /// <summary>
    /// Copies the first length bytes of all. length must not exceed all.Length.
    /// </summary>
    private byte[] Subset(byte[] all, int length) {
      byte[] subset = new byte[length];
      for (int i = 0; i < subset.Length; i++)
        subset[i] = all[i];
      return subset;
    }

    public string JP() {
      string schema = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
      "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
      "<input name=file desc='The name of the file to read.' required=true/>" +
      "<input name=separator desc='The separator of the file.' default='\n' />" +
      "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
      "<output name=line desc='The Line number of the file'/>" +
      "<output name=data desc='The file data.'/>" +
      "</rsb:info>";
      return schema;
    }
  }
}
