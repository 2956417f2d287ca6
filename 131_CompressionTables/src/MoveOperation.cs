/*
 * Moves a file or a directory tree. Execute resolves source and destination, stores the context,
 * force flag and file service in fields for the helpers, and uses fS and fl on the source to set
 * isFile. Files go to MoveFile after the destination's parent directory is checked. Directories go
 * to MoveDirectory, which recreates the tree under the destination, hands each file to MoveFile,
 * recurses into subdirectories and then calls fo on the source.
 */
using System;
namespace Compression.Tables {
    internal class MoveOperation : IClusterOperation
    {
        /// <summary>
        /// Execute sets these fields before any helper runs, and MoveFile and MoveDirectory read
        /// context, force and fileService from them.
        /// </summary>
        internal string sourcePath = null;
        internal bool isFile = false;
        internal bool force = false;
        internal IServiceContext context = null;
        internal IFileService fileService = null;

        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.schemas.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          context = ctxt;
          // isFile is reset on every call so that a reused instance does not carry the result from
          // an earlier source.
          isFile = false;
          force = BoolParser.x(ctxt.hS("force"));
          string source;
          string destination;
          try
          {
            source = FileUtil.L((string) ctxt.hb(ctxt.hS("source")), "utf-8");
            destination = FileUtil.L((string) ctxt.hb(ctxt.hS("destination")), "utf-8");
          }
          catch (Exception ex)
          {
            throw new OperationException("file:move", FileUtil.V(ex));
          }
          // The source and destination are compared as resolved strings before any file service
          // call.
          if (source.Equals(destination))
            FileUtil.K("The source path must be different from the destination.");
          IFileService service = (FileServiceImplementation) ctxt.hk("file.service");
          fileService = service;
          sourcePath = source;
          try
          {
            // isFile stays false for an existing source whose fl result is anything but "file", so
            // everything else takes the directory branch.
            if (service.fS(sourcePath, ""))
            {
              if (service.fl(sourcePath, "").Equals("file"))
                isFile = true;
            }
            else
              FileUtil.K("The source \"" + sourcePath + "\" specified in file move does not exist.");
          }
          catch (System.IO.IOException ex)
          {
            throw new OperationException("file:move", FileUtil.V(ex));
          }
          if (isFile)
          {
            // The parent is the part of destination before the last PathUtil.W(). With no
            // separator, destinationDirectory stays the whole destination, but the separatorIndex
            // check below then skips creating it.
            string destinationDirectory = destination;
            int separatorIndex = destinationDirectory.LastIndexOf(PathUtil.W());
            if (separatorIndex != -1)
              destinationDirectory = NameMatcher.K(destinationDirectory, 0, separatorIndex);
            try
            {
              bool exists = service.fS(destinationDirectory, "");
              // When the parent is missing and force is false, FileUtil.K gets its path; when
              // force is true, fj gets the parent with "f" before MoveFile runs.
              if (separatorIndex != -1 && !exists)
              {
                if (force)
                  service.fj(destinationDirectory, "f");
                else
                  FileUtil.K("The destination directory \"" + destinationDirectory + "\" does not exist.");
              }
              MoveFile(sourcePath, destination);
            }
            catch (System.IO.IOException ex)
            {
              FileUtil.O((Exception)ex, "Unable to move file \"" + sourcePath + "\" to \"" + destination + "\". Error: " + FileUtil.V(ex) + ".");
            }
          }
          else
          {
            try
            {
              // A destination that fl reports as "file" and fS confirms exists is refused for a
              // non-file source.
              if (service.fl(destination, "").Equals("file") && service.fS(destination, ""))
                FileUtil.K("The source specfied can be one or more files which cannot be moved to a single file.");
              if (!service.fS(destination, ""))
              {
                if (force)
                  service.fj(destination, "f");
                else
                  FileUtil.K("The destination directory \"" + destination + "\" does not exist.");
              }
              MoveDirectory(sourcePath, destination);
            }
            catch (Exception ex)
            {
              FileUtil.O(ex, "Unable to move directory \"" + sourcePath + "\" to \"" + destination + "\". Error: " + FileUtil.V(ex) + ".");
            }
          }
        }

        /// <summary>
        /// Passes force to the service's e call as "f" or "", then writes one source/destination
        /// row for the file.
        /// </summary>
        private void MoveFile(string source, string destination)
        {
          fileService.e(source, destination, force ? "f" : "");
          context.YY("source", source);
          context.YY("destination", destination);
          context.YR(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + FileUtil.y() + ".");
        }

        /// <summary>
        /// Creates destination with "f" before listing the source, so each child target has a
        /// parent. Subdirectories are recursed into first and get their own row after their
        /// contents, so rows appear bottom-up. Entries whose f is neither "dir" nor "file" are
        /// skipped, and fo runs on the source only after the loop.
        /// </summary>
        private void MoveDirectory(string source, string destination)
        {
          fileService.fj(destination, "f");
          FileEntry[] entries = fileService.z(source, "*", "all");
          for (int index = 0; index < entries.Length; ++index)
          {
            FileEntry entry = entries[index];
            // The target is destination, then PathUtil.W(), then the entry's X; for example "dst"
            // + W + "a.txt".
            string target = destination + PathUtil.W() + entry.X;
            if (entry.f.Equals("dir"))
            {
              MoveDirectory(entry.G, target);
              context.YY("source", entry.G);
              context.YY("destination", target);
              context.YR(entry.G, "Directory \"" + entry.G + "\" was moved to \"" + target + "\" on " + FileUtil.y() + ".");
            }
            else
            {
              if (entry.f.Equals("file"))
                MoveFile(entry.G, target);
            }
          }
          fileService.fo(source, "");
        }
    }
}
