/*
 * Reads a whole file into one string in the requested encoding and emits it as "data" in a single
 * row. The loop reads up to 2046 bytes at a time and keeps only the bytes actually read, stopping
 * once Read returns -1.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cpo160t
{
	class INk : IExecuteWithLogging
	{
		public string GetSchemaXML()
		{
			string schema = "<rsb:info desc='Reads a text file and pushes the data out.'>"
				+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=file desc='The name of the file to read.' required=true/>"
				+ "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />"
				+ "<output name=data desc='The file data.'/>"
				+ "</rsb:info>";

			return schema;
		}

		public void ExecuteWithLogging(IRSBResult result)
		{
			IBasicFile newFileService = (BasicFileService)result.GetService("file.service");

			string filePath;

			try
			{
				filePath = RSBUtils.DecodeValue(result.MapPath(result.GetInputParam("file")), "utf-8");
			}
			catch (System.Exception e)
			{
				throw new RSBException("file:read", RSBUtils.GetErrMsg(e));
			}

			string normPath;
			string text = "";
			string encoding = null;

			try
			{
				normPath = newFileService.NormalizePath(filePath);
				encoding = (result.GetInputParam("encoding") ?? "UTF-8").ToUpper();

				IBasicFileOutputStream output = (IBasicFileOutputStream)newFileService.OpenFile(filePath, "r", false);

				int read;
				byte[] all = new byte[0];
				byte[] buf = new byte[2046];

				// A read of 0 bytes does not end the loop; only a negative result does.
				while ((read = output.Read(buf)) > -1)
				{
					all = Combine(all, buf, read);
				}

				text = RSBUtils.ConstructString(all, encoding);
				output.CloseFile();
			}
			catch (System.IO.IOException e)
			{
				throw new RSBException("file:read", RSBUtils.GetErrMsg(e));
			}

			result.SetOutputParam("data", text);
			result.SendResults("File read.", "File data for " + normPath);
		}
		/// <summary>
		/// Returns a new array of first followed by the first max bytes of second; for example, 3
		/// bytes and max 2 give 5 bytes. Each call copies everything read so far.
		/// </summary>
		private byte[] Combine(byte[] first, byte[] second, int max)
		{
			byte[] combined = new byte[first.Length + max];

			for (int i = 0; i < first.Length; i++) 
			    combined[i] = first[i];

			for (int i = 0; i < max; i++) 
				combined[first.Length+i] = second[i];

			return combined;
		}
	}
}
