/*
 * Reads a file one byte at a time through the session's file service. Each time the collected
 * bytes end with the separator, it emits a data and line output record. The separator is encoded
 * in the chosen encoding and matched against the tail of the buffer by getIndexOf. The text before
 * the separator is decoded and emitted, then the buffer is cleared and the line counter advances.
 * After the stream ends, whatever remains, even if empty, is emitted as the last line, and the
 * finally block closes a stream left open by an exception.
 */
namespace SelneVio.SQLite {
    using System;
    using System.IO;
    /// <summary>
    /// Reads a text file and outputs its data one separated line at a time.
    /// </summary>
    /// <scope>File</scope>
    internal class readLine : cFileOp {
        public string getDescription() {
            return "<rsb:info desc='Reads a text file and pushes the data out.'>" +
"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
"<input name=file desc='The name of the file to read.' required=true/>" +
"<input name=separator desc='The separator of the file.' default='\n' />" +
"<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
"<output name=line desc='The Line number of the file'/>" +
"<output name=data desc='The file data.'/>" +
"</rsb:info>";
        }

        public void execute(rsb_session rs) {
            fs service = (fs) rs.getVar("file.service");
            string f;
            try {
                f = util.toString(rs.stringNow(rs.getString("file")), "utf-8");
            } catch (Exception e) {
                throw new rsb_error("file:readLine", util.getMsg(e));
            }
            string nm;
            string separator = "\n";
            rsb_stream r = null;
            string charset = "";
            try {
                nm = service.getAbsolutePath(f);
                r = (rsb_stream) service.readFile(f, "r", false);
                separator = rs.getString("separator");
                charset = (rs.getString("encoding") ?? "UTF-8").ToUpper();
                int nBytesRead;
                int line = 1;
                // A one-byte buffer lets the separator be detected as soon as its last byte
                // arrives, so no bytes from the next line enter outData.
                byte[] readData = new byte[1];
                byte[] outData = new byte[0];
                while ((nBytesRead = r.read(readData)) != -1) {
                    outData = concat(outData, readData);
                    // For example, with separator "\r\n" in UTF-8, the buffer "ab\r\n" is 4 bytes.
                    // getIndexOf returns 2 and getSubArray keeps "ab".
                    int display = getIndexOf(outData, separator, charset);
                    if (display != -1) {
                        rs.outputVar("data", util.toString(getSubArray(outData, display), charset));
                        rs.outputVar("line", line + "");
                        rs.output("File read.", "File data for " + nm);
                        outData = new byte[0];
                        line++;
                    }
                }
                r.close();
                r = null;
                rs.outputVar("data", util.toString(outData, charset));
                rs.outputVar("line", line + "");
                rs.output("File read.", "File data for " + nm);
            } catch (IOException e) {
                throw new rsb_error("file:read", util.getMsg(e));
            } finally {
                if (r != null) {
                    r.close();
                }
            }
        }

        /// <summary>
        /// Returns the index where the separator starts if the bytes end with it, else -1; the
        /// separator is encoded in the file encoding.
        /// </summary>
        int getIndexOf(byte[] groundTruthByte, string separator, string charset) {
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding(charset);
            byte[] separatorByte = enc.GetBytes(separator);
            int index = -1;
            int i = 0;
            // Both arrays are compared from their ends. The loop stops on the first mismatch, when
            // the separator runs out (index -1), or when the buffer runs out (i -1).
            for (index = separatorByte.Length - 1, i = groundTruthByte.Length - 1; index >= 0 && i >= 0; index--, i--) {
                if (separatorByte[index] != groundTruthByte[i]) {
                    return -1;
                }
            }
            // When the separator fully matched, i + 1 is where it starts, for example 0 when
            // buffer and separator are equal. A buffer shorter than the separator gives -1. An
            // empty separator matches at once and returns the buffer length.
            if (index == -1) {
                return i + 1;
            } else
                if (i == -1) {
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Appends all of newdata, which is one byte per call in the read loop.
        /// </summary>
        byte[] concat(byte[] olddata, byte[] newdata) {
            byte[] joined = new byte[olddata.Length + newdata.Length];
            for (int i = 0; i < olddata.Length; i++) {
                joined[i] = olddata[i];
            }

            for (int i = olddata.Length, j = 0; i < joined.Length; i++, j++) {
                joined[i] = newdata[j];
            }
            return joined;
        }

        /// <summary>
        /// Copies the first length bytes, which drops the separator from the line.
        /// </summary>
        byte[] getSubArray(byte[] all, int length) {
            byte[] _new = new byte[length];
            for (int i = 0; i < _new.Length; i++) {
                _new[i] = all[i];
            }
            return _new;
        }
    }
}
