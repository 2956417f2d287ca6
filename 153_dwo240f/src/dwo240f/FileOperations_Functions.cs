using System;
using System.IO;

using MelmeTro;

namespace dwo240f {
  #region JPq
  internal class JPq : RSBOperation {
    #region Operation Info

    /// <summary>
    /// Returns information about this operation.
    /// <rsb:info desc='Deletes a file or directory.'>
    ///   <ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>
    ///   <input name=file desc='The name of the file or directory to be deleted.' required=true/>
    ///   <output name=file desc='The name of the file or directory that got deleted.'/>
    /// </rsb:info>
    /// </summary>
    /// <returns>The operation information.</returns>
    public String Info() {
      return "<rsb:info desc='Deletes a file or directory.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file or directory to be deleted.' required=true/><output name=file desc='The name of the file or directory that got deleted.'/></rsb:info>";
    }

    #endregion

    /// <summary>
    /// Executes the operation.
    /// </summary>
    /// <param name="context">
    /// The context for the operation and the connection in which this is executing in.
    /// </param>
    public void Exec(RSBContext context) {
      this.context = context;
      JsZ fs = (Jgs)context.GetService("file.service");
      String fn;

      try {
        fn = JPO.j(context.MapPath(context.GetInput("file")), "utf-8");
      }
      catch (Exception e) { throw new RSBException("file:delete", JPO.j(e)); }

      String ft = "";
      try {
        // A missing path is reported through JPO.n, which raises an RSBException rather than an
        // IOException, so this catch passes it on unchanged.
        bool exists = fs.qE(fn, "");
        if (!exists)
          JPO.n("The specified file or directory \"" + fn + "\" could not be found.");

        ft = fs.qL(fn, "");
      }
      catch (System.IO.IOException e) {
        throw new RSBException("file:delte", JPO.j(e));
      }

      if (ft.Equals("file")) {
        try {
          fs.qA(fn, "");
          context.SetOutput("file", fn);
          context.PushItem("File delete.", "Deleted file \"" + fn + "\".");
        }
        catch (System.IO.IOException) {
          JPO.n("The specified file \"" + fn + "\" could not be deleted.");
        }
      }
      else if (ft.Equals("dir")) {
        // The contents must be emptied before the directory itself can be removed.
        DeleteContents(fn);
        try {
          fs.qA(fn, "");
          context.SetOutput("file", fn);
          context.PushItem("Directory delete", "Deleted directory \"" + fn + "\".");
        }
        catch (System.IO.IOException) {
          JPO.n("The specified directory \"" + fn + "\" could not be deleted.");
        }
      }
    }

    #region Private methods
    /// <summary>
    /// Deletes files first, then recursively empties each subdirectory, then removes the now-empty
    /// subdirectories, so no directory is deleted while it still holds entries.
    /// </summary>
    private void DeleteContents(String m) {
      JsZ fs = (Jgs)context.GetService("file.service");

      try {
        DeleteEntries(fs.Vk(m, "*", "file"));

        JsP[] entries = fs.Vk(m, "*", "dir");
        for (int e = 0; e < entries.Length; e++) {
          JsP cur = entries[e];
          DeleteContents(cur.B);
        }
        // Listed again rather than reusing the earlier entries, so the names reflect the state
        // after the recursive calls.
        DeleteEntries(fs.Vk(m, "*", "dir"));
      }
      catch (System.IO.IOException ex){ 
        throw new RSBException("file:delete", JPO.j(ex)); 
      }
    }

    private void DeleteEntries(JsP[] info) {
      JsZ fs = (Jgs)context.GetService("file.service");
      for (int n = 0; n < info.Length; n++) {
        JsP x = info[n];
        bool isdir = x.W.Equals("dir") ? true : false;
        try {

          fs.qA(x.B, "");
          context.SetOutput("file", x.B);
          // Each deleted entry is pushed as its own item, and the "file" output keeps only the
          // last one.
          context.PushItem(x.B, "Deleted " + (isdir ? "directory " : "file \"") + x.B + "\".");
        }
        catch (System.IO.IOException) {
          JPO.n("The specified directory \"" + x.B + "\" could not be deleted.");
        }
      }
    }
    #endregion

