/*
 * Reads a file one byte at a time and emits data and line outputs for each separator-terminated
 * line. One more pair is emitted for whatever follows the last separator. Each byte is appended to
 * the current line, and FindSeparator tests whether the line now ends with the encoded separator.
 * On a match, the bytes before the separator are decoded and emitted with the line number, and the
 * line restarts empty.
 */
using System;
using System.IO;
namespace App.Labels
{
	internal class ReadLineCommand : ICommandDefinition
	{
		public string Describe()
		{
			string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
			return info;
		}
		public void Execute(ConnectorContext context)
		{
			IFileService fileService = (FileSystemService)context.sz("file.service");
			string path;
			try
			{
				path = ConnectorHelpers.T(context.sA(context.sr("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new ConnectorException("file:readLine", ConnectorHelpers.c(ex));
			}
			string fileName;
			string separator = "\n";
			ByteStream stream = null;
			string encoding = "";
			try
			{
				fileName = fileService.sv(path);
				stream = (ByteStream)fileService.Ks(path, "r", false);
				separator = context.sr("separator");
				encoding = (context.sr("encoding") ?? "UTF-8").ToUpper();
				int lineNumber = 1;
				byte[] nextByte = new byte[1];
				byte[] line = new byte[0];
				while (stream.sQ(nextByte) != -1)
				{
					line = AppendBytes(line, nextByte);
					int separatorIndex = FindSeparator(line, separator, encoding);
					if (separatorIndex != -1)
					{
						context.vs("data", ConnectorHelpers.k(TakeBytes(line, separatorIndex), encoding));
						context.vs("line", lineNumber.ToString());
						context.vo("File read.", "File data for " + fileName);
						line = new byte[0];
						lineNumber++;
					}
				}
				// The stream is closed and nulled before the final output, so the finally block
				// does not close it again. The final output is written even when the remaining
				// line is empty, so a file ending in the separator yields a last empty line.
				stream.sF();
				stream = null;
				context.vs("data", ConnectorHelpers.k(line, encoding));
				context.vs("line", lineNumber.ToString());
				context.vo("File read.", "File data for " + fileName);
			}
			catch (System.IO.IOException ex)
			{
				throw new ConnectorException("file:read", ConnectorHelpers.c(ex));
			}
			finally
			{
				// Reached with a non-null stream only when an exception left it open.
				if (stream != null)
				{
					stream.sF();
				}
			}
		}
		/// <summary>
		/// The separator is encoded in the file encoding; for "\r\n" on "ab\r\n"
		/// this returns 2.
		/// </summary>
		private int FindSeparator(byte[] data, string separator, string encodingName)
		{
			// The encoding name is resolved on every call. Bytes are compared backwards from the
			// end of both arrays, and the start index is returned only when every separator byte
			// matched. Data shorter than the separator gives -1, and an empty separator gives
			// data.Length.
			System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
			byte[] separatorBytes = encoding.GetBytes(separator);
			int separatorIndex = separatorBytes.Length - 1;
			int dataIndex = data.Length - 1;
			while (separatorIndex >= 0 && dataIndex >= 0)
			{
				if (separatorBytes[separatorIndex] != data[dataIndex])
				{
					return -1;
				}
				separatorIndex--;
				dataIndex--;
			}
			if (separatorIndex == -1)
			{
				return dataIndex + 1;
			}
			return -1;
		}
		private byte[] AppendBytes(byte[] first, byte[] second)
		{
			// Called with a one-byte second array, so each call grows the line by one byte.
			byte[] result = new byte[first.Length + second.Length];
			int position = 0;
			for (; position < first.Length; position++)
			{
				result[position] = first[position];
			}
			for (int index = 0; position < result.Length; index++)
			{
				result[position] = second[index];
				position++;
			}
			return result;
		}
		private byte[] TakeBytes(byte[] data, int count)
		{
			// Keeps the first count bytes, which drops the separator at the end of the line.
			byte[] result = new byte[count];
			for (int index = 0; index < result.Length; index++)
			{
				result[index] = data[index];
			}
			return result;
		}
	}
}
