/*
 * Reads a whole file through the context's "file.service" service. It decodes the bytes with the
 * requested encoding (UTF-8 by default) and returns the text as one "data" output entry.
 */
using System;
using System.IO;

namespace TwitterConnector
{
    internal class ReadFileOperation : CommandBase
    {
        public string GetDescription()
        {
            string xmlMeta = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
            return xmlMeta;
        }

        public void Execute(OperationContext intSvc)
        {
            IFileAccess fileSvc = (FileService)intSvc.getService("file.service");
            string text;
            try
            {
                text = OperationHelper.utf8(intSvc.uri2Path(intSvc.getArgument("file")), "utf-8");
            }
            catch (Exception e)
            {
                throw new ConnectionException("file:read", OperationHelper.utf8(e));
            }
            string text3;
            string text2 = "";
            string encoding = null;
            try
            {
                // The canonical path is used only in the descriptor. The stream is opened with the
                // converted path.
                text3 = fileSvc.canonical(text);
                // The encoding name is upper-cased, and "UTF-8" is used when the argument is
                // missing.
                encoding = (intSvc.getArgument("encoding") ?? "UTF-8").ToUpper();
                FileHandle fileInputStream = (FileHandle)fileSvc.getInputStream(text, "r", false);
                int num;
                byte[] array = new byte[0];
                byte[] by = new byte[2046];
                // The file is read in 2046-byte chunks, and merge appends only the count each read
                // returned. The loop ends when read returns a negative count.
                while ((num = fileInputStream.read(by)) > -1)
                {
                    array = this.merge(array, by, num);
                }
                text2 = OperationHelper.stringFromBytes(array, encoding);
                fileInputStream.close();
            }
            catch (IOException ex)
            {
                throw new ConnectionException("file:read", OperationHelper.utf8(ex));
            }
            intSvc.addOutputEntryArgument("data", text2);
            intSvc.addOutputEntryDescriptor("File read.", "File data for " + text3);
        }

        /// <summary>
        /// Returns a new array holding all of one followed by the first two_len bytes of two. For
        /// example, one of length 3 and two_len 2 give a 5-byte result. Neither input is modified.
        /// </summary>
        private byte[] merge(byte[] one, byte[] two, int two_len)
        {
            byte[] array = new byte[one.Length + two_len];
            for (int i = 0; i < one.Length; i++)
            {
                array[i] = one[i];
            }
            int num = one.Length;
            for (int i = 0; i < two_len; i++)
            {
                array[num] = two[i];
                num++;
            }
            return array;
        }
    }
}
