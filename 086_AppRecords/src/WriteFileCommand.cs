/*
 * Writes the "data" text to a file in the requested encoding, which is upper-cased and defaults to
 * UTF-8. The mode and force inputs are turned into an open-mode string and a truncate flag for
 * fileService.Z. The path is resolved and its file name is checked before anything is opened. The
 * bytes are written through KG, and the file path and a timestamp are then emitted as the output
 * row.
 */
using System;
using System.Text;
namespace App.Records {
	internal class WriteFileCommand:ICommand {
	
		public string GetDescription() {
			string v = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return v;
		}
		public void Execute(ExecutionContext context) {
			IFileAccess fileService = (FileService) context.KT("file.service");
			
			string filePath;
			
			try {
				filePath = IoHelper.U(context.Ko(context.Ks("file")),"utf-8");
			} catch (Exception e) {
				throw new FileOperationException("file:write", IoHelper.t(e));
			}
			string fileName;
			
			try {
				fileName = fileService.Kn(filePath);
			} catch (System.IO.IOException ioe) {
				throw new FileOperationException("file:write", IoHelper.t(ioe));
			}
			string modeValue = context.Ks("mode");
			if (modeValue == null)  {
				modeValue = "truncate";
			}
			// Only the exact values "truncate" and "append" take effect. Any other mode leaves
			// both flags false, which gives open mode "w" with truncate false.
			bool truncate = false;
			if (modeValue.Equals("truncate"))  {
				truncate = true;
			}
			bool append = modeValue.Equals("append") ? true : false;
			bool force = BoolConverter.t(context.Ks("force"));
			string data = context.Ks("data");
			string encoding = (context.Ks("encoding") ?? "UTF-8").ToUpper();
			// The mode string is built as "w", then "+" for append, then "f" for force. For
			// example, append with force gives "w+f" with truncate false, and the default gives
			// "w" with truncate true.
			string readWrite = "w";
			if (append)  {
				readWrite += "+";
			}
			if (force)  {
				readWrite += "f";
			}
			// A name of "." is rejected along with null and empty ones, since it does not name a
			// file.
			if (fileName == null || fileName.Equals("") || fileName.Equals("."))  {
				IoHelper.U("The file name specified \"" + fileName + "\" is not a valid file name.");
			}
			try {
				// The text is encoded before the file is opened, so an encoding error surfaces
				// before the file is touched.
				byte[] dataBytes = Encoding.GetEncoding(encoding).GetBytes(data);
				FileHandle file = (FileHandle) fileService.Z(filePath,readWrite,truncate);
				
				file.KG(dataBytes);
				file.Fa( );
			} catch (System.IO.IOException ioe) {
				IoHelper.f(ioe,"Unable to write data to \"" + filePath + "\". Error: " + IoHelper.t(ioe) + ".");
			}
			context.ve("file",filePath);
			context.ve("cdate",IoHelper.k( ));
			context.vm("File write.","File \"" + filePath + "\" was created on " + IoHelper.k( ) + ".");	
		}
	}
}
