/*
 * Implements a copy operation driven by request inputs: mm reads force, recurse, source,
 * destination and mask, stores them and the file service in fields, then either copies one file or
 * walks a directory. A source containing '*' or '?' is split into a directory part and a mask
 * taken from sfs.Hr. A plain source is probed with yI and yd to decide whether it is a file.
 * CopyFile and CopyDirectory read the shared fields force, mask, recurse, trace and fileService,
 * so mm must set them before either runs, and every copied entry writes source and destination
 * outputs through trace.
 */
using System;

using dzo150g;


namespace dzo150g {
// Copies a file or a directory.
internal class EaE : TB {

  public string rr () {
    return (
"<rsb:info desc='Copies a file or directory to the path specified.'>"+
"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"+
"<input name=force desc='If force is set to true, the operation will create "+
"missing directories.' values='true,false' def='true'/>"+
"<input name=source desc='The name of the file to be copied.' required=true/>"+
"<input name=destination desc='The name of the file after copying.' required=true/>"+
"<input name=mask desc='The pattern that will be used to select the entries to be copied.' "+
"default='*'/>"+
"<input name=recurse desc='Recursively copy files and directories. In this case the destination is "+
"assumed to be a directory.' values='false,true' defaul='false'/>"+
"<output name=source desc='The full path of the source file.'/>"+
"<output name=destination desc='The full path of the destination file.'/>"+
"</rsb:info>");
}

