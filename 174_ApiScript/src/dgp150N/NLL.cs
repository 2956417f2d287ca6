/*
 * Reads a whole file and outputs its decoded text as one data record. Yb resolves the path, opens
 * a reader through the file service, and gathers the bytes chunk by chunk with AppendBytes. It
 * then decodes them with the chosen encoding, which defaults to UTF-8, and closes the reader.
 * IOExceptions are rethrown as NaQ errors tagged file:read.
 */
using System;
using System.IO;
using dgp129N;

namespace dgp150N
{
	internal class NLL : dgp129N.CW
	{
		public string cq()
		{
			string text = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return text;
		}

		public void Yb(dgp134N.NaF context)
		{
			dgp129N.NrC fileService = (dgp129N.NrL)context.gT("file.service");
			string path;
			try
			{
				path = dgp129N.NLW.J(context.gf(context.gK("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new dgp129N.NaQ("file:read", dgp129N.NLW.F(ex));
			}
			string fileName;
			string data = "";
			string encoding = null;
			try
			{
				fileName = fileService.RE(path);
				encoding = (context.gK("encoding") ?? "UTF-8").ToUpper();
				dgp129N.Nkd reader = (dgp129N.Nkd)fileService.b(path, "r", false);
				byte[] content = new byte[0];
				// Reading stops only when gn returns a negative count. Each chunk adds count
				// bytes, not the full buffer length.
				byte[] buffer = new byte[2046];
				int count;
				while ((count = reader.gn(buffer)) > -1)
				{
					content = this.AppendBytes(content, buffer, count);
				}
				// Decoding happens once, after every chunk is joined, so a multi-byte character
				// split across two chunks still decodes whole.
				data = dgp129N.NLW.A(content, encoding);
				reader.Rq();
			}
			catch (IOException ex2)
			{
				throw new dgp129N.NaQ("file:read", dgp129N.NLW.F(ex2));
			}
			context.cP("data", data);
			context.cn("File read.", "File data for " + fileName);
		}

		/// <summary>
		/// Returns a new array holding existing followed by the first count bytes of buffer. For
		/// example, 3 existing bytes and a count of 2 give a 5-byte array.
		/// </summary>
		private byte[] AppendBytes(byte[] existing, byte[] buffer, int count)
		{
			byte[] array = new byte[existing.Length + count];
			for (int i = 0; i < existing.Length; i++)
			{
				array[i] = existing[i];
			}
			int num = existing.Length;
			for (int i = 0; i < count; i++)
			{
				array[num] = buffer[i];
				num++;
			}
			return array;
		}
	}
}
