/*
 * Writes uploaded content to a file opened through the file service. When ReadFromRequest is true,
 * it copies the HTTP request body in 64 KB chunks. Otherwise it writes the data input as UTF-8
 * bytes, passed through Base64Helper.aN when the encoding input is base64. The stream is closed in
 * finally whatever happens.
 */
using System;		 // for Exception
using System.IO;
using System.Text;

namespace OfxRequests
{
    /// <summary>
    /// Receive.
    /// </summary>
	class ReceiveFileOperation: IProcedure
    {
        /// <summary>
        /// Root tag of Receive.
        /// </summary>
        /// <returns>The info.</returns>
        public virtual string DescribeXml()
		{
			string s = "<rsb:info desc='Receives a file from the request.'>" +
					   "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
					   "<input name='File' desc='The name of the file being received.' required='true' />" +
					   "<input name='Data' desc='The file contents.  This input must be the last field in the form.' />" +
					   "<input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' />" +
					   "<input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/>" +
					   "<output name='File' desc='The full path of the file written.'/>" +
					   "</rsb:info>";

			return s;
		}

        /// <summary>
        /// For Receive.
        /// </summary>
        /// <param name="context">The procedure context to act on.</param>
        public virtual void Run(ProcedureContext context)
		{
			IExtendedFileService fileServ = (FileServiceClient)context.JD("file.service");

			// Resolved with Jb only, without the OperationHelper.H decoding the other operations
			// apply.
			string strFile = context.Jb(context.JK("File"));
			ByteStream fileToWrite = null;
			try
			{
				// Opened before the source branch is chosen, so both branches write through this
				// one stream.
				fileToWrite = (ByteStream)fileServ.rh(strFile, "w", true);

				IHttpContext httpMgr = HttpContextAccessor.H();
				IHttpRequest httpServ = httpMgr.Jn();
				string strReadFromRequest = context.JK("ReadFromRequest");
				if ((strReadFromRequest != null) && TextUtil.v(strReadFromRequest, "true"))
				{
					var rs = httpServ.Sx();

					byte[] bBuffer = new byte[65536];
					int nByteCount;
					// Copying stops as soon as rO returns 0 or less.
					while ((nByteCount = rs.rO(bBuffer, 0, bBuffer.Length)) > 0)
					{
						fileToWrite.ri(bBuffer, 0, nByteCount);
					}

				}
				else
				{
					string strData = context.JK("data");
					// Data is required only when not reading from the request. This OfxException
					// is not an IOException, so it passes the catch below unchanged.
					if ((strData == null) || (strData.Length == 0))
					{
						throw new OfxException("file:Receive", "File contents must be specified.");
					}
					// The text becomes UTF-8 bytes first. In base64 mode those bytes, not the
					// string, are given to aN.
					byte[] bData = Encoding.UTF8.GetBytes(strData);

					string transferEncoding = context.JK("encoding");
					if ((transferEncoding != null) && TextUtil.v(transferEncoding, "base64"))
					{
						bData = Base64Helper.aN(bData);
					}
					fileToWrite.ri(bData, 0, bData.Length);
				}
				context.hi("file", strFile);
				context.ht("Receive file.", "File \"" + strFile + "\" was uploaded.");
			}
			catch (IOException e)
			{
				// Only IOException is wrapped, with the file path and e.Message.
				throw new OfxException("file:Receive", "Unable to write data to \"" + strFile + "\". Error: " + e.Message + ".");
			}
			finally
			{
				if (fileToWrite != null)
				{
					try
					{
						// Errors on close are swallowed so they cannot replace an exception
						// already thrown from the try block.
						fileToWrite.Jr();
					}
					catch (IOException)
					{
						// just do this because its
						// absolutely necessary for the file
						// to be written.
					}
				}
			}
		}
    }
}
