/*
 * Reads a file one byte at a time, splits it on a separator and pushes one row per piece with a
 * 1-based line number. After each byte, GetLastIndex checks whether the bytes gathered so far end
 * with the separator encoded in the chosen encoding. If they do, GetValidData cuts the separator
 * off and the piece is decoded and pushed. Whatever remains at end of file is pushed as a last
 * row.
 */
using System;		 // for Exception
using System.IO;

namespace OfxRequests
{
    /// <summary>
    /// ReadLine.
    /// </summary>
	class ReadLineOperation: IProcedure
    {
        /// <summary>
        /// Root tag of ReadLine.
        /// </summary>
        /// <returns>The info.</returns>
        public virtual string DescribeXml()
		{
			string s = "<rsb:info desc='Reads a text file and pushes the data out.'>" +
					   "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
					   "<input name=file desc='The name of the file to read.' required=true/>" +
					   "<input name=separator desc='The separator of the file.' default='\n' />" +
					   "<input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' />" +
					   "<output name=line desc='The Line number of the file'/>" +
					   "<output name=data desc='The file data.'/>" +
					   "</rsb:info>";

			return s;
		}

        /// <summary>
        /// For ReadLine.
        /// </summary>
        /// <param name="context">The procedure context to act on.</param>
        public virtual void Run(ProcedureContext context)
		{
			IFileService fileServ = (FileServiceClient)context.JD("file.service");
			string strFileNoSlash;

			try
			{
				strFileNoSlash = OperationHelper.H(context.Jb(context.JK("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OfxException("file:readLine", OperationHelper.j(e));
			}

			string strFile;
			string strSeperator = "\n";
			ByteStream fileToRead = null;
			string strEncoding = "";

			try
			{
				strFile = fileServ.xU(strFileNoSlash);
				fileToRead = (ByteStream)fileServ.rp(strFileNoSlash, "r", false);
				// Replaces the "\n" default above with the separator input.
				strSeperator = context.JK("separator");
				strEncoding = (context.JK("encoding") ?? "UTF-8").ToUpper();

				int len;
				int line = 1;
				// Each byte read also rebuilds lineData and re-encodes the separator in
				// GetLastIndex.
				byte[] buf = new byte[1]; // read one byte. reading 1 byte at a time.
				byte[] lineData = new byte[0];

				while ((len = fileToRead.JF(buf)) != -1)
				{
					lineData = AppendBytes(lineData, buf);

					// Example: separator "\r\n" in UTF-8 with lineData "ab\r\n" (4 bytes) gives
					// index 2, so "ab" is output.
					int index = GetLastIndex(lineData, strSeperator, strEncoding);
					// sep found
					if (index != -1)
					{
						context.hi("data", OperationHelper.d(GetValidData(lineData, index), strEncoding));
						context.hi("line", line.ToString());

						context.ht("File read.", "File data for " + strFile);

						// reset values for next loop
						lineData = new byte[0];
						// Clearing the buffer here means the next piece starts right after the
						// separator.
						line = line + 1;
					}
				}
				fileToRead.Jr();
				// Setting the field to null stops the finally block from closing the stream a
				// second time.
				fileToRead = null;

				context.hi("data", OperationHelper.d(lineData, strEncoding));
				context.hi("line", line.ToString());

				context.ht("File read.", "File data for " + strFile);
			}
			catch (IOException e)
			{
				throw new OfxException("file:read", OperationHelper.j(e));
			}
			finally
			{
				if (fileToRead != null)
				{
					fileToRead.Jr();
				}
			}
		}

		/// <summary>
		/// Compares separator and data from their ends backwards and returns where the separator
		/// starts in data, or -1. Example: sep "\n" and data [0x61, 0x0A] leaves index1 at -1 and
		/// index2 at 0, so it returns 1. Data shorter than the separator always gives -1.
		/// </summary>
		private int GetLastIndex(byte[] data, string sep, string encodingName) {
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(encodingName);
			byte[] sepBytes = enc.GetBytes(sep);
			int index1 = sepBytes.Length - 1;// end index of sepByte array
			int index2 = data.Length - 1;	 // end index of dataByte array
			while(index1 >= 0 && index2 >= 0){
				if(sepBytes[index1] != data[index2]) {
					return -1;
				} else {
					index1 = index1 - 1;
					index2 = index2 - 1;
				}				
			}
			if(index1 == -1) {
				//it means that the sep found in the data
				return (index2 + 1);
			} else if(index2 == -1) { 
				// sep is not yet fully traversed, but data is full. so data is incomplete
				return -1;
			} else {
				return -1;
			}
		}

		/// <summary>
		/// Returns a new array holding lineData followed by newData. Neither input is changed.
		/// </summary>
		private byte[] AppendBytes(byte[] lineData, byte[] newData) {
			byte[] bytes  = new byte[lineData.Length + newData.Length];
			int c;
			
			for(c = 0 ; c < lineData.Length ; c++) {
				bytes[c] = lineData[c];
			}
			for(int i = 0; i < newData.Length; i++) {
				bytes[c] = newData[i];
				c = c + 1;
			}
			return bytes;
		}

		/// <summary>
		/// Keeps the first index bytes, dropping the separator at the end.
		/// </summary>
		private byte[] GetValidData(byte[] data, int index) {
			byte[] newData = new byte[index];
			int c;
			for(c = 0 ; c < index; c++) {
				newData[c] = data[c];
			}
			return newData;
		}
    }
}
