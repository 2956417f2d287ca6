/*
 * Reads a whole file through the file service into one byte array in 2046-byte chunks. It decodes
 * the bytes with the requested encoding, or UTF-8 if none is given, and outputs them as a single
 * data row. Opening, reading or decoding failures that raise IOException become OfxException
 * tagged "file:read".
 */
using System;		 // for Exception
using System.IO;

namespace OfxRequests
{
    /// <summary>
    /// Read.
    /// </summary>
	class ReadFileOperation: IProcedure
    {
        /// <summary>
        /// Root tag of Read.
        /// </summary>
        /// <returns>The info.</returns>
        public virtual string DescribeXml()
		{
			string s = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
					   "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
					   "<input name=file desc='The name of the file to read.' required=true/>" +
					   "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
					   "<output name=data desc='The file data.'/>" +
					   "</rsb:info>";

			return s;
		}

        /// <summary>
        /// For Read.
        /// </summary>
        /// <param name="context">The procedure context to act on.</param>
        public virtual void Run(ProcedureContext context)
		{
			byte[] bt2write = new byte[0];
			byte[] buf = new byte[2046];
			int len;

			IExtendedFileService fileServ = (FileServiceClient)context.JD("file.service");

			string strFileNoSlash;

			try
			{
				strFileNoSlash = OperationHelper.H(context.Jb(context.JK("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OfxException("file:read", OperationHelper.j(e));
			}

			string strFile;
			string strData = "";
			string strEncoding = null;

			try
			{
				strFile = fileServ.xU(strFileNoSlash);
				// The encoding name is upper-cased. UTF-8 is used when no encoding input is given.
				strEncoding = (context.JK("encoding") ?? "UTF-8").ToUpper();

				ByteStream f = (ByteStream)fileServ.rp(strFileNoSlash, "r", false);
				// Reads until JF returns a negative value. A return of 0 appends nothing and the
				// loop goes on.
				while ((len = f.JF(buf)) > -1)
				{
					bt2write = AppendBytes(bt2write, buf, len);
				}
				strData = OperationHelper.d(bt2write, strEncoding);
				f.Jr();
			}
			catch (IOException e)
			{
				throw new OfxException("file:read", OperationHelper.j(e));
			}

			context.hi("data", strData);
			context.ht("File read.", "File data for " + strFile);
		}

		/// <summary>
		/// Builds a new array holding the old bytes plus the first len2Add bytes of bt2add.
		/// Example: 10 held bytes plus len2Add 5 gives a 15-byte array. Every call copies
		/// everything again, so total work grows with the square of the chunk count. len2Add must
		/// not exceed bt2add.Length.
		/// </summary>
		private byte[] AppendBytes(byte[] bt2write, byte[] bt2add, int len2Add) {
			// prep for new bytes
			byte[] newBytes = new byte[bt2write.Length + len2Add];
			int c;
			for (c = 0; c < bt2write.Length; c++)
			{
				newBytes[c] = bt2write[c];
			}
			c = bt2write.Length;
			for (int i = 0; i < len2Add; i++)
			{
				newBytes[c] = bt2add[i];
				c++;
			}
			return newBytes;
		}
    }
}
