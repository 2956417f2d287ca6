/*
 * Splits a file into records on a separator and writes one row per record with its data and a
 * 1-based line number. Bytes are read one at a time and appended to the current record. After each
 * byte, FindSeparator checks whether the record now ends with the separator in the chosen
 * encoding; if so, the bytes before it are emitted and the record restarts. Whatever remains at
 * the end is emitted as a final row, even when it is empty.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class ReadLineOperation : ConnectorBase
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://ns.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			IFileService fileService = (FileService)context.pl("file.service");
			string path;
			try
			{
				path = OperationHelper.D(context.pf(context.pJ("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new MarketoException2("file:readLine", OperationHelper.e(ex));
			}
			string name;
			// The default "\n" is replaced by the separator input, which is read after the Cp
			// call.
			string separator = "\n";
			FileHandle handle = null;
			string encoding = "";
			try
			{
				name = fileService.pC(path);
				handle = (FileHandle)fileService.Cp(path, "r", false);
				separator = context.pJ("separator");
				encoding = (context.pJ("encoding") ?? "UTF-8").ToUpper();
				int count;
				int lineNumber = 1;
				// A one-byte buffer lets a match be seen as soon as its last byte arrives.
				// Multi-byte separators still match, because the check runs over the end of the
				// whole record.
				byte[] buffer = new byte[1];
				byte[] line = new byte[0];
				while ((count = handle.pB(buffer)) != -1)
				{
					line = this.AppendBytes(line, buffer);
					int separatorIndex = this.FindSeparator(line, separator, encoding);
					if (separatorIndex != -1)
					{
						context.Sm("data", OperationHelper.j(this.TakeBytes(line, separatorIndex), encoding));
						context.Sm("line", "" + lineNumber);
						context.So("File read.", "File data for " + name);
						line = new byte[0];
						lineNumber++;
					}
				}
				handle.pC();
				// Set to null after pC so that the finally block does not call pC a second time.
				handle = null;
				context.Sm("data", OperationHelper.j(line, encoding));
				context.Sm("line", "" + lineNumber);
				context.So("File read.", "File data for " + name);
			}
			catch (IOException ex)
			{
				throw new MarketoException2("file:read", OperationHelper.e(ex));
			}
			finally
			{
				if (handle != null)
				{
					handle.pC();
				}
			}
		}
		/// <summary>
		/// Returns the index where the separator starts if the data ends with it, and -1 otherwise.
		/// The separator is encoded in the file's encoding. For example,
		/// data "ab\n" with separator "\n" returns 2.
		/// </summary>
		private int FindSeparator(byte[] data, string separator, string encodingName)
		{
			Encoding encoding = Encoding.GetEncoding(encodingName);
			byte[] bytes = encoding.GetBytes(separator);
			int separatorPos = -1;
			int dataPos = 0;
			separatorPos = bytes.Length - 1;
			dataPos = data.Length - 1;
			while (separatorPos >= 0 && dataPos >= 0)
			{
				if (bytes[separatorPos] != data[dataPos])
				{
					return -1;
				}
				separatorPos--;
				dataPos--;
			}
			// When every separator byte matched, dataPos sits just before the match. If the data
			// is shorter than the separator and all of its bytes matched, dataPos reaches -1 first
			// and the result is -1.
			if (separatorPos == -1)
			{
				return dataPos + 1;
			}
			if (dataPos == -1)
			{
				return -1;
			}
			return -1;
		}
		private byte[] AppendBytes(byte[] first, byte[] second)
		{
			byte[] result = new byte[first.Length + second.Length];
			int i = 0;
			while (i < first.Length)
			{
				result[i] = first[i];
				i++;
			}
			int j = 0;
			while (i < result.Length)
			{
				result[i] = second[j];
				i++;
				j++;
			}
			return result;
		}
		private byte[] TakeBytes(byte[] data, int length)
		{
			// Copies the first length bytes. Callers pass the separator's start index, so the
			// separator itself is dropped.
			byte[] result = new byte[length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = data[i];
			}
			return result;
		}
	}
}
