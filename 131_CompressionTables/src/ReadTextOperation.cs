/*
 * Reads a whole file into one data output. The path is resolved and the stream from the file
 * service's v is read in 2046-byte chunks appended to content. The collected bytes then go through
 * FileUtil.I with the upper-cased encoding before the data row and a YR row are written.
 */
using System;
namespace Compression.Tables {
    internal class ReadTextOperation : IClusterOperation
    {
        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.schemas.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          IFileServiceWithStreams fileService = (FileServiceImplementation) ctxt.hk("file.service");
          string filePath;
          try
          {
            filePath = FileUtil.L((string) ctxt.hb(ctxt.hS("file")), "utf-8");
          }
          catch (Exception ex)
          {
            // Both path failures and IOExceptions are tagged file:read.
            throw new OperationException("file:read", FileUtil.V(ex));
          }
          string name;
          string data = "";
          string encoding = (string) null;
          try
          {
            name = fileService.wv(filePath);
            // If no encoding input is given, the description's default UTF-8 is used.
            encoding = (ctxt.hS("encoding") ?? "UTF-8").ToUpper();
            IFileStream stream = (IFileStream) fileService.v(filePath, "r", false);
            byte[] content = new byte[0];
            byte[] buffer = new byte[2046];
            // Only count bytes of each chunk are appended, so bytes left in buffer from an
            // earlier, longer read are never included. The loop ends once hD returns -1 or less,
            // and a return of 0 appends nothing and reads again.
            for (int count; (count = stream.hD(buffer)) > -1; content = AppendBytes(content, buffer, count))
              ;
            data = FileUtil.I(content, encoding);
            stream.wq();
          }
          catch (System.IO.IOException ex)
          {
            throw new OperationException("file:read", FileUtil.V(ex));
          }
          ctxt.YY("data", data);
          ctxt.YR("File read.", "File data for " + name);
        }

        /// <summary>
        /// Builds a new array of a followed by the first length bytes of b; for example, 3 bytes in
        /// a and a length of 2 give 5 bytes.
        /// </summary>
        private byte[] AppendBytes(byte[] a, byte[] b, int length)
        {
          byte[] result = new byte[a.Length + length];
          for (int index = 0; index < a.Length; ++index)
            result[index] = a[index];
          int target = a.Length;
          for (int index = 0; index < length; ++index)
          {
            result[target] = b[index];
            ++target;
          }
          return result;
        }
    }
}
