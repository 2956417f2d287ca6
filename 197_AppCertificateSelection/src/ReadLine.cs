/*
 * Splits a file into records at a separator and emits one output row per record, with a 1-based
 * line number. Bytes are read one at a time and appended to a buffer. After each byte, lastIndexOf
 * checks whether the buffer now ends with the separator encoded in the chosen encoding. If it
 * does, the bytes before the separator are decoded and emitted and the buffer starts again.
 * Whatever remains at end of file becomes a final row.
 */
namespace App.CertificateSelection
{
	using System;
	using System.Text;

	internal class ReadLine : ServiceOperation
	{

		public string GetDescriptor()
		{
			string result = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=separator desc='The separator of the file.' default='\n' /><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=line desc='The Line number of the file'/><output name=data desc='The file data.'/></rsb:info>";
			return result;
		}

		public void Execute(ExecutionContext context)
		{
			IFileService fS = (FileServiceImpl)context.Ow("file.service");

			string f;
			try
			{
				f = OperationUtil.H(context.OJ(context.Of("file")),"utf-8");
			}
			catch (Exception ex)
			{
				throw new OperationException("file:readLine", OperationUtil.e(ex));
			}


			String separator = "\n";
			FileStream fileStm = null;

			String data = "";
			try
			{
				string fname = fS.am(f);
				fileStm = (FileStream)fS.u(f,"r",false);
				// The separator is taken as Of returns it, with no default applied here, and
				// replaces the initial "\n".
				separator = context.Of("separator");
				// data holds the upper-cased encoding name, defaulting to UTF-8; it is used both
				// to encode the separator and to decode each record.
				data = (context.Of("encoding") ?? "UTF-8").ToUpper();
				int lineNum = 1;
				int len;
				byte[] fCharData = new byte[1];
				byte[] fileData = new byte[0];
				while ((len = fileStm.Oy(fCharData)) != -1)
				{
					fileData = ConcatBytes(fileData, fCharData);
					int sepIndex = lastIndexOf(fileData, separator, data);
					if (sepIndex != -1)
					{
						context.PL("data", OperationUtil.R(SubByteArr(fileData, sepIndex), data));
						context.PL("line", Convert.ToString(lineNum));
						context.Py("File read.","File data for " + fname);
						fileData = new byte[0];
						lineNum++;
					}
				}
				// Set to null after closing so the finally block does not close it a second time.
				fileStm.aE();
				fileStm = null;
				//Create the output rowset.
				context.PL("data", OperationUtil.R(fileData, data));
				context.PL("line", Convert.ToString(lineNum));
				context.Py("File read.","File data for " + fname);
			}
			catch (System.IO.IOException ex)
			{
				throw new OperationException("file:read", OperationUtil.e(ex));
			}
			finally
			{
				if (fileStm != null)
				{
					fileStm.aE();
				}
			}
		}

		/// <summary>
		/// Returns the index where str's bytes begin if arr1 ends with them, and -1 otherwise,
		/// including when arr1 is shorter. For 'ab\n' (3 bytes) and "\n", the last bytes match and
		/// i reaches -1 with j=1, so 2 is returned and SubByteArr keeps 'ab'. An empty separator
		/// returns arr1.Length, so every byte ends its own record.
		/// </summary>
		private int lastIndexOf(byte[] arr1, string str, string encodingName)
		{
			Encoding encoding = Encoding.GetEncoding(encodingName);
			Byte[] arr2 = encoding.GetBytes(str);
			int i = -1;
			int j = 0;
			i = arr2.Length - 1;
			j = arr1.Length - 1;
			while ((i >= 0) && (j >= 0))
			{
				if (arr2[i] != arr1[j])
				{
					return -1;
				}
				i--;
				j--;
			}

			if (i == -1)
			{
				return j + 1;
			}
			else if (j == -1)
			{
				return  - 1;
			}
			else
			{
				return  - 1;
			}
		}

		private byte[] ConcatBytes(byte[] arr1, byte[] arr2)
		{
			byte[] newBytes = new byte[(arr1.Length) + arr2.Length];
			int index = 0;
			for (index = 0; index < arr1.Length; index++)
			{
				newBytes[index] = arr1[index];
			}
			for (int i = 0; i < arr2.Length; i++)
			{
				newBytes[index] = arr2[i];
				index++;
			}
			byte[] result = newBytes;
			return result;
		}

		/// <summary>
		/// Copies the first len bytes; len comes from lastIndexOf, so it never exceeds the length
		/// of arr.
		/// </summary>
		private byte[] SubByteArr(byte[] arr, int len)
		{
			byte[] retArr = new byte[len];
			for (int i = 0; i < retArr.Length; i++)
			{
				retArr[i] = arr[i];
			}
			byte[] result = retArr;
			return result;
		}
	}

}
