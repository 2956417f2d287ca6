/*
 * Writes an uploaded file to the "File" path. The content comes either from the raw HTTP request
 * body or from the "data" input, optionally base64-decoded. The target is opened for writing
 * before any content is read, and the finally block always closes it. An IOException is reported
 * with the path and the exception message.
 */
using System.Text;
namespace App.Records {
	internal class ReceiveFileCommand:ICommand {
	
		public string GetDescription() {
			string v = "<rsb:info desc='Receives a file from the request.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name='File' desc='The name of the file being received.' required='true' /><input name='Data' desc='The file contents.  This input must be the last field in the form.' /><input name='Encoding' desc='The transfer encoding of the data.' values='None,Base64' /><input name='ReadFromRequest' desc='When set to true, the file contents will be read directly from the body contents of the HTTP Post.' values='true,false' def='false'/><output name='File' desc='The full path of the file written.'/></rsb:info>";
			return v;
		}
		public void Execute(ExecutionContext context) {
			IFileAccess fileService = (FileService) context.KT("file.service");
			string filePath = context.Ko(context.Ks("File"));
			
			
			FileHandle file = null;
			
			try {
				// The file is opened before the content is checked, so a missing "data" value
				// still leaves the opened handle to be closed in finally.
				file = (FileHandle) fileService.Z(filePath,"w",true);
				
				IHttpContext requestAction = HttpContextAccessor.O( );
				IHttpRequest reqObject = requestAction.Ke( );
				string readFromRequest = context.Ks("ReadFromRequest");
				// The body is copied in 64 KiB chunks while jF returns a positive count. Only the
				// first readCount bytes of each chunk are written.
				if (readFromRequest != null && OperationMatcher.k(readFromRequest,"true")) {
					
					FileHandle reqStream = reqObject.hj( );
					byte[] data = new byte[65536];
					int readCount;
					while ((readCount = reqStream.jF(data, 0, data.Length)) > 0) {
						file.jK(data, 0, readCount);
					}
				} else {
					string content = context.Ks("data");
					if (content == null || content.Length == 0)  {
						throw new FileOperationException("file:Receive", "File contents must be specified.");
					}
					// The text is first turned into UTF-8 bytes. When the encoding is "base64",
					// those bytes go to Base64Codec.C, and its result is what gets written.
					byte[] bytes = Encoding.UTF8.GetBytes(content);
					
					string encoding = context.Ks("encoding");
					if (encoding != null && OperationMatcher.k(encoding, "base64")) {
						bytes = Base64Codec.C(bytes);
					}
					file.jK(bytes, 0, bytes.Length);
				}
				context.ve("file",filePath);
				context.vm("Receive file.","File \"" + filePath + "\" was uploaded.");
			} catch (System.IO.IOException ioe) {
				throw new FileOperationException("file:Receive", "Unable to write data to \"" + filePath + "\". Error: " + ioe.Message + ".");
			} finally {
				// IOExceptions raised while closing are discarded, so they cannot replace the
				// exception or the result of the write itself.
				if (file != null) {
					try {
						file.Fa( );
					} catch (System.IO.IOException ) {
					}
				}
			}
		}
	}
}
