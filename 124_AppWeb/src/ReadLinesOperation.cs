using System;
using System.IO;
using System.Text;
namespace App.Web
{
	internal class ReadLinesOperation : IOperation
	{
		/// <summary>
		/// Api description</summary>
		public string GetDescription()
		{
			string description = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
			return description;
		}

		/// <summary>
		/// Reads a local file and return the data by line by line.
		/// </summary>
		public void Execute(IOperationContext context)
		{
			IFileSystem sys = (FileService)context.Ls("file.service");
			
			//get parameters
			string fileName;
			try
			{
				fileName = OperationHelpers.o(context.LO(context.LR("file")), "utf-8");
			}
			catch(System.Exception e)
			{
				throw new ConnectorException("file:readLine", OperationHelpers.W(e));
			}
			
			string fullPath;
			string separator = "\n";
			FileHandle file = null;
			
			String enc = "";
			try
			{
				fullPath = sys.LF(fileName);
				file = (FileHandle)sys.Fc(fileName, "r", false);
				separator = context.LR("separator");
				enc = (context.LR("encoding") ?? "UTF-8").ToUpper();
				int length;
				int count = 1;
				byte[] bytes = new byte[1];
				byte[] lineBytes = new byte[0];
				while((length = file.LX(bytes)) != -1)
				{
					lineBytes = AppendBytes(lineBytes, bytes);
					int index = getIndex(lineBytes, separator, enc);
					if(index != -1)
					{
						context.Uc("data", OperationHelpers.f(SubArray(lineBytes, index), enc));
						context.Uc("line", count.ToString());
						context.UL("File read.", "File data for " + fullPath);
						lineBytes = new byte[0];
						count++;
					}
					
				}
				file.LF();
				file = null;
				context.Uc("data", OperationHelpers.f(lineBytes, enc));
				context.Uc("line", count.ToString());
				context.UL("File read.", "File data for " + fullPath);
			}
			catch(System.IO.IOException ioe)
			{
				throw new ConnectorException("file:read", OperationHelpers.W(ioe));
			}
			finally
			{
				if (file != null)
				{
					file.LF();
				}
			}
		}
		
		/// <summary>
		/// Finds the index at which the separator ends the data.
		/// </summary>
		/// <param name="Byte[]"/> data The data to find the substring in.
		/// <param name="String"/> form The format string.
		/// <returns name="int"/> Returns the index of the first index.
		private int getIndex(byte[] data, string form, string encodingName)
		{
			System.Text.Encoding oEncoding = System.Text.Encoding.GetEncoding(encodingName);
			byte[] be = oEncoding.GetBytes(form);
			int i = -1;
			int j = 0;
			i = be.Length - 1;
			j = data.Length - 1;
			while(i >= 0 && j >= 0 && be[i] == data[j])
			{
				i--;
				j--;
			}
			int ret;
			if(i == -1)
			{
				ret = (j + 1);
			} 
			else if(j == -1 && i >= 0)
			{
				ret = -1;
			} 
			else
			{
				ret = -1;
			}
			return ret;
		}
		
		/// <summary>
		/// Utility function to append two Byte arrays.
		/// </summary>
		/// <param name="Byte[]"/> bytes1 The first array to concatenate to.
		/// <param name="Byte[]"/> byte2 The second array to concatenate to.
		/// <returns name="Byte[]"/> Returns a Byte[] containing the two arrays appended together.
		private byte[] AppendBytes(byte[] bytes1, byte[] byte2)
		{
			
			byte[] output = new byte[(bytes1.Length+byte2.Length)];
			int i = 0;
			while(i < bytes1.Length)
			{
				output[i] = bytes1[i];
				i++;
			}
			i = bytes1.Length;
			int j = 0;
			while(i < output.Length)
			{
				output[i] = byte2[j];
				i++;
				j++;
			}
			return output;
		}
		
		/// <summary>
		/// Utility function to get a Byte[] subarray.
		/// </summary>
		/// <param name="Byte[]"/> bytes The array to subarray.
		/// <param name="int"/> count The to length to subarray.
		/// <returns name="Byte[]"/> Returns a Byte[] containing the subarray.
		private byte[] SubArray(byte[] bytes, int count)
		{
			byte[] output = new byte[count];
			int i = 0;
			while(i < output.Length)
			{
				output[i] = bytes[i];
				i++;
			}
			return output;
		}
	}
}
