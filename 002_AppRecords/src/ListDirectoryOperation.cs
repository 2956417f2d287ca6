/*
 * Lists the entries of a directory through the file service, emitting one row per file or
 * directory. Execute resolves the path and turns the "fileordir", "mask" and "recurse" inputs into
 * fields. It also splits a wildcard path into a parent directory and a mask and checks that the
 * directory exists before calling ListEntries. ListEntries reads those fields at every directory
 * it visits and passes each listing to EmitEntries, which writes the row values.
 */
namespace App.Records
{
    using System;
    using System.IO;

    internal class ListDirectoryOperation : OperationBase, IDescribable
    {
        /// <summary>
        /// Stored by Execute so that EmitEntries can write rows.
        /// </summary>
        private IOperationContext context;
        /// <summary>
        /// Filters read by ListEntries at every level; Execute overwrites all four before listing
        /// starts.
        /// </summary>
        private bool includeFiles = true;
        private bool includeDirs = true;
        private bool recurse = false;
        private string mask = "*";

        public string Describe()
        {
            return "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
        }

        /// <summary>
        /// Writes the files matching the mask, then the directories matching the mask. When recurse
        /// is set, it then descends into every subdirectory found with "*", so subdirectories whose
        /// names fail the mask are still searched. Each level's own entries are emitted before
        /// those of its children, and a null listing is skipped.
        /// </summary>
        private void ListEntries(string path, IFileService fileService)
        {
            FileEntry[] objArray;
            bool flag = !this.includeFiles;
            if (!flag)
            {
                this.EmitEntries(fileService.g(path, this.mask, "file"));
            }
            flag = !this.includeDirs;
            if (!flag)
            {
                this.EmitEntries(fileService.g(path, this.mask, "dir"));
            }
            flag = !this.recurse;
            if (!flag)
            {
                objArray = fileService.g(path, "*", "dir");
                flag = objArray == null;
                if (!flag)
                {
                    for (int num = 0; num < objArray.Length; num++)
                    {
                        this.ListEntries(objArray[num].x, fileService);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one row per entry; a null array writes nothing.
        /// </summary>
        private void EmitEntries(FileEntry[] entries)
        {
            string str;
            int num2;
            bool flag = !(entries == null);
            if (!flag)
            {
                return;
            }
            for (int num = 0; num < entries.Length; num++)
            {
                this.context.cv("name", entries[num].W);
                this.context.cv("fullname", entries[num].x);
                // A name with no '.' gets an empty extension; otherwise StringHelper.b gets the
                // name and the index of its last '.'.
                str = "";
                num2 = entries[num].W.LastIndexOf('.');
                flag = num2 < 0;
                if (!flag)
                {
                    str = StringHelper.b(entries[num].W, num2);
                }
                this.context.cv("extension", str);
                this.context.cv("ctime", entries[num].e);
                this.context.cv("atime", entries[num].Q);
                this.context.cv("mtime", entries[num].s);
                this.context.cv("attributes", entries[num].F);
                // Only "file" entries report a size and anything else reports "0"; isdir is "true"
                // only for type "dir", so an entry of any other type shows as a file here and in
                // the " (file)" label.
                this.context.cv("size", entries[num].C.Equals("file") ? string.Concat(entries[num].g) : "0");
                this.context.cv("isdir", entries[num].C.Equals("dir") ? "true" : "false");
                // The guid joins the full path, a '-' and the entry's N value.
                this.context.cv("rss:guid", (entries[num].x + "-") + entries[num].N);
                this.context.cx(entries[num].x, entries[num].W + (entries[num].C.Equals("dir") ? " (directory)" : " (file)"));
            }
        }

        public void Execute(IOperationContext context)
        {
            this.context = context;
            IFileService fileService = (FileServiceProxy)context.PO("file.service");
            string path;
            try
            {
                path = FileOpsHelper.n(context.Pa(context.Pe("path")), "utf-8");
            }
            catch (Exception exception)
            {
                throw new OperationException("file:listDir", FileOpsHelper.q(exception));
            }
            // A missing fileordir becomes "" so the Equals calls below never see null; "files"
            // clears includeDirs, "dirs" clears includeFiles, and every other value keeps both.
            string str2 = context.Pe("fileordir");
            bool flag = str2 != null;
            if (!flag)
            {
                str2 = "";
            }
            this.includeFiles = true;
            this.includeDirs = true;
            flag = !str2.Equals("files");
            if (!flag)
            {
                this.includeDirs = false;
            }
            else
            {
                flag = !str2.Equals("dirs");
                if (!flag)
                {
                    this.includeFiles = false;
                }
            }
            this.mask = context.Pe("mask");
            this.recurse = BoolParser.s(context.Pe("recurse"));
            flag = (path.IndexOf('*') == -1) && (path.IndexOf('?') == -1);
            if (!flag)
            {
                flag = (this.mask != null) && !this.mask.Equals("*");
                if (!flag)
                {
                    string str3 = context.Pe("path");
                    flag = !str3.EndsWith(PathSeparator.n());
                    if (!flag)
                    {
                        str3 = StringHelper.X(str3, 0, str3.Length - 1);
                    }
                    int length = str3.LastIndexOf(PathSeparator.n());
                    flag = length == -1;
                    if (!flag)
                    {
                        path = context.Pa(StringHelper.X(str3, 0, length));
                        this.mask = StringHelper.X(str3, length + 1, str3.Length);
                    }
                    else
                    {
                        FileOpsHelper.C("Can't find parent path and mask");
                    }
                }
                else
                {
                    FileOpsHelper.C("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }
            // The path must exist and have type "dir" before listing; an IOException from these
            // checks or from the listing goes to FileOpsHelper.A with a message naming the path.
            try
            {
                flag = fileService.QB(path, "");
                if (!flag)
                {
                    FileOpsHelper.C("The source path \"" + path + "\" specified does not exist.");
                }
                else
                {
                    flag = fileService.Qe(path, "").Equals("dir");
                    if (!flag)
                    {
                        FileOpsHelper.C("The source path \"" + path + "\" specified is not a valid directory.");
                    }
                }
                this.ListEntries(path, fileService);
            }
            catch (IOException exception2)
            {
                IOException ex = exception2;
                string[] rgObj = new string[5];
                rgObj[0] = "Unable to list directory \"";
                rgObj[1] = path;
                rgObj[2] = "\". Error: ";
                rgObj[3] = FileOpsHelper.q(exception2);
                rgObj[4] = ".";
                FileOpsHelper.A(ex, string.Concat(rgObj));
            }
        }

        /// <summary>
        /// No per-row work is done here; EmitEntries already writes every value.
        /// </summary>
        public void Finish(IParameterBag row)
        {
        }
    }
}
