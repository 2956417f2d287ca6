/*
 * Saves received content to the file named by the File input. When ReadFromRequest passes
 * StringHelper.p against "true", bytes are copied in 64 KB chunks from a stream reached through
 * StreamFactory. Otherwise the data input is taken as UTF-8 text and, when encoding passes
 * StringHelper.p against "base64", sent through Base64Helper.Hk before one write. The finally
 * block calls file.LF whichever path ran and ignores an IOException from it.
 */
using System.IO;
namespace App.Web
{
	internal class ReceiveFileOperation : IOperation
	{
		/// <summary>
		/// Api description</summary>
		public string GetDescription()
		{
			string description = @"<rsb:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></rsb:info>";
			return description;
		}

		/// <summary>
		/// Writes a local file to disk.
		/// </summary>
		public void Execute(IOperationContext context)
		{
			IFileAccess sys = (FileService)context.Ls("file.service");
			
			// The name from LO is used as it stands and is also pushed as the file output.
			string fileName = context.LO(context.LR("File"));
			FileHandle file = null;
			
			try
			{
				file = (FileHandle)sys.FL(fileName, "w", true);
				StreamManager httpServlet = StreamFactory.f();
				InputStreamSource req = httpServlet.LI();
				string readFromRequest = context.LR("ReadFromRequest");
				if(readFromRequest != null && StringHelper.p(readFromRequest, "true"))
				{
					FileHandle stream = req.qc();
					byte[] buffer = new byte[65536];
					int length;
					// The loop ends when FI returns 0 or less; each write passes only the length
					// just read, not the whole buffer.
					while((length = stream.FI(buffer, 0, buffer.Length)) > 0)
					{
						file.FD(buffer, 0, length);
					}
				} 
				else
				{
					// get http post data from input variable.
					string data = context.LR("data");
					
					// Missing or empty data ends the operation before anything is written from it.
					if(data == null || data.Length == 0)
					{
						throw new ConnectorException("file:Receive", "File contents must be specified.");
					}
					
					// The text becomes UTF-8 bytes first, so Base64Helper.Hk receives those bytes
					// rather than the string.
					byte[] contents = System.Text.Encoding.UTF8.GetBytes(data);
					string encoding = context.LR("encoding");
					if(encoding != null && StringHelper.p(encoding, "base64"))
					{
						contents = Base64Helper.Hk(contents);
					}
					file.FD(contents, 0, contents.Length);
					
				}
				context.Uc("file", fileName);
				context.UL("Receive file.", "File \"" + fileName + "\" was uploaded.");
			}
			catch(System.IO.IOException ioe)
			{
				// Only an IOException is wrapped with the file name; other exceptions pass through
				// unchanged, and finally still runs.
				throw new ConnectorException("file:Receive", "Unable to write data to \"" + fileName + "\". Error: " + ioe.Message + ".");
			}
			finally
			{
				if(file != null)
				{
					try
					{
						file.LF();
					} 
					catch(System.IO.IOException)
					{
					}
				}
			}
		}
	}
}
