/*
 * Writes the data input to a file through the session's file service, encoding it with the
 * requested encoding and passing it to one write call. The mode input chooses the truncate and
 * append settings, and force adds the service's "f" flag. The absolute path is resolved only for
 * validation, while the service call and the outputs use the path as given.
 */
namespace SelneVio.SQLite {
    using System;
    using System.IO;
    using System.Text;
    /// <summary>
    /// Writes the specified text file.
    /// </summary>
    /// <scope>File</scope>
    internal class write : cFileOp {
        public string getDescription() {
            return "<rsb:info desc='Write encoded data to a file.'>" +
"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
"<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
"<input name=file desc='The name of the file.' required=true/>" +
"<input name=data desc='The data to be written to the file.' required=true/>" +
"<input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/>" +
"<input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/>" +
"<output name=file desc='The full path of the file written to.'/>" +
"<output name=cdate desc='The modified date of the file.'/>" +
"</rsb:info>";
        }

        public void execute(rsb_session rs) {
            fs service = (fs) rs.getVar("file.service");
            string f;
            try {
                f = util.toString(rs.stringNow(rs.getString("file")), "utf-8");
            } catch (Exception e) {
                throw new rsb_error("file:write", util.getMsg(e));
            }
            string nm;
            try {
                // The resolved name is only used to reject "", "." or null below.
                nm = service.getAbsolutePath(f);
            } catch (IOException e) {
                throw new rsb_error("file:write", util.getMsg(e));
            }
            string mode = rs.getString("mode");
            if (mode == null) mode = "truncate";
            bool truncate = false;
            // Any mode other than "truncate" or "append" sets neither flag.
            if (mode.Equals("truncate")) {
                truncate = true;
            }
            // For example, "append" gives truncate false and arg "w+", or "w+f" with force, while
            // "truncate" gives truncate true and arg "w".
            bool append = mode.Equals("append") ? true : false;
            bool force = rs_util.stringToBoolean(rs.getString("force"));
            string data = rs.getString("data");
            // A missing encoding means UTF-8. Encoding.GetEncoding matches names without regard to
            // case, so the upper-casing does not change the lookup.
            string charset = (rs.getString("encoding") ?? "UTF-8").ToUpper();
            string arg = "w";
            if (append) {
                arg += "+";
            }
            if (force) {
                arg += "f";
            }
            if (nm == null || nm.Equals("") || nm.Equals(".")) {
                util.error("The file name specified \"" + nm + "\" is not a valid file name.");
            }
            try {
                // Encoding lookup and conversion failures raise ArgumentException, which this
                // catch does not handle because it only catches IOException.
                byte[] content = System.Text.Encoding.GetEncoding(charset).GetBytes(data);
                rsb_stream s = (rsb_stream) service.writeFile(f, arg, truncate);
                s.write(content);
                s.close();
            } catch (IOException e) {
                util.error(e, "Unable to write data to \"" + f + "\". Error: " + util.getMsg(e) + ".");
            }
            rs.outputVar("file", f);
            // cdate is the time the output is written, from util.getDateString, not a value read
            // from the file.
            rs.outputVar("cdate", util.getDateString());
            rs.output("File write.", "File \"" + f + "\" was created on " + util.getDateString() + ".");
        }
    }
}
