/*
 * Splits a file into records on a separator string and outputs each record's text with a 1-based
 * line number. Execute reads one byte at a time and appends it to the current line with append.
 * indexOf then checks whether the line now ends with the separator's bytes in the chosen encoding.
 * When it does, subArray keeps the bytes before the separator, they are decoded and passed to SO
 * and SI, and the buffer starts over. What remains at end of stream is output as a final row.
 */
namespace Records
{
    using System;
    using System.IO;
    using System.Text;

    internal class ReadLineCommand : ICommand
    {
        // return capabilities for the class - this is required
        public string DescribeCommand()
        {
            string schema =
                "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.scriptns.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
            return schema;
        }

        public void Execute(ConnectorRequest rw_transaction)
        {
            IFileService file_service = (IFileServiceFactory)rw_transaction.Oz("file.service");

            string fileName = null;
            //Access inputs from Job
            try
            {
                fileName = FileHelper.o(rw_transaction.ON(rw_transaction.OW("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ActivityException("file:readLine", FileHelper.s(ex));
            }
            string dataStr;
            // The "\n" default is replaced by whatever rw_transaction.OW("separator") returns.
            string sep = "\n";
            IFileStream fileStream = null;
            string enc = "";
            try
            {
                dataStr = file_service.OS(fileName); // checks for valid file path
                fileStream = (IFileStream)file_service.kO(fileName, "r", false);
                sep = rw_transaction.OW("separator");
                enc = (rw_transaction.OW("encoding") ?? "UTF-8").ToUpper();
                int li;
                int i_line = 1;
                Byte[] one_char_b = new Byte[1];
                Byte[] line = new Byte[0];
                // Because bytes arrive one at a time, the separator is recognised as soon as its
                // last byte is added. E.g. with "\r\n", the buffer "ab\r\n" is cut when '\n'
                // arrives.
                while ((li = fileStream.Ox(one_char_b)) != -1)
                {
                    line = append(line, one_char_b);
                    int end = this.indexOf(line, sep, enc);
                    if (end != -1)
                    {
                        // subArray keeps only the bytes before the separator, so the separator
                        // never appears in "data".
                        rw_transaction.SO("data", FileHelper.d(subArray(line, end), enc));
                        rw_transaction.SO("line", i_line.ToString());
                        rw_transaction.SI("File read.", "File data for " + dataStr);
                        line = new Byte[0];
                        i_line++;
                    }
                }
                fileStream.Ou();
                // Set to null after closing so the finally block does not call Ou a second time.
                fileStream = null;
                // This final row is always produced, so "a\nb\n" gives rows 1 "a", 2 "b" and 3 ""
                // (empty).
                rw_transaction.SO("data", FileHelper.d(line, enc));
                rw_transaction.SO("line", i_line.ToString());
                rw_transaction.SI("File read.", "File data for " + dataStr);
            }
            catch (System.IO.IOException ioex)
            {
                throw new ActivityException("file:read", FileHelper.s(ioex));
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Ou();
                }
            }
        }

        /// <summary>
        /// Compares target and bigByteArray backwards from their last bytes. It returns the offset
        /// where target starts when bigByteArray ends with it, and -1 otherwise, including when
        /// bigByteArray is shorter. E.g. "ab\n" against "\n" gives 2. The encoding is looked up by
        /// name on every call.
        /// </summary>
        private int indexOf(byte[] bigByteArray, string str, string encodingName)
        {
            System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
            byte[] target = encoding.GetBytes(str);
            int itarget = -1;
            int ibig = 0;
            for (itarget = target.Length - 1, ibig = bigByteArray.Length - 1;
                (itarget >= 0) && (ibig >= 0); itarget--, ibig--)
            {
                if (target[itarget] != bigByteArray[ibig])
                    return -1;
            }
            if (itarget == -1)
                return ibig + 1;
            if (ibig == -1)
                return -1;
            return -1;
        }

        /// <summary>
        /// Returns a new array holding arr1 followed by arr2, e.g. 2 bytes plus 1 byte gives 3.
        /// </summary>
        private Byte[] append(Byte[] arr1, Byte[] arr2)
        {
            Byte[] newarr = new Byte[arr1.Length + arr2.Length];
            int i = 0;
            for (; i < arr1.Length; i++)
                newarr[i] = arr1[i];
            for (int j = 0; i < newarr.Length; i++, j++)
                newarr[i] = arr2[j];

            return newarr;
        }

        /// <summary>
        /// Copies the first end bytes. end comes from indexOf and so never exceeds the array's
        /// length.
        /// </summary>
        private Byte[] subArray(byte[] bigByteArray, int end)
        {
            byte[] newArr = new Byte[end];
            for (int i = 0; i < newArr.Length; i++)
                newArr[i] = bigByteArray[i];
            return newArr;
        }
    }
}
