/*
 * Reads a file one byte at a time and emits a record for each separator-terminated line. After
 * each byte is appended to the pending buffer, IndexOf checks whether the buffer now ends with the
 * separator in the chosen encoding. If it does, SubString cuts the separator off, the line is
 * output with its 1-based number and the buffer starts over. What is left at end of file is
 * emitted as a final record, and the reader is closed in the finally block.
 */
using System;
using System.IO;

namespace QueryEngine
{
	///<summary>Reads a text file and pushes the data out line by line.</summary>
    internal class ReadLines : IValueReader
	{
		public string GetDescription()
		{

			string method = 	"<rsb:info desc='Reads a text file and pushes the data out.'>" + 
								"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
								"<input name=file desc='The name of the file to read.' required=true/>" +
								"<input name=separator desc='The separator of the file' default='\n' />" +
								"<input name=encoding desc='The encoding of the file.' default='UTF-8' />" +
								"<output name=line desc='The line number of the file.'/>" +
								"<output name=data desc='The file data.'/>" +
							"</rsb:info>";

			return method;
		}

		public void Execute(IHostContext settings)
		{
			IRemoteFileSystem fileService = (FileServiceProvider)settings.GetObject("file.service");

			string path;
			try
			{
				path = OperationHelpers.ByteArrayToString(settings.GetRaw(settings.GetText("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new MetadataException("file:readLine", OperationHelpers.ExceptionMessage(e));
			}

			string fileName;
			string sep = "\n";
			IFileStream fileReader = null;

			string encoding = "";
			try {
				fileName = fileService.GetFileName(path);

				fileReader = (IFileStream) fileService.OpenRead(path, "r", false);

				sep = settings.GetText("separator");

				encoding = (settings.GetText("encoding") ?? "UTF-8").ToUpper();

				int line = 1;
				int bytesRead;
				byte[] b = new byte[1];
				byte[] result = new byte[0];
				while ((bytesRead = fileReader.Read(b)) != -1)
				{
					result = Append(result, b);
					// The separator is encoded on each call in the same encoding as the file, so a
					// multi-byte separator matches only once its last byte has been read.
					int index = IndexOf(result, sep, encoding);
					if (index != -1) 
					{
						settings.SetText("data", OperationHelpers.BytesToString(SubString(result, index), encoding));
						settings.SetText("line", line + "");
						settings.AddText("File read.", "File data for " + fileName);

						// Clearing the buffer makes the next line start with the byte after the
						// separator.
						result = new byte[0];
						line++;
					}
				}

				// The part after the last separator becomes one more record, so a file that ends
				// with a separator yields a final empty line.
				settings.SetText("data", OperationHelpers.BytesToString(result, encoding));
				settings.SetText("line", line + "");
				settings.AddText("File read.", "File data for " + fileName);

			}
			catch (IOException e)
			{
				throw new MetadataException("file:read", OperationHelpers.ExceptionMessage(e));
			}
			finally
			{
				// Errors from Close are ignored, so they cannot replace an exception thrown while
				// reading.
				try {
					if (fileReader != null) 
					{
						fileReader.Close();
					}
				} catch (Exception) {}
			}
		}

		/// <summary>
		/// Compares the tail of source with the separator bytes, starting from the last byte and
		/// moving backwards. A match returns the length of the part before the separator; for the
		/// buffer "ab\n" and the separator "\n" it returns 2. A mismatch, or a buffer shorter than
		/// the separator, returns -1.
		/// </summary>
		private int IndexOf(byte[] source, String separatorStr, String encodingName)
		{
			System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(encodingName);
			byte[] separator = encoding.GetBytes(separatorStr);

			int sepPos = -1;
			int resPos = 0;
			sepPos = separator.Length - 1;
			resPos = source.Length - 1;
			while (sepPos >= 0 && resPos >= 0) 
			{
				if (separator[sepPos] != source[resPos]) 
				{
					return -1;
				}
				sepPos--;
				resPos--;
			}

			if (sepPos == -1) 
			{
				return resPos + 1;
			} 
			else if (resPos == -1)
			{
				return -1;
			}

			return -1;
		}

		/// <summary>
		/// Grows the buffer by copying, like ReadFile's Append, but always takes all of b, which
		/// here is the single byte just read.
		/// </summary>
		private byte[] Append(byte[] result, byte[] b)
		{
			byte[] newResult = new byte[result.Length + b.Length];

			for (int i = 0; i < result.Length; i++)
			{
				newResult[i] = result[i];
			}

			for (int j = result.Length, i = 0; j < newResult.Length; j++, i++)
			{
				newResult[j] = b[i];
			}

			return newResult;
		}

		/// <summary>
		/// Returns the first pos bytes, which drops the separator found at pos.
		/// </summary>
		private byte[] SubString(byte[] b, int pos)
		{
			byte[] temp = new byte[pos];

			for (int i = 0; i < temp.Length; i++)
			{
				temp[i] = b[i];
			}

			return temp;
		}

	}
}
