/*
 * Writes an uploaded file, either from the raw HTTP request body or from a 'data' input. The
 * target path comes straight from OJ, without the OperationUtil.H step the other file operations
 * use. The stream from fileService.E is opened before the content source is chosen. It is closed
 * in finally, and an IOException raised while closing is ignored.
 */
namespace App.CertificateSelection
{
	using System;
	using System.Text;

	internal class ReceiveFile : ServiceOperation
	{
		public string GetDescriptor()
		{
			string result = "<rsb:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></rsb:info>";

			return result;
		}

		public void Execute(ExecutionContext dataContext)
		{
			IFileServiceExtended fileService = (FileServiceImpl)dataContext.Ow("file.service");
			string file = dataContext.OJ(dataContext.Of("File"));

			FileStream stream = null;

			try
			{
				stream = (FileStream)fileService.E(file,"w",true);

				IRequestContext reqApp = RequestContextFactory.s();
				IRequestBody req = reqApp.Ob();

				string readFromReq = dataContext.Of("ReadFromRequest");
				// 'true' in any letter case selects the raw body; anything else, including null,
				// uses the data input.
				if (readFromReq != null && readFromReq.ToLower().Equals("true"))
				{
					//Read directly from the stream
					FileStream fds = req.gx();
					byte[] buf = new byte[65535 + 1];
					int len;
					// Copies in 65536-byte blocks until TN returns 0 or less, and writes only len
					// bytes of each block.
					while ((len = fds.TN(buf,0,buf.Length)) > 0)
					{
						stream.Ta(buf,0,len);
					}
				}
				else
				{
					//Read values
					string data = dataContext.Of("data");
					// A missing or empty data input throws before anything is written, although
					// the target stream is already open.
					if (data == null || data.Length == 0)
					{
						throw new OperationException("file:Receive", "File contents must be specified.");
					}

					// The text becomes UTF-8 bytes first. With encoding 'base64' in any case,
					// those bytes are replaced by the result of Base64Codec.FR; otherwise they are
					// written as they are.
					byte[] bData = Encoding.UTF8.GetBytes(data);
					string encoding = dataContext.Of("encoding");
					if (encoding != null && encoding.ToLower().Equals("base64"))
					{
						bData = Base64Codec.FR(bData);
					}
					stream.Ta(bData,0,bData.Length);
				}

				dataContext.PL("file",file);
				dataContext.Py("Receive file.","File \"" + file + "\" was uploaded.");
			}
			catch (System.IO.IOException ex)
			{
				// Only IOException is wrapped here, with ex.Message included in the text.
				throw new OperationException("file:Receive", "Unable to write data to \"" + file + "\". Error: " + ex.Message + ".");
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.aE();
					}
					catch (System.IO.IOException)
					{
						//ignore
					}
				}
			}
		}
	}
}
