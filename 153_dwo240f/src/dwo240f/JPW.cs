using System;
using MelmeTro;

namespace dwo240f {
  #region JPW
  internal class JPW : RSBOperation {
    #region Operation Info

    /// <summary>
    /// Returns information about this operation.
    /// <rsb:info desc='Copies a file or directory to the path specified.'>
    ///   <ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>
    ///   <input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>
    ///   <input name=source desc='The name of the file to be copied.' required=true/>
    ///   <input name=destination desc='The name of the file after copying.' required=true/>
    ///   <input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/>
    ///   <input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/>
    ///   <output name=source desc='The full path of the source file.'/>
    ///   <output name=destination desc='The full path of the destination file.'/>
    /// </rsb:info>
    /// </summary>
    /// <returns>The operation information.</returns>
    public String Info() {
      return "<rsb:info desc='Copies a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The name of the file to be copied.' required=true/><input name=destination desc='The name of the file after copying.' required=true/><input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/><input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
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
      isFile = false;
      force = RSBUtils.GetAsBool(context.GetInput("force"));
      recurse = RSBUtils.GetAsBool(context.GetInput("recurse"));
      String t1 = null;
      String t2 = null;

      try {
        // Round-tripping through UTF-8 replaces characters that cannot be encoded, such as lone
        // surrogates, before any path comparison.
        t1 = JPO.j(context.MapPath(context.GetInput("source")), "utf-8");
        t2 = JPO.j(context.MapPath(context.GetInput("destination")), "utf-8");
      }
      catch (Exception e) { 
        throw new RSBException("file:copy", JPO.j(e)); 
      }

      mask = context.GetInput("mask");
      JsZ fs = (Jgs)context.GetService("file.service");
      fileService = fs;
      // Check source and destination
      if (t1.Equals(t2))
        JPO.n("The source path must be different from the destination.");

      // A wildcard in the source splits it into a directory and a mask; a mask input other than
      // "*" alongside it is rejected.
      if (t1.IndexOf('*') != -1 || t1.IndexOf('?') != -1) {
        if (mask == null || mask.Equals("*")) {
          sourcePath = t1;
          String path = sourcePath;
          int bsi = path.LastIndexOf(JAE.Q());
          if (bsi != -1)
            sourcePath = path.Substring(0, bsi);
          try {
            mask = fs.GetFileName(t1);
          }
          catch (System.IO.IOException) {
            throw new RSBException("file:copy", "Could not get source mask");
          }
        }
        else
          JPO.n("Mask cannot be repeated both as part of the source path and as an input attribute.");
      }
      else {
        sourcePath = t1;
        try {
          if (fs.qE(sourcePath, "")) {
            if (fs.qL(sourcePath, "").Equals("file"))
              isFile = true;
          }
          else
            throw new System.IO.IOException();
        }
        catch (System.IO.IOException) {
          JPO.n("The source \"" + sourcePath + "\" specified in file copy does not exist.");
        }
      }

      String value;
      // A single file's destination is a full file path; its parent directory is checked or, with
      // force, created.
      if (isFile) {
        value = t2;
        int bsi = value.LastIndexOf(JAE.Q());
        if (bsi != -1)
          value = value.Substring(0, bsi);
        try {
          if (bsi != -1 && !fs.qE(value, "")) { 
            if (force)
              fs.qq(value, "f");
            else
              JPO.n("The destination directory \"" + value + "\" does not exist."); 
          }
          CopyFile(sourcePath, t2);
        }
        catch (System.IO.IOException e) {
          JPO.i(e, "Unable to copy file \"" + sourcePath + "\" to \"" + t2 + "\". Error: " + JPO.j(e) + "."); 
        }          
      }
      else {
        try {
          // A directory or wildcard source may not target an existing file.
          if (fs.qL(t2, "").Equals("file") && fs.qE(t2, ""))
            JPO.n("The source specfied can be one or more files which cannot be copied to a single file.");
          if (!fs.qE(t2, "")) { 
            if (force)
              fs.qq(t2, "f");
            else
              JPO.n("The destination directory \"" + t2 + "\" does not exist."); 
          }
          CopyDirectory(sourcePath, t2);
        }
        catch (System.IO.IOException e) {
          JPO.i(e, "Unable to copy directory \"" + sourcePath + "\" to \"" + t2 + "\". Error: " + JPO.j(e) + "."); 
        }
      }
    }
    #region Private methods

    /// <summary>
    /// Copies a single file.
    /// </summary>
    /// <param name="p1">Source file name.</param>
    /// <param name="p2">Destination file name.</param>
    private void CopyFile(String p1, String p2) {
      // An existing destination file is overwritten only when force is set.
      if (fileService.qE(p2, "") && fileService.qL(p2, "").Equals("file") && !force)
        throw new System.IO.IOException("Cannot overwrite existing file " + p2);
      fileService.VP(p1, p2, "f");
      context.SetOutput("source", p1);
      context.SetOutput("destination", p2);
      context.PushItem(p1, "File \"" + p1 + "\" was copied to \"" + p2 + "\" on " + JPO.i() + ".");
    }

    /// <summary>
    /// Copies recursively all directories and files at said location.
    /// </summary>
    /// <param name="p1">The source directory.</param>
    /// <param name="p2">The destination directory.</param>
    private void CopyDirectory(String p1, String p2) {
      // Every entry is listed with "*"; the mask is applied only to files, so subdirectories are
      // created even when none of their files match.
      JsP[] entries = fileService.Vk(p1, "*", "all");
      for (int i = 0; i < entries.Length; i++) {
        JsP cur = entries[i];
        String tname = Jsu.sN(p2, cur.M);
        if (cur.W.Equals("dir")) {
          if (!fileService.qE(tname, "")) {
            fileService.qq(tname, "f");
            context.SetOutput("source", cur.B);
            context.SetOutput("destination", tname);
            context.PushItem(cur.B, "Directory \"" + cur.B + "\" was copied to \"" + tname + "\" on " + JPO.i() + ".");
          }
          // Without recurse, the subdirectories at the first level are still created, but their
          // contents are not copied.
          if (recurse)
            CopyDirectory(cur.B, tname);
        }
        else if (cur.W.Equals("file")) {
          if (mask == null || Jsu.st(cur.M, mask))
            CopyFile(cur.B, tname);
        }
      }
    }
    #endregion

    internal String sourcePath = null;
    internal String mask = null;

    internal bool isFile = false;
    internal bool force = false;
    internal bool recurse = false;

    internal RSBContext context = null;
    internal JsZ fileService = null;
  }
  #endregion
}
