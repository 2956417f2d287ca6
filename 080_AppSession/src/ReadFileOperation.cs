/*
 * Reads a whole file into memory, decodes it with the requested encoding, and returns it as a
 * single data value. Execute converts the name and gets a canonical form from Kf for the summary
 * line. It then pulls chunks through Hb into a 2046-byte buffer, which Append copies onto a
 * growing array. Finally it decodes the bytes with OperationHelpers.h and calls Ks on the stream.
 */
using System;
using System.IO;

namespace App.Session
{
	class ReadFileOperation : IPrimaryConnector
	{
		public string Describe()
		{
			string _metadata = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return _metadata;
		}

		public void Execute(CommandContext request) {
			FileSystemProvider myService = (ServiceCastTarget)request.Hl("file.service");
			string fname;
			try {
				fname = OperationHelpers.S(request.HI(request.HJ("file")), "utf-8");
			}
            catch (System.Exception ex)
            {
				throw new ConnectorException("file:read", OperationHelpers.N(ex));
			}
			string fnameCanon;
			string fdata = "";
			string fenc = null;
			try {
				fnameCanon = myService.Kf(fname);
				// The encoding defaults to UTF-8 and is upper-cased before it reaches h.
				fenc = (request.HJ("encoding") ?? "UTF-8").ToUpper();
				RequestStream myBS = (RequestStream)myService.f(fname, "r", false);
				int numread;
				byte[] buff = new byte[0];
				byte[] totalbuff = new byte[2046];
				// The loop ends only when Hb returns a negative count; each pass keeps exactly
				// numread bytes of the reused buffer.
				while ((numread = myBS.Hb(totalbuff)) > -1)
				{
					buff = Append(buff, totalbuff, numread);
				}
				fdata = OperationHelpers.h(buff, fenc);
				myBS.Ks();
			}
            catch (System.IO.IOException ex)
            {
				throw new ConnectorException("file:read", OperationHelpers.N(ex));
			}
			request.ee("data", fdata);
			request.er("File read.", "File data for " + fnameCanon);
		}

		/// <summary>
		/// Each call allocates a new array and copies both parts, so earlier bytes are copied again
		/// every time; e.g. three full chunks copy 2046, 4092 and 6138 bytes in turn.
		/// </summary>
		private byte[] Append(byte[] buff, byte[] totalbuff, int numread) {
			byte[] buffTemp = new byte[buff.Length + numread];
			for (int i = 0 ; i < buff.Length ; i++) {
				buffTemp[i] = buff[i];
			}
			for (int i = buff.Length, j = 0 ; j < numread ; i++, j++) {
				buffTemp[i] = totalbuff[j];
			}
			return buffTemp;
		}
	}
}
