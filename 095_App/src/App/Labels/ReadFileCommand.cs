/*
 * Reads a whole file through the file service into a single "data" output, decoding the bytes with
 * the encoding input. Errors decoding the path input and IOExceptions while reading both become a
 * ConnectorException tagged "file:read".
 */
using System;
using System.IO;
namespace App.Labels
{
	internal class ReadFileCommand : ICommandDefinition
	{
		public string Describe()
		{
			string info = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return info;
		}
		public void Execute(ConnectorContext context)
		{
			IFileAccessor fileAccessor = (FileSystemService)context.sz("file.service");
			string path;
			try
			{
				path = ConnectorHelpers.T(context.sA(context.sr("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new ConnectorException("file:read", ConnectorHelpers.c(ex));
			}
			string fileName;
			string data = "";
			string encoding = null;
			try
			{
				fileName = fileAccessor.sv(path);
				// The encoding is upper-cased; a missing encoding input means UTF-8.
				encoding = (context.sr("encoding") ?? "UTF-8").ToUpper();
				ByteStream stream = (ByteStream)fileAccessor.Ks(path, "r", false);
				int count;
				byte[] content = new byte[0];
				byte[] buffer = new byte[2046];
				// Reads into a 2046-byte buffer until sQ returns -1. Each pass appends count
				// bytes, so a count of 0 leaves content unchanged.
				while ((count = stream.sQ(buffer)) > -1)
				{
					content = Append(content, buffer, count);
				}
				data = ConnectorHelpers.k(content, encoding);
				stream.sF();
			}
			catch (System.IO.IOException ex)
			{
				throw new ConnectorException("file:read", ConnectorHelpers.c(ex));
			}
			context.vs("data", data);
			context.vo("File read.", "File data for " + fileName);
		}
		/// <summary>
		/// Returns a new array of content.Length + count bytes: the old content followed by the
		/// first count bytes of buffer. Example: 3 bytes of content and count 2 give 5 bytes.
		/// </summary>
		private byte[] Append(byte[] content, byte[] buffer, int count)
		{
			byte[] result = new byte[content.Length + count];
			for (int index = 0; index < content.Length; index++)
			{
				result[index] = content[index];
			}
			int position = content.Length;
			for (int index = 0; index < count; index++)
			{
				result[position] = buffer[index];
				position++;
			}
			return result;
		}
	}
}
