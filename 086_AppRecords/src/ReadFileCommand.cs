/*
 * Reads a whole file into one string and emits it as a single "data" row. The file is read through
 * a FileHandle in 2046-byte chunks, and the chunks are joined by Append. The joined bytes are
 * decoded with the requested encoding, which is upper-cased and defaults to UTF-8. IOExceptions
 * become FileOperationException "file:read".
 */
using System;
namespace App.Records {
	internal class ReadFileCommand:ICommand {
	
		public string GetDescription() {
			string v = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return v;
		}
		public void Execute(ExecutionContext context) {
			IFileAccess fileService = (FileService) context.KT("file.service");
			string filePath;
			
			try {
				filePath = IoHelper.U(context.Ko(context.Ks("file")),"utf-8");
			} catch (Exception e) {
				throw new FileOperationException("file:read", IoHelper.t(e));
			}
			string fileName;
			
			string text = "";
			string encoding = null;
			try {
				fileName = fileService.Kn(filePath);
				encoding = (context.Ks("encoding") ?? "UTF-8").ToUpper();
				FileHandle file = (FileHandle) fileService.d(filePath,"r",false);
				int readCount;
				byte[] data = new byte[0];
				// The loop continues while Kc returns more than -1. Each returned count says how
				// many leading bytes of tmpData are appended.
				byte[] tmpData = new byte[2046];
				while ((readCount = file.Kc(tmpData)) > -1) {
					data  = Append(data,tmpData,readCount);
				}
				text = IoHelper.r(data,encoding);
				file.Fa( );
			} catch (System.IO.IOException ioe) {
				throw new FileOperationException("file:read", IoHelper.t(ioe));
			}
			context.ve("data",text);
			context.vm("File read.","File data for " + fileName);
		}
		/// <summary>
		/// Copies the old buffer into a new array and adds the first readCount bytes of tmpData.
		/// For example, 3 stored bytes and a readCount of 2 give a 5-byte array. Each call copies
		/// everything read so far.
		/// </summary>
		private byte[] Append(byte[] data,byte[] tmpData,int readCount) {
			byte[] newArray = new byte[data.Length + readCount];
			
			for (int i=0;i<data.Length;i ++) {
				newArray[i] = data[i];
			}
			for (int j=0; j<readCount;j ++) {
				newArray[data.Length + j] = tmpData[j] ;
			}
			return newArray;
		}
	}
}
