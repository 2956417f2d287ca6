/*
 * Lists files and directories under a path, one output entry per item, with optional mask
 * filtering, a files-or-directories choice and recursion. ApplyKey stores the options in fields
 * and may split a wildcard path into a directory and a mask. It checks that the directory exists,
 * then calls ListDirectory. ListDirectory writes the matching entries of one directory through
 * WriteEntries and then descends. WriteEntries writes to the context field that ApplyKey set.
 */
using System;
using System.IO;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal class ListOperation : IKeyProvider2, IReportVisitor // FilecsList
    {
        /// <summary>
        /// Both flags start true. fileordir "files" clears includeDirs and "dirs" clears
        /// includeFiles; "all", a missing value or anything else keeps both.
        /// </summary>
        private bool includeFiles = true;
        private bool includeDirs = true;
        private bool recurse = false;
        /// <summary>
        /// ApplyKey replaces this "*" start value with the mask input, even when that input is
        /// absent.
        /// </summary>
        private string mask = "*";
        private RequestContext context = null;
        public string GetKeyText()
        {
            string text = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
            return text;
        }
        public void ApplyKey(RequestContext context)
        {
            this.context = context;
            IFileService fileService = (FileServiceProvider)context.Bd("file.service");
            string path;
            try
            {
                path = FileHelper.NormalizeEncoding(context.aM(context.aa("path")), "utf-8");
            }
            catch (System.Exception ex)
            {
                throw ExceptionConverter.ConvertToBase(ex);
            }
            string kind = context.aa("fileordir");
            if (kind == null)
            {
                kind = "";
            }
            if (kind.Equals("files"))
            {
                this.includeDirs = false;
            }
            else
            {
                if (kind.Equals("dirs"))
                {
                    this.includeFiles = false;
                }
            }
            this.mask = context.aa("mask");
            this.recurse = ValueParser.ParseBool(context.aa("recurse"));
            // A '*' or '?' in the path turns its last segment into the mask, so a separate mask
            // input other than '*' is refused.
            if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
            {
                if (this.mask != null && !this.mask.Equals("*"))
                {
                    FileHelper.ThrowError("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
                // The raw path input is read again here, and one trailing ConfigPath.J() character
                // is dropped. Everything before the last J() goes through aM to become the
                // directory, and everything after it becomes the mask. With no J() left, no parent
                // can be split off and an error is raised.
                string rawPath = context.aa("path");
                if (rawPath.EndsWith(ConfigPath.J()))
                {
                    rawPath = rawPath.Substring(0, rawPath.Length - 1);
                }
                int index = rawPath.LastIndexOf(ConfigPath.J());
                if (index != -1)
                {
                    path = context.aM(rawPath.Substring(0, index));
                    this.mask = rawPath.Substring(index + 1);
                }
                else
                {
                    FileHelper.ThrowError("Can't find parent path and mask");
                }
            }
            try
            {
                // Listing starts only when the path exists and rQ reports "dir".
                if (!fileService.rg(path, ""))
                {
                    FileHelper.ThrowError("The source path \"" + path + "\" specified does not exist.");
                }
                else
                {
                    if (!fileService.rQ(path, "").Equals("dir"))
                    {
                        FileHelper.ThrowError("The source path \"" + path + "\" specified is not a valid directory.");
                    }
                }
                this.ListDirectory(path, fileService);
            }
            catch (System.IO.IOException ex)
            {
                string message = FileHelper.GetErrorMessage(ex);
                FileHelper.ThrowWrapped(ex, "Unable to list directory \"" + path + "\". Error: " + message + ".");
            }
        }
        public void Visit(ResultRow row)
        {
        }
        /// <summary>
        /// Each call writes the files and then the directories of one directory, both filtered by
        /// mask, before descending. The output is therefore depth first, with a parent's entries
        /// ahead of its children's.
        /// </summary>
        private void ListDirectory(string directory, IFileService fileService)
        {
            if (this.includeFiles)
            {
                this.WriteEntries(fileService.oe(directory, this.mask, "file"));
            }
            if (this.includeDirs)
            {
                this.WriteEntries(fileService.oe(directory, this.mask, "dir"));
            }
            if (this.recurse)
            {
                // Subdirectories to descend into are listed with '*' rather than the mask.
                // Recursion therefore also reaches directories whose names do not match: with mask
                // "*.log", a folder named archive is still searched.
                DirectoryEntry[] subdirectories = fileService.oe(directory, "*", "dir");
                if (subdirectories != null)
                {
                    for (int i = 0; i < subdirectories.Length; i++)
                    {
                        DirectoryEntry entry = subdirectories[i];
                        this.ListDirectory(entry.Y, fileService);
                    }
                }
            }
        }
        private void WriteEntries(DirectoryEntry[] entries)
        {
            // A null array from the service writes nothing instead of failing.
            if (entries == null)
            {
                return;
            }
            for (int i = 0; i < entries.Length; i++)
            {
                this.context.rw("name", entries[i].r);
                this.context.rw("fullname", entries[i].Y);
                string extension = "";
                // The extension keeps the dot and only the last part: "report.tar.gz" gives ".gz",
                // "README" gives "", and ".profile" gives ".profile" because index 0 counts.
                int num = entries[i].r.LastIndexOf('.');
                if (num >= 0)
                {
                    extension = entries[i].r.Substring(num);
                }
                this.context.rw("extension", extension);
                this.context.rw("ctime", entries[i].c);
                this.context.rw("atime", entries[i].s);
                this.context.rw("mtime", entries[i].T);
                this.context.rw("attributes", entries[i].E);
                // A size is written only for file entries; every other kind reports "0".
                this.context.rw("size", entries[i].k.Equals("file") ? string.Concat(entries[i].d) : "0");
                this.context.rw("isdir", entries[i].k.Equals("dir") ? "true" : "false");
                // rss:guid joins the full path, a dash and entry.B.
                this.context.rw("rss:guid", entries[i].Y + "-" + entries[i].B);
                this.context.ra(entries[i].Y, entries[i].r + (entries[i].k.Equals("dir") ? " (directory)" : " (file)"));
            }
        }
    }
}
