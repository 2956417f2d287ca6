/*
 * Moves a file or a directory tree through the file service. Execute resolves source and
 * destination, rejects equal paths and records source, isFile, overwrite, context and fileService
 * in fields. It then takes the file branch or the directory branch. MoveFile and MoveDirectory
 * read those fields, so they depend on Execute having set them first. force decides both whether
 * missing destination directories are created and whether "f" is passed to the file move.
 */
using System;
using System.IO;


namespace OfxStatements {
internal class MoveOperation : OperationBase {
  // Fields
  internal string sourcePath = null;
  internal bool isFile = false;
  internal bool overwrite = false;
  internal OperationContext context = null;
  internal IFileService fileService = null;

  // Method
  public string Describe() {
    string str = "<rsb:info desc='Moves a file or directory to the path specified.'>" + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" + "<input name=source desc='The source path to be moved.' required=true/>" + "<input name=destination desc='The destination to be moved to.' required=true/>" + "<output name=source desc='The full path of the source file.'/>" + "<output name=destination desc='The full path of the destination file.'/>" + "</rsb:info>"; return str;
  }

  public void Execute(OperationContext req) {
    this.context = req;
    // isFile is reset on each call, so it is true only when the source check below finds a "file";
    // anything else takes the directory branch.
    this.isFile = false;
    this.overwrite = BooleanParser.j(req.Rc("force"));

    string source = null, destination = null;
    try {
      source = OperationHelper.C(req.RG(req.Rc("source")), "utf-8");
      destination = OperationHelper.C(req.RG(req.Rc("destination")), "utf-8");
    } catch (Exception e) { throw new OperationException("file:move", OperationHelper.Q(e)); }

    // The test is case-sensitive ordinal equality of the resolved, converted paths.
    if (source.Equals(destination)) {
      OperationHelper.B("The source path must be different from the destination.");
    }

    IFileService fss = (LocalFileService)req.Ra("file.service");
    this.fileService = fss;
    this.sourcePath = source;

    try {
      // Check the source specified exists or not.
      if (fss.wn(this.sourcePath, "")) {
        // Check if the source specified is a file or directory.
        if (fss.wV(this.sourcePath, "").Equals("file")) this.isFile = true;
      }
      else OperationHelper.B("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
    }
    catch (IOException e) { throw new OperationException("file:move", OperationHelper.Q(e)); }

    if (this.isFile) {
      string dp = destination;
      // For a file move, the parent of the destination is found by cutting at the last separator.
      // With no separator there is no parent directory to check or create.
      int lastduspos = dp.LastIndexOf(PathUtil.g());

      if (lastduspos != -1) {
        dp = StringUtil.k(dp, 0, lastduspos);
      }

      try {
        if (lastduspos != -1 && !fss.wn(dp, "")) {
          // Without force, a missing parent directory stops the move; with force it is created
          // with option "f" before MoveFile runs.
          if (this.overwrite) {
            fss.wX(dp, "f");
          }
          else OperationHelper.B("The destination directory \"" + dp + "\" does not exist.");
        }
        this.MoveFile(this.sourcePath, destination);
      }
      catch (IOException e) { OperationHelper.u(e, "Unable to move file \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + OperationHelper.Q(e) + "."); }
    }
    else {
      // Unlike the file branch, this handler catches every exception type, not only IOException.
      try {
        // If the destination is an existing file, a directory cannot be moved onto it.
        if (fss.wV(destination, "").Equals("file") && fss.wn(destination, "")) OperationHelper.B("The source specfied can be one or more files which cannot be moved to a single file.");

        if (!fss.wn(destination, "")) {
          if (this.overwrite) {
            fss.wX(destination, "f");
          }
          else OperationHelper.B("The destination directory \"" + destination + "\" does not exist.");
        }
        this.MoveDirectory(this.sourcePath, destination);
      }
      catch (Exception e) { OperationHelper.u(e, "Unable to move directory \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + OperationHelper.Q(e) + "."); }
    }
  }

  private void MoveFile(string source, string destination) {
    // Option "f" is passed only when force was set. Each moved file adds source and destination
    // outputs and pushes one row.
    this.fileService.sD(source, destination, this.overwrite ? "f" : "");
    context.tO("source", source);
    context.tO("destination", destination);
    context.tf(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + OperationHelper.h() + ".");
  }

  /// <summary>
  /// Works depth first. The destination is created with option "f" whatever force was, and each
  /// entry from sK with "*" and "all" goes under destination joined by PathUtil.g() and its e
  /// value. Subdirectories recurse before their own row is pushed, and the source is passed to wa
  /// only after all entries are handled. For example, a source holding sub/x reports x, then sub,
  /// and the top-level directory gets no row of its own.
  /// </summary>
  private void MoveDirectory(string source, string destination) {
    this.fileService.wX(destination, "f");
    FileEntry[] files = this.fileService.sK(source, "*", "all");

    for (int i = 0; i < files.Length; i++) {
      FileEntry res = files[i];
      string actdest = destination + PathUtil.g() + res.e;
      if (res.T.Equals("dir")) {
        this.MoveDirectory(res.k, actdest);
        context.tO("source", res.k);
        context.tO("destination", actdest);
        context.tf(res.k, "Directory \"" + res.k + "\" was moved to \"" + actdest + "\" on " + OperationHelper.h() + ".");
      }
      else if (res.T.Equals("file")) {
        MoveFile(res.k, actdest);
      }
    }
    this.fileService.wa(source, "");
  }
}
}
