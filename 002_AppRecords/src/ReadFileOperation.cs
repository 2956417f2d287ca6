/*
 * Reads a whole file through the stream service, decodes the bytes with the chosen encoding and
 * emits them as a single "data" row with a message naming the resolved path.
 */
namespace App.Records
{
    using System;
    using System.IO;

    internal class ReadFileOperation : OperationBase
    {
        /// <summary>
        /// Returns a new array holding existing followed by the first count bytes of chunk, leaving
        /// both inputs unchanged; for example, 3 existing bytes and a count of 2 give a 5-byte
        /// array.
        /// </summary>
        private byte[] Append(byte[] existing, byte[] chunk, int count)
        {
            byte[] buffer = new byte[existing.Length + count];
            for (int i = 0; i < existing.Length; i++)
            {
                buffer[i] = existing[i];
            }
            int length = existing.Length;
            for (int j = 0; j < count; j++)
            {
                buffer[length] = chunk[j];
                length++;
            }
            return buffer;
        }

        public string Describe()
        {
            return "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
        }

        public void Execute(IOperationContext context)
        {
            IFileStreamService service = (FileServiceProxy)context.PO("file.service");
            string path;
            try
            {
                path = FileOpsHelper.n(context.Pa(context.Pe("file")), "utf-8");
            }
            catch (Exception exception)
            {
                throw new OperationException("file:read", FileOpsHelper.q(exception));
            }
            string resolvedPath;
            string str = "";
            string str2 = null;
            try
            {
                resolvedPath = service.xg(path);
                // The encoding name is upper-cased here; a missing encoding input means UTF-8, the
                // descriptor's default.
                str2 = (context.Pe("encoding") ?? "UTF-8").ToUpper();
                IFileStream stream = (IFileStream)service.O(path, "r", false);
                byte[] buffer = new byte[0];
                byte[] chunk = new byte[0x7fe];
                int num;
                // Every pass reads into the same chunk buffer and appends only the count returned,
                // so stale bytes beyond it are ignored; the loop ends at the first negative count,
                // and a count of 0 appends nothing.
                while ((num = stream.Pi(chunk)) > -1)
                {
                    buffer = this.Append(buffer, chunk, num);
                }
                // FileOpsHelper.X receives the complete byte array once, so the bytes of a
                // character split across two reads reach it together.
                str = FileOpsHelper.X(buffer, str2);
                stream.xg();
            }
            catch (IOException exception)
            {
                throw new OperationException("file:read", FileOpsHelper.q(exception));
            }
            context.cv("data", str);
            context.cx("File read.", "File data for " + resolvedPath);
        }
    }
}
