/*
 * Lists files and directories under a path through the context's "file.service" service. Results
 * can be filtered by a wildcard mask and by kind, and the listing can be recursive. Each match
 * becomes an output entry with its names, times, attributes, extension, size and type. Execute
 * parses the arguments into instance fields that listRecurse and addDescrip read, so those fields
 * must be set before listing starts. Execute only ever clears findFiles or findDirs, so those
 * fields keep their values if the same instance runs again.
 */
using System;
using System.IO;

namespace TwitterConnector
{
    internal class ListDirectoryOperation : CommandBase, IFileOperation
    {
        /// <summary>
        /// With both findFiles and findDirs true, all entries are listed. "fileordir" set to
        /// "files" clears findDirs and "dirs" clears findFiles. Any other value, or no value, keeps
        /// both.
        /// </summary>
        private bool findFiles = true;

        private bool findDirs = true;

        private bool doRecurse = false;

        /// <summary>
        /// Execute overwrites this with the "mask" argument. It applies to the entries reported,
        /// not to the directories descended into.
        /// </summary>
        private string mask = "*";

        private OperationContext intSvc;

        public string GetDescription()
        {
            string xmlMeta = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
            return xmlMeta;
        }

        public void Execute(OperationContext intSvc)
        {
            this.intSvc = intSvc;
            IFileService fileSvc = (FileService)intSvc.getService("file.service");
            string text;
            try
            {
                text = OperationHelper.utf8(intSvc.uri2Path(intSvc.getArgument("path")), "utf-8");
            }
            catch (Exception e)
            {
                throw new ConnectionException("file:listDir", OperationHelper.utf8(e));
            }
            // A missing fileordir argument is treated as "" so that Equals can be called on it.
            string argument = intSvc.getArgument("fileordir");
            bool flag = argument == null;
            if (flag)
            {
                argument = "";
            }
            bool flag2 = argument.Equals("files");
            if (flag2)
            {
                this.findDirs = false;
            }
            else
            {
                bool flag3 = argument.Equals("dirs");
                if (flag3)
                {
                    this.findFiles = false;
                }
            }
            this.mask = intSvc.getArgument("mask");
            this.doRecurse = BooleanParser.isTrue(intSvc.getArgument("recurse"));
            bool flag4 = text.IndexOf('*') != -1 || text.IndexOf('?') != -1;
            if (flag4)
            {
                bool flag5 = this.mask != null && !this.mask.Equals("*");
                if (flag5)
                {
                    OperationHelper.ThrowException("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
                else
                {
                    string text2 = intSvc.getArgument("path");
                    bool flag6 = text2.EndsWith(PathHelper.pathSep());
                    if (flag6)
                    {
                        text2 = text2.Substring(0, text2.Length - 1);
                    }
                    int num = text2.LastIndexOf(PathHelper.pathSep());
                    bool flag7 = num != -1;
                    if (flag7)
                    {
                        text = intSvc.uri2Path(text2.Substring(0, num));
                        this.mask = text2.Substring(num + PathHelper.pathSep().Length);
                    }
                    else
                    {
                        OperationHelper.ThrowException("Can't find parent path and mask");
                    }
                }
            }
            try
            {
                // The path must exist and be a directory before listing. IOExceptions from any
                // step are reported through throwRetryable with the path.
                bool flag8 = !fileSvc.exists(text, "");
                if (flag8)
                {
                    OperationHelper.ThrowException("The source path \"" + text + "\" specified does not exist.");
                }
                else
                {
                    bool flag9 = !fileSvc.entrytype(text, "").Equals("dir");
                    if (flag9)
                    {
                        OperationHelper.ThrowException("The source path \"" + text + "\" specified is not a valid directory.");
                    }
                }
                this.listRecurse(text, fileSvc);
            }
            catch (IOException ex)
            {
                OperationHelper.throwRetryable(ex, "Unable to list directory \"" + text + "\". Error: " + OperationHelper.utf8(ex) + ".");
            }
        }

        /// <summary>
        /// Sets no row properties. The results exist only as output entries on the context.
        /// </summary>
        public void ApplyResult(IInfoRow row)
        {
        }

        /// <summary>
        /// Reports matching files, then matching directories, at this level. Recursion uses "*"
        /// rather than the mask, so the walk also enters directories the mask excludes. For
        /// example, with the mask "*.txt", the directory "sub" is not reported but sub/a.txt is.
        /// </summary>
        private void listRecurse(string source, IFileService fileSvc)
        {
            bool flag = this.findFiles;
            if (flag)
            {
                this.addDescrip(fileSvc.listdir(source, this.mask, "file"));
            }
            bool flag2 = this.findDirs;
            if (flag2)
            {
                this.addDescrip(fileSvc.listdir(source, this.mask, "dir"));
            }
            bool flag3 = !this.doRecurse;
            if (!flag3)
            {
                FileEntry[] array = fileSvc.listdir(source, "*", "dir");
                bool flag4 = array != null;
                if (flag4)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        FileEntry intEntry = array[i];
                        this.listRecurse(intEntry.name, fileSvc);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one output entry per FileEntry. A null array is ignored.
        /// </summary>
        private void addDescrip(FileEntry[] dirs)
        {
            bool flag = dirs == null;
            if (!flag)
            {
                for (int i = 0; i < dirs.Length; i++)
                {
                    this.intSvc.addOutputEntryArgument("name", dirs[i].shortName);
                    this.intSvc.addOutputEntryArgument("fullname", dirs[i].name);
                    string text = "";
                    // The extension runs from the last '.' in the short name and includes the dot.
                    // For example, "a.tar.gz" gives ".gz", "README" gives "" and ".bashrc" gives
                    // ".bashrc".
                    int num = dirs[i].shortName.LastIndexOf('.');
                    bool flag2 = num >= 0;
                    if (flag2)
                    {
                        text = dirs[i].shortName.Substring(num);
                    }
                    this.intSvc.addOutputEntryArgument("extension", text);
                    this.intSvc.addOutputEntryArgument("ctime", dirs[i].createTime);
                    this.intSvc.addOutputEntryArgument("atime", dirs[i].accessTime);
                    this.intSvc.addOutputEntryArgument("mtime", dirs[i].writeTime);
                    this.intSvc.addOutputEntryArgument("attributes", dirs[i].attribs);
                    // Size is reported only for files. Directories and any other type report "0".
                    this.intSvc.addOutputEntryArgument("size", dirs[i].type.Equals("file") ? ("" + dirs[i].length) : "0");
                    this.intSvc.addOutputEntryArgument("isdir", dirs[i].type.Equals("dir") ? "true" : "false");
                    // The guid joins the full name and the timestamp, so it changes whenever the
                    // entry's timestamp changes.
                    this.intSvc.addOutputEntryArgument("rss:guid", dirs[i].name + "-" + dirs[i].timestamp);
                    this.intSvc.addOutputEntryDescriptor(dirs[i].name, dirs[i].shortName + (dirs[i].type.Equals("dir") ? " (directory)" : " (file)"));
                }
            }
        }
    }
}
