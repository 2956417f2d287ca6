/*
 * Reads a file one byte at a time and emits one row for each chunk ended by the separator, with
 * the decoded text and a line counter. The path comes from the "file" input and is resolved and
 * opened through the document's file service. Each byte is added to a growing buffer, and after
 * every byte the buffer is tested for ending with the separator's encoded bytes. On a match, the
 * bytes before the separator are decoded and pushed out and the buffer starts again. At end of
 * input the rest of the buffer, even if empty, is pushed as a final row.
 */
using System;
using System.Text;

using System.IO;

namespace cco150I
{
    /// <summary>
    ///  Reads a text file and pushes the data out.
    /// </summary>
    internal class yII : pe
    {
        /// <summary>
        /// Inherited from pe
        /// </summary>
        public string oY()
        {
            string info = "<rsb:info desc='Reads a text file and pushes the data out.'>";
            info += "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>";
            info += "<input name=file desc='The name of the file to read.' required=true/>";
            info += "<input name=separator desc='The separator of the file.' default='\n' />";
            info += "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />";
            info += "<output name=line desc='The Line number of the file'/>";
            info += "<output name=data desc='The file data.'/>";
            info += "</rsb:info>";
            return info;
        }

        /// <summary>
        /// Inherited from pe
        /// </summary>
        public void QP(yfj doc)
        {
            yyp fileService = (yyO)doc.Ie("file.service");

            String path;
            try
            {
                // The path input goes through doc.IN and then yIn.M with utf-8. Any failure here
                // becomes a file:readLine error, apart from the file:read error used for I/O
                // failures below.
                path = yIn.M(doc.IN(doc.IJ("file")), "utf-8");
            }
            catch (System.Exception e)
            {
                throw new yfS("file:readLine", yIn.u(e));
            }

            string fullPath;
            String separator = "\n";
            yWe file = null;
            string encoding = "";

            try
            {
                fullPath = fileService.ID(path);
                file = (yWe)fileService.w(path, "r", false);
                separator = doc.IJ("separator");
                // A missing encoding input falls back to UTF-8. The name is upper-cased and then
                // used both to encode the separator and to decode each line.
                encoding = (doc.IJ("encoding") ?? "UTF-8").ToUpper();

                int line = 1;
                // With a one-byte block the separator test runs after every byte, so even a
                // multi-byte separator is found as soon as its last byte arrives.
                byte[] block = new byte[1];
                byte[] lineBytes = new byte[0];
                while (file.It(block) != -1)
                {
                    lineBytes = ConcatBytes(lineBytes, block);
                    // sepIndex is where the separator starts in the buffer, which is also the
                    // length of the line text before it.
                    int sepIndex = FindSeparator(lineBytes, separator, encoding);
                    if (sepIndex != -1)
                    {
                        // TakeBytes keeps only the bytes before the separator, so the separator is
                        // never part of data. Example: buffer "ab\n" with separator "\n" gives
                        // sepIndex 2 and data "ab".
                        doc.of("data", yIn.a(TakeBytes(lineBytes, sepIndex), encoding));
                        doc.of("line", line.ToString());
                        doc.oL("File read.", "File data for " + fullPath);
                        lineBytes = new byte[0];
                        line++;
                    }
                }
                // The file is closed here and the reference cleared, so the finally block does not
                // close it a second time.
                file.QY();
                file = null;
                // The bytes after the last separator are always emitted as a last row, even when
                // there are none. Example: a file "a\nb\n" yields rows 1 "a", 2 "b" and 3 "".
                doc.of("data", yIn.a(lineBytes, encoding));
                doc.of("line", line.ToString());
                doc.oL("File read.", "File data for " + fullPath);
            }
            catch (IOException e)
            {
                throw new yfS("file:read", yIn.u(e));
            }
            finally
            {
                // The file is still open here only if reading ended with an exception; on the
                // normal path file is already null.
                if (file != null)
                {
                    file.QY();
                }
            }
        }

        /// <summary>
        /// Returns the index at which the separator starts if the data ends with it, otherwise -1.
        /// </summary>
        private int FindSeparator(byte[] data, string separator, string encodingName)
        {
            // The separator is matched on its bytes in the encoding chosen for the data.
            byte[] sepBytes = System.Text.Encoding.GetEncoding(encodingName).GetBytes(separator);
            // The separator and the buffer are compared from their last bytes backwards, and the
            // first mismatch returns -1.
            int sepIdx = sepBytes.Length - 1;
            int dataIdx = data.Length - 1;
            while (sepIdx >= 0 && dataIdx >= 0)
            {
                if (sepBytes[sepIdx] != data[dataIdx])
                {
                    return -1;
                }
                sepIdx--;
                dataIdx--;
            }
            // sepIdx at -1 means every separator byte matched, and dataIdx + 1 is the separator's
            // start. Example: 5 data bytes and a 2-byte separator leave dataIdx at 2, so 3 is
            // returned. Data shorter than the separator ends the loop with sepIdx still 0 or more,
            // which gives -1.
            if (sepIdx == -1)
            {
                return dataIdx + 1;
            }
            return -1;
        }

        /// <summary>
        /// Returns a new array with orig followed by add; neither input array is changed.
        /// </summary>
        private byte[] ConcatBytes(byte[] orig, byte[] add)
        {
            byte[] bytes = new byte[orig.Length + add.Length];
            int i = 0;
            for (; i < orig.Length; i++)
            {
                bytes[i] = orig[i];
            }
            for (int j = 0; i < bytes.Length; i++, j++)
            {
                bytes[i] = add[j];
            }
            return bytes;
        }

        /// <summary>
        /// Returns a copy of the first count bytes of data; count must not be greater than
        /// data.Length.
        /// </summary>
        private byte[] TakeBytes(byte[] data, int count)
        {
            byte[] bytes = new byte[count];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = data[i];
            }
            return bytes;
        }
    }
}
