/*
 * Moves a file or a whole directory tree with the file service. kY stores appinst, fops, force and
 * the source in fields and checks whether the source is a single file. It then makes sure the
 * destination's parent directory (file case) or the destination itself (directory case) exists,
 * creating it only when force is on. The file case goes straight to MoveFileToFile. The directory
 * case walks the tree with MoveDirectory, which moves each file through MoveFileToFile and calls
 * eu on each source directory after its entries. The helpers read the fields, so kY must set them
 * first.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace calneRen
{
  internal class TBJ : UF
  {
    public string FL()
    {
      return "<rsb:info desc='Moves a file or directory to the path specified.'>"
        //Namespaces
        + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"

        //input declarations
        + "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
        + "<input name=source desc='The source path to be moved.' required=true/>"
        + "<input name=destination desc='The destination to be moved to.' required=true/>"

        //output declarations
        + "<output name=source desc='The full path of the source file.'/>"
        + "<output name=destination desc='The full path of the destination file.'/>"
        + "</rsb:info>";
    }

    /// <summary>
    /// These fields are shared by kY and the two helpers, and kY overwrites them on every call.
    /// </summary>
    internal string source = null;
    internal bool isFileToFile = false;
    internal bool force = false;
    internal TdN appinst = null;
    internal TXB fops = null;

    public void kY(TdN appinst)
    {
      this.appinst = appinst;
      isFileToFile = false;
      force = TLO.I((string)appinst.Ck("force"));

      string src;
      string dest;
      try
      {
        src = TWq.S(appinst.CC((string)appinst.Ck("source")), "utf-8");
        dest = TWq.S(appinst.CC((string)appinst.Ck("destination")), "utf-8");
      }
      catch (Exception e)
      {
        throw new TdG("file:move", TWq.Le(e));
      }


      // Equal paths are rejected before any file service call. The comparison is a plain string
      // comparison after both inputs went through the same conversion.
      if (src.Equals(dest))
      {
        TWq.Lw("The source path must be different from the destination.");
      }
      TXB fops = (TXr)appinst.CH("file.service");

      this.fops = fops;
      this.source = src;
      try
      {
        // Only a source whose eo type is "file" takes the file branch. Any other existing type is
        // handled as a directory.
        if (fops.eX(source, ""))
        {
          if (fops.eo(source, "").Equals("file"))
          {
            isFileToFile = true;
          }
        }
        else
        {
          TWq.Lw("The source \"" + source + "\" specified in file move does not exist.");
        }
      }
      catch (IOException e)
      {
        throw new TdG("file:move", TWq.Le(e));
      }
      if (isFileToFile)
      {
        // For a file move, pos is the last TcA.D() separator in dest, and the range 0..pos becomes
        // the parent. A destination with no separator skips the parent check entirely.
        string parentdir = dest;
        int pos = parentdir.LastIndexOf(TcA.D());
        if (pos != -1)
        {
          parentdir = TNN.U(parentdir, 0, pos);
        }

        try
        {
          if (pos != -1 && !fops.eX(parentdir, ""))
          {
            if (force)
            {
              fops.ea(parentdir, "f");
            }
            else
            {
              TWq.Lw("The destination directory \"" + parentdir + "\" does not exist.");
            }
          }

          MoveFileToFile(source, dest);
        }
        catch (IOException e)
        {
          TWq.t(e, "Unable to move file \"" + source + "\" to \"" + dest + "\". Error: " + TWq.Le(e) + ".");
        }
      }
      else
      {
        try
        {
          // A directory source cannot go onto an existing file. A missing destination is created
          // with ea only under force.
          if (fops.eo(dest, "").Equals("file") && fops.eX(dest, ""))
          {
            TWq.Lw("The source specfied can be one or more files which cannot be moved to a single file.");
          }
          if (!fops.eX(dest, ""))
          {
            if (force)
            {
              fops.ea(dest, "f");
            }
            else
            {
              TWq.Lw("The destination directory \"" + dest + "\" does not exist.");
            }
          }

          MoveDirectory(source, dest);
        }
        catch (Exception e)
        {
          TWq.t(e, "Unable to move directory \"" + source + "\" to \"" + dest + "\". Error: " + TWq.Le(e) + ".");
        }
      }
    }

    private void MoveFileToFile(string source, string dest)
    {
      fops.Z(source, dest, (force ? "f" : ""));

      appinst.wd("source", source);
      appinst.wd("destination", dest);
      appinst.wM(source, "File \"" + source + "\" was moved to \"" + dest + "\" on " + TWq.P() + ".");
    }

    private void MoveDirectory(string source, string dest)
    {
      // ea with "f" runs at every level whatever force is set to, so each nested fdest directory
      // is created before its entries are moved into it.
      fops.ea(dest, "f");
      TXO[] rdir = fops.GT(source, "*", "all");
      for (int i = 0; i < rdir.Length; i++)
      {
        TXO fnode = rdir[i];
        // fdest joins dest, the separator and the entry name y, which keeps the relative layout.
        // For example, entry y "a" under dest "D" gives "D" + TcA.D() + "a".
        string fdest = dest + TcA.D() + fnode.y;
        if (fnode.a.Equals("dir"))
        {
          // A subdirectory is recursed into first and reported after its contents. Files are
          // reported inside MoveFileToFile, and the top-level source directory gets no report of
          // its own.
          MoveDirectory(fnode.s, fdest);
          appinst.wd("source", fnode.s);
          appinst.wd("destination", fdest);
          appinst.wM(fnode.s, "Directory \"" + fnode.s + "\" was moved to \"" + fdest + "\" on " + TWq.P() + ".");
        }
        else if (fnode.a.Equals("file"))
        {
          MoveFileToFile(fnode.s, fdest);
        }
      }
      // eu on the source runs only after the loop has handled every listed entry.
      fops.eu(source, "");
    }

  }
}
