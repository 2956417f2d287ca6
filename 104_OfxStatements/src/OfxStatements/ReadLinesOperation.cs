/*
 * Splits a file into rows at a separator, pushing one row per piece with data and a 1-based line
 * number. Execute reads one byte at a time into a buffer and, after each byte, asks FindSeparator
 * whether the buffer now ends with the encoded separator. If it does, the bytes before the
 * separator are emitted and a new buffer starts. Whatever is left after the last separator is
 * emitted as the final row.
 */
using System;
using System.IO;


namespace OfxStatements {
internal class ReadLinesOperation : OperationBase {

  public string Describe() {
    string str = "<rsb:info desc='Reads a text file and pushes the data out.'>" + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" + "<input name=file desc='The name of the file to read.' required=true/>" + "<input name=separator desc='The separator of the file.' default='\n' />" + 
      "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" + 
      "<output name=line desc='The Line number of the file'/>" + "<output name=data desc='The file data.'/>" + "</rsb:info>"; return str;
  }

  public void Execute(OperationContext req) {
    IFileService fss = (LocalFileService)req.Ra("file.service");

    string file = null;
    try {
      file = OperationHelper.C(req.RG(req.Rc("file")), "utf-8");
    } catch (Exception e) { throw new OperationException("file:readLine", OperationHelper.Q(e)); }
    string name;
    string seps = "\n";
    FileChannel stream = null;
    string encoding = "";
    try {
      name = fss.Kq(file);

      stream = (FileChannel)fss.sw(file, "r", false);

      seps = req.Rc("separator");
      encoding = (req.Rc("encoding") ?? "UTF-8").ToUpper();

      int contbytes;
      int line = 1;
      byte[] allbytes = new byte[1];
      byte[] right = new byte[0];

      // Each pass appends the whole one-byte array, and the buffer is decoded only when a row is
      // emitted.
      while ((contbytes = stream.Ry(allbytes)) != -1) {
        right = AppendBytes(right, allbytes);
        int lgsep = FindSeparator(right, seps, encoding);
        if (lgsep != -1) {
          req.tO("data", OperationHelper.e(this.TakeBytes(right, lgsep), encoding));
          req.tO("line", ("" + line));
          req.tf("File read.", "File data for " + name);
          right = new byte[0];
          line++;
        }
      }
      // stream is set to null after the normal close, so the finally block closes it only when an
      // exception left it open.
      stream.Rs();
      stream = null;
      req.tO("data", OperationHelper.e(right, encoding));
      req.tO("line", ("" + line));
      req.tf("File read.", "File data for " + name);
    } catch (IOException ioe) { throw new OperationException("file:read", OperationHelper.Q(ioe)); }
    finally {
      if (stream != null) {
        stream.Rs();
      }
    }
  }
  /// <summary>
  /// Returns the index where the separator starts if data ends with it, otherwise -1, comparing
  /// backwards from the last byte. For example, with separator "\n" and data a, b, newline, the
  /// last bytes match and 2 is returned, so TakeBytes keeps a and b. Data shorter than the
  /// separator gives -1, and an empty separator returns data.Length at once.
  /// </summary>
  private int FindSeparator(byte[] data, string seps, string encodingName) {
    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
    // The separator is encoded in the file encoding input.
    byte[] byteSep = encoding.GetBytes(seps);

    int m = -1;
    int n = 0;

    m = byteSep.Length - 1;
    n = data.Length - 1;

    while (m >= 0 && n >= 0) {
      if (byteSep[m] != data[n])
        return -1;
      m--;
      n--;
    }
    if (m == -1) {
      return n + 1;
    }
    else if (n == -1) {
      return -1;
    }
    return -1;
  }

  private byte[] AppendBytes(byte[] src, byte[] src2) {
    byte[] des = new byte[src.Length + src2.Length];
    int m = 0;

    for (; m < src.Length; m++) {
      des[m] = src[m];
    }
    for (int n = 0; m < des.Length; n++) {
      des[m] = src2[n];
      m++;
    }
    return des;
  }

  private byte[] TakeBytes(byte[] src, int end) {
    byte[] des = new byte[end];
    int m = 0;

    for (; m < des.Length; m++) {
      des[m] = src[m];
    }
    return des;
  }
}
}
