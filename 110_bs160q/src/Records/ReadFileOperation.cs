/*
 * Gathers a whole file's bytes through a stream from the file service object, decodes them with
 * the requested encoding, and outputs them as a single data value. The file input goes through qo
 * and j, and fs.qy supplies the name used in the summary. The stream comes from yA with "r", and
 * qC is called repeatedly with a 2046-byte buffer. An IOException from any of these steps becomes
 * an OperationException tagged "file:read".
 */
using System;
using System.IO;

namespace Records {
    internal class ReadFileOperation : IOperation {
        /// <summary>
        /// Describe the interface to the system.
        /// </summary>
        public string GetDescription() {
            string b = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
                "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
                "<input name=file desc='The name of the file to read.' required=true/>" +
                "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
                "<output name=data desc='The file data.'/></rsb:info>";
            return b;
        }

        public void Execute(IOperationContext attr) {
            IFileSystem fs = (FileService)attr.qf("file.service");
            string file;
            try {
                file = OperationHelpers.j((string)attr.qo((string)attr.qE("file")), "utf-8");
            }
            catch (Exception e) {
                throw new OperationException("file:read", OperationHelpers.n(e));
            }
            string fileName;
            string data = "";
            string encoding = null;
            try {
                //get the name of the file stripped of it's path.
                fileName = fs.qy(file);
                // A missing encoding input means UTF-8, the descriptor's default.
                encoding = ((string)attr.qE("encoding") ?? "UTF-8").ToUpper();
                IFileStream input = (IFileStream)fs.yA(file, "r", false);
                int count;
                byte[] content = new byte[0];
                // Only the first count bytes of each buffer are appended, so a short final chunk
                // does not copy leftover bytes from an earlier one.
                byte[] buffer = new byte[2046]; // 2ko

                // The loop stops at the first count of -1 or less; a count of 0 appends nothing
                // and calls qC again.
                while ((count = input.qC(buffer)) > -1) {
                    content = concat(content, buffer, count);
                }
                // Decoding waits until all bytes are joined, so a character whose bytes straddle
                // two chunks reaches m in one piece.
                data = OperationHelpers.m(content, encoding);
                input.qy();
            }
            catch (IOException e) {
                throw new OperationException("file:read", OperationHelpers.n(e));
            }
            attr.wA("data", data);
            attr.wq("File read.", "File data for " + fileName);
        }

        /// <summary>
        /// Builds a new array of first.Length + count and copies both parts into it, so each chunk
        /// copies everything gathered so far. Chunks of 2046, 2046 and 100 bytes give arrays of
        /// 2046, 4092 and 4192.
        /// </summary>
        private byte[] concat(byte[] first, byte[] second, int count) {
            byte[] to_return = new byte[first.Length + count];
            for (int i = 0; i < first.Length; i++)
                to_return[i] = first[i];
            int j = first.Length;
            for (int i = 0; i < count; i++, j++)
                to_return[j] = second[i];
            return to_return;
        }
    }
}
