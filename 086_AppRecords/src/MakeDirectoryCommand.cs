/*
 * Creates a directory from the "path" input. The force flag is passed to fileService.Qs as the
 * option "f". The path and a creation timestamp from IoHelper.k are written as the output row. A
 * failure to convert the path is rethrown as a FileOperationException, and an IOException from the
 * create call is turned into an IoHelper.U message that includes the path.
 */
using System;
namespace App.Records {
	internal class MakeDirectoryCommand:ICommand {
	
		public string GetDescription() {
			string v = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return v;
		}
		public void Execute(ExecutionContext context) {
			IFileService fileService = (FileService) context.KT("file.service");
			string dirPath;
			
			try {
				dirPath = IoHelper.U(context.Ko(context.Ks("path")),"utf-8");
			} catch (Exception e) {
				throw new FileOperationException("file:MakeDir", IoHelper.t(e));
			}
			// The options string stays empty unless force is true, in which case it is exactly
			// "f".
			string options = "";
			bool force = BoolConverter.t(context.Ks("force"));
			if (force)  {
				options += "f";
			}
			// This is checked after conversion, so a path that converts to an empty string is
			// rejected here.
			if (dirPath == null || dirPath.Equals(""))  {
				IoHelper.U("Directory could not be created because invalid path was specified.");
			}
			try {
				fileService.Qs(dirPath,options);
			} catch (System.IO.IOException ioe) {
				string exceptionMessage = IoHelper.t(ioe);
				IoHelper.U("Unable to create directory to \"" + dirPath + "\". Error: " + exceptionMessage + ".");
			}
			context.ve("path",dirPath);
			context.ve("cdate",IoHelper.k( ));
			context.vm("Directory creation.","Directory \"" + dirPath + "\" was created on " + IoHelper.k( ) + ".");	
		}
	}
}
