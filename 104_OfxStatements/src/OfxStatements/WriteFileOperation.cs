/*
 * Encodes the data input and writes it to a file in one call. The mode and force inputs become an
 * option string and a truncate flag passed to fss.st. The file name from Kq is checked before
 * anything is written, and on success the file path and a cdate value are set as outputs and one
 * row is pushed.
 */
using System;
using System.IO;
using System.Text;


namespace OfxStatements {
internal class WriteFileOperation : OperationBase {
  // Method
  public string Describe() {
    string str = "<rsb:info desc='Write encoded data to a file.'>" + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" + "<input name=file desc='The name of the file.' required=true/>" + "<input name=data desc='The data to be written to the file.' required=true/>" + "<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" + "<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>" + "<output name=file desc='The full path of the file written to.'/>" + "<output name=cdate desc='The modified date of the file.'/>" + "</rsb:info>"; return str;
  }

  public void Execute(OperationContext req) {
    IFileStreamService fss = (LocalFileService)req.Ra("file.service");

    string file = null;
    try {
      file = OperationHelper.C(req.RG(req.Rc("file")), "utf-8");
    } catch (Exception e) { throw new OperationException("file:write", OperationHelper.Q(e)); }
    string name = null;
    try {
      name = fss.Kq(file);
    }
    catch (IOException ie) { throw new OperationException("file:write", OperationHelper.Q(ie)); }

    string mode = req.Rc("mode");
    if (mode == null) mode = "";
    bool trunc = false;
    // A missing or empty mode counts as truncate.
    if (mode.Equals("truncate") || mode.Equals("")) trunc = true;
    // Any non-empty mode other than "truncate" or "append" leaves both flags false, and "w" is
    // passed with no truncation.
    bool append = (mode.Equals("append")) ? true : false;
    bool force = BooleanParser.j(req.Rc("force"));
    string data = req.Rc("data");
    string encoding = (req.Rc("encoding") ?? "UTF-8").ToUpper();

    // For example, mode "append" with force true gives "w+f" and no truncation, while a missing
    // mode with force false gives "w" with truncation.
    string options = "w";
    if (append) options += "+";
    if (force) options += "f";

    // The name check comes after Kq, so a failure inside Kq is reported through the IOException
    // handler above instead of this message.
    if (name == null || name.Equals("") || name.Equals(".")) {
      OperationHelper.B("The file name specified \"" + name + "\" is not a valid file name.");
    }

    try {
      // Encoding.GetEncoding throws ArgumentException for an unknown encoding name, which the
      // IOException handler below does not catch.
      byte[] barry = Encoding.GetEncoding(encoding).GetBytes(data);
      FileChannel sw = (FileChannel)fss.st(file, options, trunc);
      sw.RJ(barry);
      sw.Rs();
    }
    catch (IOException e) { OperationHelper.u(e, "Unable to write data to \"" + file + "\". Error: " + OperationHelper.Q(e) + "."); }

    req.tO("file", file);
    req.tO("cdate", OperationHelper.h());
    req.tf("File write.", "File \"" + file + "\" was created on " + OperationHelper.h() + ".");
  }
}
}
