/*
 * Command that reads a text file and pushes one output record per line or per separator-delimited
 * segment, each with its text and 1-based line number. Execute resolves the file path from the
 * request and opens the file through the file service. It then reads with TextReader.ReadLine when
 * the separator is a newline form, and otherwise scans chunks for a custom separator. PushLine
 * sets the data and line outputs before pushing, and the stream is closed in all cases with close
 * errors ignored.
 */
using System;
using System.IO;

namespace QueryEngine
{
    /// <summary>Read a file by line</summary>
    internal class FileReadLinesService : ICommand
    {
        public String GetDescriptor()
        {
            // Descriptor advertising inputs file, separator and encoding and outputs line and
            // data. The separator defaults to a newline and the encoding to UTF-8.
            String info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.vendor.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></rsb:info>";

            return info;
        }

        /// <summary>Read a file by line</summary>
        public void Execute(RequestContext2 context)
        {
            IFileProvider fileSvc = (FileService) context.GetService("file.service");
            String file;
            try
            {
                // The request's file attribute is mapped to a path and URL-decoded as UTF-8. Any
                // failure becomes a SinkException tagged file:readLine.
                file = CommandUtil.DecodeUrl(context.MapPath(context.GetAttribute("file")), "utf-8");
            }
            catch (Exception e)
            {
                throw new SinkException("file:readLine", CommandUtil.GetMessage(e));
            }

            String fileName;
            IByteStream f = null;
            String separator;
            int lineNumber;
            System.IO.TextReader reader;
            String eachLine;
            TextBuilder ct;
            char[] cbuf;
            int nch;
            int idx1;
            int idx2;

            try
            {
                // A missing or empty separator falls back to a single newline.
                separator = StringUtil.IfEmpty(context.GetAttribute("separator"), "\n");
                fileName = fileSvc.GetFileName(file);
                f = (IByteStream) fileSvc.OpenRead(file, "r", false);
                lineNumber = 1;
                // The encoding name is upper-cased, with UTF-8 used when none is given.
                reader = Helpers.CreateReader(f, StringUtil.IfEmpty(context.GetAttribute("encoding"), "UTF-8").ToUpper());
                // All three newline separators take this branch, and ReadLine splits on \n, \r and
                // \r\n alike. So choosing one does not limit which line endings are recognised.
                if ((StringUtil.AreEqual("\n", separator) || StringUtil.AreEqual("\r", separator) || StringUtil.AreEqual("\r\n", separator)))
                    while ((eachLine = reader.ReadLine()) != null)
                        FileReadLinesService.PushLine(context, eachLine, lineNumber++, fileName);
                else
                {
                    ct = new TextBuilder();
                    // Chunks of up to 204800 characters are appended to ct, which carries
                    // unconsumed text from one read to the next.
                    cbuf = new System.Char[204800];
                    while ((nch = reader.Read(cbuf, 0, cbuf.Length)) > 0)
                    {
                        ct.Append(cbuf, 0, nch);

                        // idx1 is the search position and idx2 the start of the current segment.
                        // Both restart at 0 because ct now begins with the carried-over remainder,
                        // so a separator split across two chunks is still found.
                        idx1 = 0; idx2 = 0;
                        while ((idx1 = ct.IndexOf(separator, idx1)) >= 0)
                        {
                            FileReadLinesService.PushLine(context, StringUtil2.Substring(ct, idx2, idx1), lineNumber++, fileName);
                            idx1 = idx2 = idx1 + separator.Length;
                        }

                        // Text after the last separator is kept as the new ct. If no separator was
                        // found, ct simply grows with the next chunk.
                        if (idx2 > 0)
                            ct = new TextBuilder(StringUtil2.Substring(ct, idx2));
                    }

                    // Always pushes the remainder, so input ending in the separator yields a final
                    // empty record: a;b; gives a, b and an empty third line.
                    FileReadLinesService.PushLine(context, ct.ToString(), lineNumber++, fileName);
                }
            }
            catch (IOException e)
            {
                // Only IOException is converted here, tagged file:read; other exceptions pass
                // through unchanged.
                throw new SinkException("file:read", CommandUtil.GetMessage(e));
            }
            finally
            {
                try
                {
                    // Errors from Close are swallowed so they do not replace the outcome of the
                    // read.
                    if ((f != null))
                        f.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Both outputs must be set before Push, because each Push emits the current outputs as one
        /// record.
        /// </summary>
        private static void PushLine(RequestContext2 context, String data, int line, String fileName)
        {
            context.SetOutput("data", data);
            context.SetOutput("line", line.ToString());
            context.Push("File read.", "File data for " + fileName);
        }
    }
}
