/*
 * Moves a file or a directory tree through the file service. oP reads force, source and
 * destination, and keeps the context, service and source path in fields that Move and MoveDirs
 * also use. It then uses bt and bU to choose between the file branch and the directory branch. A
 * file is moved with a single L call. A directory is rebuilt at the destination entry by entry,
 * recursing into subdirectories. ba is called on each source directory after its contents are
 * handled. Each moved file and directory produces one output item.
 */
using System;

using MelmeTro;

using MelmeTro.Resources;

namespace brarenex {
  internal class PCz : Ob {
    internal string sourcePath = null;
    /// <summary>
    /// Set to true only when the source exists and bU reports "file". Any other existing source
    /// takes the directory branch.
    /// </summary>
    internal bool fileExists = false;
    internal bool force = false;
    internal PVI context = null;
    internal PPw fileService = null;
    public void oP(PVI context) {
      this.context = context;
      this.fileExists = false;
      this.force = PsM.V(context.vt("force"));
      string source, destination;
      try {
        source = PCX.N(context.vS(context.vt("source")), "utf-8");
        destination = PCX.N(context.vS(context.vt("destination")), "utf-8");
      }
      catch(Exception ex) {
        throw new PVQ("file:move", PCX.K(ex));
      }
      // Identical source and destination strings are rejected before any file-service call.
      if(source.Equals(destination))
        PCX.N("The source path must be different from the destination.");

      PPw fileService = (PPC)context.vX("file.service");
      this.fileService = fileService;
      this.sourcePath = source;
      try {
        if(fileService.bt(this.sourcePath, "")) {
          if(fileService.bU(this.sourcePath, "").Equals("file"))
            this.fileExists = true;
        }
        else 
          PCX.N("The source \"" + sourcePath + "\" specified in file move does not exist.");
      }
      catch(System.IO.IOException ioe) {
        throw new PVQ("file:move", PCX.K(ioe));
      }
      if(this.fileExists) {
        // The parent is everything before the last PMH.O(). If that were "/", "out/a.txt" would
        // give "out". When the destination contains no PMH.O(), dirInd is -1 and no parent check
        // is made.
        string dir = destination;
        int dirInd = dir.LastIndexOf(PMH.O());
        if(dirInd != -1)
          dir = PHI.g(dir, 0, dirInd);
        try {
          if(dirInd != -1 && !fileService.bt(dir, "")) {
            // A missing parent directory is created with the "f" flag only when force is set.
            if(this.force)
              fileService.bR(dir, "f");
            else
              PCX.N("The destination directory \"" + dir + "\" does not exist.");
          }
          this.Move(this.sourcePath, destination);
        }
        catch(System.IO.IOException ioe) {
          PCX.A(ioe, "Unable to move file \"" + sourcePath + "\" to \"" + destination + "\". " +
                      "Error: " + PCX.K(ioe) + ".");
        }
      }
      else {
        try {
          // In the directory branch, a destination that already exists as a file is rejected,
          // since several entries cannot go into one file.
          if(fileService.bU(destination, "").Equals("file") && fileService.bt(destination, ""))
            PCX.N("The source specfied can be one or more files which cannot " + 
                   "be moved to a single file.");

          if(!fileService.bt(destination, "")) {
            if(this.force)
              fileService.bR(destination, "f");
            else
              PCX.N("The destination directory \"" + destination + "\" does not exist.");
          }
          // MoveDirs calls bR with "f" on every target directory, including nested ones, whatever
          // force was.
          this.MoveDirs(this.sourcePath, destination);
        }
        catch(Exception ex) {
          PCX.A(ex, "Unable to move directory \"" + sourcePath + "\" to \"" + destination + "\". " +
                     "Error: " + PCX.K(ex) + ".");
        }
      }
    }
    /// <summary>
    /// Passes "f" to L when force is set, then emits one item holding the source and destination.
    /// </summary>
    private void Move(string source, string destination) {
      this.fileService.L(source, destination, this.force?"f":"");
      context.JJ("source", source);
      context.JJ("destination", destination);
      context.Jo(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + PCX.K() + ".");
    }
    /// <summary>
    /// Lists all entries with "*" and builds each target as dest + PMH.O() + name. A "dir" entry is
    /// recursed into before its directory item is emitted. A "file" entry goes through Move.
    /// Entries of any other type are skipped. ba on the source runs only after every child has been
    /// handled.
    /// </summary>
    private void MoveDirs(string source, string dest) {
      this.fileService.bR(dest, "f");
      PPM[] ls = this.fileService.z(source, "*", "all");      
      for(int n=0; n<ls.Length; n++) {
        string newfile = dest + PMH.O() + ls[n].S;
        if(ls[n].N.Equals("dir")) {
          this.MoveDirs(ls[n].k, newfile);
          context.JJ("source", ls[n].k);
          context.JJ("destination", newfile);
          context.Jo(ls[n].k, "Directory \"" + ls[n].k + "\" was moved to \"" + newfile + "\" on " + PCX.K() + ".");
        }
        else if(ls[n].N.Equals("file")) {
          this.Move(ls[n].k, newfile);
        }
      }
      this.fileService.ba(source, "");
    }
    public string JP() {
      string schema = "<rsb:info desc='Moves a file or directory to the path specified.'>" +
      "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
      "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
      "<input name=source desc='The source path to be moved.' required=true/>" +
      "<input name=destination desc='The destination to be moved to.' required=true/>" +
      "<output name=source desc='The full path of the source file.'/>" +
      "<output name=destination desc='The full path of the destination file.'/>" +
      "</rsb:info>";
      return schema;
    }
  }
}
