/*
 * Splits a file into rows on a separator string, one row per piece with its 1-based line number.
 * Bytes are read one at a time and appended to a buffer. After each byte, getIndex checks whether
 * the buffer ends with the separator's bytes in the chosen encoding; if so, the part before it is
 * decoded and pushed. Whatever remains after the last separator is pushed as a final row.
 */
using System;
using System.Text;
using System.IO;

namespace Records
{
	class ReadLineProcedure : IQueryHandler
	{
		public string GetSchema()
		{
			string _spec = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
			return _spec;
		}

		public void Execute(ExecutionContext connection)
		{
			IFileService service = (FileServiceImpl)connection.SB("file.service");
			string file;

			try
			{
				file = ProcedureHelpers.s(connection.SL(connection.ST("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new CryptoException("file:readLine", ProcedureHelpers.M(ex));
			}

			string _file;
			string separator = "\n";
			FileHandle fis = null;
			string _data = "";
			try
			{
				_file = service.Sd(file);
				fis = (FileHandle)service.V(file, "r", false);
				// The separator value replaces the "\n" set above. It is compared as bytes in the
				// file encoding, so a separator of several bytes is matched across several reads.
				separator = connection.ST("separator");
				// _data holds the upper-cased encoding name here, UTF-8 when none is given.
				_data = (connection.ST("encoding") ?? "UTF-8").ToUpper();
				int n;
				int line = 1;
				byte[] buf = new byte[1];
				byte[] cnt = new byte[0];

				while ((n = fis.Sg(buf)) != -1)
				{
					cnt = append(cnt, buf);

					int i = getIndex(cnt, separator, _data);

					if (i != -1)
					{
						connection.@if("data", ProcedureHelpers.r(getByteArrayOfLength(cnt, i), _data));
						connection.@if("line", line + "");
						connection.ij("File read.", "File data for " + _file);
						// The buffer restarts empty after each separator, so the separator bytes
						// never reach the output.
						cnt = new byte[0];
						line += 1;
					}
				}
				
				// Setting fis to null after RB keeps the finally block from calling RB a second
				// time; that block only acts when an exception left the handle open.
				fis.RB();
				fis = null;
				// The trailing piece is always pushed, with the next line number. For a file
				// ending in the separator its data is empty, e.g. "a\nb\n" gives a, b and an empty
				// third row.
				connection.@if("data", ProcedureHelpers.r(cnt, _data));
				connection.@if("line", line + "");
				connection.ij("File read.", "File data for " + _file);
			}
			catch (IOException IOExc)
			{
				throw new CryptoException("file:read", ProcedureHelpers.M(IOExc));
			}
			finally
			{
				if (fis != null)
				{
					fis.RB();
				}
			}
		}

		/// <summary>
		/// Checks whether result ends with the separator in the file encoding, and if so returns the
		/// length of the content before it. For example, "ab\r\n" with separator "\r\n" gives 2.
		/// Otherwise it returns -1, including when result is shorter than the separator.
		/// </summary>
		private int getIndex(byte[] result, string seperator, string encoding)
		{
			System.Text.Encoding e = Encoding.GetEncoding(encoding);
			byte[] sep = e.GetBytes(seperator);
			int i = -1, j = 0;
			i = (sep.Length) - 1;
			j = result.Length - 1;
			while (i >= 0 && j >= 0)
			{
				if (sep[i] == result[j])
				{
					i--;
					j--;
				}
				else
				{
					return -1;
				}
			}
			if (i == -1)
			{
				return j + 1;
			}
			else if (j == -1)
			{
				return -1;
			}
			return -1;
		}

		private byte[] append(byte[] e, byte[] f)
		{
			byte[] g = new byte[e.Length + f.Length];

			int i;
			for (i = 0; i < e.Length; i++)
				g[i] = e[i];

			for (int j = 0; j < f.Length; j++)
			{
				g[i] = f[j];
				i += 1;
			}
			return g;
		}

		/// <summary>
		/// Copies the first i bytes of cnt, where i is the length before the separator that
		/// getIndex returned.
		/// </summary>
		private byte[] getByteArrayOfLength(byte[] cnt, int i)
		{
			byte[] s = new byte[i];
			for (int j = 0; j < s.Length; j++)
				s[j] = cnt[j];

			return s;
		}
	} // class ReadLineProcedure
}