    internal RSBContext context;
  }
  #endregion

  #region JPE
  internal class JPE : RSBOperation, RSBCallback {
    #region Operation Info

    /// <summary>
    /// Returns information about this operation.
    /// <rsb:info desc='Lists the files and directories in the specified path.'>
    ///   <ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>
    ///   <input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>
    ///   <input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>
    ///   <input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>
    ///   <input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>
    ///   <output name='fullname' desc='The full path of the file or directory in the current entry.'/>
    ///   <output name='name' desc='The name of the file or directory in the current entry.'/>
    ///   <output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>
    ///   <output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>
    ///   <output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>
    ///   <output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>
    ///   <output name='extension' desc='The extension of the entry.'/>
    ///   <output name='size' desc='The size of the file in bytes.'/>
    ///   <output name='isdir' desc='Whether the entry is a file or directory.'/>
    /// </rsb:info>
    /// </summary>
    /// <returns>The operation information.</returns>
    public String Info() {
      return "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
    }
    #endregion

    private RSBContext context;

    /// <summary>
    /// Executes the operation.
    /// </summary>
    /// <param name="context">The context for the operation and the connection in which this is executing in.</param>
    public void Exec(RSBContext context) {
      this.context = context;
      JsZ fs = (Jgs)context.GetService("file.service");
      String fn;

      try {
        fn = JPO.j(context.MapPath(context.GetInput("path")), "utf-8");
      }
      catch (Exception e) { 
        throw new RSBException("file:listDir", JPO.j(e)); 
      }

      String p = context.GetInput("fileordir");

      if (p == null)
        p = "";
      // "files" turns off directory listing and "dirs" turns off file listing; any other value, or
      // none, lists both.
      if (p.Equals("files")) {
        listDirs = false;
      }
      else if (p.Equals("dirs")) {
        listFiles = false;
      }      
      mask = context.GetInput("mask");
      recurse = RSBUtils.GetAsBool(context.GetInput("recurse"));
      // A wildcard in the path is split into parent directory and mask, using the raw input rather
      // than the mapped path.
      if (fn.IndexOf('*') != -1 || fn.IndexOf('?') != -1) {
        if (mask == null || mask.Equals("*")) {
          String cf = context.GetInput("path");
          if (cf.EndsWith(JAE.Q()))
            cf = cf.Substring(0, cf.Length - 1);
          int n = cf.LastIndexOf(JAE.Q());
          if (n != -1) {
            fn = context.MapPath(cf.Substring(0, n));
            mask = cf.Substring(n + 1);
          }
          else
            JPO.n("Can't find parent path and mask");
        }
        else
          JPO.n("Mask cannot be repeated both as part of the source path and as an input attribute.");
      }

      try {
        bool exists = fs.qE(fn, "");
        if (!exists)
          JPO.n("The source path \"" + fn + "\" specified does not exist.");
        else {
          if (!fs.qL(fn, "").Equals("dir"))
            JPO.n("The source path \"" + fn + "\" specified is not a valid directory.");
        }

        List(fn, fs);
      }
      catch (System.IO.IOException e) {
        JPO.i(e, "Unable to list directory \"" + fn + "\". Error: " + JPO.j(e) + ".");
      }
    }

    /// <summary>
    /// Implements the RSBCallback method; items are not processed.
    /// </summary>
    /// <param name="p"></param>
    public void FireItem(RSBItem p) {
    }

