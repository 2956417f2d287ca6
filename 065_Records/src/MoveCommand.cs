/*
 * Moves a file or a directory tree through the file service. Execute resolves source and
 * destination and stores the source path, service and force flag in fields. It then calls
 * move_file_to_file when the service reports the source as "file", and move_dir_to_dir otherwise.
 * A directory move recurses through move_dir: files go to move_file, subdirectories to move_dir,
 * and uG is called on each emptied source. Every moved file and subdirectory gets its own SO and
 * SI calls, so one call can yield many rows.
 */
namespace Records
{
  using System;

  internal class MoveCommand : ICommand
  {
    internal String sourcePath = null;
    internal bool sourceIsFile = false; // true if src is file, false if src is dir
    internal bool force = false;

    internal ConnectorRequest context = null;
    internal IFileService fileService = null;
    // return capabilities for the class - this is required
    public string DescribeCommand()
    {
      string schema =
        @"<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.scriptns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
      return schema;
    }

    public void Execute(ConnectorRequest rw_transaction)
    {
      this.context = rw_transaction;
      // Reset on every call, because the field would otherwise keep a true value from an earlier
      // Execute on the same object.
      sourceIsFile = false;

      force = BoolParser.l(rw_transaction.OW("force"));

      //Access inputs from Job
      string src, dest;
      try
      {
        src = FileHelper.o(rw_transaction.ON(rw_transaction.OW("source")), "utf-8");
        dest = FileHelper.o(rw_transaction.ON(rw_transaction.OW("destination")), "utf-8");
      }
      catch (Exception ex)
      {
        throw new ActivityException("file:move", FileHelper.s(ex));
      }

      //Sanity checking on unacceptable input:
      if (src.Equals(dest))
      {
        // The comparison uses the resolved strings, so two inputs that resolve to the same text
        // are caught here.
        FileHelper.Y("The source path must be different from the destination.");
      }

      //Move the file
      IFileService svc = (IFileServiceFactory)rw_transaction.Oz("file.service");
      fileService = svc;
      this.sourcePath = src;

      try
      {
        // Any source that exists but is not reported as "file" takes the directory path below.
        if (svc.ux(src, ""))
        {
          if (svc.uc(src, "").Equals("file"))
          {
            sourceIsFile = true;
          }
        }
        else
        {
          FileHelper.Y("The source \"" + src + "\" specified in file move does not exist.");
        }
      }
      catch (System.IO.IOException ioe)
      {
        throw new ActivityException("file:move", FileHelper.s(ioe));
      }

      if (sourceIsFile)
      {
        move_file_to_file(dest);
      }
      else
      {
        move_dir_to_dir(dest);
      }
    }

    private void move_file_to_file(String dest)
    {
      string dir = dest;
      // The parent is everything before the last separator. A destination without a separator
      // skips the parent check altogether.
      int slash_index = dir.LastIndexOf(PathSeparator.l());
      if (slash_index != -1)
      {
        dir = StringHelper.P(dir, 0, slash_index);
      }
      try
      {
        if (slash_index != -1 && !fileService.ux(dir, ""))
        {
          // With force the missing parent is created with option "f"; without it, FileHelper.Y
          // gets the message instead.
          if (force)
            fileService.ua(dir, "f");
          else
            FileHelper.Y("The destination directory \"" + dir + "\" does not exist.");
        }
        move_file(sourcePath, dest);
      }
      catch (System.IO.IOException ioe)
      {
        FileHelper.w(ioe, "Unable to move file \"" + sourcePath + "\" to \"" + dest + "\". Error: " + FileHelper.s(ioe) + ".");
      }
    }

    private void move_dir_to_dir(String dest)
    {
      try
      {
        // A destination the service reports as an existing "file" cannot receive a directory.
        if (fileService.uc(dest, "").Equals("file") 
          && fileService.ux(dest, ""))
          FileHelper.Y("The source specfied can be one or more files which cannot be moved to a single file.");
        if (!fileService.ux(dest, ""))
        {
          if (force)
            fileService.ua(dest, "f");
          else
            FileHelper.Y("The destination directory \"" + dest + "\" does not exist.");
        }
        move_dir(sourcePath, dest);
      }
      catch (System.Exception ex)
      {
        FileHelper.w(ex, "Unable to move directory \"" + sourcePath + "\" to \"" + dest + "\". Error: " + FileHelper.s(ex) + ".");
      }
    }

    private void move_file(string source, string dest)
    {
      // The force flag also becomes the "f" option of kQ.
      fileService.kQ(source, dest, force?"f":"");
      context.SO("source", source);
      context.SO("destination", dest);
      context.SI(source, "File \"" + source + "\" was moved to \""
          + dest + "\" on " + FileHelper.P() + ".");
    }
    private void move_dir(string dir, string dest)
    {
      // Each level calls ua with "f" on its own destination whether or not force is set, so every
      // nested target directory is requested before anything is moved into it.
      fileService.ua(dest, "f");
      FileEntry[] files = fileService.kD(dir, "*", "all"); // anything directly inside a directory
      for (int i = 0; i < files.Length; i++)
      {
        FileEntry file = files[i];
        string new_dest = dest + PathSeparator.l() + file.f;
        if (file.s.Equals("dir"))
        {
          // The subdirectory's row comes after its contents have been moved, so child rows precede
          // their parent's row.
          move_dir(file.k, new_dest);
          context.SO("source", file.k);
          context.SO("destination", new_dest);
          context.SI(file.k, "Directory \"" + file.k + "\" was moved to \"" +
            new_dest + "\" on " + FileHelper.P() + ".");
        }
        else if (file.s.Equals("file"))
        {
          move_file(file.k, new_dest);
        }
      }
      // uG runs on the source only after the loop has handled every entry.
      fileService.uG(dir, "");
    }
  }
}
