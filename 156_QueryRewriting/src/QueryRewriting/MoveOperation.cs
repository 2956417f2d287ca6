/*
 * Moves a file or a directory tree to a destination through the context's file service. ApplyKey
 * checks that the source exists and whether it is a file, prepares the destination directory, then
 * calls MoveFile or MoveDirectory. MoveDirectory rebuilds the tree at the destination, moving each
 * file with MoveFile and each subdirectory by calling itself, then removes the emptied source
 * directory. Context, FileService and Force are fields so the helpers can use what ApplyKey set,
 * so ApplyKey must run first.
 */
using System;
using System.IO;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal class MoveOperation : IKeyProvider2 // FilecsMove
    {
        internal string SourcePath = null;
        internal bool SourceIsFile = false;
        internal bool Force = false;
        internal RequestContext Context = null;
        internal IFileService FileService = null;
        public string GetKeyText()
        {
            string text = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
            return text;
        }
        public void ApplyKey(RequestContext context)
        {
            this.Context = context;
            this.SourceIsFile = false;
            this.Force = ValueParser.ParseBool(context.aa("force"));
            string source;
            string destination;
            try
            {
                source = FileHelper.NormalizeEncoding(context.aM(context.aa("source")), "utf-8");
                destination = FileHelper.NormalizeEncoding(context.aM(context.aa("destination")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            // The comparison is ordinal, so paths that differ only in case or separator form are
            // not caught.
            if (source.Equals(destination))
            {
                FileHelper.ThrowError("The source path must be different from the destination.");
            }
            IFileService fileService = (FileServiceProvider)context.Bd("file.service");
            FileService = fileService;
            SourcePath = source;
            try
            {
                // A source that exists with any rQ kind other than "file" is handled as a
                // directory.
                if (fileService.rg(SourcePath, ""))
                {
                    if (fileService.rQ(SourcePath, "").Equals("file"))
                    {
                        this.SourceIsFile = true;
                    }
                }
                else
                {
                    FileHelper.ThrowError("The source \"" + SourcePath + "\" specified in file move does not exist.");
                }
            }
            catch (System.IO.IOException ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            // For a file, the part of destination before its last ConfigPath.J() must exist, or is
            // created with "f" when force is on. Without such a mark, num is -1 and the check is
            // skipped.
            if (this.SourceIsFile)
            {
                string targetDirectory = destination;
                int num = targetDirectory.LastIndexOf(ConfigPath.J());
                if (num != -1)
                {
                    targetDirectory = targetDirectory.Substring(0, num);
                }
                try
                {
                    if (num != -1 && !fileService.rg(targetDirectory, ""))
                    {
                        if (this.Force)
                        {
                            fileService.ru(targetDirectory, "f");
                        }
                        else
                        {
                            FileHelper.ThrowError("The destination directory \"" + targetDirectory + "\" does not exist.");
                        }
                    }
                    this.MoveFile(SourcePath, destination);
                }
                catch (System.IO.IOException ex)
                {
                    FileHelper.ThrowWrapped(ex, "Unable to move file \"" + SourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetErrorMessage(ex) + ".");
                }
            }
            else
            {
                try
                {
                    // A directory source is refused when the destination is an existing file.
                    if (fileService.rQ(destination, "").Equals("file") && fileService.rg(destination, ""))
                    {
                        FileHelper.ThrowError("The source specfied can be one or more files which cannot be moved to a single file.");
                    }
                    if (!fileService.rg(destination, ""))
                    {
                        if (this.Force)
                        {
                            fileService.ru(destination, "f");
                        }
                        else
                        {
                            FileHelper.ThrowError("The destination directory \"" + destination + "\" does not exist.");
                        }
                    }
                    this.MoveDirectory(SourcePath, destination);
                }
                catch (System.Exception ex)
                {
                    // The catch takes System.Exception, so errors raised by ThrowError inside this
                    // try, such as a missing destination directory, are wrapped again under
                    // "Unable to move directory".
                    FileHelper.ThrowWrapped(ex, "Unable to move directory \"" + SourcePath + "\" to \"" + destination + "\". Error: " + FileHelper.GetErrorMessage(ex) + ".");
                }
            }
        }
        private void MoveFile(string source, string destination)
        {
            // Force passes "f" to of; without force the flag string is empty.
            FileService.of(source, destination, this.Force ? "f" : "");
            this.Context.rw("source", source);
            this.Context.rw("destination", destination);
            this.Context.ra(source, "File \"" + source + "\" was moved to \"" + destination + "\" on " + FileHelper.GetTimestamp() + ".");
        }
        private void MoveDirectory(string source, string destination)
        {
            // The destination is created with "f" at every level before its contents arrive. At
            // the top level this runs even after ApplyKey has created it.
            FileService.ru(destination, "f");
            DirectoryEntry[] entries = FileService.oe(source, "*", "all");
            for (int i = 0; i < entries.Length; i++)
            {
                DirectoryEntry entry = entries[i];
                // Child paths join destination, ConfigPath.J() and entry.r.
                string target = destination + ConfigPath.J() + entry.r;
                if (entry.k.Equals("dir"))
                {
                    // The subdirectory is moved completely, including removal of its source,
                    // before its own report is written. A directory's report therefore follows the
                    // reports of its contents.
                    this.MoveDirectory(entry.Y, target);
                    this.Context.rw("source", entry.Y);
                    this.Context.rw("destination", target);
                    this.Context.ra(entry.Y, "Directory \"" + entry.Y + "\" was moved to \"" + target + "\" on " + FileHelper.GetTimestamp() + ".");
                }
                else
                {
                    if (entry.k.Equals("file"))
                    {
                        this.MoveFile(entry.Y, target);
                    }
                }
            }
            // The source directory is removed only after all of its file and directory entries
            // have been handled in the loop above.
            FileService.ry(source, "");
        }
    }
}
