/*
 * Lists directory entries for the path input, calling wM once per entry. kY stores appinst in exe
 * and sets the showfiles, showdirs, recurse and mask fields from the inputs. It splits a wildcard
 * path into a parent path and a mask, checks that the path is an existing directory, and then
 * calls Iterate. Iterate gathers matching entries level by level and hands each array to Push,
 * which sets the per-entry outputs through exe.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace calneRen
{
  internal class TBT : UF, Wm
  {
    public string FL()
    {
      return "<rsb:info " +
        "desc='Lists the files and directories in the specified path.'>"
        //Namespaces
        + "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"

        //input declarations
        + "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>"
        + "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>"
        + "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>"
        + "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>"

        //output declarations
        + "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>"
        + "<output name='name' desc='The name of the file or directory in the current entry.'/>"
        + "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>"
        + "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>"
        + "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>"
        + "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>"
        + "<output name='extension' desc='The extension of the entry.'/>"
        + "<output name='size' desc='The size of the file in bytes.'/>"
        + "<output name='isdir' desc='Whether the entry is a file or directory.'/>"
        + "</rsb:info>";
    }


    /// <summary>
    /// These per-call settings are read by Iterate and Push, and kY fills them before Iterate runs.
    /// </summary>
    private bool showfiles = true;
    private bool showdirs = true;
    private bool recurse = false;
    private string mask = "*";
    private TdN exe;

    public void kY(TdN appinst)
    {
      exe = appinst;
      TXB fops = (TXr)appinst.CH("file.service");

      string path;
      try
      {
        path = TWq.S(appinst.CC((string)appinst.Ck("path")), "utf-8");
      }
      catch (Exception e)
      {
        throw new TdG("file:listDir", TWq.Le(e));
      }


      //Listing mode
      string fileordir = appinst.Ck("fileordir");
      // A missing or unknown fileordir leaves both flags at their initial true, so all entry types
      // are listed.
      if (fileordir == null) fileordir = "";
      if (fileordir.Equals("files")) showdirs = false;
      else if (fileordir.Equals("dirs")) showfiles = false;

      //Mask
      mask = appinst.Ck("mask");

      //Recursive directory traversing
      recurse = TLO.I((string)appinst.Ck("recurse"));

      //Split a wildcard path into its parent path and mask
      if ((path.IndexOf('*') != -1) || (path.IndexOf('?') != -1))
      {
        // A wildcard in the path and a non-default mask input cannot both be given. A null or "*"
        // mask lets the path supply the mask.
        if (mask != null && !mask.Equals("*"))
        {
          TWq.Lw("Mask cannot be repeated both as part of the source path and as an input attribute.");
        }
        else
        {
          // The split works on the path input as given, not on the converted path. One trailing
          // separator is dropped first, so a path ending in a separator still splits at its
          // wildcard segment.
          string rawpath = appinst.Ck("path");
          if (rawpath.EndsWith(TcA.D()))
          {
            rawpath = TNN.U(rawpath, 0, rawpath.Length - 1);
          }
          // The range before the last separator, passed through CC, becomes path, and the range
          // after it becomes mask. A wildcard path with no separator at all cannot be split.
          int seppos = rawpath.LastIndexOf(TcA.D());
          if (seppos != -1)
          {
            path = appinst.CC(TNN.U(rawpath, 0, seppos));
            mask = TNN.U(rawpath, seppos + 1, rawpath.Length);
          }
          else
          {
            TWq.Lw("Can't find parent path and mask");
          }
        }
      }

      //List entries
      try
      {

        // The existence and directory checks apply to the final path, after any wildcard split.
        if (!fops.eX(path, ""))
        {
          TWq.Lw("The source path \"" + path + "\" specified does not exist.");
        }
        else
        {
          if (!fops.eo(path, "").Equals("dir"))
          {
            TWq.Lw("The source path \"" + path + "\" specified is not a valid directory.");
          }
        }


        Iterate(path, fops);
      }
      catch (IOException ioe)
      {
        TWq.t(ioe, "Unable to list directory \"" + path + "\". Error: " + TWq.Le(ioe) + ".");
      }
    }

    /// <summary>
    /// kV from Wm has no work to do here.
    /// </summary>
    public void kV(TyG nextinst)
    {
    }

    //Recursive iterator that looks for files and directories
    private void Iterate(string path, TXB fops)
    {

      //If were showing files, list them
      if (showfiles)
      {
        // Files and directories at one level are filtered by mask. All files of a level come
        // before its directories.
        Push(fops.GT(path, mask, "file"));
      }

      //If were showing directories, list them
      if (showdirs)
{
        Push(fops.GT(path, mask, "dir"));
      }

      //If were doing recurse, list directories
      if (recurse)
      {
        // Subdirectories for recursion are listed with "*", not with mask, so a mask such as
        // "*.txt" still descends into every directory. Each subdirectory's entries follow all of
        // its parent's entries (depth-first).
        TXO[] dirs = fops.GT(path, "*", "dir");
        if (dirs != null)
        {
          for (int i = 0; i < dirs.Length; i++)
          {
            Iterate(dirs[i].s, fops);
          }
        }
      }

    }

    //Pushes an array of files or directories
    private void Push(TXO[] listing)
    {
      // A null array from GT produces no records.
      if (listing == null) return;

      for (int i = 0; i < listing.Length; i++)
      {
        exe.wd("name", listing[i].y);
        exe.wd("fullname", listing[i].s);
        

        string extension = "";
        // dotpos is the last '.' in the name (for example 5 for "a.tar.gz") and is handed to
        // TNN.t. A name with no '.' keeps the empty extension.
        int dotpos = listing[i].y.LastIndexOf('.');
        if (dotpos >= 0)
        {
          extension = TNN.t(listing[i].y, dotpos);
        }
        exe.wd("extension", extension);
        exe.wd("ctime", listing[i].b);
        exe.wd("atime", listing[i].D);
        exe.wd("mtime", listing[i].u);
        exe.wd("attributes", listing[i].r);
        // Only file entries report their W value as size. Directories and any other type report
        // "0".
        exe.wd("size", (listing[i].a.Equals("file") ? (listing[i].W + "") : "0"));
        exe.wd("isdir", (listing[i].a.Equals("dir") ? "true" : "false"));

        //generate a unique ID for this entry. 
        exe.wd("rss:guid", listing[i].s + "-" + listing[i].X);
        // wM is called after all outputs for the entry are set, including the guid built from s
        // and X. It receives the full path plus the name tagged as directory or file.
        exe.wM(listing[i].s, listing[i].y + (listing[i].a.Equals("dir") ? " (directory)" : " (file)"));
      }
    }


  }
}
