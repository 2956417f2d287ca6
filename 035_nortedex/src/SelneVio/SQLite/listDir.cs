/*
 * Lists directory entries through the session's file service and emits one session output record
 * for each entry. execute turns the fileordir, mask and recurse inputs into instance fields, may
 * split a wildcard path into a parent directory and a mask, checks that the parent is an existing
 * directory, and then calls push(path, service). That overload lists files and then directories,
 * each filtered by mask, and when recurse is set it repeats itself on every subdirectory. The
 * array overload writes each entry through sess, which execute sets before any listing starts.
 */
namespace SelneVio.SQLite {
    using System;
    using System.IO;
    /// <summary>
    /// Lists the files and directories in the specified path.
    /// </summary>
    /// <scope>File</scope>
    internal class listDir : cFileOp, cTerminable {
        // inputs
        bool showfiles = true;
        bool showdirs = true;
        /// <summary>
        /// When true, push descends into every subdirectory of each listed directory.
        /// </summary>
        bool recurse = false;
        /// <summary>
        /// execute replaces this with the mask input, which may be null, or with the last path
        /// segment when the path itself contains wildcards.
        /// </summary>
        string mask = "*";
        // outputs
        rsb_session sess;
        public string getDescription() {
            return "<rsb:info desc='Lists the files and directories in the specified path.'>" +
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
        }

        public void execute(rsb_session rs) {
            sess = rs;
            fs service = (fs) rs.getVar("file.service");
            string path;
            try {
                path = util.toString(rs.stringNow(rs.getString("path")), "utf-8");
            } catch (Exception e) {
                throw new rsb_error("file:listDir", util.getMsg(e));
            }
            string t = rs.getString("fileordir");
            if (t == null) t = "";
            // Both show flags start true. "files" clears showdirs and "dirs" clears showfiles, so
            // "all", a missing value or any other value keeps both.
            if (t.Equals("files")) {
                showdirs = false;
            } else if (t.Equals("dirs")) {
                showfiles = false;
            }
            mask = rs.getString("mask");
            recurse = rs_util.stringToBoolean(rs.getString("recurse"));
            if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1) {
                if (mask == null || mask.Equals("*")) {
                    string p = rs.getString("path");
                    if (p.EndsWith(platform.separator())) {
                        p = p.Substring(0, p.Length - 1);
                    }
                    int i = p.LastIndexOf(platform.separator());
                    if (i != -1) {
                        path = rs.stringNow(p.Substring(0, i));
                        mask = p.Substring(i + 1);
                    } else {
                        util.error("Can't find parent path and mask");
                    }
                } else {
                    util.error("Mask cannot be repeated both as part of the source path and as an input attribute.");
                }
            }
            try {
                // The path must both exist and have type "dir" before anything is listed.
                if (!service.exists(path, "")) {
                    util.error("The source path \"" + path + "\" specified does not exist.");
                } else
                    if (!service.type(path, "").Equals("dir")) {
                    util.error("The source path \"" + path + "\" specified is not a valid directory.");
                }
                push(path, service);
            } catch (IOException e) {
                util.error(e, "Unable to list directory \"" + path + "\". Error: " + util.getMsg(e) + ".");
            }
        }

        void push(FileOps.FileSystem[] entries) {
            if (entries == null) return;
            for (int i = 0; i < entries.Length; i++) {
                sess.outputVar("name", entries[i].Name);
                sess.outputVar("fullname", entries[i].FullName);
                string ext = "";
                // The extension keeps the dot and starts at the last '.', so "a.tar.gz" gives
                // ".gz", ".profile" gives ".profile" and a name with no dot gives "".
                int e = entries[i].Name.LastIndexOf('.');
                if (e >= 0) {
                    ext = entries[i].Name.Substring(e);
                }
                sess.outputVar("extension", ext);
                sess.outputVar("ctime", entries[i].CDate);
                sess.outputVar("atime", entries[i].ADate);
                sess.outputVar("mtime", entries[i].MDate);
                sess.outputVar("attributes", entries[i].Attributes);
                // Only entries of type "file" report their Size, and every other entry reports
                // "0".
                sess.outputVar("size", entries[i].Type.Equals("file") ? entries[i].Size + "" : "0");
                sess.outputVar("isdir", entries[i].Type.Equals("dir") ? "true" : "false");
                // rss:guid joins the full name and Revision with a hyphen.
                sess.outputVar("rss:guid", entries[i].FullName + "-" + entries[i].Revision);
                sess.output(entries[i].FullName, entries[i].Name + (entries[i].Type.Equals("dir") ? " (directory)" : " (file)"));
            }
        }

        /// <summary>
        /// Output order for each directory is matching files, then matching directories, then the
        /// contents of each subdirectory.
        /// </summary>
        void push(string path, fs service) {
            if (showfiles) {
                push(service.list(path, mask, "file"));
            }
            if (showdirs) {
                push(service.list(path, mask, "dir"));
            }
            // Subdirectories are listed with mask "*", so recursion reaches folders whose names do
            // not match mask, while the entries inside them are still filtered by mask.
            if (recurse) {
                FileOps.FileSystem[] entries = service.list(path, "*", "dir");
                if (entries != null) {
                    for (int i = 0; i < entries.Length; i++) {
                        push(entries[i].FullName, service);
                    }
                }
            }
        }

        /// <summary>
        /// Termination requests are accepted and ignored.
        /// </summary>
        public void terminate(terminal term) {
        }
    }
}