    private void List(String x, JsZ fs) {
      JsP[] entries;

      if (listFiles) {
        PushEntries(fs.Vk(x, mask, "file"));
      }
      if (listDirs) {
        PushEntries(fs.Vk(x, mask, "dir"));
      }
      if (recurse) {
        // Recursion walks every subdirectory with "*" regardless of the mask, so matching entries
        // are found in folders whose own names do not match.
        entries = fs.Vk(x, "*", "dir");
        if (entries != null) {
          for (int n = 0; n < entries.Length; n++) {
            JsP cur = entries[n];
            List(cur.B, fs);
          }
        }
      }
    }

    /// <summary>
    /// Pushes the given entries as items.
    /// </summary>
    /// <param name="it">The list of items convert to RSBItems</param>
    private void PushEntries(JsP[] it) {
      if (it == null) {
        return;
      }

      int i = 0;
      while (i < it.Length) {
        context.SetOutput("name", it[i].M);
        context.SetOutput("fullname", it[i].B);
        String ext = "";
        // The extension includes the dot: "a.tar.gz" gives ".gz", and a name with no dot gives an
        // empty string.
        int pa = it[i].M.LastIndexOf('.');
        if (pa >= 0)
          ext = it[i].M.Substring(pa);
        context.SetOutput("extension", ext);
        context.SetOutput("ctime", it[i].A);
        context.SetOutput("atime", it[i].U);
        context.SetOutput("mtime", it[i].O);
        context.SetOutput("attributes", it[i].I);
        // Directories always report size "0".
        context.SetOutput("size", it[i].W.Equals("file") ? "" + it[i].cpn : "0");
        context.SetOutput("isdir", it[i].W.Equals("dir") ? "true" : "false");
        // The guid combines the full path with a second field so that repeated listings keep
        // distinct keys per entry.
        context.SetOutput("rss:guid", it[i].B + "-" + it[i].cpo);

        context.PushItem(it[i].B, it[i].M + (it[i].W.Equals("dir") ? " (directory)" : " (file)"));
        i++;
      }
    }

    private bool listFiles = true;
    private bool listDirs = true;
    private bool recurse = false;
    private string mask = "*";
  }
  #endregion

  #region JPL
  internal class JPL : RSBOperation {
    #region Operation Info

    /// <summary>
    /// Returns information about this operation.
    /// <rsb:info desc='Creates the directory specified by the path.'>
    ///   <ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>
    ///   <input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>
    ///   <input name=path desc='The path of the directory to be created.' required=true/>
    ///   <output name=path desc='The directory created.'/>
    ///   <output name=cdate desc='The create date of the directory.'/>
    /// </rsb:info>
    /// </summary>
    /// <returns>The operation information.</returns>
    public String Info() {
      return "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
    }

    #endregion

    /// <summary>
    /// Executes the operation.
    /// </summary>
    /// <param name="context">
    /// The context for the operation and the connection in which this is executing in.
    /// </param>
    public void Exec(RSBContext context) {
      JsZ fs = (Jgs)context.GetService("file.service");
      String pa;

      try {
        pa = JPO.j(context.MapPath(context.GetInput("path")), "utf-8");
      }
      catch (Exception e) { 
        throw new RSBException("file:MakeDir", JPO.j(e)); 
      }

      String fo = "";
      // Without force, the file service is given no flags and does not create missing parent
      // directories.
      bool cf = RSBUtils.GetAsBool(context.GetInput("force"));

      if (cf)
        fo += "f";
      // A null path would already have thrown during encoding above; this catches the empty path.
      if (pa == null || pa.Equals(""))
        JPO.n("Directory could not be created because invalid path was specified.");

      try {
        fs.qq(pa, fo);
      }
      catch (System.IO.IOException ioe) { 
        String ex = JPO.j(ioe);
        JPO.n("Unable to create directory to \"" + pa + "\". Error: " + ex + ".");
      }

      context.SetOutput("path", pa);
      context.SetOutput("cdate", JPO.i());
      context.PushItem("Directory creation.", "Directory \"" + pa + "\" was created on " + JPO.i() + ".");
    }
  }
  #endregion
}
