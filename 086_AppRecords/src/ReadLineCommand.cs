/*
 * Splits a file into lines on a separator and emits one row per line, carrying the line text and a
 * line number that starts at 1. The file is read one byte at a time. After each byte,
 * FindSeparator tests whether the buffered bytes end with the separator encoded in the chosen
 * encoding. On a match, TakeBytes cuts off the separator, the line is emitted and the buffer is
 * cleared. Whatever is left after the loop is emitted as the last line.
 */
using System;
using System.Text;
namespace App.Records {
internal class ReadLineCommand:ICommand {

	public string GetDescription() {
		string v = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
		return v;
	}
	public void Execute(ExecutionContext context) {
		IFileService fileService = (FileService) context.KT("file.service");
		string filePath;
		
		try {
			filePath = IoHelper.U(context.Ko(context.Ks("file")),"utf-8");
		} catch (Exception e) {
			throw new FileOperationException("file:readLine", IoHelper.t(e));
		}
		string fileName;
		
		string separator = "\n";
		FileHandle file = null;
		string encoding = "";
		
		try {
			fileName = fileService.Kn(filePath);
			file = (FileHandle) fileService.d(filePath,"r",false);
			separator = context.Ks("separator");
			encoding = (context.Ks("encoding") ?? "UTF-8").ToUpper();
			int readCount;
			int lineNumber = 1;
			// A one-byte buffer means each Append adds exactly one byte, which is why Append can
			// copy all of tmpData without using readCount.
			byte[] tmpData = new byte[1];
			byte[] data = new byte[0];
			while ((readCount = file.Kc(tmpData)) != -1) {
				data  = Append(data,tmpData);		
				// FindSeparator encodes the separator again for every byte read, because the
				// encoding name is resolved inside each call.
				int end = FindSeparator(data,separator,encoding);
				if (end != -1) {
					context.ve("data", IoHelper.r(TakeBytes(data, end) ,encoding));
					context.ve("line", "" + lineNumber);					
					context.vm("File read.","File data for " + fileName);
					data  = new byte[0];
					lineNumber ++;
				}
			}
			file.Fa( );
			// Clearing the handle after closing stops the finally block from closing it a second
			// time.
			file = null;
			context.ve("data", IoHelper.r(data, encoding));
			context.ve("line", "" + lineNumber);
			context.vm("File read.","File data for " + fileName);
		} catch (System.IO.IOException ioe) {
			throw new FileOperationException("file:read", IoHelper.t(ioe));
		} finally {
			if (file != null) {
				file.Fa();
			}
		}
	}
	/// <summary>
	/// Compares the separator bytes with the end of the buffer, walking backwards, and returns the
	/// index where the separator starts, or -1. For example, the UTF-8 separator "\n" is one byte,
	/// and the buffer "ab\n" matches it at index 2, so 2 is returned. A buffer shorter than the
	/// separator runs out first and gives -1.
	/// </summary>
	private int FindSeparator(byte[] buffer,string separator,string encodingName) {
		Encoding encoding = Encoding.GetEncoding(encodingName);
		byte[] separatorBytesArray = encoding.GetBytes(separator);
		int sep = -1;
		int j = 0;
		sep = separatorBytesArray.Length-1;
		j  = buffer.Length-1;
		while (sep >= 0 && j >= 0) {
			if (separatorBytesArray[sep] != buffer[j]) {
				return -1;
			}
			sep --;
			j --;
		}
		// sep reaching -1 means every separator byte matched, and j + 1 is the first byte of that
		// match.
		if (sep == -1) {
			return j + 1;
		} else if  (j == -1) {
			return -1;
		}
		return -1;
	}
	private byte[] Append(byte[] datas,byte[] tmpData) {
		byte[] newArray = new byte[datas.Length + tmpData.Length];
		for (int i=0;i<datas.Length;i ++) {
			newArray[i] = datas[i];
		}
		for (int k=0; k<tmpData.Length;k ++) {
			newArray[datas.Length + k] = tmpData[k] ;
		}
		return newArray;
	}
	private byte[] TakeBytes(byte[] datas,int length) {
		byte[] newArray = new byte[length];
		for (int i=0;i<newArray.Length;i ++) {
			newArray[i] = datas[i];
		}
		return newArray;
	}
}
}
