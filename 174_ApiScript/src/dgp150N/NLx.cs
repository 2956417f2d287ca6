using System;
using System.IO;
using System.Text;
using dgp129N;

namespace dgp150N
{
	internal class NLx : dgp129N.CW
	{
		public string cq()
		{
			string text = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
			return text;
		}

		public void Yb(dgp134N.NaF context)
		{
			dgp129N.NrH fileService = (dgp129N.NrL)context.gT("file.service");
			string path;
			try
			{
				path = dgp129N.NLW.J(context.gf(context.gK("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new dgp129N.NaQ("file:readLine", dgp129N.NLW.F(ex));
			}
			string fileName;
			// The default newline is replaced by the separator input once the reader has opened.
			string separator = "\n";
			dgp129N.Nkd reader = null;
			string encoding = "";
			try
			{
				fileName = fileService.RE(path);
				reader = (dgp129N.Nkd)fileService.b(path, "r", false);
				separator = context.gK("separator");
				encoding = (context.gK("encoding") ?? "UTF-8").ToUpper();
				int read;
				int lineNumber = 1;
				byte[] buffer = new byte[1];
				byte[] pending = new byte[0];
				while ((read = reader.gn(buffer)) != -1)
				{
					pending = this.Append(pending, buffer);
					int separatorIndex = this.FindSeparator(pending, separator, encoding);
					bool flag = separatorIndex != -1;
					if (flag)
					{
						// Take keeps only the bytes before the separator, so the separator never
						// appears in data.
						context.cP("data", dgp129N.NLW.A(this.Take(pending, separatorIndex), encoding));
						context.cP("line", lineNumber.ToString());
						context.cn("File read.", "File data for " + fileName);
						pending = new byte[0];
						lineNumber++;
					}
				}
				reader.Rq();
				// The reader is set to null after closing so that the finally block does not close
				// it again. The finally block closes it only when an exception leaves early.
				reader = null;
				context.cP("data", dgp129N.NLW.A(pending, encoding));
				context.cP("line", lineNumber.ToString());
				context.cn("File read.", "File data for " + fileName);
			}
			catch (IOException ex2)
			{
				throw new dgp129N.NaQ("file:read", dgp129N.NLW.F(ex2));
			}
			finally
			{
				if (reader != null)
				{
					reader.Rq();
				}
			}
		}

		/// <summary>
		/// Checks whether data ends with the bytes of separator in the file's encoding.
		/// Returns the index where the separator starts, or -1. For example, data
		/// "ab\r\n" with "\r\n" gives 2. Data shorter than the separator gives -1.
		/// </summary>
		private int FindSeparator(byte[] data, string separator, string encodingName)
		{
			byte[] bytes = System.Text.Encoding.GetEncoding(encodingName).GetBytes(separator);
			int i = bytes.Length - 1;
			int j;
			// The separator bytes and the data are compared from their last bytes backward. The
			// first mismatch returns -1 at once.
			for (j = data.Length - 1; j >= 0 && i >= 0; j--)
			{
				bool flag = bytes[i] != data[j];
				if (flag)
				{
					return -1;
				}
				i--;
			}
			bool flag2 = i == -1;
			int result;
			if (flag2)
			{
				result = j + 1;
			}
			else
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Returns a new array holding existing followed by all of buffer. Each call copies the
		/// whole pending line again.
		/// </summary>
		private byte[] Append(byte[] existing, byte[] buffer)
		{
			byte[] array = new byte[existing.Length + buffer.Length];
			for (int i = 0; i < existing.Length; i++)
			{
				array[i] = existing[i];
			}
			int num = existing.Length;
			for (int i = 0; i < buffer.Length; i++)
			{
				array[num] = buffer[i];
				num++;
			}
			return array;
		}

		/// <summary>
		/// Copies the first length bytes. A length of 0, when the separator opens the buffer, gives
		/// an empty array.
		/// </summary>
		private byte[] Take(byte[] data, int length)
		{
			byte[] array = new byte[length];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = data[i];
			}
			return array;
		}
	}
}
