/*
 * Lists file and directory entries under a path, one result row per entry. Execute stores the
 * request in context and sets the listFiles, listDirs, mask and recurse fields, which ListEntries
 * and AddEntries read instead of taking them as parameters, so AddEntries can only run after
 * Execute has set context. A wildcard in the path is first split off into the mask, then the path
 * is checked with the file service. ListEntries walks the tree, and AddEntries turns each
 * FileEntry into outputs.
 */
using System;
using System.IO;


namespace OfxStatements {
internal class DirectoryListOperation : OperationBase, IOperationInfo {
  private OperationContext context = null;

  public string Describe() {
    string str = "<rsb:info desc='Lists the files and directories in the specified path.'>" + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" + "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>" + "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>" + "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>" + "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>" + "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>" + "<output name='name' desc='The name of the file or directory in the current entry.'/>" + "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>" + "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>" + "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>" + "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>" + "<output name='extension' desc='The extension of the entry.'/>" + "<output name='size' desc='The size of the file in bytes.'/>" + "<output name='isdir' desc='Whether the entry is a file or directory.'/>" + "</rsb:info>"; return str;
  }

  public void Execute(OperationContext req) {
    this.context = req;
    IFileService fss = (LocalFileService)req.Ra("file.service");

    string curpath = null;
    try {
      curpath = OperationHelper.C(req.RG(req.Rc("path")), "utf-8");
    } catch (Exception e) { throw new OperationException("file:listDir", OperationHelper.Q(e)); }
    string fileordir = req.Rc("fileordir");
    if (fileordir == null) fileordir = "";
    // Only "files" and "dirs" narrow the listing; any other value, including a missing one, keeps
    // both kinds.
    if (fileordir.Equals("files")) this.listDirs = false;
    else if (fileordir.Equals("dirs")) this.listFiles = false;
    this.mask = req.Rc("mask");
    this.recurse = BooleanParser.j(req.Rc("recurse"));

    // A '*' or '?' in the resolved path means its last part is a pattern. That part is moved into
    // mask only when no mask other than "*" was given; otherwise the request is rejected.
    if (curpath.IndexOf('*') != -1 || curpath.IndexOf('?') != -1) {
      if (this.mask == null || this.mask.Equals("*")) {
        string tmppath = req.Rc("path");
        if (tmppath.EndsWith(PathUtil.g())) tmppath = StringUtil.k(tmppath, 0, tmppath.Length - 1);


        // The raw path input, after dropping one trailing PathUtil.g(), is cut at its last
        // PathUtil.g(): the range before it is resolved as curpath and the range after it becomes
        // the mask.
        int lastduspos = tmppath.LastIndexOf(PathUtil.g());
        if (lastduspos != -1) {
          curpath = req.RG(StringUtil.k(tmppath, 0, lastduspos));
          this.mask = StringUtil.k(tmppath, lastduspos + PathUtil.g().Length, tmppath.Length);
        } else OperationHelper.B("Can't find parent path and mask");
      }
      else OperationHelper.B("Mask cannot be repeated both as part of the source path and as an input attribute.");
    }


    try {
      if (!fss.wn(curpath, "")) OperationHelper.B("The source path \"" + curpath + "\" specified does not exist.");
      else if (!fss.wV(curpath, "").Equals("dir")) OperationHelper.B("The source path \"" + curpath + "\" specified is not a valid directory.");
      this.ListEntries(curpath, fss);
    }
    catch (IOException ie) { OperationHelper.u(ie, "Unable to list directory \"" + curpath + "\". Error: " + OperationHelper.Q(ie) + "."); }
  }

  public void FinalizeRow(ElementNode sup) {
  }

  private bool listFiles = true, listDirs = true;
  private bool recurse = false;
  private string mask = "*";

  /// <summary>
  /// For each directory, files are added before directories. With recurse set, the subdirectory
  /// query uses "*" instead of the mask, so the mask filters which entries are reported but not
  /// which directories are descended. A subdirectory's entries come after all entries of its
  /// parent.
  /// </summary>
  private void ListEntries(string curpath, IFileService fss) {
    if (this.listFiles) {
      this.AddEntries(fss.sK(curpath, this.mask, "file"));
    }
    if (this.listDirs) {
      this.AddEntries(fss.sK(curpath, this.mask, "dir"));
    }
    if (this.recurse) {
      FileEntry[] sd = fss.sK(curpath, "*", "dir");
      if (sd != null) {
        for (int i = 0; i < sd.Length; i++) {
          this.ListEntries(sd[i].k, fss);
        }
      }
    }
  }

  private void AddEntries(FileEntry[] res) {
    if (res == null) return;
    for (int i = 0; i < res.Length; i++) {
      this.context.tO("name", res[i].e);
      this.context.tO("fullname", res[i].k);
      string ext = "";
      int pos = res[i].e.LastIndexOf('.');
      if (pos >= 0) ext = StringUtil.o(res[i].e, pos);
      this.context.tO("extension", ext);
      this.context.tO("ctime", res[i].X);
      this.context.tO("atime", res[i].g);
      this.context.tO("mtime", res[i].b);
      this.context.tO("attributes", res[i].p);
      // size is the c value only for "file" entries and "0" for every other type, while isdir is
      // "true" only for "dir".
      this.context.tO("size", (res[i].T.Equals("file") ? "" + res[i].c : "0"));
      this.context.tO("isdir", (res[i].T.Equals("dir") ? "true" : "false"));
      // The guid joins fullname and the entry's B value with '-'.
      this.context.tO("rss:guid", res[i].k+"-"+res[i].B);
      this.context.tf(res[i].k, res[i].e + (res[i].T.Equals("dir") ? " (directory)" : " (file)"));
    }
  }
}
}
