/*
 * Reads a whole file into the "data" output. Execute decodes the file path, opens the file through
 * the file service, and reads it in 2046-byte chunks that Append joins into one array. It converts
 * the bytes to text with the requested encoding, "UTF-8" by default, and emits one result record
 * with the file name.
 */
using System;
using System.IO;

namespace QueryEngine
{
	///<summary>Reads a text file and pushes the data out.</summary>
    internal class ReadFile : IValueReader
	{
		public string GetDescription()
		{

			string method = 	"<rsb:info desc='Reads a text file and pushes the data out.'>" + 
								"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
								"<input name=file desc='The name of the file to read.' required=true/>" +
								"<input name=encoding desc='The encoding of the file.' default='UTF-8' />" +
								"<output name=data desc='The file data.'/>" +
							"</rsb:info>";

			return method;
		}

		public void Execute(IHostContext settings)
		{
			IFileSystem fileService = (FileServiceProvider)settings.GetObject("file.service");

			string path;
			try
			{
				path = OperationHelpers.ByteArrayToString(settings.GetRaw(settings.GetText("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new MetadataException("file:read", OperationHelpers.ExceptionMessage(e));
			}

			string fileName;
			string data = "";

			string encoding = null;
			try
			{
				fileName = fileService.GetFileName(path);

				// The encoding name is upper-cased before use, and a missing input falls back to
				// UTF-8.
				encoding = (settings.GetText("encoding") ?? "UTF-8").ToUpper();
				IFileStream fileReader = (IFileStream)fileService.OpenRead(path, "r", false);
				int bytesRead;
				byte[] result = new byte[0];
				byte[] b = new byte[2046];
				// Reading continues until Read returns a negative count. Each pass copies only the
				// bytes actually read, so a short last chunk adds no stale bytes from the buffer.
				while ((bytesRead = fileReader.Read(b)) > -1)
				{
					result = Append(result, b, bytesRead);
				}
				data = OperationHelpers.BytesToString(result, encoding);

				fileReader.Close();
			}
			catch (IOException e)
			{
				throw new MetadataException("file:read", OperationHelpers.ExceptionMessage(e));
			}


			settings.SetText("data", data);
			settings.AddText("File read.", "File data for " + fileName);
		}

		/// <summary>
		/// Returns a new array holding all of result followed by the first bytes of b; for a 3-byte
		/// result and bytes = 2 the new array has 5 bytes. Each call copies everything read so far.
		/// </summary>
		private byte[] Append(byte[] result, byte[] b, int bytes)
		{
			byte[] newResult = new byte[result.Length + bytes];

			for (int i = 0; i < result.Length; i++)
			{
				newResult[i] = result[i];
			}

			for (int j = result.Length, i = 0; i < bytes; j++, i++)
			{
				newResult[j] = b[i];
			}

			return newResult;
		}

	}
}
