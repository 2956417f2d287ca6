/*
 * Reads a whole file into one data output and pushes a single row. The resolved path is passed
 * through OperationHelper.C, the file is read through a 2046-byte buffer into a growing array, and
 * the bytes are decoded with the upper-cased encoding input.
 */
using System;
using System.IO;


namespace OfxStatements {
internal class ReadFileOperation : OperationBase {

  public string Describe() {
    string str = "<rsb:info desc='Reads a text file and pushes the data out.'>" + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" + "<input name=file desc='The name of the file to read.' required=true/>" + "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" + "<output name=data desc='The file data.'/>" + "</rsb:info>"; return str;
  }

  public void Execute(OperationContext req) {
    IFileStreamService fss = (LocalFileService)req.Ra("file.service");

    string file = null;
    try {
      file = OperationHelper.C(req.RG(req.Rc("file")), "utf-8");
    } catch (Exception e) { throw new OperationException("file:read", OperationHelper.Q(e)); }
    string name;
    string data = "";
    string encoding = null;
    try {
      name = fss.Kq(file);

      // The encoding input is upper-cased, and a missing value means UTF-8, the descriptor's
      // default.
      encoding = (req.Rc("encoding") ?? "UTF-8").ToUpper();

      FileChannel stream = (FileChannel)fss.sw(file, "r", false);

      int read;

      byte[] allbytes = new byte[0];
      byte[] temp = new byte[2046];

      // Reading goes on while Ry returns a value above -1, and from each pass only the first read
      // bytes of temp are kept.
      while ((read = stream.Ry(temp)) > -1) {
        allbytes = AppendBytes(allbytes, temp, read);
      }
      data = OperationHelper.e(allbytes, encoding);
      stream.Rs();
    } catch (IOException ioe) { throw new OperationException("file:read", OperationHelper.Q(ioe)); }

    req.tO("data", data);
    req.tf("File read.", "File data for " + name);
  }

  /// <summary>
  /// Returns a new array of src followed by the first lim bytes of src2. For example, a 2046-byte
  /// src and lim 10 give 2056 bytes, so every pass copies all bytes read so far.
  /// </summary>
  private byte[] AppendBytes(byte[] src, byte[] src2, int lim) {
    byte[] des = new byte[src.Length + lim];
    int m = 0;

    for (; m < src.Length; m++) {
      des[m] = src[m];
    }
    m = src.Length;
    for (int n = 0; n < lim; n++) {
      des[m] = src2[n];
      m++;
    }
    byte[] bs = des;
    return bs;
  }
}
}
