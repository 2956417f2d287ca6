/*
 * Moves a file or a whole directory tree through the session's file service. execute decodes
 * source and destination, rejects equal paths, and records in isFile whether the source is a file.
 * It keeps the session, service and force flag in fields that moveFile and moveDir read. A file is
 * moved in one service call after its destination's parent directory is checked or created. A
 * directory is moved by recreating it at the destination, moving its files, recursing into its
 * subdirectories and then deleting the emptied source.
 */
namespace SelneVio.SQLite {
    using System;
    using System.IO;
    /// <summary>
    /// Moves a file or directory.
    /// </summary>
    /// <scope>File</scope>
    internal class move : cFileOp {
        // inputs
        string source = null;
        bool isFile = false;
        bool force = false;
        // outputs
        rsb_session sess = null;
        fs service = null;

        public string getDescription() {
            return "<rsb:info desc='Moves a file or directory to the path specified.'>" +
"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
"<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
"<input name=source desc='The source path to be moved.' required=true/>" +
"<input name=destination desc='The destination to be moved to.' required=true/>" +
"<output name=source desc='The full path of the source file.'/>" +
"<output name=destination desc='The full path of the destination file.'/>" +
"</rsb:info>";
        }

        public void execute(rsb_session rs) {
            sess = rs;
            // Reset because the field would otherwise keep the result of an earlier execute on the
            // same instance.
            isFile = false;
            force = rs_util.stringToBoolean(rs.getString("force"));
            string s, d;
            try {
                s = util.toString(rs.stringNow(rs.getString("source")), "utf-8");
                d = util.toString(rs.stringNow(rs.getString("destination")), "utf-8");
            } catch (Exception e) {
                throw new rsb_error("file:move", util.getMsg(e));
            }
            // Only identical decoded strings are rejected here.
            if (s.Equals(d)) {
                util.error("The source path must be different from the destination.");
            }
            service = (fs) rs.getVar("file.service");
            source = s;
            try {
                if (service.exists(source, "")) {
                    if (service.type(source, "").Equals("file")) {
                        isFile = true;
                    }
                } else {
                    util.error("The source \"" + source + "\" specified in file move does not exist.");
                }
            } catch (IOException e) {
                throw new rsb_error("file:move", util.getMsg(e));
            }
            if (isFile) {
                string p = d;
                // A destination without a separator has no parent directory to check or create.
                int i = p.LastIndexOf(platform.separator());
                if (i != -1) {
                    p = p.Substring(0, i);
                }
                try {
                    // For example, with separator "/", destination "out/sub/x.txt" gives p
                    // "out/sub". If that is missing, force creates it with the "f" flag, and
                    // otherwise the move is refused.
                    if (i != -1 && !service.exists(p, "")) {
                        if (force) {
                            service.makeDir(p, "f");
                        } else {
                            util.error("The destination directory \"" + p + "\" does not exist.");
                        }
                    }
                    moveFile(source, d);
                } catch (IOException e) {
                    util.error(e, "Unable to move file \"" + source + "\" to \"" + d + "\". Error: " + util.getMsg(e) + ".");
                }
            } else {
                try {
                    // A directory source may not land on an existing file, because one or more
                    // files cannot be merged into a single file.
                    if (service.type(d, "").Equals("file") && service.exists(d, "")) {
                        util.error("The source specfied can be one or more files which cannot be moved to a single file.");
                    }
                    if (!service.exists(d, "")) {
                        if (force) {
                            service.makeDir(d, "f");
                        } else {
                            util.error("The destination directory \"" + d + "\" does not exist.");
                        }
                    }
                    moveDir(source, d);
                } catch (Exception e) {
                    util.error(e, "Unable to move directory \"" + source + "\" to \"" + d + "\". Error: " + util.getMsg(e) + ".");
                }
            }
        }

        void moveFile(string s, string d) {
            // The force setting is also passed to the service move as "f".
            service.move(s, d, force ? "f" : "");
            sess.outputVar("source", s);
            sess.outputVar("destination", d);
            sess.output(s, "File \"" + s + "\" was moved to \"" + d + "\" on " + util.getDateString() + ".");
        }

        void moveDir(string s, string d) {
            // makeDir is always called with "f" here, including for the top-level destination that
            // execute may already have created.
            service.makeDir(d, "f");
            // "all" returns files and directories together. Each child's new path is built from d,
            // for example "src/a.txt" moved to "dst" becomes "dst/a.txt" with separator "/".
            FileOps.FileSystem[] items = service.list(s, "*", "all");
            for (int i = 0; i < items.Length; i++) {
                string jj = d + platform.separator() + items[i].Name;
                if (items[i].Type.Equals("dir")) {
                    // The subdirectory's own output record comes after the recursion, so records
                    // for its contents come before it.
                    moveDir(items[i].FullName, jj);
                    sess.outputVar("source", items[i].FullName);
                    sess.outputVar("destination", jj);
                    sess.output(items[i].FullName, "Directory \"" + items[i].FullName + "\" was moved to \"" + jj + "\" on " + util.getDateString() + ".");
                } else
                    if (items[i].Type.Equals("file")) {
                    moveFile(items[i].FullName, jj);
                }
            }
            // The source directory is deleted only after all of its children have been handled.
            service.delete(s, "");
        }
    }
}
