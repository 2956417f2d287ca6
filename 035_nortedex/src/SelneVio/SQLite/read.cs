/*
 * Reads a whole file through the session's file service and emits its text as a single data
 * output. Bytes are read in 2046-byte chunks and appended with concat into a growing array. They
 * are decoded with the requested encoding only after the stream returns -1.
 */
namespace SelneVio.SQLite {
    using System;
    using System.IO;
    /// <summary>
    /// Reads a whole text file and outputs its data.
    /// </summary>
    /// <scope>File</scope>
    internal class read : cFileOp {
        public string getDescription() {
            return "<rsb:info desc='Reads a text file and pushes the data out.'>" +
"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
"<input name=file desc='The name of the file to read.' required=true/>" +
"<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
"<output name=data desc='The file data.'/>" +
"</rsb:info>";
        }

        public void execute(rsb_session rs) {
            fs service = (fs) rs.getVar("file.service");
            string f;
            try {
                f = util.toString(rs.stringNow(rs.getString("file")), "utf-8");
            } catch (Exception e) {
                throw new rsb_error("file:read", util.getMsg(e));
            }
            string nm;
            string data = "";
            string charset = null;
            rsb_stream r = null;
            try {
                nm = service.getAbsolutePath(f);
                // The encoding name is upper-cased before use; a missing encoding input means UTF-8,
                // the descriptor's default.
                charset = (rs.getString("encoding") ?? "UTF-8").ToUpper();
                // The stream is opened with mode "r" and false, and read fills readData with a
                // count of bytes per call.
                r = (rsb_stream) service.readFile(f, "r", false);
                byte[] outData = new byte[0];
                byte[] readData = new byte[2046];
                int nBytesRead;
                // Only nBytesRead bytes are appended on each pass, so a short final read does not
                // carry stale bytes from the reused buffer.
                while ((nBytesRead = r.read(readData)) > -1) {
                    outData = concat(outData, readData, nBytesRead);
                }
                // The bytes are decoded once as a whole, so a multibyte character split across two
                // chunks still decodes correctly.
                data = util.toString(outData, charset);
                r.close();
            } catch (IOException e) {
                throw new rsb_error("file:read", util.getMsg(e));
            }
            rs.outputVar("data", data);
            rs.output("File read.", "File data for " + nm);
        }

        /// <summary>
        /// Returns a new array of olddata.Length + newcount bytes, for example 2046 old bytes and
        /// 10 new bytes give 2056. Every call copies all earlier bytes again.
        /// </summary>
        byte[] concat(byte[] olddata, byte[] newdata, int newcount) {
            byte[] joined = new byte[olddata.Length + newcount];
            for (int i = 0; i < olddata.Length; i++) {
                joined[i] = olddata[i];
            }
            int j = olddata.Length;
            for (int i = 0; i < newcount; i++) {
                joined[j] = newdata[i];
                j++;
            }
            return joined;
        }
    }
}
