/*
 * Moves a file or a directory tree through the document's file service and emits a row for each
 * file and each subdirectory moved. QP stores the document, the service and the source in fields
 * that MoveFileTo and MoveDirTo use, so QP must set them before either runs. A file source moves
 * in one call once its parent folder is checked or created. A directory source is rebuilt at the
 * destination one entry at a time and then removed.
 */
using System;

using System.IO;

namespace cco150I
{
  /// <summary>
  /// Moves a file or directory to the path specified.
  /// </summary>
  internal class yIp : pe
  {
    /// <summary>
    /// Moves a file or directory to the path specified.
    /// </summary>
    public string oY()
    {
      string info = "<rsb:info desc='Moves a file or directory to the path specified.'>";
      info += "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
      info += "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>";
      info += "<input name=source desc='The source path to be moved.' required=true/>";
      info += "<input name=destination desc='The destination to be moved to.' required=true/>";
      info += "<output name=source desc='The full path of the source file.'/>";
      info += "<output name=destination desc='The full path of the destination file.'/>";
      info += "</rsb:info>";
      return info;
    }

    /// <summary>
    /// Shared state that QP sets and the move helpers read; sourceIsFile is reset on each call.
    /// </summary>
    internal string _source = null;
    internal bool sourceIsFile = false;
    internal bool _force = false;
    internal yfj _resultSet = null;

    internal yyp fileService = null;

    /// <summary>
    /// Process FileOps:move.
    /// </summary>
    public void QP(yfj doc)
    {
      _resultSet = doc;
      sourceIsFile = false;

      _force = yee.a(doc.IJ("force"));
      string source;
      string dest;
      try
      {
        source = yIn.M(doc.IN(doc.IJ("source")), "utf-8");
        dest = yIn.M(doc.IN(doc.IJ("destination")), "utf-8");
      }
      catch (System.Exception e)
      {
        throw new yfS("file:move", yIn.u(e));
      }
      // The paths are compared after decoding, as exact strings.
      if (source.Equals(dest))
      {
        yIn.l("The source path must be different from the destination.");
      }

      yyp fileService = (yyO)doc.Ie("file.service");
      this.fileService = fileService;
      _source = source;
      try
      {
        // A source that exists but is not reported as "file" is treated as a directory.
        if (fileService.sR(_source, ""))
        {
          if (fileService.sN(_source, "").Equals("file"))
          {
            sourceIsFile = true;
          }
        }
        else
        {
          yIn.l("The source \"" + _source + "\" specified in file move does not exist.");
        }
      }
      catch (System.IO.IOException e)
      {
        throw new yfS("file:move", yIn.u(e));
      }
      if (sourceIsFile)
      {
        //strip filename from destination
        string destFilter = dest;
        // The destination's parent is the text before the last ykk.l() string. If there is none,
        // the parent is not checked.
        int dLoc = destFilter.LastIndexOf(ykk.l());
        if (dLoc != -1)
        {
          destFilter = ydf.y(destFilter, 0, dLoc);
        }

        try
        {
          if (dLoc != -1 && !fileService.sR(destFilter, ""))
          {
            // With force, a missing parent is created through sJ with "f"; without it, the move is
            // refused.
            if (_force)
            {
              fileService.sJ(destFilter, "f");
            }
            else
            {
              yIn.l("The destination directory \"" + destFilter + "\" does not exist.");
            }
          }

          MoveFileTo(_source, dest);
        }
        catch (System.IO.IOException e)
        {
          yIn.g(e, "Unable to move file \"" + _source + "\" to \"" + dest + "\". Error: " + yIn.u(e) + ".");
        }
      }
      else
      { //move a directory (possibly many directories & files)
        try
        {
          // A directory can't be moved onto an existing file. A missing destination directory is
          // created only with force.
          if (fileService.sN(dest, "").Equals("file") && fileService.sR(dest, ""))
          {
            yIn.l("The source specfied can be one or more files which cannot be moved to a single file.");
          }
          if (!fileService.sR(dest, ""))
          {
            if (_force)
            {
              fileService.sJ(dest, "f");
            }
            else
            {
              yIn.l("The destination directory \"" + dest + "\" does not exist.");
            }
          }
          MoveDirTo(_source, dest);
        }
        catch (System.Exception e)
        {
          yIn.g(e, "Unable to move directory \"" + _source + "\" to \"" + dest + "\". Error: " + yIn.u(e) + ".");
        }
      }
    }

    private void MoveFileTo(string source, string dest)
    {
      // Force also passes "f" to the move call itself.
      fileService.PD(source, dest, _force ? "f" : "");
      _resultSet.of("source", source);
      _resultSet.of("destination", dest);
      _resultSet.oL(source, "File \"" + source + "\" was moved to \"" + dest + "\" on " + yIn.y() + ".");
    }

    private void MoveDirTo(string source, string dest)
    {
      // Each level creates its destination with "f" whatever the force input, so nested folders
      // exist before their children arrive.
      fileService.sJ(dest, "f"); //Create the directory we will be moving to.

      yyl[] list = fileService.PP(source, "*", "all");
      for (int i = 0; i < list.Length; i++)
      {
        yyl dirInfo = list[i];
        string destChild = dest + ykk.l() + dirInfo.n;
        // Subdirectories are moved depth first, and a folder's row is emitted after its contents,
        // so rows for inner files come first. Entries of any other kind are skipped.
        if (dirInfo.Y.Equals("dir"))
        {
          MoveDirTo(dirInfo.b, destChild);
          _resultSet.of("source", dirInfo.b);
          _resultSet.of("destination", destChild);
          _resultSet.oL(dirInfo.b, "Directory \"" + dirInfo.b + "\" was moved to \"" + destChild + "\" on " + yIn.y() + ".");
        }
        else if (dirInfo.Y.Equals("file"))
        {
          MoveFileTo(dirInfo.b, destChild);
        }
      }
      // The source directory is removed only after all of its listed entries have been moved.
      fileService.sA(source, ""); //Once everything in the old directory has been moved, remove the old directory
    }
  }
}
