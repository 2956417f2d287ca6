/*
 * Reads a whole file into one data output, decoding its bytes with the requested encoding. Bytes
 * are read in 2046-byte chunks and joined with append; the result is then decoded and the handle
 * is passed to RB.
 */
using System;
using System.IO;

namespace Records
{
    class ReadFileProcedure : IQueryHandler
    {
		public string GetSchema()
		{
			string _spec = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return _spec;
		}

		public void Execute(ExecutionContext connection)
		{
			IFileAccess service = (FileServiceImpl)connection.SB("file.service");
			string file;

			try
			{
				file = ProcedureHelpers.s(connection.SL(connection.ST("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new CryptoException("file:read", ProcedureHelpers.M(ex));
			}

			string _file;
			string _data = "";
			string encoding = null;
			try
			{
				_file = service.Sd(file);
				// The encoding input is upper-cased before lookup. A missing input means UTF-8,
				// its schema default.
				encoding = (connection.ST("encoding") ?? "UTF-8").ToUpper();
				FileHandle fis = (FileHandle)service.V(file, "r", false);
				int nRead;
				byte[] cnt = new byte[0];
				byte[] buf = new byte[2046];
				// buf is reused, so only the first nRead bytes of each chunk are joined.
				while ((nRead = fis.Sg(buf)) > -1)
				{
					cnt = append(cnt, buf, nRead);
				}
				_data = ProcedureHelpers.r(cnt, encoding);
				fis.RB();
			}
			catch (IOException IOExc)
			{
				throw new CryptoException("file:read", ProcedureHelpers.M(IOExc));
			}

			connection.@if("data", _data);
			connection.ij("File read.", "File data for " + _file);
		}

		/// <summary>
		/// Returns a new array of e followed by the first length bytes of f, e.g. 3 bytes plus
		/// length 2 gives 5. Each call copies all earlier bytes again.
		/// </summary>
		private byte[] append(byte[] e, byte[] f, int length)
		{
			byte[] combined = new byte[e.Length + length];
			for (int t = 0; t < e.Length; t++)
				combined[t] = e[t];
			int k = e.Length;
			for (int s = 0; s < length; s++)
			{
				combined[k] = f[s];
				k += 1;
			}
			byte[] ret = combined;
			return ret;
		}
	} // class ReadFileProcedure
}
