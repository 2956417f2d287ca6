/*
 * Reads a whole file through the file service in 2046-byte chunks and joins the chunks into one
 * byte array. It decodes the array with the requested encoding, UTF-8 when none is given, and
 * outputs the text as a single "data" field along with a status row naming the path from OS.
 */
namespace Records
{
    using System;
    using System.IO;

    internal class ReadFileCommand : ICommand
    {
        // return capabilities for the class - this is required
        public string DescribeCommand()
        {
            string schema =
                @"<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.scriptns.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
            return schema;
        }

        public void Execute(ConnectorRequest rw_transaction)
        {
            IFileServiceEx file_service = (IFileServiceFactory)rw_transaction.Oz("file.service");

            string fileName = null;
            //Access inputs from Job
            try
            {
                fileName = FileHelper.o(rw_transaction.ON(rw_transaction.OW("file")), "utf-8");
            }
            catch (Exception ex)
            {
                throw new ActivityException("file:read", FileHelper.s(ex));
            }
            string filePath;
            string dataStr = "";

            try
            {
                filePath = file_service.OS(fileName); // checks for valid file path
                // The name is upper-cased, e.g. "utf-8" becomes "UTF-8", before FileHelper.d
                // receives it.
                string enc = (rw_transaction.OW("encoding") ?? "UTF-8").ToUpper();
                IFileStream fileStream = (IFileStream)file_service.kO(fileName, "r", false);

                int li;
                Byte[] window = new Byte[0];
                Byte[] buffer = new Byte[2046];
                // Only the first li bytes of the buffer are added on each pass, so a short final
                // read brings no stale bytes from the previous pass. The loop runs while Ox
                // returns a value above -1.
                while ((li = fileStream.Ox(buffer)) > -1)
                {
                    window = JoinByteArrays(window, buffer, li); // binary data - no encoding used here
                }
                dataStr = FileHelper.d(window, enc);
                fileStream.Ou();
            }
            catch (System.IO.IOException ioex)
            {
                throw new ActivityException("file:read", FileHelper.s(ioex));
            }

            rw_transaction.SO("data", dataStr);
            rw_transaction.SI("File read.", "File data for " + filePath);
        }

        /// <summary>
        /// Returns a new array of first.Length + cutoff bytes: all of first, then the first cutoff
        /// bytes of second. E.g. 3 bytes plus cutoff 2 gives 5. cutoff must not exceed
        /// second.Length.
        /// </summary>
        private byte[] JoinByteArrays(byte[] first, byte[] second, int cutoff)
        {
            byte[] a = new byte[first.Length + cutoff];
            int index_in_a = 0;
            for (int i = 0; i < first.Length; i++)
                a[index_in_a++] = first[i];
            for (int i = 0; i < cutoff; i++)
                a[index_in_a++] = second[i];
            return a;
        }
    }
}
