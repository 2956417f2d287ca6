/*
 * Lists the entries of a directory as result rows, optionally filtered by a wildcard mask, limited
 * to files or to directories, and optionally recursive. Execute reads the inputs into fields and
 * splits a wildcard in the path into a parent path and a mask. It then checks that the path exists
 * and is a directory before calling ListDir. ListDir and AddResults depend on those fields and on
 * context, so they are only valid after Execute has set them; AddResults emits one row per entry.
 */
using System;
using System.Threading;
using System.IO;

namespace Records
{
    class ListDirectoryProcedure : IQueryHandler, IResultSink
    {
        /// <summary>
        /// Per-call options set by Execute and read by ListDir; they stay on the instance between
        /// calls.
        /// </summary>
        private bool includeFiles = true;
        private bool includeDirs = true;
        private bool recurse = false;
        private string mask = "*";

        private ExecutionContext context;
        public string GetSchema()
		{
			string _spec = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
			return _spec;
        }

        public void Execute(ExecutionContext connection)
        {
            context = connection;
            IFileService service = (FileServiceImpl)connection.SB("file.service");
            string path;

            try
            {
                path = ProcedureHelpers.s(connection.SL(connection.ST("path")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new CryptoException("file:listDir", ProcedureHelpers.M(ex));
            }

            string fileordir = connection.ST("fileordir");
            if (fileordir == null)
            {
                fileordir = "";
            }
            // Both flags are reset on each call. A fileordir of files drops directories and dirs
            // drops files; any other value, including all or none, keeps both.
            includeFiles = true;
            includeDirs = true;
            if (fileordir.Equals("files"))
            {
                includeDirs = false;
            }
            else if (fileordir.Equals("dirs"))
            {
                includeFiles = false;
            }
            mask = connection.ST("mask");
            recurse = BoolConverter.I(connection.ST("recurse"));

            // A wildcard in the path is allowed only when mask is unset or the default "*"; in
            // that case the last path component becomes the mask.
            if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
            {
                if (mask != null && !mask.Equals("*"))
                {
                    ProcedureHelpers.s("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
                else
                {
                    string fullPath = connection.ST("path");
                    if (fullPath.EndsWith(PathChecker.l()))
                    {
                        fullPath = TextUtil.A(fullPath, 0, fullPath.Length - 1);
                    }

                    int i = fullPath.LastIndexOf(PathChecker.l());
                    if (i != -1)
                    {
                        path = connection.SL(TextUtil.A(fullPath, 0, i));
                        mask = TextUtil.A(fullPath, i + 1, fullPath.Length);
                    }
                    else
                    {
                        ProcedureHelpers.s("Can't find parent path and mask");
                    }
                }
            }

            try
            {
                // The path must exist and be of type dir before listing.
                if (!service.kC(path, ""))
                {
                    ProcedureHelpers.s("The source path \"" + path + "\" specified does not exist.");
                }
                else
                {
                    if (!service.kL(path, "").Equals("dir"))
                    {
                        ProcedureHelpers.s("The source path \"" + path + "\" specified is not a valid directory.");
                    }
                }

                ListDir(path, service);
            }
            catch (IOException IOEx)
            {
                ProcedureHelpers.M(IOEx, "Unable to list directory \"" + path + "\". Error: " + ProcedureHelpers.M(IOEx) + ".");
            }
        }


        public void OnComplete(ColumnMetadata writer)
        {
        }

        /// <summary>
        /// Within one directory, files come first, then directories, then each subdirectory in
        /// turn, so the output is depth-first.
        /// </summary>
        void ListDir(string path, IFileService service)
        {
            if (includeFiles)
            {
                AddResults(service.dd(path, mask, "file"));
            }
            if (includeDirs)
            {
                AddResults(service.dd(path, mask, "dir"));
            }
            if (recurse)
            {
                // Recursion lists subdirectories with "*" rather than mask, so a directory is
                // descended into even when its own name does not match; mask *.txt still reaches
                // the files in sub.
                FileEntry[] entries = service.dd(path, "*", "dir");
                if (entries != null)
                {
                    for (int i = 0; i < entries.Length; i++)
                    {
                        FileEntry entry = entries[i];
                        // Each child's path, the same value output as fullname, becomes the path
                        // for the next level.
                        ListDir(entry.p, service);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the fields for each entry, then pushes the row with its path and a label ending in
        /// (directory) or (file). A null array emits nothing.
        /// </summary>
        void AddResults(FileEntry[] entries)
        {
            if (entries == null) { return; }

            for (int i = 0; i < entries.Length; i++)
            {
                context.@if("name", entries[i].l);
                context.@if("fullname", entries[i].p);
                string ext = "";
                // The extension runs from the last dot, dot included, e.g. a.tar.gz gives .gz; a
                // name without a dot gives an empty extension.
                int idx = entries[i].l.LastIndexOf('.');
                if (idx >= 0)
                {
                    ext = TextUtil.U(entries[i].l, idx);
                }
                context.@if("extension", ext);
                context.@if("ctime", entries[i].h);
                context.@if("atime", entries[i].U);
                context.@if("mtime", entries[i].X);
                context.@if("attributes", entries[i].o);
                // Only entries of type file report a size; all others report 0.
                context.@if("size", entries[i].i.Equals("file")
                                ? entries[i].M + ""
                                : "0");
                context.@if("isdir", entries[i].i.Equals("dir")
                                ? "true"
                                : "false");
                // The guid joins the full path and the entry's C value with a hyphen.
                context.@if("rss:guid", entries[i].p + "-" + entries[i].C);
                context.ij(entries[i].p, entries[i].l + (entries[i].i.Equals("dir")
                                                ? " (directory)"
                                                : " (file)"));
            }
        }
    } // class ListDirectoryProcedure
}
