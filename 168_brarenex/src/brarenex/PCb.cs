/*
 * Lists the entries of a directory through the file service, with optional mask filtering, a
 * files-only or dirs-only restriction, and recursion. oP stores the context and resolves the
 * inputs into the fields file, dir, recurse and mask. GetDirectoriesAndFiles then walks the tree
 * and AddEntries emits one output item per entry through context.JJ and Jo. The helpers read the
 * fields that oP sets, so oP must run first. When inputs are absent, the field defaults apply:
 * both kinds of entry, mask "*", no recursion.
 */
using System;
using System.IO;
using System.Web;

using MelmeTro;
using MelmeTro.Resources;


namespace brarenex {
  internal class PCb : Ob, CY {
    public void oP(PVI context) {
      this.context = context;
      PPw fileService = (PPC)context.vX("file.service");
      string source;
      try {
        source = PCX.N(context.vS(context.vt("path")), "utf-8");
      } catch (Exception ex) {
        throw new PVQ("file:listDir", PCX.K(ex));
      }
      // "files" turns off directory listing and "dirs" turns off file listing. Any other value,
      // including null or "all", leaves both on.
      string fileordir = context.vt("fileordir");
      if(fileordir == null)
        fileordir = "";
      if(fileordir.Equals("files")) {
        dir = false;
      }
      else if(fileordir.Equals("dirs")) {
        file = false;
      }      
      mask = context.vt("mask");      
      recurse = PsM.V(context.vt("recurse"));
      if(source.IndexOf('*')!=-1||source.IndexOf('?')!=-1) {
        if(mask == null || mask.Equals("*")) {
          string path = context.vt("path");
          // A trailing PMH.O() is removed first, so a path that ends with it still yields a
          // non-empty last segment.
          if(path.EndsWith(PMH.O()))
            path = PHI.g(path, 0, path.Length - 1);
          int separatorIndex = path.LastIndexOf(PMH.O());
          if(separatorIndex != -1) {
            source = context.vS(PHI.g(path, 0, separatorIndex));
            mask = PHI.g(path, separatorIndex + PMH.O().Length, path.Length);
          }
          else
            PCX.N("Can't find parent path and mask");
        }
        else
          PCX.N("Mask cannot be repeated both as part of the source path " +
                "and as an input attribute.");
      }
      
      try {
        // The source must exist according to bt, and bU must report "dir", before any listing is
        // attempted.
        if(!fileService.bt(source, ""))
          PCX.N("The source path \"" + source + "\" specified does not exist.");
        else if(!fileService.bU(source, "").Equals("dir"))
          PCX.N("The source path \"" + source + "\" specified is not a valid " +
                "directory.");
        GetDirectoriesAndFiles(source, fileService);
      }
      catch(System.IO.IOException ioe) {
        // IOExceptions from the checks or from the walk go to PCX.A, together with the source path
        // and the text from PCX.K.
        PCX.A(ioe, "Unable to list directory \"" + source + "\". " +
                    "Error: " + PCX.K(ioe) + ".");
      }
    }
    public string JP() {
      string schema = "<rsb:info desc='Lists the files and directories in the specified path.'>" +
      "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
      "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>" +
      "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>" +
      "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>" +
      "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>" +
      "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>" +
      "<output name='name' desc='The name of the file or directory in the current entry.'/>" +
      "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>" +
      "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>" +
      "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>" +
      "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>" +
      "<output name='extension' desc='The extension of the entry.'/>" +
      "<output name='size' desc='The size of the file in bytes.'/>" +
      "<output name='isdir' desc='Whether the entry is a file or directory.'/>" +
      "</rsb:info>";
      return schema;
    }
    /// <summary>
    /// Left empty. This class emits its items from AddEntries rather than from oz.
    /// </summary>
    public void oz(PUQ item) {
    }
    /// <summary>
    /// At each level, entries matching the mask are listed: files first, then directories. When
    /// recurse is set, every subdirectory is then listed with "*" and visited by its k value. So a
    /// mask such as "*.txt" limits what is emitted but not which directories are descended into.
    /// </summary>
    private void GetDirectoriesAndFiles(string path, PPw iosrv) {
      if(file)
        AddEntries(iosrv.z(path, mask, "file"));
      if(dir)
        AddEntries(iosrv.z(path, mask, "dir"));
      if(recurse) {
        PPM[] rdirs = iosrv.z(path, "*", "dir");
        if(rdirs!=null) {
          for(int n=0; n<rdirs.Length; n++) {
            PPM pi = rdirs[n];
            GetDirectoriesAndFiles(pi.k, iosrv);
          }
        }
      }
    }

    /// <summary>
    /// A null array is skipped. The extension uses the index of the last '.' in the name: for
    /// "a.tar.gz", ix is 5 and PHI.T gets that index. A name with no dot gets an empty extension.
    /// Size is bhy only for entries whose N is "file", and "0" otherwise. The guid joins k and bhz
    /// with a hyphen.
    /// </summary>
    private void AddEntries(PPM[] entries) {
      if(entries==null) return;
      for(int n=0; n<entries.Length; n++) {
        context.JJ("name", entries[n].S);
        context.JJ("fullname", entries[n].k);
        string extension = "";
        int ix = entries[n].S.LastIndexOf('.');
        if(ix>=0)
          extension = PHI.T(entries[n].S, ix);
        context.JJ("extension", extension);
        context.JJ("ctime", entries[n].Q);
        context.JJ("atime", entries[n].c);
        context.JJ("mtime", entries[n].J);
        context.JJ("attributes", entries[n].i);
        context.JJ("size", entries[n].N.Equals("file")?""+entries[n].bhy:"0");
        context.JJ("isdir", entries[n].N.Equals("dir")?"true":"false");
        context.JJ("rss:guid", entries[n].k + "-" + entries[n].bhz);
        context.Jo(entries[n].k, entries[n].S + (entries[n].N.Equals("dir")?" (directory)":" (file)"));
      }
    }
    /// <summary>
    /// These defaults mean both kinds of entry, mask "*", and no recursion. oP overrides them from
    /// the inputs.
    /// </summary>
    private bool file = true;
    private bool dir = true;
    private bool recurse = false;
    private string mask = "*";
    private PVI context;
  }
}
