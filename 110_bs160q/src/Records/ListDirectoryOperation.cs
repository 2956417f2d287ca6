/*
 * Lists the entries that yH returns for a directory, optionally filtered by a mask, limited to
 * files or to directories, and walked recursively, writing one output record per entry. Execute
 * stores the context and the parsed options in fields, and listDir and formatOutput read them from
 * there while they recurse. When the decoded path holds a wildcard and no explicit mask was given,
 * the raw path's last segment becomes the mask and the part before it becomes the source. The
 * source must pass the Xl check and the XP "dir" check before listDir starts.
 */
using System;
using System.IO;

namespace Records {
    internal class ListDirectoryOperation : IOperation, IInputReceiver {
        /// <summary>
        /// Set at the start of Execute; formatOutput writes every entry's outputs through it.
        /// </summary>
        private IOperationContext attr;
        /// <summary>
        /// Both flags start true; fileordir "files" clears listDirs and "dirs" clears listFiles,
        /// while any other value, null included, keeps both.
        /// </summary>
        private bool listFiles = true;
        private bool listDirs = true;
        private bool recurse = false;
        /// <summary>
        /// Replaced in Execute by the mask input, which may be null, or by the last segment of a
        /// wildcard path.
        /// </summary>
        private string mask = "*";

        public string GetDescription() {
            // The input and output names declared here match the keys that Execute reads and
            // formatOutput writes.
            string b = "<rsb:info desc='Lists the files and directories in the specified path.'>" +
                "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
                "<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>" +
                "<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>" +
                "<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>" +
                "<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>" +
                "<output name='fullname' desc='The full path of the file or directory in the current entry.'/>" +
                "<output name='name' desc='The name of the file or directory in the current entry.'/>" +
                "<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>" +
                "<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>" +
                "<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>" +
                "<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>" +
                "<output name='extension' desc='The extension of the entry.'/>" +
                "<output name='size' desc='The size of the file in bytes.'/>" +
                "<output name='isdir' desc='Whether the entry is a file or directory.'/>" +
                "</rsb:info>";
            return b;
        }

        public void Execute(IOperationContext attr) {
            this.attr = attr;
            IFileService fs = (FileService)attr.qf("file.service");
            string source;
            try {
                source = OperationHelpers.j((string)attr.qo((string)attr.qE("path")), "utf-8");
            } catch (Exception e) {
                throw new OperationException("file:listDir", OperationHelpers.n(e));
            }
            string fileOrDir = (string)attr.qE("fileordir");
            // A missing fileordir becomes "", so the Equals calls below have an object to run on
            // and both kinds stay listed.
            if (fileOrDir == null)
                fileOrDir = "";
            if (fileOrDir.Equals((object)"files"))
                this.listDirs = false;
            else if (fileOrDir.Equals((object)"dirs"))
                this.listFiles = false;
            this.mask = (string)attr.qE("mask");
            this.recurse = BoolParser.m(attr.qE("recurse"));

            //if maskExtn is specified and if path is an absolute path with a wildcard, throw an error
            if ((source.IndexOf('*') != -1 || source.IndexOf('?') != -1)) {
                if (this.mask == null || this.mask.Equals("*")) {
                    //try retrieving the parent path and set the source to the parent path and mask to the child path
                    string fullpath = (string)attr.qE("path");
                    // Removes one trailing character when the path ends with F(), so the text
                    // after the last F() is not empty.
                    if (fullpath.EndsWith(PathUtil.F())) {
                        fullpath = fullpath.Substring(0, fullpath.Length - 1);
                    }
                    int lastFSlashPos = fullpath.LastIndexOf(PathUtil.F());
                    // The text before the last F() goes through qo to become the source, and the
                    // text after it becomes the mask.
                    if (lastFSlashPos != -1) {
                        source = (string)attr.qo(fullpath.Substring(0, lastFSlashPos));
                        this.mask = fullpath.Substring(lastFSlashPos + 1);
                    }
                    else {
                        OperationHelpers.x("Can't find parent path and mask");
                    }
                }
                else {
                    // An explicit mask other than "*" combined with a wildcard path goes to x
                    // instead of being merged.
                    OperationHelpers.x("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }

            try {
                //check if path exists and that it is a valid directory
                if (!fs.Xl(source, "")) {
                    OperationHelpers.x("The source path \"" + source + "\" specified does not exist.");
                }
                else if (!fs.XP(source, "").Equals("dir")) {
                    OperationHelpers.x("The source path \"" + source + "\" specified is not a valid directory.");
                }
                listDir(source, fs);
            }
            catch (IOException ioe) {
                // An IOException from the checks or from any depth of listDir is reported with the
                // top-level source path, not the subdirectory being listed.
                OperationHelpers.R(ioe, "Unable to list directory \"" + source + "\". Error: " + OperationHelpers.n(ioe) + ".");
            }
        }

        public void ApplySettings(IDataNode conf) {
        }

        /// <summary>
        /// At each level files are listed before directories, using the same mask. For recursion yH
        /// is called again with "*" and "dir", so subdirectories are entered even when their names
        /// do not match mask. The walk is depth-first through each entry's k.
        /// </summary>
        private void listDir(string source, IFileService fs) {
            if (this.listFiles) {
                formatOutput(fs.yH(source, this.mask, "file"));
            }
            if (this.listDirs) {
                formatOutput(fs.yH(source, this.mask, "dir"));
            }
            //if recurse=true, recursively call listDir
            if (this.recurse) {
                FileEntry[] dirs = fs.yH(source, "*", "dir");
                if (dirs != null) {
                    foreach (FileEntry dir in dirs) {
                        listDir(dir.k, fs);
                    }
                }
            }
        }
        /// <summary>
        /// Sets the file attributes in the output node.
        /// </summary>
        /// <param name="fileinfo">File to set.</param>
        private void formatOutput(FileEntry[] fileinfo) {
            // A null result from yH produces no output and no error.
            if (fileinfo == null)
                return;
            for (int i = 0; i < fileinfo.Length; i++) {
                this.attr.wA("name", fileinfo[i].O);
                this.attr.wA("fullname", fileinfo[i].k);
                string ext = "";
                // The extension starts at the last '.' in O: for "report.tar.gz" the dot is at
                // index 10, and that index is passed to StringHelper.W. A name without a dot gets
                // an empty extension.
                int index = fileinfo[i].O.LastIndexOf('.');
                if (index >= 0)
                    ext = StringHelper.W(fileinfo[i].O, index);
                this.attr.wA("extension", ext);
                this.attr.wA("ctime", fileinfo[i].P);
                this.attr.wA("atime", fileinfo[i].T);
                this.attr.wA("mtime", fileinfo[i].u);
                this.attr.wA("attributes", fileinfo[i].Q);
                // Size is taken from a only when x is "file"; isdir is "true" only when x is
                // "dir". An entry of any other kind gets "0" and "false".
                this.attr.wA("size", (fileinfo[i].x.Equals("file")) ? fileinfo[i].a + "" : "0");
                this.attr.wA("isdir", (fileinfo[i].x.Equals("dir")) ? "true" : "false");
                // The rss:guid value joins k and Y with a hyphen.
                this.attr.wA("rss:guid", fileinfo[i].k + "-" + fileinfo[i].Y);
                //and now push it out
                this.attr.wq(fileinfo[i].k, fileinfo[i].O +
                    ((fileinfo[i].x.Equals("dir")) ? " (directory)" : " (file)"));
            }
        }
    }
}
