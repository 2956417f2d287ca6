/*
 * Reads a whole file through the file service into memory and writes it out as one data row.
 * Chunks of up to 2046 bytes are read, and the count bytes of each chunk are appended to a growing
 * array by AppendBytes. The full array is then passed to OperationHelper.j with the upper-cased
 * encoding name, which is UTF-8 when none is given.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class ReadFileOperation : ConnectorBase
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://ns.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			IFileAccess fileAccess = (FileService)context.pl("file.service");
			string path;
			try
			{
				path = OperationHelper.D(context.pf(context.pJ("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new MarketoException2("file:read", OperationHelper.e(ex));
			}
			string name;
			string data = "";
			string encoding = null;
			try
			{
				name = fileAccess.pC(path);
				encoding = (context.pJ("encoding") ?? "UTF-8").ToUpper();
				FileHandle handle = (FileHandle)fileAccess.Cp(path, "r", false);
				byte[] content = new byte[0];
				byte[] buffer = new byte[2046];
				int count;
				while ((count = handle.pB(buffer)) > -1)
				{
					content = this.AppendBytes(content, buffer, count);
				}
				data = OperationHelper.j(content, encoding);
				handle.pC();
			}
			catch (IOException ex)
			{
				throw new MarketoException2("file:read", OperationHelper.e(ex));
			}
			context.Sm("data", data);
			context.So("File read.", "File data for " + name);
		}
		private byte[] AppendBytes(byte[] existing, byte[] buffer, int count)
		{
			// Only the first count bytes of the buffer are used, so a short final read adds no
			// leftover bytes from an earlier chunk. For example, 3 existing bytes plus a count of
			// 2 give a 5-byte result.
			byte[] result = new byte[existing.Length + count];
			for (int i = 0; i < existing.Length; i++)
			{
				result[i] = existing[i];
			}
			int j = existing.Length;
			int k = 0;
			while (k < count)
			{
				result[j] = buffer[k];
				j++;
				k++;
			}
			return result;
		}
	}
}
