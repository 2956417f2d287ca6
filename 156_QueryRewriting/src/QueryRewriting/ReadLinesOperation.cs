/*
 * Reads a text file and outputs one entry per line, numbered from 1, splitting on a separator that
 * may be any string. Newline separators use the reader's own line reading. Any other separator is
 * found by scanning a buffer filled in large chunks. The stream opened from the file service is
 * closed in the finally block in every case, and errors during closing are ignored.
 */
using System;
using System.IO;
using EvdeFen.Sql;

namespace QueryRewriting
{
	internal class ReadLinesOperation : IKeyProvider2
	{
		public string GetKeyText()
		{
			return "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file' default='\n' /><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=line desc='The line number of the file.'/><output name=data desc='The file data.'/></rsb:info>";
		}
		public void ApplyKey(RequestContext context)
		{
			IFileService fileService = (FileServiceProvider)context.Bd("file.service");
			string file;
			try
			{
				file = FileHelper.NormalizeEncoding(context.aM(context.aa("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw ExceptionConverter.ConvertToBase(ex);
			}
			StreamAdapter stream = null;
			try
			{
				try
				{
					string separator = StringUtil2.uX(context.aa("separator"), "\n");
					string fileName = fileService.aj(file);
					stream = (StreamAdapter)fileService.ov(file, "r", false);
					int line = 1;
					TextReader reader = ColumnKeyUtil.R(stream, (context.aa("encoding") ?? "UTF-8").ToUpper());
					// When the separator is "\n", "\r" or "\r\n", TextReader.ReadLine does the
					// splitting. ReadLine accepts all three line endings, whichever one was given.
					if (StringUtil2.uf("\n", separator) || StringUtil2.uf("\r", separator) || StringUtil2.uf("\r\n", separator))
					{
						string data;
						while ((data = reader.ReadLine()) != null)
						{
							PushLine(context, data, line, fileName);
							line++;
						}
					}
					else
					{
						TextBuilder buffer = new TextBuilder();
						// Reads go in chunks of 204800 chars. A line split across two chunks stays
						// in the buffer until its separator arrives.
						char[] chars = new char[204800];
						int count;
						while ((count = reader.Read(chars, 0, chars.Length)) > 0)
						{
							buffer.yy(chars, 0, count);
							int position = 0;
							int start = 0;
							// position jumps past each separator found, and start marks where the
							// next line begins. Example: with separator "||" found at 3, both move
							// to 5, and the next search starts there.
							while ((position = buffer.G(separator, position)) >= 0)
							{
								PushLine(context, StringHelper.t(buffer, start, position), line, fileName);
								position += separator.Length;
								start = position;
								line++;
							}
							// The buffer is rebuilt through StringHelper.c with start only when a
							// separator was found in this pass. Otherwise the text is kept and the
							// next chunk is appended after it.
							if (start > 0)
							{
								buffer = new TextBuilder(StringHelper.c(buffer, start));
							}
						}
						// Runs once after the read loop, so the final line is always pushed, even
						// when nothing follows the last separator.
						PushLine(context, buffer.ToString(), line, fileName);
					}
				}
				catch (System.IO.IOException ex)
				{
					throw ExceptionConverter.ConvertToBase(ex);
				}
			}
			finally
			{
				try
				{
					if (stream != null)
					{
						stream.CloseStream();
					}
				}
				catch (System.Exception)
				{
				}
			}
		}
		private static void PushLine(RequestContext context, string data, int line, string fileName)
		{
			context.rw("data", data);
			context.rw("line", line.ToString());
			context.ra("File read.", "File data for " + fileName);
		}
	}
}
