/*
 * Reads a file through the context's "file.service" service one byte at a time and splits it on a
 * separator string, encoded in the chosen encoding. Each segment becomes an output entry with its
 * text and a 1-based "line" number. Whatever follows the last separator is always emitted as a
 * final entry, even when it is empty.
 */
using System;
using System.IO;
using System.Text;

namespace TwitterConnector
{
    internal class ReadLinesOperation : CommandBase
    {
        public string GetDescription()
        {
            string xmlMeta = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></rsb:info>";
            return xmlMeta;
        }

        public void Execute(OperationContext intSvc)
        {
            IFileService fileSvc = (FileService)intSvc.getService("file.service");
            string text;
            try
            {
                text = OperationHelper.utf8(intSvc.uri2Path(intSvc.getArgument("file")), "utf-8");
            }
            catch (Exception e)
            {
                throw new ConnectionException("file:readLine", OperationHelper.utf8(e));
            }
            string text2;
            string text3 = "\n";
            FileHandle fileInputStream = null;
            string encoding = "";
            try
            {
                text2 = fileSvc.canonical(text);
                fileInputStream = (FileHandle)fileSvc.getInputStream(text, "r", false);
                // The separator argument replaces the "\n" initial value. The encoding name is
                // upper-cased and defaults to UTF-8.
                text3 = intSvc.getArgument("separator");
                encoding = (intSvc.getArgument("encoding") ?? "UTF-8").ToUpper();
                int num = 1;
                byte[] array = new byte[1];
                byte[] array2 = new byte[0];
                int num2;
                while ((num2 = fileInputStream.read(array)) != -1)
                {
                    array2 = this.merge(array2, array);
                    int num3 = this.findEndOfLine(array2, text3, encoding);
                    bool flag = num3 != -1;
                    if (flag)
                    {
                        string text4 = OperationHelper.stringFromBytes(this.copy(array2, num3), encoding);
                        intSvc.addOutputEntryArgument("data", text4);
                        intSvc.addOutputEntryArgument("line", num.ToString());
                        intSvc.addOutputEntryDescriptor("File read.", "File data for " + text2);
                        array2 = new byte[0];
                        num++;
                    }
                }
                // The remainder is emitted unconditionally, which produces the trailing empty
                // entry when the file ends with the separator.
                intSvc.addOutputEntryArgument("data", OperationHelper.stringFromBytes(array2, encoding));
                intSvc.addOutputEntryArgument("line", num.ToString());
                intSvc.addOutputEntryDescriptor("File read.", "File data for " + text2);
            }
            catch (IOException ex)
            {
                throw new ConnectionException("file:read", OperationHelper.utf8(ex));
            }
            finally
            {
                try
                {
                    bool flag2 = fileInputStream != null;
                    if (flag2)
                    {
                        fileInputStream.close();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Compares the separator's bytes with the end of data, walking backwards from both ends.
        /// It returns the index where the separator starts, which is also the length of the line,
        /// or -1 when data does not end with it or is shorter than it. For example, "ab\r\n" with
        /// "\r\n" returns 2. An empty separator returns data.Length, so every byte ends a line.
        /// </summary>
        private int findEndOfLine(byte[] data, string endOfLineStr, string encodingName)
        {
            Encoding encoding = Encoding.GetEncoding(encodingName);
            byte[] bytes;
            bytes = encoding.GetBytes(endOfLineStr);
            int result = -1;
            int num = bytes.Length - 1;
            int num2 = data.Length - 1;
            while (num >= 0 && num2 >= 0)
            {
                bool flag = bytes[num] != data[num2];
                if (flag)
                {
                    return -1;
                }
                num--;
                num2--;
            }
            bool flag2 = num == -1;
            if (flag2)
            {
                result = num2 + 1;
            }
            else
            {
                bool flag3 = num2 != -1;
                if (flag3)
                {
                    result = -1;
                }
                else
                {
                    result = -1;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new array with one followed by all of two. Both inputs are left unchanged.
        /// </summary>
        private byte[] merge(byte[] one, byte[] two)
        {
            byte[] array = new byte[one.Length + two.Length];
            for (int i = 0; i < one.Length; i++)
            {
                array[i] = one[i];
            }
            for (int i = 0; i < two.Length; i++)
            {
                array[one.Length + i] = two[i];
            }
            return array;
        }

        /// <summary>
        /// Returns the first length bytes of one. length must not exceed one.Length.
        /// </summary>
        private byte[] copy(byte[] one, int length)
        {
            byte[] array = new byte[length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = one[i];
            }
            return array;
        }
    }
}
