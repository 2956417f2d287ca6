/*
 * Splits a file into separator-terminated pieces, taking one byte per qC call, and emits one
 * record per piece plus a final record for the bytes after the last separator. Each byte is
 * appended to tmpBuff, and indexOf checks whether tmpBuff now ends with the separator's bytes in
 * the chosen encoding. On a match the bytes before the separator are decoded with m and written as
 * data with a running line number, and tmpBuff starts over. After the loop qy is called on the
 * stream; if a step fails, the finally block calls it instead.
 */
using System;
using System.IO;
using System.Text;

namespace Records {
    internal class ReadLineOperation : IOperation {
        /// <summary>
        /// Describe the interface to the system.
        /// </summary>
        public string GetDescription() {
            string b = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
                "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
                "<input name=file desc='The name of the file to read.' required=true/>" +
                "<input name=separator desc='The separator of the file.' default='\n' />" +
                "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
                "<output name=line desc='The Line number of the file'/>" +
                "<output name=data desc='The file data.'/></rsb:info>";
            return b;
        }

        public void Execute(IOperationContext attr) {
            IFileService fs = (FileService)attr.qf("file.service");
            string file;
            try {
                file = OperationHelpers.j((string)attr.qo((string)attr.qE("file")), "utf-8");
            }
            catch (Exception e) {
                throw new OperationException("file:readLine", OperationHelpers.n(e));
            }
            string fileName;
            // This default is replaced by the separator input a few lines below.
            string separator = "\n";
            IFileStream input = null;
            string encoding = "";
            try {
                //get the name of the file stripped of it's path.
                fileName = fs.qy(file);
                // The stream is opened before the other inputs are read, so the finally block
                // reaches it if a later step throws.
                input = (IFileStream)fs.yA(file, "r", false);
                separator = (string)attr.qE("separator");
                encoding = ((string)attr.qE("encoding") ?? "UTF-8").ToUpper();

                int count;
                int line = 1;
                // With one byte per qC call, the end of every separator lands exactly at the end
                // of tmpBuff, which is the only place indexOf looks.
                byte[] buffer = new byte[1];
                byte[] tmpBuff = new byte[0];
                while ((count = input.qC(buffer)) != -1) {
                    tmpBuff = concat(tmpBuff, buffer);
                    int pos = indexOf(tmpBuff, separator, encoding);
                    if (pos != -1) {
                        attr.wA("data", OperationHelpers.m(substring(tmpBuff, pos), encoding));
                        attr.wA("line", line + "");
                        attr.wq("File read.", "File data for " + fileName);
                        // A fresh empty buffer starts the next piece, and line counts the records
                        // already emitted plus one.
                        tmpBuff = new byte[0];
                        line++;
                    }
                }
                input.qy();
                // Clearing input stops the finally block from calling qy a second time.
                input = null;
                attr.wA("data", OperationHelpers.m(tmpBuff, encoding));
                attr.wA("line", line + "");
                attr.wq("File read.", "File data for " + fileName);
            }
            catch (IOException e) {
                // Failures here are tagged "file:read", while path decoding failures above use
                // "file:readLine".
                throw new OperationException("file:read", OperationHelpers.n(e));
            }
            finally {
                if (input != null) {
                    input.qy();
                }
            }
        }

        /// <summary>
        /// Returns where the separator starts if tmpBuff ends with its bytes, and -1
        /// otherwise. For separator "\r\n" and buffer "ab\r\n" it returns 2.
        /// </summary>
        private int indexOf(byte[] tmpBuff, string separator, string encoding) {
            // The separator is matched in the encoding the file is read with.
            System.Text.Encoding enc = Encoding.GetEncoding(encoding);
            byte[] b = enc.GetBytes(separator);
            int temp = -1;
            int loc = 0;

            temp = b.Length - 1;
            loc = tmpBuff.Length - 1;
            // Compares from the last byte backwards. temp reaching -1 means every separator byte
            // matched, and loc + 1 is where they start. A tmpBuff shorter than the separator
            // leaves loc at -1 with temp still at 0 or above, giving -1.
            while (temp >= 0 && loc >= 0) {
                if (b[temp] != tmpBuff[loc])
                    return -1;
                temp--;
                loc--;
            }
            if (temp == -1) {
                return loc + 1; //return the location of the first occurence the separator in tmpBuff
            } else {
                if (loc == -1) {
                    return -1; // not found
                } else {
                    return -1; // not found
                }
            }
        }

        private byte[] concat(byte[] first, byte[] second) {
            // Each call copies the whole piece gathered so far plus the new byte, so a piece of n
            // bytes costs about n²/2 byte copies.
            byte[] to_return = new byte[first.Length + second.Length];
            for (int i = 0; i < first.Length; i++)
                to_return[i] = first[i];
            int j = first.Length;
            for (int i = 0; i < second.Length; i++, j++)
                //loc at which to_return is to be placed
                to_return[j] = second[i];
            return to_return;
        }

        private byte[] substring(byte[] buffer, int pos) {
            // Returns the first pos bytes; pos 0, as with two separators in a row, gives an empty
            // array and so an empty data record.
            byte[] returnByte = new byte[pos];
            for (int i = 0; i < pos; i++) {
                returnByte[i] = buffer[i];
            }
            return returnByte;
        }
    }
}