  public void mm (EKW request) {
    // Kept in a field so CopyFile and CopyDirectory can emit outputs on the same request.
    trace = request;

    // Reset on every call because instance fields persist between calls; only a plain source whose
    // yd result is "file" sets it back to true.
    isFile = false;

    // setting: force
    force = EWL.l (request.HQ("force"));

    // setting: recurse
    recurse = EWL.l (request.HQ("recurse"));


    // resolving the source and destination paths
    string source, destination;
    try {
      // Both paths pass through HZ and are then re-encoded by Eav.t; any failure becomes an Ein
      // tagged "file:copy" that carries only the exception message.
      source = Eav.t (request.HZ(request.HQ("source")), "utf-8");
      destination = Eav.t (request.HZ(request.HQ("destination")), "utf-8");
    } catch ( Exception ex ) {
      throw new Ein("file:copy", Eav.s (ex) );
    }





    // setting: mask
    mask = request.HQ("mask");

    // the main file service
    EFJ sfs = (EFy) request.Va("file.service");
    this.fileService = sfs;


    // The comparison is ordinal and case-sensitive, so paths differing only by case pass; Eav.W
    // always throws and ends the call.
    if (source.Equals(destination))
      Eav.W ("The source path must be different from the destination.");

    // if there is a wildcard in the source path we need to match the provided name(s)
    if (source.IndexOf('*') != -1 || source.IndexOf ('?') != -1) {
      // another check for incoherent input: when there is a full path it must not contain a mask
      if (mask != null && !mask.Equals("*")) {
        Eav.W ("Mask cannot be repeated both as part of the source path and as an input attribute.");
      }
      // individual source (maybe multiple) provided
      this.sourcePath = source;
      string sourceValue;
      // removing the wildcards part
      int slashIndex = (sourceValue = this.sourcePath).LastIndexOf (Eym.F());
      if(slashIndex != -1)  {
        this.sourcePath = EUa.E(sourceValue, 0, slashIndex);
      }
      try {
        // extracting the mask
        mask = sfs.Hr (source);
      }
      catch (System.IO.IOException) {
        throw new Ein("file:copy", "Could not get source mask");
      }
    } else {
      this.sourcePath = source;
      try {
        // A missing source is turned into an IOException so the catch below reports it with one
        // message; an existing entry whose yd result is not "file" leaves isFile false and is
        // copied as a directory.
        if (sfs.yI(this.sourcePath, "")) {
          if (sfs.yd(this.sourcePath, "").Equals("file")) {
            isFile = true;
          }
        }else
            throw new System.IO.IOException();
      } catch (System.IO.IOException) {
          Eav.W ("The source \"" + this.sourcePath + "\" specified in file copy does not exist.");
      }
    }

    // copying a file
    if (isFile) {
      string destinationDir;
      // The destination's parent is found the same way as sourcePath above; a destination with no
      // separator skips the parent check entirely.
      int slashIndex = (destinationDir = destination).LastIndexOf (Eym.F());
      if(slashIndex != -1)  {
        destinationDir = EUa.E(destinationDir, 0, slashIndex);
      }
      try {
        if (slashIndex != -1 && !sfs.yI(destinationDir, "")) {
          if (force) {
            // With force set, the missing parent is created before copying; without force the copy
            // stops with an error.
            sfs.yT(destinationDir, "f");
          } else {
            Eav.W ("The destination directory \"" + destinationDir + "\" does not exist.");
          }
        }
        CopyFile (this.sourcePath, destination);
      } catch ( System.IO.IOException ex ) {
        // An IOException from the parent check, the creation or CopyFile, including CopyFile's
        // refusal to overwrite, becomes an Ein naming both paths.
        Eav.h (ex, "Unable to copy file \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + Eav.s (ex) + ".");
      }
    } else {

      // copying a directory
      try {
        // Copying a directory or a wildcard selection onto an existing file is rejected before
        // anything is created.
        if (sfs.yd (destination, "").Equals("file") && sfs.yI (destination, "")) {
          Eav.W ("The source specfied can be one or more files which cannot be copied to a single file.");
        }
        if (!sfs.yI(destination, "")) {
          if (force) {
            sfs.yT(destination, "f");
          } else {
            Eav.W ("The destination directory \"" + destination + "\" does not exist.");
          }
        }
        CopyDirectory (this.sourcePath, destination);
      } catch (System.IO.IOException ex) {
        Eav.h (ex, "Unable to copy directory \"" + this.sourcePath + "\" to \"" + destination + "\". Error: " + Eav.s (ex) + ".");
      }
    }
  }

  /// <summary>
  /// Refuses to replace an existing file unless force is set, so force both allows overwriting and
  /// lets mm create missing directories; outputs are recorded only after jO returns.
  /// </summary>
  private void CopyFile (string source, string destination) {
    if ((fileService.yI(destination, "") && fileService.yd(destination, "").Equals("file")) && !force) {
      throw new System.IO.IOException("Cannot overwrite existing file " + destination);
    }

    fileService.jO(source, destination, "f");
    trace.bf("source", source);
    trace.bf("destination", destination);
    trace.bS(source, "File \"" + source + "\" was copied to \"" + destination + "\" on " + Eav.o() + ".");
  }

  private void CopyDirectory (string source, string target) {

    // Lists every entry with pattern "*" regardless of mask, because mask filters files only and
    // directories are always visited.
    EvH[] entries = fileService.jS(source, "*", "all");
    for (int i=0; i<entries.Length; i++) {
      EvH entry = entries[i];
      string destination = Evq.DC (target, entry.V);

      if (entry.P.Equals("dir")) {
        // A subdirectory that already exists at the destination is reused without a trace record;
        // only newly created ones are reported.
        if (!fileService.yI(destination, "")) {
          fileService.yT (destination, "f");
          trace.bf("source", entry.f);
          trace.bf("destination", destination);
          trace.bS(entry.f, "Directory \"" + entry.f + "\" was copied to \"" + destination + "\" on " + Eav.o() + ".");
        }
        // Without recurse, subdirectories one level deep are still created at the destination but
        // left empty.
        if (recurse) {
          CopyDirectory (entry.f, destination); // recursive call
        }
      } else {
        if (entry.P.Equals("file")) {
          // A null mask copies every file, otherwise Evq.Dj decides on entry.V and mask; each file
          // goes through CopyFile, so the overwrite rule applies per file and the first refusal
          // ends the rest of the walk.
          if (mask == null || Evq.Dj (entry.V, mask)) {
            CopyFile (entry.f, destination);
          }
        }
      }
    }
  }

  /// <summary>
  /// All of these are overwritten by mm before CopyFile or CopyDirectory read them.
  /// </summary>
  internal String sourcePath=null;
  internal String mask=null;
  internal bool isFile  = false;
  internal bool force  = false;
  internal bool recurse  = false;
  internal EKW trace  = null;
  internal EFJ fileService  = null;

}

}
