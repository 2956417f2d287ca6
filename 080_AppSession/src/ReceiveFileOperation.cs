/*
 * Writes an uploaded file to the file service, taking the contents either from the raw request
 * body or from a form value. Execute opens the output stream first. When ReadFromRequest is true
 * it copies the body in 64 KB blocks; otherwise it UTF-8 encodes the data value, passing the bytes
 * through ConnectorKeys.gy when the encoding names base64. The outer finally calls Ks on any
 * opened stream and discards an IOException from that call, so a close failure never replaces an
 * earlier error.
 */
using System.Data;

namespace App.Session
{
	internal class ReceiveFileOperation : IPrimaryConnector
	{
		public string Describe()
		{
			string _metadata = "<rsb:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></rsb:info>";
			return _metadata;
		}

		public void Execute(CommandContext request) {
			FileSystemProvider myService = (ServiceCastTarget)request.Hl("file.service");
			// Unlike the other file operations, the name comes straight from HI with no S
			// conversion and no ConnectorException wrapping at this step.
			string fname = request.HI(request.HJ("File"));
			RequestStream outStream = null;
			try {
				try {
					// s is called before either input source is examined, so a missing data value
					// is detected only after the output stream has been opened.
					outStream = (RequestStream)myService.s(fname, "w", true);
					IRequestContext httpContext = RequestContextFactory.CreateContext();
					IRequestReader httpRequest = httpContext.Hu();
					string readFromRequest = request.HJ("ReadFromRequest");
					if (readFromRequest != null && global::StringUtil.U(readFromRequest, "true")) {
						RequestStream inStream = httpRequest.My();
						// Blocks are 65536 bytes; the loop stops when ye returns zero or less, and
						// each pass writes exactly numread bytes.
						byte[] buffer = new byte[65536];
						int numread = 0;
						while ((numread = inStream.ye(buffer, 0, buffer.Length)) > 0) {
							outStream.yr(buffer, 0, numread);
						}
					} else {
						string fdata = request.HJ("data");
						// Both null and empty data are rejected; this ConnectorException is not an
						// IOException, so it passes through the inner catch unchanged.
						if (fdata == null || fdata.Length == 0) {
							throw new ConnectorException("file:Receive", "File contents must be specified.");
						}
						// The text is UTF-8 encoded first; for base64 input that gives the ASCII
						// characters of the base64 text, which gy then receives.
						byte[] bytes = System.Text.Encoding.UTF8.GetBytes(fdata);
						string fencoding = request.HJ("encoding");
						if (fencoding != null && global::StringUtil.U(fencoding, "base64")) {
							bytes = ConnectorKeys.gy(bytes);
						}
						outStream.yr(bytes, 0, bytes.Length);
					}
					request.ee("file", fname);
					request.er("Receive file.", "File \"" + fname + "\" was uploaded.");
				}
				catch (System.IO.IOException ex)
				{
					// Only IOException is rewrapped, using its Message and quoting the file name.
					throw new ConnectorException("file:Receive", "Unable to write data to \"" + fname + "\". Error: " + ex.Message + ".");
				}
			}
			finally {
				if (outStream != null) {
					try {
						// Any IOException from Ks is dropped, so it cannot hide an exception
						// already leaving the try block.
						outStream.Ks();
					}
					catch (System.IO.IOException) {
					}
				}
			}
		}
	}
}
