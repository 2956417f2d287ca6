/*
 * Splits a file into records at a separator and emits one data and line pair per record. Execute
 * reads the stream one byte at a time and appends each byte with JoinByte. After every byte, Index
 * checks whether the buffer now ends with the encoded separator. On a match, the bytes before the
 * separator are decoded and passed to ee and er, and the buffer starts over. Whatever remains when
 * the stream ends is emitted as one last record.
 */
using System;
using System.Data;
using System.IO;

namespace App.Session
{
	class ReadLineOperation : IPrimaryConnector
	{
		public string Describe()
		{
			string _metadata = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
				return _metadata;
		}


		public void Execute(CommandContext request) {
			FileService myService = (ServiceCastTarget)request.Hl("file.service");
			string fname;
			try {
				fname = OperationHelpers.S(request.HI(request.HJ("file")), "utf-8");
			}
            catch (System.Exception ex)
            {
				throw new ConnectorException("file:readLine", OperationHelpers.N(ex));
			}
			string fnameCanon; 
			string separator = "\n";
			RequestStream myBS = null;
			string fdata = "";
			string fenc;

			try {
				fnameCanon = myService.Kf(fname);
				myBS = (RequestStream)myService.f(fname, "r", false);
				separator = request.HJ("separator");
				fenc = (request.HJ("encoding") ?? "UTF-8").ToUpper();
				int numread;
				int line = 1;
				// A one-byte buffer lets the separator test run after every byte, so a multi-byte
				// separator is detected as soon as its last byte arrives.
				byte[] totalbuff = new byte[1];
				byte[] buff = new byte[0];
				while ((numread = myBS.Hb(totalbuff)) != -1)
				{
					buff = JoinByte(buff, totalbuff);
					// Index gives the offset where the trailing separator starts, and SplitByte
					// keeps only the bytes before it, so the separator never appears in data; e.g.
					// "ab\n" gives location 2 and data "ab".
					int location = Index(buff, separator, fenc);
					if (location != -1) {
						request.ee("data", OperationHelpers.h(SplitByte(buff, location), fenc));
						request.ee("line", line+"");
						request.er("File read.", "File data for " + fnameCanon);
						buff = new byte[0];
						line++;
					}
				}
				myBS.Ks();
				// Set to null after closing, so that the finally block does not call Ks a second
				// time.
				myBS = null;
				// Leftover bytes become one more record carrying the current line number; a file
				// that ends with the separator therefore yields a final empty data value.
				request.ee("data", OperationHelpers.h(buff, fenc));
				request.ee("line", line+"");
				request.er("File read.", "File data for " + fnameCanon);
			}
            catch (System.IO.IOException ex)
            {
				throw new ConnectorException("file:read", OperationHelpers.N(ex));
			}
			finally
			{
				if (myBS != null)
				{
					myBS.Ks();
				}
			}
		}


		/// <summary>
		/// Compares the encoded separator with the end of the buffer, walking backwards. It returns
		/// the offset where the separator begins, or -1 on any mismatch or when the buffer is
		/// shorter than the separator. E.g. source "ab\r\n" and separator "\r\n" match fully, ifind
		/// reaches -1 with isource at 1, and the result is 2.
		/// </summary>
		private int Index (byte[] source, string findvalue, string fenc) {
			// The encoding is looked up and the separator re-encoded on every call, which means
			// once per byte read.
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(fenc);
			byte[] findarr = enc.GetBytes(findvalue);
			int ifind = 0; 
			int isource = 0;
			ifind = findarr.Length - 1;
			isource = source.Length - 1;
			while ( ifind >= 0 && isource >= 0) {
				if (findarr[ifind] != source[isource]) {					
					return-1;
				}
				ifind--;
				isource--;
			}
			if (ifind == -1) {
				return isource+1;
			}
			else if (isource == -1) {
				return -1;
			}
			return -1;

		}
		private byte[] JoinByte(byte[] start, byte[] append) {
			byte[] newbytearr = new byte[start.Length + append.Length];
			int i;
			for (i = 0; i < start.Length; i++)
			{
				newbytearr[i] = start[i];
			}
			int j;
			// j restarts at 0 while i continues from the end of start, so the appended bytes land
			// directly after the existing ones.
			for (j = 0 ; i < newbytearr.Length; i++) {
				newbytearr[i] = append[j];
				j++;
			}
			return newbytearr;
		}

		private byte[] SplitByte(byte[] beforebyte, int newlength) {
			byte[] afterbyte = new byte[newlength];
			for (int i = 0 ; i < afterbyte.Length; i++) {
				afterbyte[i] = beforebyte[i];
			}
			return afterbyte;
		}
	}
}
