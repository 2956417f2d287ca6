/*
 * Lists directory entries as output rows. Execute reads the path, mask, recursion flag and
 * file-or-dir filter into instance fields. list_dir then asks the file service's kD for matching
 * files and directories, and push_files makes SO calls for each output field plus one SI call per
 * entry. list_dir reads those fields, so it must run after Execute has set them. A wildcard inside
 * the path is split off and used as the mask when no separate mask is given.
 */
namespace Records
{
  using System;
  using System.IO;

  internal class ListDirectoryCommand : ICommand, IActivity
  {
    private ConnectorRequest rw_current_transaction;
    // return capabilities for the class - this is required
    public string DescribeCommand()
    {
      string schema =
  @"<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.scriptns.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
      return schema;
    }

    public void Execute(ConnectorRequest rw_transaction)
    {
      this.rw_current_transaction = rw_transaction;

      IFileService file_service = (IFileServiceFactory)rw_transaction.Oz("file.service");

      string path = null;
      try
      {
        path = FileHelper.o(rw_transaction.ON(rw_transaction.OW("path")), "utf-8");
      }
      catch (Exception o_missing_path)
      {
        throw new ActivityException("file:listDir", FileHelper.s(o_missing_path));
      }

      string type = (string)rw_transaction.OW("fileordir");
      if (type == null)
      {
        type = "";
      }
      // Only the exact lower-case values "files" and "dirs" narrow the listing. Any other value,
      // including a missing one, keeps both kinds.
      if (type.Equals("files"))
        b_get_dirs = false;
      else if (type.Equals("dirs"))
        b_get_file = false;

      m_str_mask_or_filename = rw_transaction.OW("mask");
      b_recursive = BoolParser.l(rw_transaction.OW("recurse"));
      if ((path.IndexOf('*') != -1) || (path.IndexOf('?') != -1))
      {
        if (m_str_mask_or_filename == null || m_str_mask_or_filename.Equals("*"))
        {
          string str_user_path = rw_transaction.OW("path");
          if (str_user_path.EndsWith(PathSeparator.l())) // remove ending '/' or '\' (from C:\)
            str_user_path = StringHelper.P(str_user_path, 0, str_user_path.Length - 1);
          // The parent and mask are cut from the raw "path" input, not from the decoded path
          // above, and the parent goes through rw_transaction.ON again. The mask starts after the
          // separator, whatever the separator's length.
          int i_last_index = str_user_path.LastIndexOf(PathSeparator.l());
          if (i_last_index != -1)
          {
            path = rw_transaction.ON(StringHelper.P(str_user_path, 0, i_last_index));
            m_str_mask_or_filename = str_user_path.Substring(i_last_index + PathSeparator.l().Length);
          }
          else
            FileHelper.Y("Can't find parent path and mask");
        }
        else
          FileHelper.Y("Mask cannot be repeated both as part of the source path and as an input attribute.");
      }

      try
      {
        // Existence is tested before the type, so a missing path and a path that is not a "dir"
        // lead to different FileHelper.Y messages.
        if (!file_service.ux(path, ""))
        {
          FileHelper.Y("The source path \"" + path + "\" specified does not exist.");
        }
        else if (!file_service.uc(path, "").Equals("dir"))
        {
          FileHelper.Y("The source path \"" + path + "\" specified is not a valid directory.");
        }

        list_dir(path, file_service);
      }
      catch (System.IO.IOException o_ioe)
      {
        // Only IOException is caught here and handed to FileHelper.w together with the path; other
        // exceptions leave Execute unchanged.
        FileHelper.w(o_ioe, "Unable to list directory \"" + path + "\". Error: " + FileHelper.s(o_ioe) + ".");
      }
    }
    public void HandleResponse(DataRecord roRowBuffer)
    {
    }
    /// private member functions
    private void list_dir(string str_path, IFileService file_service)
    {
      // Within each visited directory, matching files come before matching directories. With
      // recursion, those rows come before the rows of any of its subdirectories.
      if (b_get_file)
        push_files(file_service.kD(str_path, m_str_mask_or_filename, "file"));
      if (b_get_dirs)
        push_files(file_service.kD(str_path, m_str_mask_or_filename, "dir"));

      if (b_recursive)
      { // if recurse is false or not specified, stop now

        FileEntry[] o_array_of_dirs;
        // Subdirectories are fetched again with "*" rather than the mask, so recursion reaches
        // every subdirectory, even one whose name does not match. A null result ends this level.
        o_array_of_dirs = file_service.kD(str_path, "*", "dir") ;
        if (o_array_of_dirs != null)
        {
          for (int i = 0; i < o_array_of_dirs.Length; i++)
          {
            FileEntry a_dir_to_go = o_array_of_dirs[i];

            list_dir(a_dir_to_go.k, file_service);
          }
        }
      }
    }

    private void push_files(FileEntry[] o_array_of_files)
    {
      // A null array from the file service yields no rows.
      if (o_array_of_files == null)
        return;
      for (int i = 0; i < o_array_of_files.Length; i++)
      {
        rw_current_transaction.SO("name", o_array_of_files[i].f);
        rw_current_transaction.SO("fullname", o_array_of_files[i].k);
        String str_Extension = "";
        // The extension depends on the position of the last '.', so for "a.tar.gz" only the part
        // from the final dot counts, and a name without '.' gets an empty extension.
        int i_extension_index = o_array_of_files[i].f.LastIndexOf('.');
        if (i_extension_index >= 0)
          str_Extension = StringHelper.o(o_array_of_files[i].f, i_extension_index);
        rw_current_transaction.SO("extension", str_Extension);
        rw_current_transaction.SO("ctime", o_array_of_files[i].o);
        rw_current_transaction.SO("atime", o_array_of_files[i].D);
        rw_current_transaction.SO("mtime", o_array_of_files[i].t);
        rw_current_transaction.SO("attributes", o_array_of_files[i].A);
        // A size is given only when s is "file"; every other entry reports "0".
        rw_current_transaction.SO("size", o_array_of_files[i].s.Equals("file") ? "" + o_array_of_files[i].O : "0");
        rw_current_transaction.SO("isdir", o_array_of_files[i].s.Equals("dir") ? "true" : "false");
        rw_current_transaction.SO("rss:guid", o_array_of_files[i].k + "-" + o_array_of_files[i].S);
        // could be many rows with the same GUID - not allowed on table definition
        rw_current_transaction.SI(o_array_of_files[i].k, o_array_of_files[i].f + (o_array_of_files[i].s.Equals("dir") ? " (directory)" : " (file)"));
      }
    }


    /// <summary>
    /// The defaults list both kinds without recursion. Execute clears at most one of the two kind
    /// flags, so at least one stays true.
    /// </summary>
    private bool b_get_dirs = true;
    private bool b_get_file = true;
    private bool b_recursive = false;
    private string m_str_mask_or_filename = "*"; // mask of filename - only files that meet this mask will be returned
  }
}
