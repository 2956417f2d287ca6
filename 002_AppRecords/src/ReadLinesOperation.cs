/*
 * Splits a file into records at a separator and emits one row per record with its text and a
 * 1-based line number. Execute reads one byte at a time into a growing buffer. After each byte,
 * FindSeparator checks whether the buffer now ends with the separator's encoded bytes; if it does,
 * the bytes before the separator are decoded and emitted and the buffer starts over. Whatever
 * remains at the end of the stream is emitted as a last row, which is empty when the file ends
 * with the separator.
 */
namespace App.Records
{
    using System;
    using System.IO;
    using System.Text;

    internal class ReadLinesOperation : OperationBase
    {
        /// <summary>
        /// Compares the separator's bytes with the end of data, walking both backwards. If every
        /// separator byte matches, it returns the index where the separator starts; a mismatch or
        /// data shorter than the separator gives -1. Example: data "ab\n" as bytes 0x61 0x62 0x0A
        /// with separator "\n" (one byte, 0x0A) matches data[2], so the result is 2 and Truncate
        /// keeps "ab".
        /// </summary>
        private int FindSeparator(byte[] data, string separator, string encodingName)
        {
            // The separator is matched as bytes in the encoding the file is decoded with.
            Encoding encoding = Encoding.GetEncoding(encodingName);
            byte[] bytes = encoding.GetBytes(separator);
            int num = -1;
            int length = 0;
            num = bytes.Length - 1;
            length = data.Length - 1;
            while (((num >= 0) && !(length < 0)) && (bytes[num] == data[length]))
            {
                num--;
                length--;
            }
            if (num == -1)
            {
                return (length + 1);
            }
            if (length == -1)
            {
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Returns the first length bytes of data; length must not exceed data.Length.
        /// </summary>
        private byte[] Truncate(byte[] data, int length)
        {
            byte[] buffer = new byte[length];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = data[i];
            }
            return buffer;
        }

        public string Describe()
        {
            return "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
        }

        /// <summary>
        /// Returns first followed by second in a new array.
        /// </summary>
        private byte[] Combine(byte[] first, byte[] second)
        {
            byte[] buffer = new byte[first.Length + second.Length];
            for (int i = 0; i < first.Length; i++)
            {
                buffer[i] = first[i];
            }
            for (int j = 0; j < second.Length; j++)
            {
                buffer[first.Length + j] = second[j];
            }
            return buffer;
        }

        public void Execute(IOperationContext context)
        {
            IFileService service = (FileServiceProxy)context.PO("file.service");
            string path;
            try
            {
                path = FileOpsHelper.n(context.Pa(context.Pe("file")), "utf-8");
            }
            catch (Exception exception)
            {
                throw new OperationException("file:readLine", FileOpsHelper.q(exception));
            }
            string resolvedPath;
            string str = "\n";
            IFileStream stream = null;
            string str2 = "";
            try
            {
                resolvedPath = service.xg(path);
                stream = (IFileStream)service.O(path, "r", false);
                str = context.Pe("separator");
                str2 = (context.Pe("encoding") ?? "UTF-8").ToUpper();
                int num;
                // Line numbers start at 1 and count the emitted rows, including the final one.
                int num2 = 1;
                byte[] n = new byte[1];
                byte[] destinationArray = new byte[0];
                // The buffer is checked after every byte, so a separator is found as soon as its
                // last byte arrives and the emitted record never contains it.
                while ((num = stream.Pi(n)) != -1)
                {
                    destinationArray = this.Combine(destinationArray, n);
                    int num3 = this.FindSeparator(destinationArray, str, str2);
                    if (num3 != -1)
                    {
                        context.cv("data", FileOpsHelper.X(this.Truncate(destinationArray, num3), str2));
                        context.cv("line", num2.ToString());
                        context.cx("File read.", "File data for " + resolvedPath);
                        destinationArray = new byte[0];
                        num2++;
                    }
                }
                // Clearing stream after closing keeps the finally block from closing it twice;
                // after an exception it is still set, and the finally block closes it.
                stream.xg();
                stream = null;
                context.cv("data", FileOpsHelper.X(destinationArray, str2));
                context.cv("line", num2.ToString());
                context.cx("File read.", "File data for " + resolvedPath);
            }
            catch (IOException exception2)
            {
                throw new OperationException("file:read", FileOpsHelper.q(exception2));
            }
            finally
            {
                if (stream != null)
                {
                    stream.xg();
                }
            }
        }
    }
}
