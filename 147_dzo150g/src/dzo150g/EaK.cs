/*
 * Deletes the path named by the file input: after resolving it and checking that it exists, a path
 * of kind "file" goes straight to yg, while a "dir" is first emptied by DeleteContents.
 * DeleteContents and DeleteEntries fetch the file service again through the stored request, so mm
 * must assign that field first. Any other kind returned by yd leaves the path untouched and
 * produces no output.
 */
using System;

using dzo150g;


namespace dzo150g {
// Deletes a file or a directory.
internal class EaK : TB {

  /// <summary>
  /// Set by mm and read by the helpers to fetch the service and emit per-entry outputs.
  /// </summary>
  internal EKW request;

  public string rr () {
    return (
"<rsb:info desc='Deletes a file or directory.'>"+
"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"+
"<input name=file desc='The name of the file or directory to be deleted.' required=true/>"+
"<output name=file desc='The name of the deleted file or directory.'/>"+
"</rsb:info>");
  }

  public void mm (EKW request) {
    this.request = request;
    EFJ service = (EFy) request.Va("file.service");

    string file;
    try {
      file = Eav.t (request.HZ(request.HQ("file")), "utf-8");
    } catch (System.Exception ex) {
      throw new Ein("file:delete", Eav.s (ex));
    }

    string kind = "";
    try {
      if (!service.yI(file, "")) {
        // Eav.W throws, so yd is asked only about paths that passed the existence check.
        Eav.W ("The specified file or directory \"" + file + "\" could not be found.");
      }
      kind = service.yd (file, "");
    } catch (System.IO.IOException ex) {
      throw new Ein("file:delte", Eav.s (ex));
    }

    if (kind.Equals("file")) {
      try {
        service.yg (file, "");
        request.bf("file", file);
        request.bS("File delete.", "Deleted file \"" + file + "\".");
      } catch (System.IO.IOException) {
        Eav.W ("The specified file \"" + file + "\" could not be deleted.");
      }
    } else {
      if (kind.Equals("dir")) {
        // DeleteContents runs before yg on the directory itself; an Ein it throws ends the call
        // before the directory is touched.
        DeleteContents(file);
        try {
          service.yg (file, "");
          request.bf("file", file);
          request.bS("Directory delete", "Deleted directory \"" + file + "\".");
        } catch (System.IO.IOException) {
          Eav.W ("The specified directory \"" + file + "\" could not be deleted.");
        }
      }
    }
  }

  private void DeleteContents (string directory) {

    EFJ service = (EFy) this.request.Va("file.service");
    try {
      // Order per level: files first, then each subdirectory is emptied recursively, then yg is
      // applied to the subdirectories themselves; the directory list is fetched twice, once for
      // recursion and once for removal.
      DeleteEntries(service.jS(directory, "*", "file"));

      EvH[] subdirectories = service.jS(directory, "*", "dir");
      for (int i=0; i<subdirectories.Length; i++) {
        DeleteContents(subdirectories[i].f);
      }

      DeleteEntries(service.jS(directory, "*", "dir"));
    } catch ( System.IO.IOException ex ) {
      // An IOException from listing becomes an Ein tagged "file:delete"; failures on single
      // entries are already thrown as Ein by DeleteEntries.
      throw new Ein("file:delete", Eav.s (ex));
    }
  }

  private void DeleteEntries (EvH[] entries) {

    EFJ service = (EFy) this.request.Va("file.service");
    for ( int i = 0; i < entries.Length; i++ ) {

      EvH entry = entries[i];
      bool isDirectory = entry.P.Equals("dir");
      try {
        service.yg(entry.f, "");
        this.request.bf("file", entry.f);
        // Each removed entry adds another "file" output, so deleting a directory yields one per
        // nested entry plus one for the top path.
        this.request.bS(entry.f, "Deleted " + (isDirectory ? "directory " : "file \"") + entry.f + "\".");
      } catch (System.IO.IOException) {
        Eav.W ("The specified directory \"" + entry.f + "\" could not be deleted.");
      }
    }
  }

}

}
