/*
 * Reads a text file through a one-byte buffer and outputs one row per separator-terminated
 * segment, then a final row for whatever follows the last separator. Each byte is appended to
 * lineBytes, and FindSeparator tests whether the buffer now ends with the separator. On a match,
 * Truncate cuts the separator off, the result goes through FileUtil.I with the encoding and is
 * written with its line number, and the buffer restarts empty.
 */
using System;
namespace Compression.Tables {
    internal class ReadLineOperation : IClusterOperation
    {
        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.schemas.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          IFileService fileService = (FileServiceImplementation) ctxt.hk("file.service");
          string filePath;
          try
          {
            filePath = FileUtil.L((string) ctxt.hb(ctxt.hS("file")), "utf-8");
          }
          catch (Exception ex)
          {
            throw new OperationException("file:readLine", FileUtil.V(ex));
          }
          string name;
          string sep = "\n";
          // stream is declared outside the try so the finally block can call wq on it; setting it
          // to null after the explicit wq keeps finally from calling wq a second time.
          IFileStream stream = (IFileStream) null;
          string encoding = "";
          try
          {
            name = fileService.wv(filePath);
            stream = (IFileStream) fileService.v(filePath, "r", false);
            sep = ctxt.hS("separator");
            // A missing encoding becomes UTF-8, and the upper-cased name is used both to encode
            // the separator and for FileUtil.I.
            encoding = (ctxt.hS("encoding") ?? "UTF-8").ToUpper();
            int read;
            int lineNumber = 1;
            byte[] buffer = new byte[1];
            byte[] lineBytes = new byte[0];
            // The whole one-byte buffer is appended on each pass, so the count returned by hD is
            // used only to test for -1.
            while ((read = stream.hD(buffer)) != -1)
            {
              lineBytes = this.Concat(lineBytes, buffer);
              if (FindSeparator(lineBytes, sep, encoding) != -1)
              {
                ctxt.YY("data", FileUtil.I(this.Truncate(lineBytes, this.FindSeparator(lineBytes, sep, encoding)), encoding));
                ctxt.YY("line", lineNumber.ToString());
                ctxt.YR("File read.", "File data for " + name);
                lineBytes = new byte[0];
                ++lineNumber;
              }
            }
            stream.wq();
            stream = null;
            // This trailing row is written even when lineBytes is empty, so a file ending in the
            // separator yields one extra empty data row.
            ctxt.YY("data", FileUtil.I(lineBytes, encoding));
            ctxt.YY("line", lineNumber.ToString());
            ctxt.YR("File read.", "File data for " + name);
          }
          catch (System.IO.IOException ex)
          {
            // IOExceptions from opening or reading are tagged file:read, while path errors above
            // are tagged file:readLine.
            throw new OperationException("file:read", FileUtil.V(ex));
          }
          finally
          {
            if (stream != null)
            {
              stream.wq();
            }
          }
        }

        /// <summary>
        /// Returns where sep starts if data ends with sep's bytes, otherwise -1. For data
        /// "ab\r\n" and sep "\r\n" it returns 2.
        /// </summary>
        private int FindSeparator(byte[] data, string sep, string encodingName)
        {
          // The separator is encoded in the file encoding.
          System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
          byte[] bytes = encoding.GetBytes(sep);
          int sepIndex = bytes.Length - 1;
          int dataIndex = data.Length - 1;
          // Bytes are compared from the end of both arrays; when data is shorter than the
          // separator, sepIndex stays above -1 and the result is -1.
          for (; sepIndex >= 0 && dataIndex >= 0; --dataIndex)
          {
            if ((int) bytes[sepIndex] != (int) data[dataIndex])
              return -1;
            --sepIndex;
          }
          if (sepIndex == -1)
            return dataIndex + 1;
          return dataIndex == -1 ? -1 : -1;
        }

        /// <summary>
        /// Returns a new array holding a's bytes followed by b's; neither input is changed.
        /// </summary>
        private byte[] Concat(byte[] a, byte[] b)
        {
          byte[] result = new byte[a.Length + b.Length];
          for (int index = 0; index < a.Length; ++index)
            result[index] = a[index];
          for (int index = 0; index < b.Length; ++index)
            result[a.Length + index] = b[index];
          return result;
        }

        /// <summary>
        /// Keeps the first limit bytes; a limit of 0 gives an empty array, as when the buffer is
        /// just the separator, for a blank line.
        /// </summary>
        private byte[] Truncate(byte[] data, int limit)
        {
          byte[] result = new byte[limit];
          for (int index = 0; index < result.Length; ++index)
            result[index] = data[index];
          return result;
        }
    }
}
