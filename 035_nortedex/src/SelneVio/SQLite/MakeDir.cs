/*
 * Creates one directory through the file service held in the session under "file.service". The
 * path input is decoded and checked, and the force input becomes an "f" flag for the service. On
 * success the path, a date string and a one-line summary are written as session output.
 */
namespace SelneVio.SQLite {
    using System;
    using System.IO;
    /// <summary>
    /// Makes new directories.
    /// </summary>
    /// <scope>File</scope>
    internal class MakeDir : cFileOp {
        public string getDescription() {
            return "<rsb:info desc='Creates the directory specified by the path.'>" +
"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
"<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
"<input name=path desc='The path of the directory to be created.' required=true/>" +
"<output name=path desc='The directory created.'/>" +
"<output name=cdate desc='The create date of the directory.'/>" +
"</rsb:info>";
        }

        public void execute(rsb_session rs) {
            fs service = (fs) rs.getVar("file.service");
            string path;
            try {
                // The path input is expanded with stringNow and then converted with "utf-8". Any
                // exception here is rethrown as an rsb_error tagged "file:MakeDir".
                path = util.toString(rs.stringNow(rs.getString("path")), "utf-8");
            } catch (Exception e) {
                throw new rsb_error("file:MakeDir", util.getMsg(e));
            }
            // arg is a flag string for the service, for example force=true gives makeDir(path,
            // "f") and false gives makeDir(path, "").
            string arg = "";
            if (rs_util.stringToBoolean(rs.getString("force"))) {
                arg += "f";
            }
            if (path == null || path.Equals("")) {
                util.error("Directory could not be created because invalid path was specified.");
            }
            try {
                service.makeDir(path, arg);
            } catch (IOException e) {
                util.error("Unable to create directory to \"" + path + "\". Error: " + util.getMsg(e) + ".");
            }
            rs.outputVar("path", path);
            // cdate is taken from util.getDateString when the output is written, not read from the
            // new directory.
            rs.outputVar("cdate", util.getDateString());
            rs.output("Directory creation.", "Directory \"" + path + "\" was created on " + util.getDateString() + ".");
        }
    }
}
