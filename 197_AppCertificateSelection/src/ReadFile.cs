/*
 * Reads a whole file and returns its text as one output row. The decoded path is read in 2046-byte
 * chunks from the stream that fS.u returns, and AppendBytes accumulates them into one array.
 * OperationUtil.R then turns the bytes into text using the encoding input, upper-cased and
 * defaulting to UTF-8.
 */
namespace App.CertificateSelection
{
	using System;

	internal class ReadFile : ServiceOperation
	{
		public string GetDescriptor()
		{
			string result = "<rsb:info desc='Reads a text file and pushes the data out.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=file desc='The name of the file to read.' required=true/><input name=encoding desc='The encoding of the file. Default is UTF-8' default='UTF-8' /><output name=data desc='The file data.'/></rsb:info>";
			return result;
		}

		public void Execute(ExecutionContext context)
		{
			IFileServiceExtended fS = (FileServiceImpl)context.Ow("file.service");

			string f;
			try
			{
				f = OperationUtil.H(context.OJ(context.Of("file")),"utf-8");
			}
			catch (Exception ex)
			{
				throw new OperationException("file:read", OperationUtil.e(ex));
			}

			string fname;
			string data = "";
			try
			{
				fname = fS.am(f);
				// A missing encoding becomes 'UTF-8', and any given name is upper-cased, so
				// 'latin1' is passed on as 'LATIN1'.
				string e = (context.Of("encoding") ?? "UTF-8").ToUpper();
				FileStream fileStm = (FileStream)fS.u(f,"r",false);
				byte[] fileData = new byte[0];
				byte[] buf = new byte[2048 - 2];
				int len;
				// Each chunk allocates a new accumulated array and copies everything read so far
				// into it.
				while ((len = fileStm.Oy(buf)) > -1)
				{
					fileData = AppendBytes(fileData, buf, len);
				}
				data = OperationUtil.R(fileData, e);
				fileStm.aE();
			}
			catch (System.IO.IOException ex)
			{
				throw new OperationException("file:read", OperationUtil.e(ex));
			}
			//Create the output rowset.
			context.PL("data",data);
			context.Py("File read.","File data for " + fname);
		}

		/// <summary>
		/// Returns a new array holding all of arr1 followed by the first length bytes of arr2, so 3
		/// bytes plus length 2 gives 5 bytes. A length past the end of arr2 throws
		/// IndexOutOfRangeException.
		/// </summary>
		private byte[] AppendBytes(byte[] arr1, byte[] arr2, int length)
		{
			byte[] newBytes = new byte[(arr1.Length) + length];
			int index = 0;
			for (index = 0; index < arr1.Length; index++)
			{
				newBytes[index] = arr1[index];
			}
			index = arr1.Length;
			for (int i = 0; i < length; i++)
			{
				newBytes[index] = arr2[i];
				index++;
			}
			byte[] result = newBytes;

			return result;
		}
	}

}
