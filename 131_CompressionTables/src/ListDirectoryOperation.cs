/*
 * Lists the entries under a directory and writes one output row per entry. Execute turns the
 * inputs into the listFiles, listDirectories, recurse and mask fields. It may split a wildcard
 * path into a parent directory and a mask, and it checks the path with the file service's fS and
 * fl. It then calls ListEntries, which emits files and then directories through WriteEntries for
 * each directory. When recurse is set, ListEntries descends into every subdirectory.
 */
using System;
namespace Compression.Tables {
    internal class ListDirectoryOperation : IClusterOperation, IResultListener
    {
        private IServiceContext context;
        /// <summary>
        /// Both listFiles and listDirectories start true. A fileordir of "files" clears
        /// listDirectories and "dirs" clears listFiles; any other value, including a missing one,
        /// keeps both.
        /// </summary>
        private bool listFiles = true;
        private bool listDirectories = true;
        private bool recurse = false;
        private string mask = "*";

        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.schemas.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          context = ctxt;
          IFileService service = (FileServiceImplementation) ctxt.hk("file.service");
          string path;
          try
          {
            // Path resolution goes through ctxt.hb and then FileUtil.L with "utf-8". Any exception
            // here is rethrown as an OperationException tagged file:listDir, carrying FileUtil.V
            // of the original.
            path = FileUtil.L((string) ctxt.hb(ctxt.hS("path")), "utf-8");
          }
          catch (Exception ex)
          {
            throw new OperationException("file:listDir", FileUtil.V(ex));
          }
          string selection = ctxt.hS("fileordir");
          string sourcePath;
          int separatorIndex;
          // A missing fileordir becomes an empty string so that the Equals calls below never run
          // on null.
          if (selection == null)
            selection = "";
          if (selection.Equals("files"))
          {
            listDirectories = false;
          }
          else
          {
            if (selection.Equals("dirs"))
              listFiles = false;
          }
          // mask is replaced by the raw input, so the field's "*" default does not survive
          // Execute; a null input stays null unless the wildcard branch sets it.
          mask = ctxt.hS("mask");
          recurse = BoolParser.x(ctxt.hS("recurse"));
          // A '*' or '?' in the resolved path means the last segment of the raw path input is
          // treated as the mask.
          if (path.IndexOf('*') >= 0 || path.IndexOf('?') >= 0)
          {
            // A mask given both inside the path and as a mask input other than "*" is passed to
            // FileUtil.K with a message instead of being split.
            if (mask != null && !mask.Equals("*"))
            {
              FileUtil.K("Mask cannot be repeated both as part of the source path and as an input attribute.");
            }
            else
            {
              // The split works on the raw path input, not the resolved one, so the parent goes
              // through ctxt.hb again but not through FileUtil.L.
              sourcePath = ctxt.hS("path");
              if (sourcePath.EndsWith(PathUtil.W()))
                sourcePath = NameMatcher.K(sourcePath, 0, sourcePath.Length - 1);
              separatorIndex = sourcePath.LastIndexOf(PathUtil.W());
              if (separatorIndex != -1)
              {
                path = (string) ctxt.hb(NameMatcher.K(sourcePath, 0, separatorIndex));
                mask = NameMatcher.K(sourcePath, separatorIndex + PathUtil.W().Length, sourcePath.Length);
              }
              else
              {
                FileUtil.K("Can't find parent path and mask");
              }
            }
          }
          try
          {
            // When service.fS is false a "does not exist" message goes to FileUtil.K, and when
            // service.fl is not "dir" a "not a valid directory" message does.
            if (!service.fS(path, ""))
              FileUtil.K("The source path \"" + path + "\" specified does not exist.");
            else if (!service.fl(path, "").Equals("dir"))
              FileUtil.K("The source path \"" + path + "\" specified is not a valid directory.");
            ListEntries(path, service);
          }
          catch (System.IO.IOException ex)
          {
            // IOExceptions from the checks or from listing go to FileUtil.O with the path and
            // FileUtil.V's text.
            FileUtil.O((Exception)ex, "Unable to list directory \"" + path + "\". Error: " + FileUtil.V(ex) + ".");
          }
        }

        /// <summary>
        /// Nothing happens here; every row of this operation comes from WriteEntries.
        /// </summary>
        public void ReceiveParameter(ResultRow result)
        {
        }

        /// <summary>
        /// Within one directory, files are written before directories, and recursion happens after
        /// both, so the output is depth-first. The subdirectory list is requested with "*" rather
        /// than mask, so descending does not depend on the user's mask.
        /// </summary>
        private void ListEntries(string directory, IFileService service)
        {
          if (listFiles)
            WriteEntries(service.z(directory, mask, "file"));
          if (listDirectories)
            WriteEntries(service.z(directory, mask, "dir"));
          if (!recurse)
            return;
          FileEntry[] subDirectories = service.z(directory, "*", "dir");
          // A null subdirectory list ends this branch, and an empty one does the same by skipping
          // the loop.
          if (subDirectories == null)
            return;
          for (int index = 0; index < subDirectories.Length; ++index)
            ListEntries(subDirectories[index].G, service);
        }

        /// <summary>
        /// Each entry becomes one row: named values go through context.YY, followed by context.YR
        /// with G and the entry's X plus " (directory)" or " (file)".
        /// </summary>
        private void WriteEntries(FileEntry[] entries)
        {
          if (entries == null)
            return;
          for (int index = 0; index < entries.Length; ++index)
          {
            context.YY("name", entries[index].X);
            context.YY("fullname", entries[index].G);
            // extension stays empty when X has no dot; otherwise NameMatcher.r gets the last dot's
            // index, for example 6 for "report.txt".
            string extension = "";
            int dotIndex = entries[index].X.LastIndexOf('.');
            if (dotIndex >= 0)
              extension = NameMatcher.r(entries[index].X, dotIndex);
            context.YY("extension", extension);
            context.YY("ctime", entries[index].Y);
            context.YY("atime", entries[index].R);
            context.YY("mtime", entries[index].w);
            context.YY("attributes", entries[index].h);
            // A size is reported only when f is "file"; directories and any other kind report 0.
            long length = entries[index].f.Equals("file") ? entries[index].bff : 0L;
            context.YY("size", length + "");
            context.YY("isdir", entries[index].f.Equals("dir") ? "true" : "false");
            context.YY("rss:guid", entries[index].G + "-" + (object) entries[index].bfg);
            context.YR(entries[index].G, entries[index].X + (entries[index].f.Equals("dir") ? " (directory)" : " (file)"));
          }
        }
    }
}
