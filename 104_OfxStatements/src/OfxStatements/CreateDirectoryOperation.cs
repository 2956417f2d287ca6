/*
 * Creates one directory through the file service found under "file.service". The resolved path is
 * passed through OperationHelper.C with "utf-8", the force flag becomes the option string, and on
 * success the path and a cdate value are set as outputs and one row is pushed with tf.
 */
using System;
using System.IO;


namespace OfxStatements {
internal class CreateDirectoryOperation : OperationBase {

  // Method


  public string Describe() {
    string str = "<rsb:info desc='Creates the directory specified by the path.'>" + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" + "<input name=path desc='The path of the directory to be created.' required=true/>" + "<output name=path desc='The directory created.'/>" + "<output name=cdate desc='The create date of the directory.'/>" + "</rsb:info>"; return str;
  }

  public void Execute(OperationContext req) {
    IFileService fss = (LocalFileService)req.Ra("file.service");

    string path = null;
    try {
      path = OperationHelper.C(req.RG(req.Rc("path")), "utf-8");
    } catch (Exception e) { throw new OperationException("file:MakeDir", OperationHelper.Q(e)); }

    string options = "";
    // options stays empty unless BooleanParser.j returns true for force, in which case it is "f".
    bool force = BooleanParser.j(req.Rc("force"));
    if (force) options += "f";

    if (path == null || path.Equals("")) {
      OperationHelper.B("Directory could not be created because invalid path was specified.");
    }
    // An IOException from wX is turned into a message that names the path.
    try {
      fss.wX(path, options);
    } catch (IOException e) {
      string err = OperationHelper.Q(e);
      OperationHelper.B("Unable to create directory to \"" + path + "\". Error: " + err + ".");
    }

    req.tO("path", path);
    req.tO("cdate", OperationHelper.h());
    req.tf("Directory creation.", "Directory \"" + path + "\" was created on " + OperationHelper.h() + ".");
  }
}
}
