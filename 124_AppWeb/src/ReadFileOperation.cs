using System;
using System.IO;
namespace App.Web
{
	internal class ReadFileOperation : IOperation
	{
		/// <summary>
		/// Api description</summary>
		public string GetDescription()
		{
			string description = @"<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return description;
		}
		/// <summary>
		/// file:read
		/// This procedure will read a local file and push it's contents out.
		/// </summary>
		public void Execute(IOperationContext context)
		{
			IFileAccess sys = (FileService)context.Ls("file.service");
			
			//get parameters
			string fileName;
			try
			{
				fileName = OperationHelpers.o(context.LO(context.LR("file")), "utf-8");
			}
			catch(System.Exception e)
			{
				throw new ConnectorException("file:read", OperationHelpers.W(e));
			}
			
			string fullPath;
			string fileData = "";
			string encoding = null;
			
			try
			{
				fullPath = sys.LF(fileName);
				encoding = (context.LR("encoding") ?? "UTF-8").ToUpper();
				FileHandle file = (FileHandle)sys.Fc(fileName, "r", false);
				int length;
				byte[] buffer;
				byte[] allBytes = new byte[0];
				buffer = new byte[2046];
				while((length = file.LX(buffer)) > -1)
				{
					allBytes = AppendBytes(allBytes, buffer, length);
					
				}
				fileData = OperationHelpers.f(allBytes, encoding);
				file.LF();
			}
			catch(System.IO.IOException ioe)
			{
				throw new ConnectorException("file:read", OperationHelpers.W(ioe));
			}
			context.Uc("data", fileData);
			context.UL("File read.", "File data for " + fullPath);
		}
		
		/// <summary>
		/// Utility function to append two Byte arrays.
		/// </summary>
		/// <param name="Byte[]"/> bytes1 The first array to concatenate to.
		/// <param name="Byte[]"/> byte2 The second array to concatenate to.
		/// <returns name="Byte[]"/> Returns a Byte[] containing the two arrays appended together.
		private byte[] AppendBytes(byte[] bytes1, byte[] byte2, int length)
		{
			byte[] output = new byte[bytes1.Length+length];
			int i = 0;
			while(i < bytes1.Length)
			{
				output[i] = bytes1[i];
				i++;
			}
			i = bytes1.Length;
			int j = 0;
			while(j < length)
			{
				output[i] = byte2[j];
				i++;
				j++;
			}
			return output;
		}
	}
}
